// Game server stand-in: API ids of the account and the master data (login, status, languages, top page, search, refill, topics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Api
    {
        // 050001
        object Status()
        {
            var u = m_User;
            return new
            {
                point = u.Point, ticket = u.Ticket, ruby = u.Ruby, lang = u.Lang,
                free_ticket_time_stamp = u.FreeTicketTimeStamp, email = "", identifier = u.Identifier,
            };
        }

        object DramaMap(Drama d)
        {
            return new
            {
                drama_id = d.DramaId, version = d.Version, serial = d.Serial, title = d.Title, package_name = d.PackageName,
                comment = d.Comment, desc = d.Desc, drama_type_id = d.DramaTypeId,
                episode_list = d.Episodes.Select(e => new
                {
                    drama_id = d.DramaId, episode_id = e.EpisodeId, key = e.Key, title = e.Title, desc = e.Desc,
                    story_id = e.StoryId, episode_type = e.EpisodeType, chapter_num = e.Chapters.Count,
                }).ToList(),
                manifest_list = d.Manifests.Where(m => m.Serial == d.Serial).Select(m => ManifestMap(d, m)).ToList(),
            };
        }

        object ManifestMap(Drama d, Manifest m)
        {
            return new
            {
                drama_id = d.DramaId, serial = m.Serial, version = m.Version, hash = m.Hash, key = m.Key,
                url = m_Base + "/manifests/" + d.PackageName + "/" + m.Serial,
            };
        }

        // 010001: the daily login bonus; recommendations (they open the tutorial) only when the rules say so, and
        // then only before any story progress
        Func<object> Login()
        {
            int ticket = 0, ruby = 0;
            var today = DateTimeOffset.FromUnixTimeSeconds(m_Now).ToString("yyyy-MM-dd");
            if (m_User.LastBonusDay != today)
            {
                m_User.LastBonusDay = today;
                ticket = m_Data.Rules.LoginBonusTicket;
                ruby = m_Data.Rules.LoginBonusRuby;
                m_User.Ticket += ticket;
                m_User.Ruby += ruby;
            }
            var recommend = m_Data.Rules.Recommend && m_User.Saves.Count == 0 && m_User.Completed.Count == 0 ? m_Data.Top.Recommend : new List<Recommend>();
            return () => new
            {
                drama_list = recommend.Select(x => new { title = x.Title, dmd = DramaMap(FindDrama(x.DramaId)) }).ToList(),
                bonus = new { ticket, ruby },
            };
        }

        // 020004: the groups and the dramas their banners show; the app asks for any other drama with 020001
        Func<object> TopList()
        {
            return () => new
            {
                drama_group = m_Data.Top.Groups.Select(g => new
                {
                    name = g.Name, type = g.Type,
                    banner_list = g.Banners.Select(b => new { dr = b.Dr, ep = b.Ep, thumb = b.Thumb }).ToList(),
                }).ToList(),
                dmd_list = m_Data.Dramas.Where(d => m_Data.Top.Groups.Any(g => g.Banners.Any(b => b.Dr == d.DramaId))).Select(DramaMap).ToList(),
            };
        }

        // 070001
        object Languages()
        {
            return m_Data.Languages.Select(l => new { id = l.Id, title = l.Title, version = l.Version }).ToList();
        }

        Language FindLanguage(Dictionary<object, object> r)
        {
            var id = Int(r, "language_id");
            return m_Data.Languages.Find(l => l.Id == id) ?? throw Refuse("no language " + id);
        }

        // 070002
        Func<object> I18n(Dictionary<object, object> r)
        {
            var l = FindLanguage(r);
            return () => new { language_id = l.Id, version = l.Version, i18n = l.I18n.Select(p => new[] { p.Key, p.Value }).ToList() };
        }

        // 050007
        Func<object> SelectLanguage(Dictionary<object, object> r)
        {
            m_User.Lang = FindLanguage(r).Id;
            return Ack;
        }

        // 020001
        Func<object> ProductPage(Dictionary<object, object> r)
        {
            var d = FindDrama(Int(r, "drama_id"));
            return () => DramaMap(d);
        }

        // 020005: dramas whose title holds every word of the keyword, ignoring case; the list sits in a one-element array
        Func<object> Search(Dictionary<object, object> r)
        {
            var words = Str(r, "keyword").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var found = m_Data.Dramas.Where(d => words.Length > 0 && words.All(w => d.Title.Contains(w, StringComparison.OrdinalIgnoreCase)));
            return () => new object[]
            {
                found.Select(d => new { drama_id = d.DramaId, title = d.Title, comment = d.Comment, new_flg = d.NewFlg, package_name = d.PackageName }).ToList(),
            };
        }

        // 050011
        Func<object> Refill()
        {
            var refilled = m_User.ClaimRefill(m_Data.Rules, m_Now);
            return () => refilled;
        }

        // 090001
        Func<object> Subscribe(Dictionary<object, object> r)
        {
            var key = Str(r, "key");
            Str(r, "token");
            if (Bool(r, "regist"))
            {
                m_User.Topics.Add(key);
            }
            else
            {
                m_User.Topics.Remove(key);
            }
            return Ack;
        }
    }
}
