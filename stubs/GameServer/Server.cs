// Game server stand-in: the HTTP host (HttpListener): POST /oauth/token, POST /api, and GET of the files the app downloads.
//
// Data folder (dataDir, by default <output>/data):
//   rules.json      starting balances, free-ticket refill (cap, interval), daily login bonus, points per finished chapter,
//                   whether 010001 recommends (QUAVOTO_RECOMMEND=1 turns it on for a run), maintenance, the oldest app version served
//   languages.json  languages and their i18n strings (070001, 070002)
//   dramas.json     dramas > episodes > chapters (unlock_at, read-ahead ruby, bonus_ruby); an episode's story_id is its position
//   top.json        top-page drama groups (020004) and the tutorial recommendations (010001)
//   shop.json       shop products (060001), exchange products (060002), local products (080001)
//   icon.png        the placeholder art served for every GET /icon/<package>/<hash>
//   manifests/<package>/<serial>.xml  a drama's manifest, served at /manifests/<package>/<serial>;
//                                     dramas.json's serial names the current one, older ones are reached through 020007
//   assets/<package>/<path>           the asset that the manifest lists under that path, served at /assets/<package>/<hash>;
//                                     its hash is the MD5 of the file, written into the served manifest; an asset marked
//                                     pack="true" in the manifest is served packed by the app's AssetPack writer
// Every file served carries x-amz-meta-customhash, the lowercase hex MD5 of the body.
// The users and store transactions live in memory; with a statePath they are read from that JSON file at Start
// and written back to it after every change (access tokens are not kept: the app signs in again).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace GameServer
{
    public class Server
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly GameData m_Data;
        readonly Api m_Api;
        readonly State m_State = new State();
        readonly string m_StatePath;
        string m_Saved;     // the state as the file last held it
        readonly Dictionary<string, string> m_Tokens = new Dictionary<string, string>();  // access token -> username
        readonly object m_Lock = new object();

        public Rules Rules => m_Data.Rules;

        public Server(int port, string dataDir = null, string statePath = null)
        {
            m_Data = new GameData(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
            m_Api = new Api(m_Data, m_State.Users, m_State.Transactions);
            m_StatePath = statePath;
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            if (m_StatePath != null && File.Exists(m_StatePath))
            {
                m_Saved = File.ReadAllText(m_StatePath);
                JsonConvert.PopulateObject(m_Saved, m_State);
            }
            m_Listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        async Task Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath;
                if (request.HttpMethod == "POST" && path == "/oauth/token")
                {
                    OAuth(request, response);
                }
                else if (request.HttpMethod == "POST" && path == "/api")
                {
                    ApiBatch(request, response);
                }
                else if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
                {
                    Download(request, response, path);
                }
                else
                {
                    response.StatusCode = 405;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("game server: " + e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        static void Send(HttpListenerRequest request, HttpListenerResponse response, byte[] body, string type)
        {
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            if (request.HttpMethod != "HEAD")
            {
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        static void Json(HttpListenerRequest request, HttpListenerResponse response, int status, object value)
        {
            response.StatusCode = status;
            Send(request, response, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), "application/json");
        }

        // when the state changed: written to a temporary file, then moved over the state file
        void SaveState()
        {
            var json = m_StatePath == null ? null : JsonConvert.SerializeObject(m_State);
            if (json != m_Saved)
            {
                File.WriteAllText(m_StatePath + ".tmp", json);
                File.Move(m_StatePath + ".tmp", m_StatePath, true);
                m_Saved = json;
            }
        }

        static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        }

        // password grant: the device's UUID and GUID; an unknown username is a new user
        void OAuth(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var form = HttpUtility.ParseQueryString(body);
            string username = form["username"], password = form["password"];
            if (form["grant_type"] != "password")
            {
                Json(request, response, 400, new { error = "unsupported_grant_type" });
                return;
            }
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                Json(request, response, 400, new { error = "invalid_request" });
                return;
            }
            var token = NewToken();
            lock (m_Lock)
            {
                User user;
                if (!m_State.Users.TryGetValue(username, out user))
                {
                    var rules = m_Data.Rules;
                    user = new User
                    {
                        Identifier = "U" + (m_State.Users.Count + 1).ToString("D6"), Username = username, Password = password,
                        Ticket = rules.StartTicket, Ruby = rules.StartRuby, Point = rules.StartPoint, Lang = m_Data.Languages[0].Id,
                    };
                    user.SettleRefill(rules, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                    m_State.Users[username] = user;
                    SaveState();
                }
                else if (user.Password != password)
                {
                    Json(request, response, 401, new { error = "invalid_grant" });
                    return;
                }
                m_Tokens[token] = username;
            }
            Json(request, response, 200, new { token_type = "Bearer", expires_in = 31536000, access_token = token, refresh_token = NewToken() });
        }

        // X-Status: 1 with the answer, 2 when the batch is refused, 3 for an app older than the rules serve, 4 for an unknown token,
        // 100 in maintenance
        void ApiBatch(HttpListenerRequest request, HttpListenerResponse response)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var authorization = request.Headers["Authorization"] ?? "";
            byte[] answer = null;
            var status = 4;
            Version app, min;
            lock (m_Lock)
            {
                string username;
                if (Rules.Maintenance)
                {
                    status = 100;
                }
                else if (request.Headers["X-versionCheck"] == "1" && Version.TryParse(Rules.MinAppVersion, out min)
                    && (!Version.TryParse(request.Headers["X-appVersion"], out app) || app < min))
                {
                    status = 3;
                }
                else if (authorization.StartsWith("Bearer ") && m_Tokens.TryGetValue(authorization.Substring(7), out username))
                {
                    answer = m_Api.Run(m_State.Users[username], body.ToArray(), request.Url.GetLeftPart(UriPartial.Authority));
                    status = answer == null ? 2 : 1;
                    SaveState();
                }
            }
            response.AddHeader("X-Status", status.ToString());
            Send(request, response, answer ?? new byte[0], "application/x-msgpack");
        }

        // /icon/<package>/<hash>, /manifests/<package>/<serial>, /assets/<package>/<hash>
        void Download(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var parts = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var drama = parts.Length == 3 ? m_Data.FindPackage(parts[1]) : null;
            byte[] body = null;
            var type = "application/octet-stream";
            if (drama != null && parts[0] == "icon")
            {
                body = File.ReadAllBytes(Path.Combine(m_Data.Dir, "icon.png"));
                type = "image/png";
            }
            else if (drama != null && parts[0] == "manifests")
            {
                var manifest = drama.Manifests.Find(m => m.Serial.ToString() == parts[2]);
                body = manifest == null ? null : Encoding.UTF8.GetBytes(manifest.Xml);
                type = "application/xml";
            }
            else if (drama != null && parts[0] == "assets")
            {
                var asset = drama.Manifests.Select(m => m.Assets.GetValueOrDefault(parts[2])).FirstOrDefault(p => p != null);
                var file = asset == null ? null : Path.Combine(m_Data.Dir, "assets", drama.PackageName, asset);
                body = drama.Manifests.Select(m => m.Packs.GetValueOrDefault(parts[2])).FirstOrDefault(p => p != null)
                    ?? (file != null && File.Exists(file) ? File.ReadAllBytes(file) : null);
            }
            if (body == null)
            {
                response.StatusCode = 404;
                return;
            }
            response.AddHeader("x-amz-meta-customhash", GameData.Md5(body));
            Send(request, response, body, type);
        }
    }
}
