// Game server stand-in: one user's state (balances, language, saves, nicknames...), and the whole server state.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameServer
{
    public class Save
    {
        public int DramaId, EpisodeId, SaveSlot, StoryId, LanguageId, ChapterId, CommandId, Serial;
        public int Finished;            // highest chapter of this save whose end was reported
        public bool Restart;            // the next 050005 answers command_id 0 once (restart from the chapter start)
        public string Version = "", LastPlayedAt = "", Data = "";
    }

    // what the state file holds
    public class State
    {
        public Dictionary<string, User> Users = new Dictionary<string, User>();    // by username
        public HashSet<string> Transactions = new HashSet<string>();             // store transaction ids already granted
    }

    public class User
    {
        public string Identifier, Username, Password;
        public int Point, Ticket, Ruby, Lang;
        public long FreeTicketTimeStamp;    // next free ticket (Unix s), 0: none pending
        public string LastBonusDay = "";
        public List<Save> Saves = new List<Save>();
        public Dictionary<int, string> Nicknames = new Dictionary<int, string>();
        public HashSet<string> Completed = new HashSet<string>();   // "drama/episode/chapter" ever finished
        public HashSet<string> Topics = new HashSet<string>();

        public User Clone()
        {
            return JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(this));
        }

        public Save FindSave(int dramaId, int episodeId, int slot)
        {
            return Saves.Find(s => s.DramaId == dramaId && s.EpisodeId == episodeId && s.SaveSlot == slot);
        }

        // asset group ids: 1 points, 2 rubies, 3 tickets
        public ref int Balance(int group)
        {
            switch (group)
            {
                case 1: return ref Point;
                case 2: return ref Ruby;
                case 3: return ref Ticket;
            }
            throw new InvalidOperationException("unknown asset group " + group);
        }

        public void Pay(int group, int num)
        {
            ref int balance = ref Balance(group);
            if (num < 0 || balance < num)
            {
                throw new InvalidOperationException("not enough of asset group " + group);
            }
            balance -= num;
        }

        // Free tickets: below the cap a refill is always pending; at or above it none is.
        public void SettleRefill(Rules rules, long now)
        {
            if (Ticket >= rules.FreeTicketMax)
            {
                FreeTicketTimeStamp = 0;
            }
            else if (FreeTicketTimeStamp == 0)
            {
                FreeTicketTimeStamp = now + rules.FreeTicketInterval;
            }
        }

        // 050011: one ticket per elapsed interval, up to the cap; false while the refill is not due.
        public bool ClaimRefill(Rules rules, long now)
        {
            if (FreeTicketTimeStamp == 0 || now < FreeTicketTimeStamp)
            {
                return false;
            }
            long due = 1 + (now - FreeTicketTimeStamp) / rules.FreeTicketInterval;
            Ticket = (int)Math.Max(Ticket, Math.Min(rules.FreeTicketMax, Ticket + due));
            FreeTicketTimeStamp = Ticket < rules.FreeTicketMax ? FreeTicketTimeStamp + due * rules.FreeTicketInterval : 0;
            return true;
        }
    }
}
