// Stands in for the game server's API: every request that src/ sends (src/CWebProtocol.cs,
// src/CLoginManager.cs, src/CProtocolManager.cs), answered in the shape its reader expects
// (src/CWebProtocolParser.cs, LoginAuth, ConfigData, the bonus, gift, inbox, store, mystery and
// event data classes, the layers). State is the plain per-player state of Players.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ApiRequest
    {
        public string Path;
        public string Proto;
        public JsonObject Body;
        public string SessId;
        public Session Session;
        public PlayerState Player;
        public long Now;
    }

    public partial class Api
    {
        public const int AppId = 7;
        public const int TimeBonusEvery = 900;
        public const long TimeBonusBase = 2000;
        public const int GiftLimit = 50;
        public const int InviteLimit = 50;
        public const long GiftCoin = 1000;
        public const long HeartCoin = 5000;
        public const long InviteCoin = 2000;
        public const long RateUsBonus = 5000;
        public const long AppLinkBonus = 5000;
        public const long VaultStart = 100000;
        public const long VaultMax = 5000000;

        static readonly int[] FreeWheel = { 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7500, 10000, 12500, 15000, 20000, 50000 };
        static readonly int[] PurchaseWheel = { 10000, 15000, 20000, 25000, 30000, 40000, 50000, 60000, 75000, 100000, 125000, 150000, 200000, 500000 };
        static readonly int[] StampDays = { 2000, 50000, 5000, 50000, 10000 };
        static readonly int[] StampBoxes = { 500, 1000, 1500, 2000, 3000, 5000, 6000, 7000, 7500, 10000, 15000, 20000, 30000, 50000 };

        readonly Settings _settings;
        readonly MachineTable _machines;
        readonly Random _random;
        public readonly Players Players = new Players();

        public Api(Settings settings, MachineTable machines, Random random)
        {
            _settings = settings;
            _machines = machines;
            _random = random;
        }

        // ------------------------------------------------------------------ helpers

        static string Str(JsonObject o, string key)
        {
            JsonNode n = o != null ? o[key] : null;
            if (n == null)
            {
                return string.Empty;
            }
            return n.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)n : n.ToJsonString();
        }

        static long Num(JsonObject o, string key)
        {
            JsonNode n = o != null ? o[key] : null;
            if (n == null)
            {
                return 0;
            }
            long v;
            if (n.GetValueKind() == System.Text.Json.JsonValueKind.Number)
            {
                return (long)n.GetValue<double>();
            }
            return long.TryParse(Str(o, key), out v) ? v : 0;
        }

        static List<string> StrList(JsonObject o, string key)
        {
            List<string> list = new List<string>();
            JsonArray a = o != null ? o[key] as JsonArray : null;
            if (a != null)
            {
                foreach (JsonNode n in a)
                {
                    if (n != null)
                    {
                        list.Add(n.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)n : n.ToJsonString());
                    }
                }
            }
            return list;
        }

        static long Day(long time)
        {
            return time / 86400;
        }

        JsonObject Envelope(ApiRequest req, string proto)
        {
            JsonObject o = new JsonObject();
            o["is_valid"] = "ok";
            o["proto"] = proto;
            o["userid"] = req.Player != null ? req.Player.Id : Str(req.Body, "userid");
            o["appid"] = AppId.ToString();
            o["ts"] = req.Now;
            return o;
        }

        public static JsonObject Fail(string proto, string state)
        {
            JsonObject o = new JsonObject();
            o["is_valid"] = "fail";
            o["proto"] = proto;
            o["state"] = state;
            return o;
        }

        JsonObject LevelInfo(PlayerState p)
        {
            JsonObject o = new JsonObject();
            o["xp"] = p.Xp;
            o["level"] = p.Level;
            o["loginxp"] = 0;
            // LoginAuth parses these two from strings.
            o["next_xp"] = PlayerState.NeedXp(p.Level).ToString(CultureInfo.InvariantCulture);
            o["next_reward"] = PlayerState.LevelReward(p.Level + 1).ToString(CultureInfo.InvariantCulture);
            return o;
        }

        // ------------------------------------------------------------------ entry points

        /// <summary>
        /// /initstub.php: the configuration (ConfigData), under "grant", with the app and CDN
        /// bases and the support URLs pointing at this server. The reply is encrypted with "".
        /// </summary>
        public JsonObject InitStub(long now)
        {
            string baseUrl = _settings.BaseUrl;
            JsonObject voc = new JsonObject();
            voc["submit"] = Uri.EscapeDataString(baseUrl + "/support/ttl_submit.php");
            voc["check"] = Uri.EscapeDataString(baseUrl + "/support/ttl_check.php");
            JsonObject grant = new JsonObject();
            grant["appid"] = AppId;
            grant["env"] = "standin";
            grant["appbase"] = baseUrl;
            grant["cdnbase"] = baseUrl;
            grant["webgl"] = string.Empty;
            grant["qa_matched"] = "N";
            grant["voc"] = voc;
            JsonObject o = new JsonObject();
            o["is_valid"] = "ok";
            o["proto"] = "initstub";
            o["ts"] = now;
            o["grant"] = grant;
            return o;
        }

        /// <summary>
        /// /login/login.php (LoginAuth): opens a session whose keys encrypt and sign the
        /// player's later requests. The maintenance and update modes answer here.
        /// </summary>
        public JsonObject Login(ApiRequest req)
        {
            bool guest = Num(req.Body, "guest") == 1;
            bool created;
            PlayerState p = Players.FindOrCreate(Str(req.Body, "userid"), guest, req.SessId, req.Now, out created);
            req.Player = p;
            JsonObject o = Envelope(req, "login");

            if (_settings.Mode == "maintenance")
            {
                o["state"] = "maintenance";
                return o;
            }

            if (!guest)
            {
                string fname = Str(req.Body, "fname");
                if (fname.Length > 0)
                {
                    p.FirstName = fname;
                    p.LastName = Str(req.Body, "lname");
                }
            }

            Session s = Players.OpenSession(req.SessId, p, _random);
            req.Session = s;

            // Welcome back: two days or more away pays 5,000 a day, up to a week. The balance
            // sent already includes it (CWelcomeBackLayer).
            long bonus = 0;
            int days = 0;
            int hours = 0;
            if (p.LastLogin > 0 && req.Now - p.LastLogin >= 2 * 86400)
            {
                long away = req.Now - p.LastLogin;
                days = (int)(away / 86400);
                hours = (int)(away % 86400 / 3600);
                bonus = 5000L * Math.Min(days, 7);
                p.Coin += bonus;
            }

            // An app link reward (reward_cat/reward_key) pays once per key.
            long reward = ClaimAppLink(p, Str(req.Body, "reward_key"));

            p.PrevLogin = p.LastLogin;
            p.LastLogin = req.Now;

            o["sesskey"] = s.SessKey;
            o["datakey"] = s.DataKey;
            o["level_info"] = LevelInfo(p);
            o["coin"] = p.Coin;
            o["welcomeback_bonus"] = bonus;
            o["welcomeback_days"] = days;
            o["welcomeback_hours"] = hours;
            o["opentoall"] = "N";
            o["state"] = "ok";
            o["keepslots"] = 10;
            o["last_login"] = p.PrevLogin;
            o["nru"] = created ? 1 : 0;
            o["reward_bonus"] = reward;
            o["payment_start"] = 0;
            // The SALE popup (GAME_SERVER_POPUPS) announces a 2x coin sale, which runs through the
            // popup's window (the client checks it against its own clock).
            o["sale_category"] = Sale() ? "2x" : "1x";
            if (Sale())
            {
                long clock = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                o["sale_from"] = clock - 86400;
                o["sale_to"] = clock + 30 * 86400;
                o["sale_title"] = "2X COINS";
            }
            o["vcache"] = 1;
            if (_settings.Mode == "update")
            {
                // CLoginManager: updateforce "yes" for this device's store id (Android = 2).
                o["appversion"] = "9.9.9";
                o["updateforce"] = "yes";
                o["updatestoreid"] = 2;
            }
            else
            {
                o["appversion"] = "1.3.4";
                o["updateforce"] = "no";
                o["updatestoreid"] = 2;
            }
            return o;
        }

        long ClaimAppLink(PlayerState p, string key)
        {
            if (string.IsNullOrEmpty(key) || p.Rewards.Contains(key))
            {
                return 0;
            }
            p.Rewards.Add(key);
            p.Coin += AppLinkBonus;
            return AppLinkBonus;
        }

        /// <summary>
        /// Every request after the login: picked by its proto, or by its path when the proto is
        /// unknown.
        /// </summary>
        public JsonObject Handle(ApiRequest req)
        {
            if (req.Path.StartsWith("/slot/") && HandleSlot(req) is JsonObject slot) return SpinVault(req, slot);
            switch (req.Proto)
            {
                case "api": return RequestAll(req);
                case "user_core": return UserCore(req, true);
                case "list": return Envelope(req, "list");
                case "update": return Update(req);
                case "user_inbox": return UserInbox(req);
                case "payment_payout": return StoreItems(req, true);
                case "daily_bonus2": return DailySpin(req, Str(req.Body, "kind"), true);
                case "daily_stamp": return DailyStamp(req, Str(req.Body, "kind"), true);
                case "time_bonus": return TimeBonus(req, Str(req.Body, "kind"), true);
                case "rate_us": return RateUs(req);
                case "gift_sent": return GiftSent(req);
                case "gift_recv": return GiftRecv(req, true);
                case "gift_claim": return GiftClaim(req, false);
                case "gift_heart": return GiftClaim(req, true);
                case "invite_list": return InviteList(req, true);
                case "invite_claim": return InviteClaim(req);
                case "buddy_info": return BuddyInfo(req);
                case "clicker": return Clicker(req);
                case "ttl_request": return TtlRequest(req);
                case "ttl_reply": return TtlReply(req, true);
                case "reward": return Reward(req);
                case "mystery": return Mystery(req);
                case "bingo": return Bingo(req);
                case "vault": return Vault(req);
                case "luckyballbonus": return PausedEvent(req, "luckyballbonus");
                case "vip_info": return VipInfo(req);
                case "vip_grade": return VipInfo(req);
                case "payment_check":
                case "facebook_check": return PaymentCheck(req);
                case "payment_wheel": return PaymentWheel(req);
                case "gift_lucky": return PaymentGiftLucky(req);
                case "user_merge": return UserMerge(req);
                case "giveup":
                case "stub":
                case "tracker":
                case "footprint":
                case "aibei_payorder":
                    return Envelope(req, req.Proto);
            }
            if (req.Path.EndsWith("/vip_claim.php"))
            {
                return VipClaim(req);
            }
            return null;
        }

        // ------------------------------------------------------------------ /api.php

        /// <summary>
        /// The bulk request: one entry per command, each in its parser's shape
        /// (CProtocolManager.okRequestAPICallback). user_inbox is an array here.
        /// </summary>
        JsonObject RequestAll(ApiRequest req)
        {
            JsonObject o = Envelope(req, "api");
            JsonObject lastplayed = req.Body["lastplayed"] as JsonObject;
            if (lastplayed != null)
            {
                req.Player.LastPlayed = (int)Num(lastplayed, "slotid");
            }
            foreach (string cmd in StrList(req.Body, "cmds"))
            {
                switch (cmd)
                {
                    case "user_core": o[cmd] = UserCore(req, false); break;
                    case "lobby_stage": o[cmd] = LobbyStage(req); break;
                    case "time_bonus": o[cmd] = TimeBonus(req, "query", false); break;
                    case "daily_bonus2": o[cmd] = DailySpin(req, "query", false); break;
                    case "daily_stamp": o[cmd] = DailyStamp(req, "query", false); break;
                    case "spin_data": o[cmd] = new JsonObject(); break;
                    case "user_inbox": o[cmd] = InboxArray(req.Player, req.Now); break;
                    case "gift_recv": o[cmd] = GiftRecv(req, false); break;
                    case "invite_list": o[cmd] = InviteList(req, false); break;
                    case "payment_payout": o[cmd] = StoreItems(req, false); break;
                    case "ttl_reply": o[cmd] = TtlReply(req, false); break;
                    case "popups": o[cmd] = Popups(req); break;
                    case "slot_runtime": o[cmd] = SlotRuntime(); break;
                    case "slot_list": o[cmd] = new JsonObject(); break;
                }
            }
            return o;
        }

        JsonObject Part(ApiRequest req, string proto, bool envelope)
        {
            if (envelope)
            {
                return Envelope(req, proto);
            }
            JsonObject o = new JsonObject();
            o["proto"] = proto;
            return o;
        }

        JsonObject UserCore(ApiRequest req, bool envelope)
        {
            PlayerState p = req.Player;
            JsonObject o = Part(req, "user_core", envelope);
            o["coin"] = p.Coin;
            o["level_info"] = LevelInfo(p);
            o["last_login"] = p.PrevLogin;
            return o;
        }

        JsonObject UserMerge(ApiRequest req)
        {
            PlayerState guest = Players.Get(Str(req.Body, "userid")) ?? req.Player;
            string fbid = Str(req.Body, "facebook_id");
            PlayerState merged = Players.Merge(guest, fbid);
            JsonObject o = Envelope(req, "user_merge");
            o["state"] = merged == guest ? "merged" : "exists";
            o["facebook_id"] = fbid;
            return o;
        }

        JsonObject Update(ApiRequest req)
        {
            PlayerState p = req.Player;
            if (!p.Guest)
            {
                string fname = Str(req.Body, "fname");
                if (fname.Length > 0)
                {
                    p.FirstName = fname;
                    p.LastName = Str(req.Body, "lname");
                }
            }
            if (req.Body["push_onoff"] != null)
            {
                p.PushOn = Num(req.Body, "push_onoff") == 1;
            }
            JsonObject o = Envelope(req, "update");
            o["state"] = "ok";
            return o;
        }

        /// <summary>
        /// The lobby layout (CWebProtocolParser.ParseLobbyStage): landing page events and the
        /// featured and new machines, then pages of four machines; the machines the player's
        /// level reaches are unlocked.
        /// </summary>
        JsonObject LobbyStage(ApiRequest req)
        {
            PlayerState p = req.Player;
            string baseUrl = _settings.BaseUrl;
            List<Machine> machines = _machines.Machines;

            JsonArray events = new JsonArray();
            events.Add(Event(1, baseUrl + "/images/banner/sale.png", "sale"));
            events.Add(Event(2, baseUrl + "/images/banner/fanpage.png", "app_page"));
            events.Add(Event(3, baseUrl + "/images/banner/vip.png", "vip"));
            // The other actions the lobby's banner knows (CLobbyScene.OnButtonBanner).
            events.Add(Event(4, baseUrl + "/images/banner/bingo.png", "bingo"));
            events.Add(Event(5, baseUrl + "/images/banner/mystery.png", "mystery"));
            events.Add(Event(6, baseUrl + "/images/banner/mobile.png", "mobile"));

            JsonObject landing = new JsonObject();
            landing["events"] = events;
            if (machines.Count > 0)
            {
                landing["featured"] = LandingSlot(machines[0], 0, 1);
            }
            if (machines.Count > 1)
            {
                landing["newslot"] = LandingSlot(machines[machines.Count > 4 ? 4 : 1], 0, 2);
            }
            landing["lastplayed"] = p.LastPlayed.ToString(CultureInfo.InvariantCulture);
            JsonArray backgrounds = new JsonArray();
            JsonObject bg = new JsonObject();
            bg["bgid"] = 1;
            bg["updated_at"] = "2018-01-01 00:00:00";
            bg["src"] = baseUrl + "/images/canvas/lobby_bg.jpg";
            backgrounds.Add(bg);
            landing["backgrounds"] = backgrounds;

            // The open-to-all period (SlotOpenToAll): every machine is open from the server's
            // start for the set number of seconds; after it the lobby asks for the stage again.
            bool openToAll = req.Now < _settings.OpenToAllUntil;
            JsonObject period = new JsonObject();
            period["begin"] = TimeStamp(_settings.Started);
            period["expire"] = TimeStamp(_settings.OpenToAllUntil);
            JsonObject opentoall = new JsonObject();
            opentoall["activated"] = openToAll ? "Y" : "N";
            opentoall["period"] = period;

            JsonArray stage = new JsonArray();
            JsonArray page = null;
            JsonObject unlocks = new JsonObject();
            foreach (Machine m in machines)
            {
                if (page == null || page.Count == 4)
                {
                    page = new JsonArray();
                    stage.Add(page);
                }
                JsonObject slot = new JsonObject();
                slot["slotid"] = m.Kind;
                slot["level_limited"] = m.Level;
                slot["shape"] = MysteryMachines().Contains(m) ? "MYSTERY" : _settings.ComingSoon.Contains(m.Bundle) ? "COMING_NORMAL" : "NORMAL";
                page.Add(slot);
                if (m.Level <= p.Level)
                {
                    unlocks[m.Kind.ToString(CultureInfo.InvariantCulture)] = "1";
                }
                else if (openToAll)
                {
                    // "9": opened by the open-to-all period (SetUserUnlockSlotList).
                    unlocks[m.Kind.ToString(CultureInfo.InvariantCulture)] = "9";
                }
            }

            JsonObject o = new JsonObject();
            o["proto"] = "lobby_stage";
            o["landing"] = landing;
            o["pages"] = stage.Count.ToString(CultureInfo.InvariantCulture);
            o["stage"] = stage;
            o["unlocks"] = unlocks;
            o["opentoall"] = opentoall;
            return o;
        }

        static JsonObject TimeStamp(long time)
        {
            JsonObject o = new JsonObject();
            o["formatted"] = DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            o["timestamp"] = time;
            return o;
        }

        static JsonObject Event(int idx, string url, string action)
        {
            JsonObject e = new JsonObject();
            e["idx"] = idx;
            e["cdn_url"] = url;
            e["action_redirect"] = action;
            return e;
        }

        static JsonObject LandingSlot(Machine m, int page, int order)
        {
            JsonObject o = new JsonObject();
            o["slotid"] = m.Kind;
            o["level_limited"] = m.Level;
            o["shape"] = "NORMAL";
            o["page"] = page;
            o["order"] = order;
            o["badge"] = string.Empty;
            return o;
        }

        /// <summary>
        /// The event popups the lobby shows after its bonuses (WebPopData): one for each target
        /// the GAME_SERVER_POPUPS setting names (NEWSLOT, SALE, OPENTOALL, ...), on every OS and
        /// version, each shown at every start until its "not today" check is ticked.
        /// </summary>
        JsonObject Popups(ApiRequest req)
        {
            JsonArray items = new JsonArray();
            foreach (string target in _settings.Popups)
            {
                JsonObject scheme = new JsonObject();
                scheme["version"] = string.Empty;
                scheme["code"] = string.Empty;
                JsonObject drive = new JsonObject();
                drive["target"] = target;
                drive["scheme"] = scheme;
                // The client checks the window against its own clock.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                JsonObject validated = new JsonObject();
                validated["begin"] = now - 86400;
                validated["end"] = now + 30 * 86400;
                JsonObject item = new JsonObject();
                item["idx"] = items.Count + 1;
                item["order_idx"] = items.Count + 1;
                item["os"] = 0;
                item["region"] = string.Empty;
                item["resurl"] = _settings.BaseUrl + "/images/popup/" + target.ToLowerInvariant() + ".png";
                item["views"] = "EVERYTIME";
                item["drive"] = drive;
                item["validated"] = validated;
                items.Add(item);
            }
            JsonObject o = new JsonObject();
            o["proto"] = "popups";
            o["records"] = items.Count;
            o["quartz"] = 0;
            o["items"] = items;
            return o;
        }

        /// <summary>
        /// LevelBetRange: the highest bet index each level may use (CGame.ButtonEnable).
        /// </summary>
        static JsonObject SlotRuntime()
        {
            JsonArray catalog = new JsonArray();
            for (int level = 0; level <= 100; level++)
            {
                catalog.Add(Math.Min(2 + level / 4, 12));
            }
            JsonObject o = new JsonObject();
            o["proto"] = "slot_runtime";
            o["catalog"] = catalog;
            return o;
        }

        // ------------------------------------------------------------------ bonuses

        long TimeBonusPay(PlayerState p, int index, long now)
        {
            long pay = (TimeBonusBase + 100L * (p.Level - 1)) * (long)CollectMultiplier(p, now);
            return index == 5 ? pay * 5 : pay;
        }

        /// <summary>
        /// The collect multiplier of the time bonus and the daily spin: 20 while a mystery 20X
        /// multiplier runs (used at once, MysteryReward), else the player's.
        /// </summary>
        static double CollectMultiplier(PlayerState p, long now)
        {
            return p.MultiplierUntil > now ? 20 : p.Multiplier;
        }

        /// <summary>
        /// The timely bonus (TimeBonusData): ready every TimeBonusEvery seconds, the fifth in a
        /// row paying five times.
        /// </summary>
        JsonObject TimeBonus(ApiRequest req, string kind, bool envelope)
        {
            PlayerState p = req.Player;
            long remain = Math.Max(0, p.TimeBonusLast + TimeBonusEvery - req.Now);
            long paycoin = 0;
            string status = remain == 0 ? "ready" : "wait";
            if (kind == "claim")
            {
                // A few seconds early is let through: the client counts down on its own clock.
                if (remain > 5)
                {
                    return Fail("time_bonus", "wait");
                }
                paycoin = TimeBonusPay(p, p.TimeBonusIndex, req.Now);
                p.Coin += paycoin;
                p.TimeBonusLast = req.Now;
                p.TimeBonusIndex = p.TimeBonusIndex % 5 + 1;
                remain = TimeBonusEvery;
                status = "claimed";
            }
            JsonObject o = Part(req, "time_bonus", envelope);
            o["kind"] = kind;
            o["last"] = p.TimeBonusLast;
            o["every"] = TimeBonusEvery;
            o["elap"] = TimeBonusEvery - remain;
            o["remain"] = remain;
            o["indx"] = p.TimeBonusIndex;
            o["paycoin"] = paycoin;
            o["usercoin"] = p.Coin;
            o["nextcoin"] = TimeBonusPay(p, p.TimeBonusIndex, req.Now);
            // The collect multiplier (the top bar): a running 20X multiplier until its end, else
            // the player's until the day ends (UTC).
            o["multiplier"] = CollectMultiplier(p, req.Now);
            o["multiplier_remain"] = p.MultiplierUntil > req.Now ? p.MultiplierUntil - req.Now : 86400 - req.Now % 86400;
            o["status"] = status;
            return o;
        }

        /// <summary>
        /// The daily spin (DailySpinData): one free spin a day; the claim draws one of the
        /// wheel's values.
        /// </summary>
        JsonObject DailySpin(ApiRequest req, string kind, bool envelope)
        {
            PlayerState p = req.Player;
            long today = Day(req.Now);
            bool ok = p.DailySpinDay != today;
            int days = ok ? (p.DailySpinDay == today - 1 ? p.DailySpinDays % 5 + 1 : 1) : p.DailySpinDays;
            int spin = 0;
            long paycoin = 0;
            if (kind == "claim")
            {
                if (!ok)
                {
                    return Fail("daily_bonus", "claimed");
                }
                spin = FreeWheel[_random.Next(FreeWheel.Length)];
                // The result counts the spin's value times the collect multiplier (CDailySpinResultLayer).
                paycoin = spin * (long)CollectMultiplier(p, req.Now);
                p.Coin += paycoin;
                p.DailySpinDay = today;
                p.DailySpinDays = days;
                ok = false;
            }
            long nextDay = (today + 1) * 86400;
            JsonObject o = Part(req, "daily_bonus", envelope);
            o["now"] = req.Now;
            o["enter_last"] = p.DailySpinDay >= 0 ? p.DailySpinDay * 86400 : 0;
            o["enter_days"] = days;
            o["enter_ok"] = ok ? 1 : 0;
            o["enter_remain"] = ok ? 0 : nextDay - req.Now;
            o["spin_mul"] = CollectMultiplier(p, req.Now);
            o["daily_bonus"] = 0;
            o["spin_bonus"] = spin;
            o["vip_grade"] = 0;
            o["vip_ratio"] = 0;
            o["vip_bonus"] = 0;
            o["buddy"] = 0;
            o["buddy_bonus"] = 0;
            o["paycoin"] = paycoin;
            o["usercoin"] = p.Coin;
            o["dailyspin_wheel"] = new JsonArray(FreeWheel.Select(v => (JsonNode)v).ToArray());
            o["strikerich_wheel"] = new JsonArray(PurchaseWheel.Select(v => (JsonNode)v).ToArray());
            return o;
        }

        /// <summary>
        /// The daily stamp (DailyStampData): five days in a row; days 2 and 4 open a gift box
        /// whose pay is drawn from the boxes' table.
        /// </summary>
        JsonObject DailyStamp(ApiRequest req, string kind, bool envelope)
        {
            PlayerState p = req.Player;
            long today = Day(req.Now);
            bool ok = p.DailyStampDay != today;
            int days = ok ? (p.DailyStampDay == today - 1 ? p.DailyStampDays % 5 + 1 : 1) : p.DailyStampDays;
            long paycoin = 0;
            if (kind == "claim")
            {
                if (!ok)
                {
                    return Fail("daily_stamp", "claimed");
                }
                paycoin = (days == 2 || days == 4) ? StampBoxes[_random.Next(StampBoxes.Length)] : StampDays[days - 1];
                p.Coin += paycoin;
                p.DailyStampDay = today;
                p.DailyStampDays = days;
                ok = false;
            }
            JsonObject o = Part(req, "daily_stamp", envelope);
            o["dt"] = req.Now;
            o["last"] = p.DailyStampDay >= 0 ? p.DailyStampDay * 86400 : 0;
            o["days"] = days;
            o["claim_ok"] = ok ? 1 : 0;
            o["data"] = new JsonArray(StampDays.Select(v => (JsonNode)v).ToArray());
            o["paycoin"] = paycoin;
            o["usercoin"] = p.Coin;
            return o;
        }

        JsonObject RateUs(ApiRequest req)
        {
            PlayerState p = req.Player;
            string kind = Str(req.Body, "kind");
            JsonObject o = Envelope(req, "rate_us");
            o["kind"] = kind;
            long bonus = 0;
            if (kind == "claim" && !p.RateUsClaimed)
            {
                p.RateUsClaimed = true;
                bonus = RateUsBonus;
                p.Coin += bonus;
                o["state"] = "claimed";
            }
            else
            {
                o["state"] = p.RateUsClaimed ? "claimed" : "ok";
            }
            o["bonus"] = kind == "claim" ? bonus : RateUsBonus;
            o["coin"] = p.Coin;
            return o;
        }

        JsonObject Reward(ApiRequest req)
        {
            JsonObject o = Envelope(req, "reward");
            long bonus = ClaimAppLink(req.Player, Str(req.Body, "reward_key"));
            o["state"] = bonus > 0 ? "ok" : "claimed";
            o["reward_bonus"] = bonus;
            o["usercoin"] = req.Player.Coin;
            return o;
        }

        /// <summary>
        /// A share of a bonus (FiveClicker): the key goes into the feed link, and up to five
        /// friends who open it get the app-link reward. The daily spin's share reads the reply
        /// under its own proto (CDailySpinResultLayer.okWebFeedCallback).
        /// </summary>
        JsonObject Clicker(ApiRequest req)
        {
            string kind = Str(req.Body, "reward_kind");
            string key = Str(req.Body, "reward_key");
            JsonObject o = Envelope(req, kind == "dailybonus" ? "daily_bonus" : "clicker");
            req.Player.Clicks.Add(kind + ":" + key);
            o["state"] = "ok";
            o["reward_key"] = key;
            o["reward_pay"] = AppLinkBonus;
            o["person"] = 5;
            return o;
        }

        // ------------------------------------------------------------------ inbox

        JsonObject InboxItemJson(InboxItem item, long now)
        {
            JsonObject o = new JsonObject();
            o["inboxid"] = item.Id;
            o["pay"] = item.Pay;
            o["due"] = DateTimeOffset.FromUnixTimeSeconds(item.Due).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            o["content"] = item.Content;
            o["remain"] = Math.Max(0, item.Due - now);
            o["cat"] = item.Cat;
            o["sub"] = item.Sub;
            JsonObject prm = new JsonObject();
            prm["title"] = item.Title ?? item.Content;
            if (item.SlotId > 0)
            {
                prm["completed_slotid"] = item.SlotId;
                prm["productid"] = item.ProductId;
                prm["remain"] = Math.Max(0, item.Due - now);
            }
            o["params"] = prm;
            return o;
        }

        JsonArray InboxArray(PlayerState p, long now)
        {
            p.Inbox.RemoveAll(i => i.Due <= now);
            JsonArray a = new JsonArray();
            foreach (InboxItem item in p.Inbox)
            {
                a.Add(InboxItemJson(item, now));
            }
            return a;
        }

        /// <summary>
        /// /user/user_inbox.php: "query" lists the items as the reply's object members
        /// (ParseUserInbox reads every object member); "claim" pays one item.
        /// </summary>
        JsonObject UserInbox(ApiRequest req)
        {
            PlayerState p = req.Player;
            string type = Str(req.Body, "type");
            JsonObject o = Envelope(req, "user_inbox");
            if (type == "claim")
            {
                long id = Num(req.Body, "inboxid");
                InboxItem item = p.Inbox.Find(i => i.Id == id);
                if (item == null)
                {
                    return Fail("user_inbox", "notfound");
                }
                p.Inbox.Remove(item);
                p.Coin += item.Pay;
                o["inboxid"] = item.Id;
                o["paycoin"] = item.Pay;
                o["usercoin"] = p.Coin;
                return o;
            }
            foreach (JsonNode n in InboxArray(p, req.Now))
            {
                JsonObject item = n.DeepClone().AsObject();
                o["inbox_" + (int)item["inboxid"]] = item;
            }
            return o;
        }

        // ------------------------------------------------------------------ gifts and invites

        static JsonObject TimeMap(Dictionary<string, long> map)
        {
            JsonObject o = new JsonObject();
            foreach (KeyValuePair<string, long> kv in map)
            {
                o[kv.Key] = kv.Value.ToString(CultureInfo.InvariantCulture);
            }
            return o;
        }

        /// <summary>
        /// Gifts received from other players of this server (gift_recvs, gift_hearts) and the
        /// times of the player's own sent gifts (gift_sents).
        /// </summary>
        JsonObject GiftRecv(ApiRequest req, bool envelope)
        {
            PlayerState p = req.Player;
            JsonObject o = Part(req, "gift_recv", envelope);
            o["gift_sents"] = TimeMap(p.GiftsSent);
            o["gift_recvs"] = TimeMap(p.GiftsReceived);
            o["gift_hearts"] = TimeMap(p.HeartsReceived);
            return o;
        }

        /// <summary>
        /// gift_sent: records the time per friend; the friend receives the gift in its own
        /// gift_recvs (kept for a friend who has not played here yet). A gift sent back to a
        /// friend whose gift this player collected arrives as a heart gift (gift_hearts).
        /// </summary>
        JsonObject GiftSent(ApiRequest req)
        {
            PlayerState p = req.Player;
            JsonObject users = new JsonObject();
            foreach (string id in StrList(req.Body, "users"))
            {
                p.GiftsSent[id] = req.Now;
                users[id] = req.Now.ToString(CultureInfo.InvariantCulture);
                PlayerState friend = Players.Receiver(id);
                if (friend != null && friend != p)
                {
                    if (p.GiftsCollected.Remove(id))
                    {
                        friend.HeartsReceived[p.Id] = req.Now;
                    }
                    else
                    {
                        friend.GiftsReceived[p.Id] = req.Now;
                    }
                }
            }
            p.Hearts++;
            JsonObject o = Envelope(req, "gift_sent");
            o["users"] = users;
            o["hearts"] = p.Hearts;
            return o;
        }

        /// <summary>
        /// gift_claim / gift_heart: pays GiftCoin for each listed friend's received gift, or
        /// HeartCoin for each heart gift.
        /// </summary>
        JsonObject GiftClaim(ApiRequest req, bool heart)
        {
            PlayerState p = req.Player;
            Dictionary<string, long> box = heart ? p.HeartsReceived : p.GiftsReceived;
            JsonObject users = new JsonObject();
            long pay = 0;
            int num = 0;
            foreach (string id in StrList(req.Body, "users"))
            {
                if (box.Remove(id))
                {
                    long coin = heart ? HeartCoin : GiftCoin;
                    users[id] = coin;
                    pay += coin;
                    num++;
                    if (!heart)
                    {
                        p.GiftsCollected[id] = req.Now;
                    }
                }
            }
            p.Coin += pay;
            JsonObject o = Envelope(req, heart ? "gift_heart" : "gift_claim");
            o["gift_num"] = num;
            o["gift_recv"] = p.GiftsReceived.Count;
            o["gift_limit"] = GiftLimit;
            o["paycoin"] = pay;
            o["usercoin"] = p.Coin;
            o["users"] = users;
            return o;
        }

        JsonObject InviteList(ApiRequest req, bool envelope)
        {
            JsonObject o = Part(req, "invite_list", envelope);
            o["invite_sent"] = TimeMap(req.Player.InvitesSent);
            return o;
        }

        /// <summary>
        /// invite_claim: pays InviteCoin for each friend invited for the first time.
        /// </summary>
        JsonObject InviteClaim(ApiRequest req)
        {
            PlayerState p = req.Player;
            JsonObject users = new JsonObject();
            long pay = 0;
            int num = 0;
            foreach (string id in StrList(req.Body, "users"))
            {
                if (!p.InvitesSent.ContainsKey(id) && p.InvitesSent.Count < InviteLimit)
                {
                    p.InvitesSent[id] = req.Now;
                    users[id] = InviteCoin;
                    pay += InviteCoin;
                    num++;
                }
            }
            p.Coin += pay;
            JsonObject o = Envelope(req, "invite_claim");
            o["invite_num"] = num;
            o["invite_sent"] = p.InvitesSent.Count;
            o["invite_limit"] = InviteLimit;
            o["paycoin"] = pay;
            o["usercoin"] = p.Coin;
            o["users"] = users;
            return o;
        }

        /// <summary>
        /// buddy_info: coins and level of the listed friends who play on this server.
        /// </summary>
        JsonObject BuddyInfo(ApiRequest req)
        {
            JsonObject info = new JsonObject();
            foreach (string id in StrList(req.Body, "users"))
            {
                PlayerState friend = Players.Get(id);
                if (friend != null)
                {
                    JsonObject f = new JsonObject();
                    f["coin"] = friend.Coin;
                    f["level"] = friend.Level;
                    info[id] = f;
                }
            }
            JsonObject o = Envelope(req, "buddy_info");
            o["buddy_info"] = info;
            return o;
        }

        // ------------------------------------------------------------------ support

        JsonObject TtlRequest(ApiRequest req)
        {
            PlayerState p = req.Player;
            Ticket t = new Ticket();
            t.Id = p.Tickets.Count + 1;
            t.Time = req.Now;
            t.Date = Str(req.Body, "talkdate");
            if (t.Date.Length == 0)
            {
                t.Date = Str(req.Body, "help_date");
            }
            t.Body = Str(req.Body, "talkbody");
            if (t.Body.Length == 0)
            {
                t.Body = Str(req.Body, "help_text");
            }
            // The stand-in support desk answers every ticket at once; the player reads the answer
            // from the reply URL at the next lobby entry.
            t.Reply = "Thank you for writing to us (ticket #" + t.Id + "). We have received your message and will look into it.";
            t.ReplyTime = req.Now;
            p.Tickets.Add(t);
            JsonObject o = Envelope(req, "ttl_request");
            o["talkid"] = t.Id;
            return o;
        }

        /// <summary>
        /// ttl_reply: the TTL reply URL (ConfigData "check") hands out the answers not yet
        /// delivered (ParseTTLReply: the "reply" array; its presence alone lights the help
        /// badge, so it is left out when there is none). The bulk api.php part leaves it out, so
        /// the same answers are not listed twice.
        /// </summary>
        JsonObject TtlReply(ApiRequest req, bool envelope)
        {
            JsonObject o = Part(req, "ttl_reply", envelope);
            List<Ticket> answered = req.Player.Tickets.FindAll(t => t.Reply != null && !t.Delivered);
            if (!envelope || answered.Count == 0)
            {
                return o;
            }
            JsonArray reply = new JsonArray();
            foreach (Ticket t in answered)
            {
                JsonObject r = new JsonObject();
                r["talkid"] = t.Id;
                r["dt"] = t.Time;
                r["replydate"] = DateTimeOffset.FromUnixTimeSeconds(t.ReplyTime).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                r["talkbody"] = t.Body;
                r["content"] = t.Reply;
                reply.Add(r);
                t.Delivered = true;
            }
            o["reply"] = reply;
            return o;
        }

        // ------------------------------------------------------------------ store

        /// <summary>
        /// The level bonus of the store (percent more coins): 10 at level 1, one more a level.
        /// </summary>
        static int LevelBonus(PlayerState p)
        {
            return 9 + Math.Min(p.Level, 91);
        }

        static JsonObject Product(string id, double amount, long coin, string category, int vip, int bonus)
        {
            JsonObject o = new JsonObject();
            long more = coin * bonus / 100;
            o["productid"] = id;
            o["amount"] = amount;
            o["vip"] = vip;
            o["coin"] = coin + more;
            o["category"] = category;
            o["pay_late"] = 0;
            // An offer's origin (the welcome offer's and the deals' "was"): the price of the
            // first regular pack that gives its coins, and the coins of the regular pack at its price.
            bool offer = (category == "etc" || category == "mystery_deal") && coin > 0;
            object[] price = offer ? Regular.FirstOrDefault(r => (long)r[2] >= coin) : null;
            object[] same = offer ? Regular.FirstOrDefault(r => (double)r[1] == amount) : null;
            long was = same != null ? (long)same[2] : coin;
            JsonObject origin = new JsonObject();
            origin["amount"] = price != null ? (double)price[1] : amount;
            origin["coin"] = was;
            o["origin"] = origin;
            JsonObject calc = new JsonObject();
            calc["origin"] = was;
            calc["more"] = more;
            calc["morepct"] = bonus;
            calc["level"] = 0;
            o["calc"] = calc;
            return o;
        }

        static readonly object[][] Regular =
        {
            new object[] { "1000200", 1.99, 20000L }, new object[] { "1000500", 4.99, 60000L },
            new object[] { "1001000", 9.99, 130000L }, new object[] { "1002000", 19.99, 280000L },
            new object[] { "1005000", 49.99, 750000L }, new object[] { "1008000", 79.99, 1250000L },
            new object[] { "1010000", 99.99, 1650000L },
        };

        // The high-roller tab (CStoreManager registers with the store only its products over 100
        // and finds the others among the payouts): the regular products from 19.99 up, and two
        // of its own, which the payouts list too (the client keeps 199.99 and 299.99 out of the
        // rookie tab).
        static readonly object[][] HighRoller =
        {
            new object[] { "1002000", 19.99, 280000L }, new object[] { "1005000", 49.99, 750000L },
            new object[] { "1010000", 99.99, 1650000L }, new object[] { "2020000", 199.99, 3600000L },
            new object[] { "2030000", 299.99, 5600000L }, new object[] { "1008000", 79.99, 1250000L },
        };

        static readonly object[][] Others =
        {
            new object[] { "9000200", 1.99, 50000L }, new object[] { "3000100", 0.99, 30000L },
            new object[] { "3000200", 1.99, 60000L }, new object[] { "3001000", 9.99, 300000L },
            new object[] { "3002000", 19.99, 600000L },
            new object[] { "0000100", 0.99, 0L }, new object[] { "0000300", 2.99, 0L },
            new object[] { "0000500", 4.99, 0L }, new object[] { "0001000", 9.99, 0L },
            new object[] { "0000200", 1.99, 0L },
            new object[] { "7000200", 1.99, 40000L }, new object[] { "7000500", 4.99, 100000L },
            new object[] { "7001000", 9.99, 220000L }, new object[] { "7002000", 19.99, 460000L },
            new object[] { "7004000", 39.99, 950000L }, new object[] { "7005000", 49.99, 1200000L },
            new object[] { "7006000", 59.99, 1450000L },
            new object[] { "8100100", 4.99, 50000L }, new object[] { "8100200", 9.99, 120000L },
            new object[] { "8000500", 4.99, 0L }, new object[] { "8001000", 9.99, 0L },
            new object[] { "8002000", 19.99, 0L }, new object[] { "8005000", 49.99, 0L },
        };

        public static object[] FindProduct(string id)
        {
            foreach (object[][] list in new[] { Regular, HighRoller, Others })
            {
                foreach (object[] row in list)
                {
                    if ((string)row[0] == id)
                    {
                        return row;
                    }
                }
            }
            return null;
        }

        bool Sale()
        {
            return _settings.Popups.Contains("SALE");
        }

        /// <summary>
        /// The store catalogue (ParseStoreItem): "payouts" and "highroller" are objects keyed by
        /// product id; each tab needs at least five products of the "1x" category, or in a sale of
        /// the "2x" category (twice the coins, and the level bonus).
        /// </summary>
        JsonObject StoreItems(ApiRequest req, bool envelope)
        {
            PlayerState p = req.Player;
            string category = Sale() ? "2x" : "1x";
            int bonus = LevelBonus(p) + (Sale() ? 100 : 0);
            JsonObject payouts = new JsonObject();
            foreach (object[] row in Regular)
            {
                payouts[(string)row[0]] = Product((string)row[0], (double)row[1], (long)row[2], category, 1, bonus);
            }
            foreach (object[] row in Others)
            {
                string id = (string)row[0];
                payouts[id] = Product(id, (double)row[1], (long)row[2], id.StartsWith("7000", StringComparison.Ordinal) ? "mystery_deal" : "etc", 1, 0);
            }
            JsonObject high = new JsonObject();
            foreach (object[] row in HighRoller)
            {
                high[(string)row[0]] = Product((string)row[0], (double)row[1], (long)row[2], category, 1, bonus);
                if (payouts[(string)row[0]] == null)
                {
                    payouts[(string)row[0]] = Product((string)row[0], (double)row[1], (long)row[2], category, 1, bonus);
                }
            }
            JsonObject o = Part(req, "payment_payout", envelope);
            o["payouts"] = payouts;
            o["highroller"] = high;
            o["level"] = req.Player.Level;
            o["levelbonus"] = LevelBonus(p);
            o["taborder"] = "rookie";
            Offers(req, o);
            return o;
        }

        /// <summary>
        /// The offers the buy button shows (the store list and the payment check carry them): no
        /// purchase is paid here (PaymentCheck), so the first-purchase pack stays offered unless
        /// the player counts as having bought before (a setting); the welcome offer runs in the
        /// first hour (a setting) of a new account; a mystery deal won and not bought (waiting or
        /// kept in the inbox) is offered until its time is up.
        /// </summary>
        void Offers(ApiRequest req, JsonObject o)
        {
            PlayerState p = req.Player;
            JsonObject starter = new JsonObject();
            starter["enabled"] = p.Paid ? 0 : 1;
            o["starterpack"] = starter;
            long welcomeLeft = p.Created + _settings.WelcomeOfferSeconds - req.Now;
            JsonObject welcome = new JsonObject();
            welcome["enabled"] = welcomeLeft > 0 ? 1 : 0;
            welcome["remain"] = Math.Max(welcomeLeft, 0);
            o["welcomeoffer"] = welcome;
            MysteryPrize deal = p.MysteryPrizes.Find(x => x.ProductId.Length > 0 && x.Due > req.Now);
            InboxItem kept = p.Inbox.Find(x => x.ProductId.Length > 0 && x.Due > req.Now);
            if (deal != null || kept != null)
            {
                JsonObject dealparams = new JsonObject();
                dealparams["productid"] = deal != null ? deal.ProductId : kept.ProductId;
                dealparams["completed_slotid"] = deal != null ? deal.SlotId : kept.SlotId;
                JsonObject mystery = new JsonObject();
                mystery["remain"] = (deal != null ? deal.Due : kept.Due) - req.Now;
                mystery["params"] = dealparams;
                o["mysterydeal"] = mystery;
            }
        }

        /// <summary>
        /// payment_check / facebook_check (CPayment): a store's receipt is paid only when the
        /// store's signature of it verifies. There is no store key here (the billing stand-in
        /// signs nothing), so no receipt is paid, whether it comes from a purchase or from the
        /// client's restore database (CPaymentRestore).
        /// </summary>
        JsonObject PaymentCheck(ApiRequest req)
        {
            PlayerState p = req.Player;
            string productid = Str(req.Body, "productid");
            object[] row = FindProduct(productid);
            JsonObject o = Envelope(req, req.Proto);
            o["productid"] = productid;
            o["coupon"] = Str(req.Body, "coupon");
            o["test"] = 1;
            o["payid"] = Crypto.RandomHex(_random, 8);
            o["paytime"] = req.Now;
            Offers(req, o);
            if (row == null)
            {
                o["retcode"] = "notfound";
                o["paycoin"] = 0;
                o["usercoin"] = p.Coin;
                return o;
            }
            o["retcode"] = "unverified";
            o["paycoin"] = 0;
            o["usercoin"] = p.Coin;
            return o;
        }

        JsonObject PaymentWheel(ApiRequest req)
        {
            PlayerState p = req.Player;
            int spin = PurchaseWheel[_random.Next(PurchaseWheel.Length)];
            p.Coin += spin;
            JsonObject o = Envelope(req, "payment_wheel");
            o["payid"] = Str(req.Body, "payid");
            o["spin_bonus"] = spin;
            o["paycoin"] = spin;
            o["usercoin"] = p.Coin;
            return o;
        }

        JsonObject PaymentGiftLucky(ApiRequest req)
        {
            JsonObject o = Envelope(req, "gift_lucky");
            o["payid"] = Str(req.Body, "payid");
            o["paycoin"] = 0;
            o["usercoin"] = req.Player.Coin;
            return o;
        }

        JsonObject VipInfo(ApiRequest req)
        {
            JsonObject vip = new JsonObject();
            vip["now"] = req.Now;
            vip["userid"] = req.Player.Id;
            vip["grade"] = 10;
            vip["point"] = 0;
            vip["bonus"] = 0;
            vip["claim"] = "N";
            // The member card (CVipLayer's My Card): its number from the user id, in fours, valid
            // for a year from the account's start.
            string digits = req.Player.Id.PadLeft(16, '0');
            vip["card_no"] = string.Join(" ", Enumerable.Range(0, 4).Select(i => digits.Substring(digits.Length - 16 + i * 4, 4)));
            DateTime expiry = DateTimeOffset.FromUnixTimeSeconds(req.Player.Created + 365 * 86400).UtcDateTime;
            vip["card_expiry"] = expiry.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            vip["card_expiry_human"] = expiry.ToString("MM/yy", CultureInfo.InvariantCulture);
            JsonObject grades = new JsonObject();
            for (int g = 10; g <= 110; g += 10)
            {
                JsonObject info = new JsonObject();
                info["name"] = "VIP" + (g / 10);
                info["grade"] = g;
                info["point"] = (g - 10) * 100;
                info["bonus"] = g * 1000;
                info["c_plus_rate"] = g / 10;
                info["time_bonus"] = g / 10;
                info["gift_limit"] = GiftLimit;
                info["daily_bonus"] = g * 100;
                info["invite_limit"] = InviteLimit;
                grades[g.ToString(CultureInfo.InvariantCulture)] = info;
            }
            JsonObject o = Envelope(req, req.Proto);
            o["vip"] = vip;
            o["grades"] = grades;
            return o;
        }

        JsonObject VipClaim(ApiRequest req)
        {
            JsonObject o = Envelope(req, "vip_claim");
            o["bonus"] = 0;
            o["usercoin"] = req.Player.Coin;
            return o;
        }

        // ------------------------------------------------------------------ events

        static JsonObject EventConfig(long now, bool running)
        {
            JsonObject config = new JsonObject();
            config["evtid"] = 1;
            config["evtCode"] = "standin";
            config["paused"] = running ? "N" : "Y";
            JsonObject start = new JsonObject();
            start["datetime"] = DateTimeOffset.FromUnixTimeSeconds(now - 86400).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            start["timestamp"] = now - 86400;
            config["start"] = start;
            JsonObject expire = new JsonObject();
            expire["datetime"] = DateTimeOffset.FromUnixTimeSeconds(now + 86400).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            expire["timestamp"] = now + 86400;
            config["expire"] = expire;
            JsonObject limit = new JsonObject();
            limit["min_level"] = 1;
            limit["max_level"] = 999;
            config["limit"] = limit;
            return config;
        }

        /// <summary>
        /// The mystery machines (LobbyMysteryMission): those the settings name (GAME_SERVER_MYSTERY), the
        /// first open from level 1, the others at their level (the client reads "policy" as an object that
        /// is never empty). Once open (the player's level reaches it) a machine's missions count what the
        /// player has done here; when all are done its prize waits (j 48 claims it: a deal, a 2x level
        /// booster and a 20x multiplier), and each prize is used at once or kept in the inbox (j 4099).
        /// </summary>
        List<Machine> MysteryMachines()
        {
            List<Machine> list = new List<Machine>();
            foreach (string bundle in _settings.Mystery)
            {
                Machine m = _machines.Machines.Find(x => x.Bundle == bundle);
                if (m != null)
                {
                    list.Add(m);
                }
            }
            return list;
        }

        static int MysteryTrigger(Machine m, int index)
        {
            return index == 0 ? 1 : m.Level;
        }

        static JsonObject Mission(string title, long progress, long goal)
        {
            JsonObject o = new JsonObject();
            o["title"] = title;
            o["goal"] = goal;
            o["progress"] = Math.Min(progress, goal);
            return o;
        }

        static JsonArray Missions(PlayerState p)
        {
            JsonArray a = new JsonArray();
            a.Add(Mission("Collect the daily stamp", p.DailyStampDay >= 0 ? 1 : 0, 1));
            a.Add(Mission("Collect the timely bonus", p.TimeBonusLast > 0 ? 1 : 0, 1));
            return a;
        }

        static bool MissionsDone(PlayerState p)
        {
            foreach (JsonNode n in Missions(p))
            {
                if ((long)n["progress"] < (long)n["goal"])
                {
                    return false;
                }
            }
            return true;
        }

        static readonly string[][] MysteryRewards =
        {
            new[] { "DEAL_2X_4.99", "7000500" },
            new[] { "LEVEL_BOOST_2X_24_HOUR", "" },
            new[] { "MULTIPLIER_20X_24_HOUR", "" },
        };

        static JsonObject PrizeJson(MysteryPrize prize, long now)
        {
            JsonObject o = new JsonObject();
            o["slotid"] = prize.SlotId;
            o["type"] = prize.Type;
            // A booster or multiplier with time left is running (LobbyMysteryMission turns it on);
            // a deal's time is the time left to buy it.
            bool deal = prize.ProductId.Length > 0;
            o["remain"] = deal || prize.Used ? Math.Max(0, prize.Due - now) : 0;
            o["productid"] = prize.ProductId;
            o["reward_key"] = prize.Type;
            o["issue_target"] = string.Empty;
            return o;
        }

        JsonObject Mystery(ApiRequest req)
        {
            PlayerState p = req.Player;
            long j = Num(req.Body, "j");
            int slotid = (int)Num(req.Body, "slotid");
            JsonObject o = Envelope(req, "mystery");
            o["code"] = "ok";
            o["j"] = j;

            if (j == 4098)
            {
                o["body"] = Missions(p);
                return o;
            }

            JsonObject policy = new JsonObject();
            JsonArray available = new JsonArray();
            JsonArray completed = new JsonArray();
            JsonArray prizewait = new JsonArray();
            List<Machine> mystery = MysteryMachines();
            for (int i = 0; i < mystery.Count; i++)
            {
                Machine m = mystery[i];
                int trigger = MysteryTrigger(m, i);
                JsonObject entry = new JsonObject();
                entry["slotid"] = m.Kind;
                entry["trigger_type"] = "level";
                entry["trigger_value"] = trigger;
                policy[i.ToString(CultureInfo.InvariantCulture)] = entry;
                if (p.MysteryOpened.Contains(m.Kind))
                {
                    completed.Add(m.Kind);
                }
                else if (p.Level >= trigger && MissionsDone(p))
                {
                    if (j == 48 && slotid == m.Kind)
                    {
                        p.MysteryOpened.Add(m.Kind);
                        foreach (string[] reward in MysteryRewards)
                        {
                            p.MysteryPrizes.Add(new MysteryPrize { SlotId = m.Kind, Type = reward[0], ProductId = reward[1], Due = req.Now + 3 * 86400 });
                        }
                        completed.Add(m.Kind);
                    }
                    else
                    {
                        completed.Add(m.Kind);
                        prizewait.Add(m.Kind);
                    }
                }
                else if (p.Level >= trigger)
                {
                    available.Add(m.Kind);
                }
            }

            if (j == 4099)
            {
                return MysteryReward(req, o, slotid);
            }

            JsonArray prizes = new JsonArray();
            foreach (MysteryPrize prize in p.MysteryPrizes)
            {
                prizes.Add(PrizeJson(prize, req.Now));
            }
            if (j == 48)
            {
                // The reward claim reads its prizes as an array directly under "body".
                o["body"] = prizes;
                return o;
            }
            JsonObject user = new JsonObject();
            user["available"] = available;
            user["completed"] = completed;
            user["prizewait"] = prizewait;
            user["prizelist"] = prizes;
            JsonObject body = new JsonObject();
            body["policy"] = policy;
            body["user"] = user;
            // The invite mission (CGiftsLayer) reads the newly completed machines here.
            body["completed"] = new JsonArray();
            o["body"] = body;
            return o;
        }

        /// <summary>
        /// j 4099: a prize used at once ("INSTANT": the booster's or multiplier's time left as
        /// "ttl") or kept in the inbox ("INBOX"), where it waits until it is used from there.
        /// </summary>
        JsonObject MysteryReward(ApiRequest req, JsonObject o, int slotid)
        {
            PlayerState p = req.Player;
            string type = Str(req.Body, "rewardkey");
            string target = Str(req.Body, "target");
            JsonObject body = new JsonObject();
            o["body"] = body;
            MysteryPrize prize = p.MysteryPrizes.Find(x => x.SlotId == slotid && x.Type == type && !x.Used);
            InboxItem kept = p.Inbox.Find(x => x.Cat == "mystery" && x.SlotId == slotid && x.Sub == type);
            if (prize == null && kept == null)
            {
                o["code"] = "notfound";
                return o;
            }
            long due = prize != null ? prize.Due : kept.Due;
            p.MysteryPrizes.Remove(prize);
            p.Inbox.Remove(kept);
            if (target != "INBOX" && !type.StartsWith("DEAL", StringComparison.Ordinal))
            {
                p.MysteryPrizes.Add(new MysteryPrize { SlotId = slotid, Type = type, Due = req.Now + 86400, Used = true });
            }
            if (target == "INBOX")
            {
                bool deal = type.StartsWith("DEAL", StringComparison.Ordinal);
                p.Inbox.Add(new InboxItem
                {
                    Id = p.NextInboxId++,
                    Cat = "mystery",
                    Sub = type,
                    SlotId = slotid,
                    ProductId = prize != null ? prize.ProductId : kept.ProductId,
                    Title = deal ? "SUPER SPECIAL DEAL$4.99" : type.StartsWith("LEVEL", StringComparison.Ordinal) ? "2X LEVEL BOOSTER" : "20X MULTIPLIER",
                    Content = deal ? "Coins at twice the value" : "For 24 hours",
                    Due = due
                });
            }
            else if (type.StartsWith("LEVEL", StringComparison.Ordinal))
            {
                p.XpBoostUntil = req.Now + 86400;
                body["ttl"] = 86400;
            }
            else if (type.StartsWith("MULTIPLIER", StringComparison.Ordinal))
            {
                p.MultiplierUntil = req.Now + 86400;
                body["ttl"] = 86400;
            }
            body["type"] = type;
            body["target"] = target;
            return o;
        }

        static readonly int[] BingoPrizes = { 20000, 40000, 60000, 80000, 150000 };

        /// <summary>The twelve lines of the board (rows, columns, diagonals), as indexes of the
        /// matrix, in the order of the board's Line0..Line11 (the reply's "paylines" is 1-based).</summary>
        static readonly int[][] BingoLines = MakeBingoLines();

        static int[][] MakeBingoLines()
        {
            List<int[]> lines = new List<int[]>();
            for (int r = 0; r < 5; r++)
            {
                lines.Add(Enumerable.Range(0, 5).Select(c => r * 5 + c).ToArray());
            }
            for (int c = 0; c < 5; c++)
            {
                lines.Add(Enumerable.Range(0, 5).Select(r => r * 5 + c).ToArray());
            }
            lines.Add(Enumerable.Range(0, 5).Select(i => i * 6).ToArray());
            lines.Add(Enumerable.Range(0, 5).Select(i => i * 4 + 4).ToArray());
            return lines.ToArray();
        }

        /// <summary>A board: column c holds five numbers of 15c+1..15c+15; the centre is free (0).</summary>
        List<int> NewBingoBoard()
        {
            int[] m = new int[25];
            for (int c = 0; c < 5; c++)
            {
                List<int> pool = Enumerable.Range(15 * c + 1, 15).OrderBy(n => _random.Next()).Take(5).ToList();
                for (int r = 0; r < 5; r++)
                {
                    m[r * 5 + c] = pool[r];
                }
            }
            m[12] = 0;
            return m.ToList();
        }

        static bool BingoMarked(BingoState b, int index)
        {
            return b.Matrix[index] == 0 || b.Numbers.Contains(b.Matrix[index]);
        }

        /// <summary>
        /// Bingo (BingoGameData, BingoGame, BingoPopup): j 16 is the board and progress, j 48 a
        /// draw. The stand-in draws generously: each ball is an unmarked number of the board's most
        /// complete line, so a stage takes four or five draws. A completed line pays the stage's
        /// prize at once (the client adds it to the balance at collect) and the next stage's board
        /// is dealt for the next j 16; after stage 5 the event answers all stages cleared.
        /// </summary>
        JsonObject Bingo(ApiRequest req)
        {
            PlayerState p = req.Player;
            BingoState b = p.Bingo;
            if (b.Matrix == null)
            {
                b.Matrix = NewBingoBoard();
            }
            long j = Num(req.Body, "j");
            JsonObject o = Envelope(req, "bingo");
            o["env"] = "standin";
            o["code"] = b.Cleared ? "0x900000" : "ok";
            if (j == 48)
            {
                if (b.Cleared || b.LeftDraws <= 0)
                {
                    o["code"] = b.Cleared ? "0x900000" : "0x300031";
                    return o;
                }
                int[] best = BingoLines.Where(l => l.Any(i => !BingoMarked(b, i)))
                    .OrderByDescending(l => l.Count(i => BingoMarked(b, i))).ThenBy(l => _random.Next()).First();
                List<int> open = best.Where(i => !BingoMarked(b, i)).ToList();
                int ball = b.Matrix[open[_random.Next(open.Count)]];
                b.Numbers.Add(ball);
                b.LeftDraws--;

                int line = Array.FindIndex(BingoLines, l => l.All(i => BingoMarked(b, i)));
                JsonObject prize = new JsonObject();
                JsonObject turn = new JsonObject();
                turn["lastball"] = ball;
                turn["newballs"] = 1;
                turn["balls"] = b.Numbers.Count;
                turn["leftdraws"] = b.LeftDraws;
                turn["matrix"] = new JsonArray(b.Matrix.Select(n => (JsonNode)n).ToArray());
                turn["numbers"] = new JsonArray(b.Numbers.Select(n => (JsonNode)n).ToArray());
                JsonArray flow = new JsonArray();
                foreach (int n in b.Numbers.Where(n => b.Matrix.Contains(n)))
                {
                    flow.Add(new JsonArray(n, 1));
                }
                prize["thisturn"] = turn;
                prize["matchflow"] = flow;
                prize["matches"] = line >= 0 ? 1 : 0;
                prize["payindex"] = line >= 0 ? line + 1 : 0;
                prize["reward"] = 0;
                if (line >= 0)
                {
                    int reward = BingoPrizes[b.Stage - 1];
                    p.Coin += reward;
                    prize["paylines"] = new JsonArray(line + 1);
                    prize["reward"] = reward;
                    o["paycoin"] = reward;
                    if (b.Stage < 5)
                    {
                        b.Stage++;
                        b.Matrix = NewBingoBoard();
                        b.Numbers.Clear();
                    }
                    else
                    {
                        b.Cleared = true;
                    }
                }
                o["prize"] = prize;
                o["usercoin"] = p.Coin;
                return o;
            }

            JsonObject progress = new JsonObject();
            progress["configid"] = 1;
            progress["playdt"] = DateTimeOffset.FromUnixTimeSeconds(req.Now).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            progress["stage"] = b.Stage;
            progress["stage_maxnum"] = 5;
            progress["vipclass"] = 0;
            progress["userlevel"] = p.Level;
            progress["matrix"] = new JsonArray(b.Matrix.Select(n => (JsonNode)n).ToArray());
            progress["numbers"] = new JsonArray(b.Numbers.Select(n => (JsonNode)n).ToArray());
            progress["newballs"] = 0;
            progress["leftdraws"] = b.LeftDraws;
            progress["progress"] = 0;
            progress["balls"] = b.Numbers.Count;
            progress["balls_index"] = 0;
            JsonObject prizes = new JsonObject();
            for (int i = 1; i <= 5; i++)
            {
                prizes[i.ToString(CultureInfo.InvariantCulture)] = BingoPrizes[i - 1];
            }
            JsonObject body = new JsonObject();
            body["config"] = EventConfig(req.Now, !b.Cleared);
            body["progress"] = progress;
            body["prizelist"] = prizes;
            o["body"] = body;
            return o;
        }

        /// <summary>
        /// The vault (VaultData, CVaultLayer, the top bar): the player's vault holds its coins,
        /// "PROGRESSING" while it fills and "LOCKED" (full) at VaultMax; the unlock product opens
        /// it for its price.
        /// </summary>
        JsonObject Vault(ApiRequest req)
        {
            PlayerState p = req.Player;
            JsonObject sku = new JsonObject();
            sku["sku"] = "8000500";
            sku["price"] = 4.99;
            JsonObject body = new JsonObject();
            body["config"] = EventConfig(req.Now, true);
            body["status"] = p.Vault >= VaultMax ? "LOCKED" : "PROGRESSING";
            body["grade"] = p.Vault >= 1000000 ? "gold" : "silver";
            body["vaultsize"] = p.Vault;
            body["fancysize"] = FancySize(p.Vault);
            body["unlocksku"] = sku;
            JsonObject o = Envelope(req, "vault");
            o["env"] = "standin";
            o["code"] = "ok";
            o["body"] = body;
            return o;
        }

        /// <summary>
        /// A paid spin (spin.php; free spins are next.php) saves a tenth of its total bet in the
        /// vault, up to VaultMax; the reply carries the vault (SpinData.GetLevelInfo).
        /// </summary>
        JsonObject SpinVault(ApiRequest req, JsonObject reply)
        {
            if (req.Path.EndsWith("/spin.php") && (string)reply["is_valid"] == "ok")
            {
                SlotPlay play = _plays[req.Player.Id];
                req.Player.Vault = Math.Min(VaultMax, req.Player.Vault + play.Bet * play.Line / 10);
                reply["vault"] = Vault(req);
            }
            return reply;
        }

        /// <summary>A short form of a coin amount: 950, 100K, 2.5M.</summary>
        static string FancySize(long coins)
        {
            if (coins >= 1000000)
            {
                return (coins / 1000000.0).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            }
            if (coins >= 1000)
            {
                return (coins / 1000.0).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            }
            return coins.ToString(CultureInfo.InvariantCulture);
        }

        JsonObject PausedEvent(ApiRequest req, string proto)
        {
            JsonObject body = new JsonObject();
            body["config"] = EventConfig(req.Now, false);
            JsonObject o = Envelope(req, proto);
            o["env"] = "standin";
            o["code"] = "ok";
            o["body"] = body;
            return o;
        }
    }
}
