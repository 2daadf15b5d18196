// Game server stand-in: API ids of the story (chapter open/restart/end, schedule, saves, nicknames, drama resources).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Api
    {
        string Stamp()
        {
            return DateTimeOffset.FromUnixTimeSeconds(m_Now).ToString("yyyy-MM-dd HH:mm:ss");
        }

        Save FindSave(Episode e, int slot)
        {
            return m_User.FindSave(e.Drama.DramaId, e.EpisodeId, slot);
        }

        // 050008: starting an episode is free and begins at chapter 1; asking for the current chapter changes nothing;
        // the next chapter costs a ticket, and before its unlock time also its read-ahead rubies.
        Func<object> Open(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var chapterId = Int(r, "chapter_id");
            var chapter = FindChapter(e, chapterId);
            var slot = Int(r, "save_slot");
            var save = FindSave(e, slot);
            if (save == null)
            {
                save = new Save
                {
                    DramaId = e.Drama.DramaId, EpisodeId = e.EpisodeId, SaveSlot = slot, StoryId = e.StoryId, LanguageId = m_User.Lang,
                    ChapterId = 1, CommandId = 1, Serial = e.Drama.Serial, Version = e.Drama.Version,
                };
                m_User.Saves.Add(save);
            }
            else if (chapterId == save.ChapterId + 1)
            {
                if (m_Now < chapter.UnlockAt)
                {
                    if (chapter.Ruby == 0)
                    {
                        throw Refuse("chapter " + chapterId + " is not unlocked yet");
                    }
                    m_User.Pay(2, chapter.Ruby);
                }
                m_User.Pay(3, 1);
                save.ChapterId = chapterId;
                save.CommandId = 1;
                save.Restart = false;
            }
            else if (chapterId > save.ChapterId)
            {
                throw Refuse("chapter " + chapterId + " skips a chapter");
            }
            save.LastPlayedAt = Stamp();
            return Ack;
        }

        // 040002: whether that chapter is open now; if not, its read-ahead price and unlock time
        Func<object> Schedule(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var chapterId = Int(r, "chapter_id");
            if (chapterId < 1 || chapterId > e.Chapters.Count || e.Chapters[chapterId - 1].UnlockAt <= m_Now)
            {
                return () => new { available = true, ruby = 0, day = 0, next_ts = 0 };
            }
            var chapter = e.Chapters[chapterId - 1];
            return () => new { available = false, ruby = chapter.Ruby, day = (int)((chapter.UnlockAt - m_Now + 86399) / 86400), next_ts = chapter.UnlockAt };
        }

        // a save answers command_id 0 once after a restart, then 1 again
        object SaveMap(Save s)
        {
            var commandId = s.Restart ? 0 : s.CommandId;
            if (s.Restart)
            {
                s.Restart = false;
                s.CommandId = 1;
            }
            return new
            {
                drama_id = s.DramaId, episode_id = s.EpisodeId, story_id = s.StoryId, language_id = s.LanguageId, chapter_id = s.ChapterId,
                command_id = commandId, save_slot = s.SaveSlot, point = s.Finished >= s.ChapterId ? s.ChapterId : s.ChapterId - 1,
                last_played_at = s.LastPlayedAt, serial = s.Serial, version = s.Version,
            };
        }

        // 050005
        Func<object> Saves(Dictionary<object, object> r)
        {
            var dramaId = FindDrama(Int(r, "drama_id")).DramaId;
            var episodeId = IntOr(r, "episode_id", 0);
            return () => m_User.Saves.Where(s => s.DramaId == dramaId && (episodeId == 0 || s.EpisodeId == episodeId)).Select(SaveMap).ToList();
        }

        // 050014: only a nickname the app has sent, so an unsent one on the device is not cleared
        Func<object> DramaSaves(Dictionary<object, object> r)
        {
            var d = FindDrama(Int(r, "drama_id"));
            return () => m_User.Nicknames.Where(p => p.Key == d.DramaId)
                .Select(p => new { drama_id = p.Key, nickname = p.Value, version = d.Version }).ToList();
        }

        // 050009: replay the current chapter; a ticket unless it is chapter 1
        Func<object> Restart(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var chapterId = Int(r, "chapter_id");
            var save = FindSave(e, Int(r, "save_slot"));
            if (save == null || save.ChapterId != chapterId)
            {
                throw Refuse("chapter " + chapterId + " is not the one in play");
            }
            if (chapterId > 1)
            {
                m_User.Pay(3, 1);
            }
            save.Restart = true;
            save.CommandId = 1;
            save.LastPlayedAt = Stamp();
            return Ack;
        }

        // 050017: the first completion of a chapter gives points and the chapter's bonus rubies (never tickets)
        Func<object> StoryEnd(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var chapterId = Int(r, "chapter_id");
            var save = FindSave(e, 1);
            if (save == null || save.ChapterId != chapterId)
            {
                throw Refuse("chapter " + chapterId + " is not the one in play");
            }
            save.Finished = Math.Max(save.Finished, chapterId);
            var ruby = 0;
            if (m_User.Completed.Add(e.Drama.DramaId + "/" + e.EpisodeId + "/" + chapterId))
            {
                ruby = e.Chapters[chapterId - 1].BonusRuby;
                m_User.Ruby += ruby;
                m_User.Point += m_Data.Rules.ChapterPoint;
            }
            return () => new { bonus = new { ticket = 0, ruby } };
        }

        // 050004: progress inside the chapter in play
        Func<object> Upload(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var save = FindSave(e, Int(r, "save_slot"));
            Int(r, "story_id");
            Int(r, "point");
            if (save == null || save.ChapterId != Int(r, "chapter_id"))
            {
                throw Refuse("the save is not in that chapter");
            }
            save.CommandId = Math.Max(1, Int(r, "command_id"));
            save.Data = Str(r, "data");
            save.LastPlayedAt = Stamp();
            return Ack;
        }

        // 050015
        Func<object> Nickname(Dictionary<object, object> r)
        {
            m_User.Nicknames[FindDrama(Int(r, "drama_id")).DramaId] = Str(r, "nickname");
            return Ack;
        }

        // 050006
        Func<object> Reset(Dictionary<object, object> r)
        {
            var e = FindEpisode(r);
            var slot = Int(r, "save_slot");
            m_User.Saves.RemoveAll(s => s.DramaId == e.Drama.DramaId && s.EpisodeId == e.EpisodeId && s.SaveSlot == slot);
            return Ack;
        }

        // 020007
        Func<object> ArchivedManifest(Dictionary<object, object> r)
        {
            var d = FindDrama(Int(r, "drama_id"));
            var serial = Int(r, "serial");
            var m = d.Manifests.Find(x => x.Serial == serial) ?? throw Refuse("no manifest " + serial);
            return () => new[] { ManifestMap(d, m) };
        }

        // 020002: one [url, path, hash, key] per asked hash
        Func<object> Resources(Dictionary<object, object> r)
        {
            var d = FindDrama(Int(r, "drama_id"));
            if (Str(r, "package_name") != d.PackageName)
            {
                throw Refuse("package_name is not the drama's");
            }
            var list = new List<string[]>();
            foreach (var item in (object[])Arg(r, "hash_list"))
            {
                var hash = item as string ?? throw Refuse("hash_list holds a non-string");
                var path = d.Manifests.Select(m => m.Assets.GetValueOrDefault(hash)).FirstOrDefault(p => p != null) ?? throw Refuse("no asset " + hash);
                list.Add(new[] { m_Base + "/assets/" + d.PackageName + "/" + hash, path, hash, "" });
            }
            return () => list;
        }
    }
}
