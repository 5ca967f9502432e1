/*
 * Turns LitJson server replies into response objects and game state. Several parsers fill a fresh
 * BaseResponse subclass, starting with ParseBaseResponse for the shared header and then reading
 * their own keys through JsonWrapper. Others write straight into singletons such as GameUser,
 * GiftManager, FacebookManager, CGameManager and CStoreManager, and then refresh lobby counters
 * when a lobby scene exists. Slot data is layered: LoadSlotListFromJson registers SlotData from
 * asset bundle metas. ParseLobbyStage then attaches landing and page layout and finishes with
 * SetUserUnlockSlotList. AddLandingSlotInfo only flags slots that are already registered, so the
 * slots loaded beforehand decide what landing can mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;

namespace SytaTo
{
    /// <summary>
    /// Holds no instance state; every method besides the constructor is static and writes its
    /// result into a new response object or into shared singletons.
    /// </summary>
    public class CWebProtocolParser
    {
        private const string LOG_TAG = "WebProtocolParser";

        public CWebProtocolParser()
        {
        }

        /// <summary>
        /// Fills the header fields of any BaseResponse subclass. valid becomes true only when
        /// is_valid is exactly "ok" by ordinal string equality, so "OK" or any other value gives
        /// false. A null response returns before json is read.
        /// </summary>
        public static void ParseBaseResponse(JsonData json, BaseResponse response)
        {
            if (response == null)
            {
                return;
            }

            response.protocol = JsonWrapper.GetString(json, "proto");
            string isValid = JsonWrapper.GetString(json, "is_valid");
            response.appId = JsonWrapper.GetString(json, "appid");
            response.timeStamp = JsonWrapper.GetLong(json, "ts");
            response.userId = JsonWrapper.GetString(json, "userid");

            if (isValid == BaseResponse.IS_VALID_OK)
            {
                response.valid = true;
            }
            else
            {
                response.valid = false;
            }
        }

        /// <summary>
        /// Parses json through LoginAuth and copies its coin, xp, level, next xp, level reward and
        /// last login values onto the GameUser singleton; json goes straight to SetJsonData with no
        /// null check here.
        /// </summary>
        public static void ParseUserCore(JsonData json)
        {
            LoginAuth responseData = new LoginAuth();
            responseData.SetJsonData(json);

            GameUser gameUser = GameUser.Instance;

            gameUser.Coin = responseData.coin;
            gameUser.Xp = responseData.xp;
            gameUser.Level = responseData.level;
            gameUser.XpNext = responseData.nextxp;
            gameUser.LevelReward = responseData.nextreward;
            gameUser.LastLogin = responseData.lastlogin;
        }

        /// <summary>
        /// For null json, returns an empty GiftClaim whose friends list stays null. Otherwise it
        /// fills the header, counts and coins, mirrors the received count and limit into
        /// GiftManager, and treats each key under users as a claimed friend id.
        /// </summary>
        public static GiftClaim ParseFacebookGiftClaim(JsonData json)
        {
            GiftClaim responseData = new GiftClaim();

            if (json == null)
            {
                return responseData;
            }

            ParseBaseResponse(json, responseData);

            responseData.giftNum = JsonWrapper.GetInt(json, "gift_num");
            responseData.giftRecv = JsonWrapper.GetInt(json, "gift_recv");
            responseData.giftLimit = JsonWrapper.GetInt(json, "gift_limit");
            responseData.payCoin = JsonWrapper.GetLong(json, "paycoin");
            responseData.userCoin = JsonWrapper.GetLong(json, "usercoin");

            GiftManager.Instance.GiftRecv = responseData.giftRecv;
            GiftManager.Instance.GiftLimit = responseData.giftLimit;

            // users maps friend id to a coin amount. friends is allocated only when this key
            // exists, so callers must expect null without it.
            JsonData users = JsonWrapper.GetObject(json, "users");

            if (users != null)
            {
                responseData.friends = new List<string>();
                long userCoin = 0;

                foreach (var id in users.Keys)
                {
                    long coin = JsonWrapper.GetLong(users, id);
                    userCoin += coin;
                    responseData.friends.Add(id);

                    //인박스의 선물 삭제.
                    GiftManager.Instance.RemoveFBGift(id, GiftType.facebook);
                }
            }

            return responseData;
        }

        /// <summary>
        /// For non-null json, GiftManager is cleared and its refresh time is stamped before
        /// anything is read, so the gifts added below follow a cleared manager. A null reply
        /// returns an empty GiftRecv and leaves GiftManager untouched.
        /// </summary>
        public static GiftRecv ParseFacebookGiftRecv(JsonData json)
        {
            GiftRecv responseData = new GiftRecv();


            if (json == null)
            {
                return responseData;
            }

            GiftManager.Instance.Clear();
            GiftManager.Instance.SetGiftRefreshTime();

            ParseBaseResponse(json, responseData);

            // gift_sents maps friend id to a send time, which may come as a numeric string or a
            // number. A non-empty string read goes through long.Parse, which throws on non-numeric
            // text; otherwise the numeric read is used.
            JsonData gift_sents = JsonWrapper.GetObject(json, "gift_sents");
            if (gift_sents != null)
            {
                foreach (var id in gift_sents.Keys)
                {
                    FriendTimeItem data = new FriendTimeItem();

                    data.id = id;
                    var datestr = JsonWrapper.GetString(gift_sents, id);

                    if (!string.IsNullOrEmpty(datestr))
                    {
                        data.time = long.Parse(datestr);
                    }
                    else
                    {
                        data.time = JsonWrapper.GetLong(gift_sents, id);
                    }

                    responseData.giftSentList.Add(data);

                    // Only a positive time updates FacebookManager's last gift time. A zero or
                    // missing time still lists the friend in giftSentList.
                    if (data.time > 0)
                    {
                        FacebookManager.Instance.SetLastGiftTime(data.id, data.time);
                    }
                }
            }

            // The same variable now holds gift_recvs. Each key is a sender id that becomes a
            // facebook SevenGift in INIT state with reqid "0". Name and picture are set only when
            // FacebookManager has that friend cached, and otherwise stay unset.
            gift_sents = JsonWrapper.GetObject(json, "gift_recvs");
            if (gift_sents != null)
            {
                foreach (var key in gift_sents.Keys)
                {
                    SevenGift gift = new SevenGift();
                    gift.state = GiftState.INIT;
                    gift.reqid = "0";
                    gift.fromid = key;
                    gift.message = "Get Gift box and send back.";
                    gift.kind = GiftType.facebook;

                    FBFriend frd = FacebookManager.Instance.GetFriend(gift.fromid);
                    if (frd != null)
                    {
                        gift.name = frd.Name;
                        gift.PictureUrl = frd.PictureUrl;
                        gift.coin = 0;
                        gift.ctime = 0;
                    }

                    responseData.giftList.Add(gift);
                    GiftManager.Instance.AddFBGift(gift);
                }
                // The lobby gift count is refreshed only when gift_recvs exists and a lobby scene
                // is loaded.
                CLobbyScene lobby = CSceneManager.Instance.LobbyScene;
                if (lobby != null)
                {
                    lobby.SetGiftCount();
                }
            }

            // gift_hearts is handled like gift_recvs, but each entry becomes a heart-type gift
            // with its own message.
            gift_sents = JsonWrapper.GetObject(json, "gift_hearts");
            if (gift_sents != null)
            {
                foreach (var key in gift_sents.Keys)
                {
                    SevenGift gift = new SevenGift();
                    gift.state = GiftState.INIT;
                    gift.reqid = "0";
                    gift.fromid = key;
                    gift.message = "Sent you Heart Gift.";
                    gift.kind = GiftType.heart;


                    FBFriend frd = FacebookManager.Instance.GetFriend(gift.fromid);
                    if (frd != null)
                    {
                        gift.name = frd.Name;
                        gift.PictureUrl = frd.PictureUrl;
                        gift.coin = 0;
                        gift.ctime = 0;
                    }

                    responseData.giftList.Add(gift);
                    GiftManager.Instance.AddFBGift(gift);
                }

                CLobbyScene lobby = CSceneManager.Instance.LobbyScene;
                if (lobby != null)
                {
                    lobby.SetGiftCount();
                }
            }


            // SortFBGift runs once, after gifts from both maps have been added.
            GiftManager.Instance.SortFBGift();

            return responseData;
        }

        /// <summary>
        /// Each key under users is a friend id with a send time given as a string or a number. A
        /// positive time updates FacebookManager, and every id is added to giftSentList either way.
        /// heartCount comes from the top-level hearts key even when users is absent.
        /// </summary>
        public static GiftSent ParseFacebookGiftSent(JsonData json)
        {
            GiftSent responseData = new GiftSent();

            if (json == null)
            {
                return responseData;
            }

            ParseBaseResponse(json, responseData);

            JsonData giftsent = JsonWrapper.GetObject(json, "users");

            if (giftsent != null)
            {
                foreach (var key in giftsent.Keys)
                {

                    long val = 0;

                    string datestr = JsonWrapper.GetString(giftsent, key);

                    if (!string.IsNullOrEmpty(datestr))
                    {
                        val = long.Parse(datestr);
                    }
                    else
                    {
                        val = JsonWrapper.GetLong(giftsent, key);
                    }

                    if (val > 0)
                    {
                        FacebookManager.Instance.SetLastGiftTime(key, val);
                    }

                    FriendTimeItem ft = new FriendTimeItem();
                    ft.id = key;
                    ft.time = val;

                    responseData.giftSentList.Add(ft);

                }

                CLobbyScene lobby = CSceneManager.Instance.LobbyScene;
                if (lobby != null)
                {
                    lobby.SetGiftCount();
                }
            }

            responseData.heartCount = JsonWrapper.GetLong(json, "hearts");

            return responseData;
        }

        /// <summary>
        /// Calls ClearInviteFriendTime before reading, then counts invite_sent entries whose time
        /// is above zero. For example, {"a":"170","b":0} gives InviteSent = 1. InviteSent is
        /// written only when invite_sent exists.
        /// </summary>
        public static InviteList ParserFacebookInviteList(JsonData json)
        {
            InviteList responseData = new InviteList();

            if (json == null)
            {
                return responseData;
            }


            int sentCount = 0;

            ParseBaseResponse(json, responseData);
            FacebookManager.Instance.ClearInviteFriendTime();

            JsonData invitesent = JsonWrapper.GetObject(json, "invite_sent");

            if (invitesent != null)
            {
                foreach (var key in invitesent.Keys)
                {

                    var datestr = JsonWrapper.GetString(invitesent, key);
                    long val = 0;

                    if (!string.IsNullOrEmpty(datestr))
                    {
                        val = long.Parse(datestr);
                    }
                    else
                    {
                        val = JsonWrapper.GetLong(invitesent, key);
                    }

                    if (val > 0)
                    {
                        sentCount++;
                    }
                }

                FacebookManager.Instance.InviteSent = sentCount;
            }

            return responseData;
        }

        /// <summary>
        /// Copies the invite counters into FacebookManager and reads the coin fields as unsigned
        /// values. The constructor already allocates friends, and it is replaced with a fresh list
        /// only when users exists. Each key under users is then appended as a claimed friend id.
        /// </summary>
        public static InviteClaim ParseFacebookInviteClaim(LitJson.JsonData json)
        {
            InviteClaim responseData = new InviteClaim();

            if (json == null)
            {
                return responseData;
            }
            ParseBaseResponse(json, responseData);

            responseData.inviteNum = JsonWrapper.GetInt(json, "invite_num");
            responseData.inviteSent = JsonWrapper.GetInt(json, "invite_sent");
            responseData.inviteLimit = JsonWrapper.GetInt(json, "invite_limit");

            responseData.payCoin = JsonWrapper.GetULong(json, "paycoin");
            responseData.userCoin = JsonWrapper.GetULong(json, "usercoin");

            FacebookManager.Instance.InviteNum = responseData.inviteNum;
            FacebookManager.Instance.InviteSent = responseData.inviteSent;
            FacebookManager.Instance.InviteLimit = responseData.inviteLimit;

            JsonData users = JsonWrapper.GetObject(json, "users");

            if (users != null)
            {
                responseData.friends = new List<string>();

                var inumer = users.Keys.GetEnumerator();

                long userCoin = 0;
                while (inumer.MoveNext())
                {
                    long coin = JsonWrapper.GetLong(users, inumer.Current);
                    userCoin += coin;
                    responseData.friends.Add(inumer.Current);

                }
            }

            return responseData;
        }




        /// <summary>
        /// Loads json into the TimeBonusData that CGameManager already holds, then copies its
        /// multiplier and remaining value onto GameUser. SetJsonData must run first, or GameUser
        /// gets the previous values.
        /// </summary>
        public static void ParseTimeBonus(JsonData json)
        {
            TimeBonusData responseData = CGameManager.Instance.TimebonusData;

            responseData.SetJsonData(json);

            GameUser.Instance.Multiplier = responseData.multiplier;
            GameUser.Instance.MultiplierRemain = responseData.multiplier_remain;
        }

        /// <summary>
        /// Updates CGameManager's existing DailySpinData in place; no new object is created.
        /// </summary>
        public static void ParseDailySpinBonus(JsonData json)
        {
            DailySpinData responseData = CGameManager.Instance.DailySpinData;
            responseData.SetJsonData(json);
        }

        /// <summary>
        /// Updates CGameManager's existing DailyStampData in place; no new object is created.
        /// </summary>
        public static void ParseDailyStampBonus(JsonData json)
        {
            DailyStampData responseData = CGameManager.Instance.DailyStampData;
            responseData.SetJsonData(json);
        }

        /// <summary>
        /// The vip sub-object feeds VipData, and VipGradeData receives the whole reply. Then each
        /// grades entry whose key parses as an int is passed to AddVipInfo. grades must be present,
        /// since its Count is read directly. Keys are paired with values by position i; for keys
        /// "1", "2", "note", only the first two are added.
        /// </summary>
        public static void ParseVipInfo(JsonData json)
        {
            VipData responseData = CGameManager.Instance.VipData;
            VipGradeData vipGradeData = CGameManager.Instance.VipGradeData;

            JsonData vip = JsonWrapper.GetObject(json, "vip");
            responseData.SetJsonData(vip);

            JsonData grades = JsonWrapper.GetObject(json, "grades");
            vipGradeData.SetJsonData(json);

            for (int i = 0; i < grades.Count; i++)
            {
                JsonData jsonData = grades[i];

                //Get the key
                var key = grades.Keys.ElementAt(i);

                //Try to parse the key into an int. If it's not an int continue to the next element
                int checkInt;
                if (!int.TryParse(key, out checkInt))
                {
                    continue;
                }

                vipGradeData.AddVipInfo(jsonData);
            }
        }

        /// <summary>
        /// When reply is an array, TTLReplyNew is set even if the array is empty, and one TTLData
        /// is appended for each object element; other elements are skipped. TTLReplyList is
        /// appended to and never cleared here, so repeated calls accumulate.
        /// </summary>
        public static void ParseTTLReply(JsonData json)
        {
            JsonData reply = JsonWrapper.GetArray(json, "reply");

            if (reply != null)
            {
                CGameManager.Instance.TTLReplyNew = true;

                for (int i = 0; i < reply.Count; i++)
                {
                    if (reply[i] != null && reply[i].IsObject)
                    {
                        TTLData data = new TTLData();

                        data.talkid = JsonWrapper.GetLong(reply[i], "talkid");
                        data.dt = JsonWrapper.GetLong(reply[i], "dt");
                        data.replydate = JsonWrapper.GetString(reply[i], "replydate");
                        data.talkbody = JsonWrapper.GetString(reply[i], "talkbody");
                        data.content = JsonWrapper.GetString(reply[i], "content");

                        CGameManager.Instance.TTLReplyList.Add(data);
                    }
                }
            }
        }

        /// <summary>
        /// payouts must be present, because its Count is read unguarded. Each entry becomes a
        /// productInfo: category "2x" marks it on sale, and two exact amounts set fb. The optional
        /// highroller list follows the same rules. InitializePurchasing runs after both lists are
        /// registered, and only then are the store level fields and offer flags set.
        /// </summary>
        public static void ParseStoreItem(JsonData json)
        {
            JsonData payouts = JsonWrapper.GetObject(json, "payouts");

            for (int i = 0; payouts.Count > i; i++)
            {
                productInfo responseData = new productInfo();
                responseData.SetJsonData(payouts[i]);

                if (responseData.category == "2x")
                {
                    responseData.sale = true;
                }

                // Compares amount against two literals with ==, so only those exact values set fb.
                if (responseData.amount == 199.99 || responseData.amount == 299.99)
                {
                    responseData.fb = true;
                }



                CStoreManager.Instance.AddProductInfo(responseData);
            }


            JsonData highrollerpayouts = JsonWrapper.GetObject(json, "highroller");
            if (highrollerpayouts != null)
            {
                for (int i = 0; highrollerpayouts.Count > i; i++)
                {
                    productInfo responseData = new productInfo();
                    responseData.SetJsonData(highrollerpayouts[i]);

                    if (responseData.category == "2x")
                    {
                        responseData.sale = true;
                    }

                    if (responseData.amount == 199.99 || responseData.amount == 299.99)
                    {
                        responseData.fb = true;
                    }



                    CStoreManager.Instance.AddHighProductInfo(responseData);
                }
            }



            CStoreManager.Instance.InitializePurchasing();
            CStoreManager.Instance.level = JsonWrapper.GetInt(json, "level");
            CStoreManager.Instance.levelbonus = JsonWrapper.GetDouble(json, "levelbonus");
            CStoreManager.Instance.tabOrder = JsonWrapper.GetString(json, "taborder");

            // Only an enabled value of exactly 1 turns the starter pack flag on; any other value
            // turns it off.
            JsonData starterpack = JsonWrapper.GetObject(json, "starterpack");
            int starterenabled = JsonWrapper.GetInt(starterpack, "enabled");
            if (starterenabled == 1)
            {
                GameUser.Instance.IsFirstPurchase = true;
            }
            else
            {
                GameUser.Instance.IsFirstPurchase = false;
            }


            JsonData welcomeoffer = JsonWrapper.GetObject(json, "welcomeoffer");
            // The welcome offer writes DealReamin, and the mystery deal below overwrites
            // DealReamin again when it has params.
            var welcomeenabled = JsonWrapper.GetInt(welcomeoffer, "enabled");
            if (welcomeenabled == 1)
            {
                GameUser.Instance.IsWelcomeOffer = true;
                GameUser.Instance.DealReamin = JsonWrapper.GetLong(welcomeoffer, "remain");
            }
            else
            {
                GameUser.Instance.IsWelcomeOffer = false;
            }



            // IsDeal is true only when mysterydeal and its params object both exist. remain comes
            // from the deal object itself, while productid and completed_slotid come from params.
            JsonData Dealoffer = JsonWrapper.GetObject(json, "mysterydeal");

            if (Dealoffer != null)
            {
                JsonData dealparams = JsonWrapper.GetObject(Dealoffer, "params");

                if (dealparams != null)
                {
                    GameUser.Instance.DealReamin = JsonWrapper.GetLong(Dealoffer, "remain");

                    GameUser.Instance.DealProductId = JsonWrapper.GetString(dealparams, "productid");
                    GameUser.Instance.DealSlotid = JsonWrapper.GetInt(dealparams, "completed_slotid");
                    GameUser.Instance.IsDeal = true;
                }
                else
                {
                    GameUser.Instance.IsDeal = false;
                }

            }
            else
            {
                GameUser.Instance.IsDeal = false;
            }

            GameUser.Instance.IsChangedPurchased = true;
        }

        public static void ParseUserUpdate(JsonData json)
        {
            string state = JsonWrapper.GetString(json, "state");
            string isValid = JsonWrapper.GetString(json, "is_valid");
        }

        /// <summary>
        /// Returns early, before ClearInbox, unless json is an array or an object, so invalid input
        /// leaves the existing inbox as it was. Each object entry becomes a SevenGift. A deal gift
        /// with a positive slotid updates or creates the mystery deal prize for that slot. Gifts
        /// are sorted once at the end, and the lobby inbox badge is refreshed if a lobby exists.
        /// </summary>
        public static void ParseUserInbox(JsonData json)
        {
            if (json == null || (!json.IsArray && !json.IsObject))
            {
                return;
            }

            GiftManager.Instance.ClearInbox();

            for (int i = 0; i < json.Count; ++i)
            {
                JsonData data = json[i];

                if (data.IsObject)
                {
                    SevenGift gift = new SevenGift();

                    gift.SetJsonData(data);

                    //Deal이면, 머니박스 남은 시간을 업데이트해주자.
                    if (gift.slotid > 0 && LobbyMysteryRewardType.IsDeal(gift.productid))
                    {
                        LobbyMysteryPrize prize = CGameManager.Instance.MysterySlotList.GetMysteryDealPrize(gift.slotid, gift.productid);
                        if (prize != null)
                        {
                            // The remaining time is cast to int before it is stored on the
                            // existing prize.
                            prize.remain = (int)gift.mystery_remain;
                        }
                        else
                        {
                            // No prize exists yet for this slot and product, so one is built with
                            // an empty reward key and issue target and registered in the slot
                            // list.
                            LobbyMysteryPrize prizeem = new LobbyMysteryPrize();
                            prizeem.slotid = gift.slotid;
                            prizeem.type = gift.sub;
                            prizeem.remain = (int)gift.mystery_remain;
                            prizeem.productid = gift.productid;
                            prizeem.reward_key = String.Empty;
                            prizeem.issue_target = String.Empty;

                            CGameManager.Instance.MysterySlotList.AddPrize(prizeem);
                        }
                    }

                    GiftManager.Instance.AddSevenGift(gift);
                }
            }

            GiftManager.Instance.SortSevenGift();

            int inboxCnt = GiftManager.Instance.Count();

            CLobbyScene lobby = CSceneManager.Instance.LobbyScene;
            if (lobby != null)
            {
                lobby.SetInboxCount();
            }

        }

        /// <summary>
        /// Returns an empty claim for null json; otherwise it fills the header, the inbox id and
        /// both coin values.
        /// </summary>
        public static InboxGiftClaim ParseUserInboxClaim(JsonData json)
        {
            InboxGiftClaim responseData = new InboxGiftClaim();

            if (json == null)
            {
                return responseData;
            }

            ParseBaseResponse(json, responseData);

            responseData.inboxid = JsonWrapper.GetInt(json, "inboxid");
            responseData.paycoin = JsonWrapper.GetLong(json, "paycoin");
            responseData.usercoin = JsonWrapper.GetLong(json, "usercoin");

            return responseData;
        }

        /// <summary>
        /// Returns an empty RateUs for null json; otherwise it fills the header plus kind, state,
        /// bonus and coin.
        /// </summary>
        public static RateUs ParseRateUs(JsonData json)
        {
            RateUs responseData = new RateUs();

            if (json == null)
            {
                return responseData;
            }

            ParseBaseResponse(json, responseData);
            responseData.kind = JsonWrapper.GetString(json, "kind");
            responseData.state = JsonWrapper.GetString(json, "state");
            responseData.bonus = JsonWrapper.GetLong(json, "bonus");
            responseData.coin = JsonWrapper.GetLong(json, "coin");

            return responseData;
        }


        //SlotInfo..

        public static bool LoadSlotListFromJson()
        {
            // Builds slots from asset bundle metas instead of json. Every meta with kind above 0
            // becomes a locked SlotData registered under its kind, and the method returns true in
            // all cases.
            Dictionary<string, AssetBundles.AssetBundleMeta> metas = AssetBundles.AssetBundleManager.Instance.GetMetas();

            Dictionary<string, AssetBundles.AssetBundleMeta>.Enumerator iee = metas.GetEnumerator();
            AssetBundles.AssetBundleMeta meta = null;

            while (iee.MoveNext())
            {
                meta = iee.Current.Value;

                if (meta != null && meta.kind > 0)
                {
                    SlotData item = new SlotData();

                    item.permanent = meta.permanent;
                    item.badge = meta.badge;
                    item.scene = meta.name;
                    item.name = meta.alias;
                    item.kind = meta.kind;
                    item.release = meta.version;
                    item.image = meta.image;
                    item.assetBundle = meta.name;
                    item.slock = true;
                    item.slotState = SlotState.LOCK;


                    // A comingsoon badge makes the slot's level equal to its kind; for example,
                    // kind 12 gives level 12.
                    if (item.badge == "comingsoon")
                    {
                        item.level = item.kind;
                    }

                    CGameManager.Instance.AddSlotInfo((int)item.kind, item);
                }
            }


            return true;
        }

        /// <summary>
        /// Clears LobbyStage and LobbyEventUrl, then rebuilds them. Page 0 takes the landing
        /// entries in the order Event, newslot, featured, coming, lastplayed, and pages 1 and up
        /// take the stage rows. landing, events and stage are used without null checks, so all
        /// three must be present.
        /// </summary>
        public static void ParseLobbyStage(JsonData json)
        {
            CGameManager.Instance.LobbyStage.Clear();
            CGameManager.Instance.LobbyEventUrl.Clear();

            //LANDING
            JsonData landing = JsonWrapper.GetObject(json, "landing");

            JsonData events = JsonWrapper.GetArray(landing, "events");


            for (int i = 0; i < events.Count; i++)
            {
                int idx = JsonWrapper.GetInt(events[i], "idx");
                string cdn_url = JsonWrapper.GetString(events[i], "cdn_url");
                string action_redirect = JsonWrapper.GetString(events[i], "action_redirect");

                CGameManager.Instance.LobbyEventUrl.Add(new LobbyEvent(idx, cdn_url, action_redirect));
            }

            // Page 0 gets the Event entry before any landing slot is added.
            CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, "Event", "event", -1, 0, 0, false));

            JsonData newslot = JsonWrapper.GetObject(landing, "newslot");
            if (newslot != null)
            {
                AddLandingSlotInfo(newslot, "newslot");
            }

            JsonData featured = JsonWrapper.GetObject(landing, "featured");
            if (featured != null)
            {
                AddLandingSlotInfo(featured, "featured");
            }

            JsonData coming = JsonWrapper.GetObject(landing, "coming");
            if (coming != null)
            {
                AddLandingSlotInfo(coming, "coming");
            }

            // pages is read as a string and parsed; a missing or non-numeric value leaves ipage at
            // 0, because TryParse sets it to 0 on failure.
            string pageindex = JsonWrapper.GetString(json, "pages");
            int ipage = 0;
            int.TryParse(pageindex, out ipage);

            // When landing has neither featured nor coming, a placeholder slot of kind 999 is
            // registered first so that AddLandingSlotInfo can look it up. It is then passed
            // through as a coming entry, so page 0 still gets a coming slot.
            if (featured == null && coming == null)
            {
                SlotData item = new SlotData();
                item.name = "comming";
                item.kind = 999;
                item.image = "ComingStage";
                item.assetBundle = "ComingStage";
                item.slotState = SlotState.LOCK;
                item.stagePosition = ipage;
                CGameManager.Instance.AddSlotInfo(item.kind, item);

                JsonData mvalue = JsonWrapper.ToJsonData("{\"slotid\":999,\"level_limited\":40,\"shape\":\"NORMAL\"}");
                AddLandingSlotInfo(mvalue, "coming");
            }


            // A missing or non-numeric lastplayed gives id 0. The entry is added directly rather
            // than through AddLandingSlotInfo, so no slot's islastplayed flag is set here.
            string lastplayed = JsonWrapper.GetString(landing, "lastplayed");
            int lastplayedid = 0;
            int.TryParse(lastplayed, out lastplayedid);
            CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, "lastplayed", "lastplayed", lastplayedid, 0, 0, false));

            JsonData backgrounds = JsonWrapper.GetArray(landing, "backgrounds");
            if (backgrounds != null)
            {
                for (int i = 0; i < backgrounds.Count; i++)
                {
                    JsonData datas = backgrounds[i];
                    int bgid = JsonWrapper.GetInt(datas, "bgid");
                    string updated_at = JsonWrapper.GetString(datas, "updated_at");
                    string src = JsonWrapper.GetString(datas, "src");

                    // Each background overwrites LandingBGUrl, so the last entry in the array
                    // wins.
                    CGameManager.Instance.LandingBGUrl = src;
                }
            }

            //STAGE
            int userlevel = GameUser.Instance.Level;
            // stage is an array of pages, each an array of slot entries. Page numbers start at 1
            // because 0 is the landing row, and slotorder counts from 1 within each page. For
            // example, the third entry of stage[1] gets page 2 and order 3.
            JsonData stage = JsonWrapper.GetArray(json, "stage");

            for (int p = 0; p < stage.Count; p++)
            {
                int page = p + 1;
                JsonData stageCatch = stage[p];

                int slotorder = 0;
                for (int i = 0; i < stageCatch.Count; i++)
                {
                    int slotid = JsonWrapper.GetInt(stageCatch[i], "slotid");
                    int level_limited = JsonWrapper.GetInt(stageCatch[i], "level_limited");
                    string shape = JsonWrapper.GetString(stageCatch[i], "shape");
                    slotorder++;

                    // EVENT shapes add an event entry without touching SlotData. Every other shape
                    // makes sure a SlotData exists, creating a minimal one named by its slot id if
                    // needed.
                    if (shape == "EVENT")
                    {
                        CGameManager.Instance.LobbyStage.Add(page, new LobbyStage(page, shape, "event", slotid, level_limited, slotorder, false));
                    }
                    else
                    {
                        SlotData item = CGameManager.Instance.GetSlotInfo(slotid);
                        if (item == null)
                        {
                            item = new SlotData();
                            item.name = slotid.ToString();
                            item.scene = slotid.ToString();
                            item.kind = slotid;
                            CGameManager.Instance.AddSlotInfo(slotid, item);
                        }

                        // Level and order are written onto the shared SlotData each time the slot
                        // appears, so a slot listed on two pages keeps the values from the later
                        // one.
                        item.level = level_limited;
                        item.order = slotorder;

                        // These shapes only ever set flags to true; other shapes leave flags from
                        // earlier calls as they were.
                        if (shape == "MYSTERY")
                        {
                            item.ismystery = true;
                        }
                        else if (shape == "COMING_NORMAL")
                        {
                            item.iscomingsoon = true;
                        }
                        else if (shape == "COMING_MYSTERY")
                        {
                            item.ismystery = true;
                            item.iscomingsoon = true;
                        }

                        CGameManager.Instance.LobbyStage.Add(page, new LobbyStage(page, item.name, "slot", slotid, level_limited, slotorder, false));
                    }
                }
            }

            JsonData opentoall = JsonWrapper.GetObject(json, "opentoall");
            if (opentoall != null)
            {
                CGameManager.Instance.LobbySlotOpenToAll.SetJsonData(opentoall);
            }

            // Unlocks are applied last, once SlotData exists for every non-event stage slot.
            SetUserUnlockSlotList(json);
        }

        /// <summary>
        /// For a known slot, newslot and featured unlock it, lastplayed and coming only set a flag,
        /// and a page-0 entry with order 0 is added for every type. For an unknown slot, only
        /// newslot, featured and lastplayed add an entry, flagged true and carrying the json order,
        /// so an unknown coming slot adds nothing.
        /// </summary>
        private static void AddLandingSlotInfo(JsonData json, string type)
        {
            int slotid = JsonWrapper.GetInt(json, "slotid");
            int level_limited = JsonWrapper.GetInt(json, "level_limited");
            string shape = JsonWrapper.GetString(json, "shape");
            int page = JsonWrapper.GetInt(json, "page");
            int order = JsonWrapper.GetInt(json, "order");
            string badge = JsonWrapper.GetString(json, "badge");

            SlotData slot = CGameManager.Instance.GetSlotInfo(slotid);
            if (slot != null)
            {
                slot.landingBadge = badge;

                if (type == "newslot")
                {
                    slot.isnewslot = true;
                    slot.slock = false;
                    slot.slotState = SlotState.UNLOCK;
                }
                else if (type == "featured")
                {
                    slot.isfeatured = true;
                    slot.slock = false;
                    slot.slotState = SlotState.UNLOCK;
                }
                else if (type == "lastplayed")
                {
                    slot.islastplayed = true;
                }
                else if (type == "coming")
                {
                    slot.iscomingsoon = true;
                }


                CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, slot.name, type, slotid, level_limited, 0, false));
            }
            else
            {
                if (type  == "newslot")
                {
                    CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, type, "newslot", slotid, level_limited, order, true));
                }
                else if (type == "featured")
                {
                    CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, type, "featured", slotid, level_limited, order, true));
                }
                else if (type == "lastplayed")
                {
                    CGameManager.Instance.LobbyStage.Add(0, new LobbyStage(0, type, "lastplayed", slotid, level_limited, order, true));
                }
            }
        }

        private static void AddStageSlotInfo(JsonData json)
        {
        }

        /// <summary>
        /// Clears unlock info, then unlocks the SlotData for each key of unlocks and refreshes its
        /// lastplay from Settings. A key that cannot be converted to int makes Convert.ToInt32
        /// throw. Keys with no registered slot are skipped.
        /// </summary>
        public static void SetUserUnlockSlotList(JsonData data)
        {
            CGameManager.Instance.ClearSlotUnlockInfo();

            JsonData unlocks = JsonWrapper.GetObject(data, "unlocks");

            if (unlocks != null && unlocks.IsObject)
            {
                for (int i = 0; i < unlocks.Count; i++)
                {
                    string key = unlocks.Keys.ElementAt(i);
                    int slotid = System.Convert.ToInt32(key);
                    string id = unlocks[i].ToString();

                    SlotData item = CGameManager.Instance.GetSlotInfo(slotid);
                    if (item != null)
                    {
                        item.kind = slotid;
                        item.lastplay = Settings.Instance.GetLastSlotGameTime(item.scene);
                        item.slock = false;
                        item.slotState = SlotState.UNLOCK;

                        // A comingsoon badge overrides the state just set, giving COMINGSOON
                        // instead of UNLOCK.
                        if (item.badge == "comingsoon")
                        {
                            item.slotState = SlotState.COMINGSOON;
                        }


                        // isopentoall is true only when the entry's string form is exactly "9".
                        if (id == "9")
                        {
                            item.isopentoall = true;
                        }
                        else
                        {
                            item.isopentoall = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only clears slot unlock info; json is not read.
        /// </summary>
        public static void ParseSlotList(JsonData json)
        {
            CGameManager.Instance.ClearSlotUnlockInfo();
        }

        /// <summary>
        /// Each key is a slot kind, and its value's string form becomes that slot's version.
        /// lastplay is refreshed at the same time, and kinds with no registered slot are ignored.
        /// </summary>
        public static void SetSlotVersions(JsonData data)
        {
            JsonData slot_versions = JsonWrapper.GetObject(data, "slot_versions");

            if (slot_versions != null && slot_versions.IsObject)
            {
                for (int i = 0; i < slot_versions.Count; i++)
                {
                    string key = slot_versions.Keys.ElementAt(i);
                    string value = slot_versions[i].ToString();
                    int slotKind = System.Convert.ToInt32(key);
                    SlotData slotData = CGameManager.Instance.GetSlotInfo(slotKind);
                    if (slotData != null)
                    {
                        slotData.version = value;

                        slotData.lastplay = Settings.Instance.GetLastSlotGameTime(slotData.scene);
                    }
                }
            }
        }

        //FB

        public static void OnFBFriendsCallback(bool rv, string json)
        {
            //call get user info after getting friend list.
            //call udpate after getting friend list.
            if (rv && CLoginManager.Instance.State == CLoginManager.LoginState.login_success)
            {
                // Both requests go out only when the friend fetch reported success and login is in
                // login_success state; UserUpdate is requested before GameUserInfo.
                CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserUpdate,
                       null,
                       null);

                CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.GameUserInfo,
                       null,
                       null);
            }
        }

        /// <summary>
        /// buddy_info maps friend id to an object holding coin and level. Only friends already
        /// cached by FacebookManager are updated; other ids are ignored.
        /// </summary>
        public static void ParseFacebookGameUserInfo(JsonData json)
        {
            FacebookManager fm = FacebookManager.Instance;
            JsonData buddy_info = JsonWrapper.GetObject(json, "buddy_info");

            if (buddy_info != null && buddy_info.IsObject)
            {
                for (int i = 0; i < buddy_info.Count; i++)
                {
                    var key = buddy_info.Keys.ElementAt(i);

                    long coin = JsonWrapper.GetLong(buddy_info[i], "coin");
                    int level = JsonWrapper.GetInt(buddy_info[i], "level");

                    FBFriend user = fm.GetFriend(key);
                    if (user != null)
                    {
                        user.Coin = coin;
                        user.Level = level;
                    }
                }
            }
        }




        ////RUNTIME


        public static void ParseSlotRuntime(JsonData json)
        {
            // Reset to null first, so a reply without catalog leaves no range. Otherwise the array
            // is rebuilt in catalog order using LitJson's explicit int conversion, which throws
            // for entries that are not ints.
            CGameManager.Instance.LevelBetRange = null;

            JsonData catalog = JsonWrapper.GetArray(json, "catalog");
            if (catalog != null)
            {
              CGameManager.Instance.LevelBetRange = new int[catalog.Count];

                for (int it = 0; it < catalog.Count; it++)
                {
                    CGameManager.Instance.LevelBetRange[it] = (int)catalog[it];
                }
            }
        }

        ////PopData

        public static void ParseWebPopup(JsonData json)
        {
            // records and quartz are always overwritten. The item list is cleared and rebuilt only
            // when items exists, so a reply without items keeps the previous list. Each item with
            // a non-empty resurl starts an image load.
            WebPopData data = CGameManager.Instance.WebPopData;
            data.records = JsonWrapper.GetInt(json, "records");
            data.quartz = JsonWrapper.GetLong(json, "quartz");

            JsonData items = JsonWrapper.GetArray(json, "items");

            if (items != null)
            {
                data.List.Clear();

                for (int p = 0; p < items.Count; p++)
                {
                    WebItem webitem = new WebItem();
                    webitem.SetJsonData(items[p]);
                    if (webitem.resurl != null && webitem.resurl.Length > 0)
                    {
                        CImageManager.Instance.LoadNormalImage(webitem.resurl, null, null, false, false, ImageCacheType.NORMAL, string.Empty);
                    }
                    data.List.Add(webitem);
                }

                // Sorting by ascending order_idx happens only when records exceeds 1. Otherwise
                // the list keeps its received order, whatever its actual length.
                if (data.records > 1)
                {
                    data.List.Sort(delegate (WebItem x, WebItem y)
                    {
                        if (x.order_idx > y.order_idx)
                        {
                            return 1;
                        }
                        else if (x.order_idx < y.order_idx)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    });
                }
            }
        }
    }
}
