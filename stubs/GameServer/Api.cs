// Game server stand-in: the msgpack API batch (POST /api): decoding, dispatch by id, all-or-nothing commit, request fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MessagePack;
using MessagePack.Resolvers;

namespace GameServer
{
    public partial class Api
    {
        static readonly MessagePackSerializerOptions Options =
            ContractlessStandardResolver.Options.WithSecurity(MessagePackSecurity.UntrustedData);

        readonly GameData m_Data;
        readonly Dictionary<string, User> m_Users;      // by username
        readonly HashSet<string> m_Transactions;        // store transaction ids already granted

        // the batch being run: a working copy of the user, committed only if every sub-request succeeds
        User m_User;
        long m_Now;
        string m_Base;
        Dictionary<string, Func<object>> m_Out;
        List<string> m_NewTransactions;

        public Api(GameData data, Dictionary<string, User> users, HashSet<string> transactions)
        {
            m_Data = data;
            m_Users = users;
            m_Transactions = transactions;
        }

        // Returns the answer (a map keyed by id), or null when the batch is refused; then nothing changes.
        public byte[] Run(User user, byte[] body, string baseUrl)
        {
            m_User = user.Clone();
            m_Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m_Base = baseUrl;
            m_Out = new Dictionary<string, Func<object>>();
            m_NewTransactions = new List<string>();
            try
            {
                foreach (Dictionary<object, object> request in (object[])MessagePackSerializer.Deserialize<object>(body, Options))
                {
                    var id = Str(request, "id");
                    m_Out[id] = Dispatch(id, request);
                }
                m_User.SettleRefill(m_Data.Rules, m_Now);
                // answers are made after every change of the batch, so each shows the final state
                var answer = m_Out.ToDictionary(p => p.Key, p => p.Value());
                var bytes = MessagePackSerializer.Serialize<object>(answer, Options);
                m_Users[user.Username] = m_User;
                m_Transactions.UnionWith(m_NewTransactions);
                return bytes;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("game server: refused batch: " + e.Message);
                return null;
            }
        }

        Func<object> Dispatch(string id, Dictionary<object, object> r)
        {
            switch (id)
            {
                case "010001": return Login();
                case "020004": return TopList();
                case "050001": return Status;
                case "070001": return Languages;
                case "070002": return I18n(r);
                case "050007": return SelectLanguage(r);
                case "020001": return ProductPage(r);
                case "020005": return Search(r);
                case "050011": return Refill();
                case "090001": return Subscribe(r);
                case "011002": Str(r, "json"); return Ack;    // analytics: accepted and ignored
                case "050008": return Open(r);
                case "040002": return Schedule(r);
                case "050005": return Saves(r);
                case "050014": return DramaSaves(r);
                case "050009": return Restart(r);
                case "050017": return StoryEnd(r);
                case "050004": return Upload(r);
                case "050015": return Nickname(r);
                case "050006": return Reset(r);
                case "020007": return ArchivedManifest(r);
                case "020002": return Resources(r);
                case "060001": return ShopProducts();
                case "060004": return Exchange(r);
                case "060006": return Purchase(r);
                case "080001": return LocalProducts(r);
            }
            // as in production: the debug ids 012001-012003 and 050016, the store-less purchase 060003, anything unknown
            throw Refuse("id " + id + " is not served");
        }

        static object Ack()
        {
            return true;
        }

        static Exception Refuse(string why)
        {
            return new InvalidOperationException(why);
        }

        static object Arg(Dictionary<object, object> r, string key)
        {
            object value;
            if (!r.TryGetValue(key, out value) || value == null)
            {
                throw Refuse("missing " + key);
            }
            return value;
        }

        static string Str(Dictionary<object, object> r, string key)
        {
            return Arg(r, key) as string ?? throw Refuse(key + " is not a string");
        }

        // the app sends most numbers as decimal strings
        static int Int(Dictionary<object, object> r, string key)
        {
            var value = Arg(r, key);
            if (value is string s)
            {
                return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            }
            if (value is bool || value is float || value is double)
            {
                throw Refuse(key + " is not an integer");
            }
            return Convert.ToInt32(value);
        }

        static int IntOr(Dictionary<object, object> r, string key, int fallback)
        {
            return r.ContainsKey(key) ? Int(r, key) : fallback;
        }

        static bool Bool(Dictionary<object, object> r, string key)
        {
            return Arg(r, key) is bool b ? b : throw Refuse(key + " is not a bool");
        }

        Drama FindDrama(int dramaId)
        {
            return m_Data.Dramas.Find(d => d.DramaId == dramaId) ?? throw Refuse("no drama " + dramaId);
        }

        Episode FindEpisode(Dictionary<object, object> r)
        {
            var drama = FindDrama(Int(r, "drama_id"));
            var episodeId = Int(r, "episode_id");
            return drama.Episodes.Find(e => e.EpisodeId == episodeId) ?? throw Refuse("no episode " + episodeId);
        }

        static Chapter FindChapter(Episode e, int chapterId)
        {
            return chapterId >= 1 && chapterId <= e.Chapters.Count ? e.Chapters[chapterId - 1] : throw Refuse("no chapter " + chapterId);
        }
    }
}
