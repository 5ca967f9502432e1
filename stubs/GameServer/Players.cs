// Stands in for the game server's player store: a plain state per player kept in memory (coins,
// level and xp, bonus claim times, inbox, gifts), and the sessions the login hands out.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class InboxItem
    {
        public int Id;
        public long Pay;
        public string Cat;
        public string Sub;
        public string Content;
        public long Due;
        // A mystery prize kept in the inbox: its machine, deal product and title.
        public int SlotId;
        public string ProductId = string.Empty;
        public string Title;
    }

    public class MysteryPrize
    {
        public int SlotId;
        public string Type;
        public string ProductId = string.Empty;
        public long Due;
        // A booster or multiplier used at once: it runs until Due.
        public bool Used;
    }

    public class Ticket
    {
        public long Id;
        public long Time;
        public string Date;
        public string Body;
        // The support desk's answer, and whether the reply URL has handed it to the player.
        public string Reply;
        public long ReplyTime;
        public bool Delivered;
    }

    /// <summary>The bingo event: the stage (1 to 5), its board (25 numbers, 0 in the free
    /// centre), the balls drawn on it and the draws left.</summary>
    public class BingoState
    {
        public int Stage = 1;
        public List<int> Matrix;
        public List<int> Numbers = new List<int>();
        public int LeftDraws = 5;
        public bool Cleared;
    }

    public class PlayerState
    {
        public string Id;
        public bool Guest;
        public string FirstName = "GUEST";
        public string LastName = string.Empty;
        public long Coin;
        public int Level = 1;
        public long Xp;
        public long Created;
        public long LastLogin;
        public long PrevLogin;
        public int LastPlayed;

        // Timely bonus: the time of the last claim and the index (1 to 5) of the next one.
        public long TimeBonusLast;
        public int TimeBonusIndex = 1;

        // Daily spin and daily stamp: the day (unix time / 86400) of the last claim and the
        // streak of days in a row.
        public long DailySpinDay = -1;
        public int DailySpinDays;
        public long DailyStampDay = -1;
        public int DailyStampDays;

        public List<InboxItem> Inbox = new List<InboxItem>();
        public int NextInboxId = 1;

        // Friend id to unix time.
        public Dictionary<string, long> GiftsSent = new Dictionary<string, long>();
        public Dictionary<string, long> GiftsReceived = new Dictionary<string, long>();
        public Dictionary<string, long> HeartsReceived = new Dictionary<string, long>();
        public Dictionary<string, long> InvitesSent = new Dictionary<string, long>();
        // Friends whose gift this player collected: a gift sent back to them is a heart gift.
        public Dictionary<string, long> GiftsCollected = new Dictionary<string, long>();
        public long Hearts;

        // Mystery machines whose prize was claimed (opened), the prizes not yet used or sent to
        // the inbox, and the ends of the boosts used.
        public HashSet<int> MysteryOpened = new HashSet<int>();
        public List<MysteryPrize> MysteryPrizes = new List<MysteryPrize>();
        public long XpBoostUntil;
        public long MultiplierUntil;
        // The vault's coins (CVaultLayer): it opens with a starting amount and fills from spins.
        public long Vault = Api.VaultStart;
        // Bought before (no first-purchase pack offered).
        public bool Paid;
        // The collect multiplier of the top bar (1 to 20; the time bonus sends it).
        public double Multiplier = 1;
        // The push setting the client sends with each user update.
        public bool PushOn = true;

        public bool RateUsClaimed;
        public List<Ticket> Tickets = new List<Ticket>();
        public BingoState Bingo = new BingoState();
        public HashSet<string> Rewards = new HashSet<string>();
        public HashSet<string> Clicks = new HashSet<string>();

        public static long NeedXp(int level)
        {
            return 500L + 500L * level;
        }

        public static long LevelReward(int level)
        {
            return 5000L * level;
        }

        /// <summary>
        /// Adds xp and raises the level as often as the xp covers it; each level reached pays its
        /// reward. Returns the number of levels gained.
        /// </summary>
        public int AddXp(long xp)
        {
            int gained = 0;
            Xp += xp;
            while (Xp >= NeedXp(Level))
            {
                Xp -= NeedXp(Level);
                Level++;
                Coin += LevelReward(Level);
                gained++;
            }
            return gained;
        }
    }

    public class Session
    {
        public string SessId;
        public string PlayerId;
        public string SessKey;
        public string DataKey;
    }

    public class Players
    {
        public const long StartCoin = 50000;

        readonly Dictionary<string, PlayerState> _players = new Dictionary<string, PlayerState>();
        readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        // A guest who has never logged in sends the user id "0"; the session id it keeps in its
        // prefs then finds its guest account again.
        readonly Dictionary<string, string> _guestBySessId = new Dictionary<string, string>();
        long _nextGuest = 9000000000000000001;
        // Gifts sent to Facebook friends who have not played here yet, by the friend's id; the
        // friend's account takes them when it is made.
        readonly Dictionary<string, PlayerState> _waiting = new Dictionary<string, PlayerState>();

        public PlayerState Get(string id)
        {
            PlayerState p;
            if (id != null && _players.TryGetValue(id, out p))
            {
                return p;
            }
            return null;
        }

        /// <summary>
        /// The account of a Facebook id, or the gifts waiting for one that has not played yet.
        /// </summary>
        public PlayerState Receiver(string id)
        {
            PlayerState p = Get(id);
            if (p == null && !string.IsNullOrEmpty(id))
            {
                if (!_waiting.TryGetValue(id, out p))
                {
                    p = new PlayerState();
                    p.Id = id;
                    _waiting[id] = p;
                }
            }
            return p;
        }

        void TakeWaiting(PlayerState p)
        {
            PlayerState w;
            if (_waiting.TryGetValue(p.Id, out w))
            {
                _waiting.Remove(p.Id);
                foreach (KeyValuePair<string, long> kv in w.GiftsReceived)
                {
                    p.GiftsReceived[kv.Key] = kv.Value;
                }
                foreach (KeyValuePair<string, long> kv in w.HeartsReceived)
                {
                    p.HeartsReceived[kv.Key] = kv.Value;
                }
            }
        }

        public Session GetSession(string sessId)
        {
            Session s;
            if (sessId != null && _sessions.TryGetValue(sessId, out s))
            {
                return s;
            }
            return null;
        }

        /// <summary>
        /// Finds or makes the account a login names: a guest by its id or its session id, a
        /// Facebook user by its id.
        /// </summary>
        public PlayerState FindOrCreate(string userId, bool guest, string sessId, long now, out bool created)
        {
            created = false;
            PlayerState p = null;
            if (guest)
            {
                string known;
                if (!string.IsNullOrEmpty(userId) && userId != "0")
                {
                    p = Get(userId);
                }
                if (p == null && sessId != null && _guestBySessId.TryGetValue(sessId, out known))
                {
                    p = Get(known);
                }
                if (p == null)
                {
                    p = NewPlayer((_nextGuest++).ToString(), true, now);
                    created = true;
                }
                if (sessId != null)
                {
                    _guestBySessId[sessId] = p.Id;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(userId) || userId == "0")
                {
                    userId = (_nextGuest++).ToString();
                }
                p = Get(userId);
                if (p == null)
                {
                    p = NewPlayer(userId, false, now);
                    created = true;
                }
            }
            return p;
        }

        PlayerState NewPlayer(string id, bool guest, long now)
        {
            PlayerState p = new PlayerState();
            p.Id = id;
            p.Guest = guest;
            p.Coin = StartCoin;
            // GAME_SERVER_LEVEL: the level a new player starts at (tests of machines that open later).
            int level;
            p.Level = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_LEVEL"), out level) ? level : 1;
            // GAME_SERVER_VAULT: a new player's vault coins; GAME_SERVER_PAID=1: a new player has bought before.
            long vault;
            p.Vault = long.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_VAULT"), out vault) ? vault : Api.VaultStart;
            p.Paid = Environment.GetEnvironmentVariable("GAME_SERVER_PAID") == "1";
            p.Created = now;
            p.Inbox.Add(new InboxItem
            {
                Id = p.NextInboxId++,
                Pay = 10000,
                Cat = "freecoin",
                Sub = "welcome",
                Content = "Welcome to the casino! Here are some coins to start with.",
                Due = now + 7 * 86400
            });
            _players[id] = p;
            TakeWaiting(p);
            return p;
        }

        public Session OpenSession(string sessId, PlayerState p, Random random)
        {
            Session s = new Session();
            s.SessId = sessId;
            s.PlayerId = p.Id;
            s.SessKey = Crypto.RandomHex(random, 16);
            s.DataKey = Crypto.RandomHex(random, 16);
            _sessions[sessId ?? string.Empty] = s;
            return s;
        }

        /// <summary>
        /// A guest signs in with Facebook: the guest's account becomes the Facebook account,
        /// unless that one already exists (then the Facebook account is kept as it is).
        /// </summary>
        public PlayerState Merge(PlayerState guest, string facebookId)
        {
            PlayerState existing = Get(facebookId);
            if (existing != null || guest == null || string.IsNullOrEmpty(facebookId))
            {
                return existing;
            }
            string oldId = guest.Id;
            _players.Remove(oldId);
            guest.Id = facebookId;
            guest.Guest = false;
            _players[facebookId] = guest;
            TakeWaiting(guest);
            foreach (Session s in _sessions.Values)
            {
                if (s.PlayerId == oldId)
                {
                    s.PlayerId = facebookId;
                }
            }
            return guest;
        }

        public IEnumerable<PlayerState> All()
        {
            return _players.Values;
        }
    }
}
