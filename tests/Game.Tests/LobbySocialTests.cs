/*
 * Shared lobby script pieces and Facebook account files, then tests for gifts, the inbox, mystery
 * cards and rate us. Each test starts its own server, plays Player scripts and checks the printed
 * screens against the server's log lines with paycoin and coin. The screens are often split at a
 * command's echo into before and after. Reusing a data dir or an account file makes a later play
 * continue the same player, and the gift test runs two players at once against one server. The
 * asserted balances build on 52,000 after the day one stamp.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's own jobs: rate us, gifts, inbox, mystery slots.</summary>
    static class Lobby
    {
        /// <summary>
        /// These ids serve both as account ids and in friend lists; a friend's printed name is
        /// "Friend " plus the id.
        /// </summary>
        public const string Alex = "100000000000001";
        public const string Blair = "100000000000002";
        public const string Casey = "100000000000003";

        /// <summary>Signs in with Facebook and takes the day's first popups away (stamp collected, wheel closed).</summary>
        public const string FacebookStart =
            "click Canvas/BT_Facebook\nwait 10\n" +
            "click PopUI(Clone)/DailyStamp/Days/Day01/Today\nwait 2\nclick PopUI(Clone)/DailyStamp/CollectBT\nwait 3\n" +
            CloseWheel;

        /// <summary>
        /// FacebookStart can use this constant although it is declared below, since C# resolves
        /// constants regardless of order.
        /// </summary>
        public const string CloseWheel = "click PopUI(Clone)/DailySpin/Free/BT_Close\nwait 1\nclick PopUI(Clone)/DailySpin/Free/BT_Close\nwait 1\n";

        /// <summary>A Facebook account file for the stand-in: the user, the friends, the friends permission granted before.</summary>
        public static Dictionary<string, string> Account(string id, string first, string last, params string[] friends)
        {
            var list = new List<string>();
            // Ids and names go into the JSON unescaped, so they must hold no quotes or
            // backslashes.
            foreach (var f in friends) list.Add("{ \"id\": \"" + f + "\", \"name\": \"Friend " + f + "\" }");
            // A fresh data dir per call keeps the accounts of concurrent players in separate
            // files.
            string file = Path.Combine(PlayerRun.NewDataDir(), "account.json");
            // user_friends is already granted, and one invitable friend, "invitable-1", is always
            // listed, which is the one the invite tab shows.
            File.WriteAllText(file, "{ \"id\": \"" + id + "\", \"first_name\": \"" + first + "\", \"last_name\": \"" + last +
                "\", \"name\": \"" + first + " " + last + "\", \"granted\": [\"public_profile\", \"email\", \"user_friends\"], \"friends\": [" +
                string.Join(", ", list) + "], \"invitable_friends\": [{ \"id\": \"invitable-1\", \"name\": \"Eli Brook\" }] }");
            // Meant to be passed as the env of Play.
            return new Dictionary<string, string> { ["FB_ACCOUNT_FILE"] = file };
        }
    }

    public class GiftTests
    {
        [Fact]
        public async Task GiftsGoToFriendsWhoCollectOneOrAllAndASentBackGiftIsAHeartWithAMysteryPickWhosePurchaseEndsUnpaid()
        {
            using (var server = new GameServerRun())
            {
                var alex = Lobby.Account(Lobby.Alex, "Alex", "Player", Lobby.Blair, Lobby.Casey);
                // Kept for the heart play below, which continues as Alex.
                string alexData = PlayerRun.NewDataDir();
                const string Send = "PopUI(Clone)/Gifts/Tab/SendBox";
                const string Invite = "PopUI(Clone)/Gifts/Tab/InviteBox";
                var sent = server.Play(Lobby.FacebookStart + "click UI/LobbyUI/Gift/Friends\nwait 2\nclick PopUI(Clone)/Gifts/Tab/Toggle/SendTab\nwait 1\n" +
                    "screen " + Send + "\nclick " + Send + "/SendBtn\nwait 2\nscreen PopUI(Clone)/MysteryGift\nclick PopUI(Clone)/MysteryGift/Mystery_PopUp/Collect\nwait 1\n" +
                    "click PopUI(Clone)/Gifts/Tab/Toggle/SendTab\nwait 1\nscreen " + Send + "\nclick PopUI(Clone)/Gifts/Tab/Toggle/InviteTab\nwait 1\n" +
                    "click " + Invite + "/InviteBtn\nwait 3\nscreen PopUI(Clone)/InviteGift/MoreFriends/Frame01\nclick PopUI(Clone)/InviteGift/BT_Close\nwait 4\nscreen UI/TopUI(Clone)/Balance\n",
                    alexData, alex);
                // lists[0] holds everything before the send click and lists[1] everything after,
                // so Blair leaves the send list once sent to.
                string[] lists = sent.Out.Split("> click " + Send + "/SendBtn");
                Assert.Contains("Name [Text \"Friend " + Lobby.Blair + "\"]", lists[0]);
                Assert.DoesNotContain("Friend " + Lobby.Blair, lists[1]);
                // One send went to both friends.
                Assert.Contains("gift_sent users [\"" + Lobby.Blair + "\",\"" + Lobby.Casey + "\"] user " + Lobby.Alex, server.Output);
                Assert.Contains("MysteryGift\n  Mystery_PopUp\n    TextCount [Text \"1\"]", lists[1]);

                // The invite tab lists the invitable friend; inviting pays the invite reward.
                Assert.Contains("invite_claim users [\"invitable-1\"] user " + Lobby.Alex + " paycoin 2000 coin 54000", server.Output);
                Assert.Contains("FriendValue [Text \"Invited 1 Friend(s)\"]\n  CoinValue [ImageFont \"2,000\"]", lists[1]);
                Assert.Contains("Value [Text \"54,000\"]", PlayerRun.After(sent, "> screen UI/TopUI(Clone)/Balance"));

                // Blair collects Alex's gift from its row (and sends one back); Casey collects all.
                const string Collect = "PopUI(Clone)/Gifts/Tab/CollectBox";
                // Task.Run lets Blair's and Casey's players run at once against the one server,
                // each with its own account file.
                var blair = Task.Run(() => server.Play(Lobby.FacebookStart + "click UI/LobbyUI/Gift/Friends\nwait 2\n" +
                    "click " + Collect + "/collectTableCell1/collectCell/CollectBtn\nwait 1\nscreen PopUI(Clone)/MysteryGift\nwait 3\nscreen UI/TopUI(Clone)/Balance\n",
                    null, Lobby.Account(Lobby.Blair, "Blair", "Stone", Lobby.Alex)));
                var casey = Task.Run(() => server.Play(Lobby.FacebookStart + "click UI/LobbyUI/Gift/Friends\nwait 2\n" +
                    "click " + Collect + "/CollectBtn\nwait 2\nscreen PopUI(Clone)/CollectGift\nclick PopUI(Clone)/CollectGift/BT_Collect\nwait 2\nscreen UI/TopUI(Clone)/Balance\n",
                    null, Lobby.Account(Lobby.Casey, "Casey", "Reed", Lobby.Alex)));
                // Awaiting the same task twice just gives its result again.
                Assert.Contains("TextCount [Text \"1\"]", (await blair).Out);
                // 53,000 is 52,000 after the stamp plus Alex's 1,000 gift; Casey's collect all
                // ends the same, with one gift.
                Assert.Contains("Value [Text \"53,000\"]", (await blair).Out);
                Assert.Contains("GiftValue [Text \"1\"]\n  Num [ImageFont \"1,000\"]", (await casey).Out);
                Assert.Contains("Value [Text \"53,000\"]", (await casey).Out);
                Assert.Contains("gift_claim users [\"" + Lobby.Alex + "\"] user " + Lobby.Blair + " paycoin 1000 coin 53000", server.Output);
                Assert.Contains("gift_sent users [\"" + Lobby.Alex + "\"] user " + Lobby.Blair, server.Output);

                // Blair's gift back is a heart for Alex: its mystery pick pays, the paid pick's purchase ends unpaid.
                const string Mystery = "PopUI(Clone)/MysteryGift";
                // Continues Alex through alexData and his account; the script closes only the
                // wheel before opening the gifts.
                var heart = server.Play("wait 10\n" + Lobby.CloseWheel + "click UI/LobbyUI/Gift/Friends\nwait 2\n" +
                    "click " + Collect + "/collectTableCell1/collectCell/CollectHeart\nwait 2\n" +
                    "click " + Mystery + "/Normal/Pick_Me_On/Pick_Me_Center\nwait 1\nscreen " + Mystery + "/Normal/Image_Font_All\n" +
                    "click " + Mystery + "/Normal/Collect\nwait 5\nclick " + Mystery + "/Get/Collect\nwait 2\nscreen " + Mystery + "\nscreen UI/TopUI(Clone)/Balance\n", alexData, alex);
                // The heart's pick pays 5,000, so 54,000 becomes 59,000.
                Assert.Contains("gift_heart users [\"" + Lobby.Blair + "\"] user " + Lobby.Alex + " paycoin 5000 coin 59000", server.Output);
                Assert.Contains("Image_Font_Center [ImageFont \"5,000\"]", heart.Out);
                // The paid pick's purchase fails, the Get panel still offers its pick, and no
                // gift_lucky request is logged.
                Assert.Contains("OnPurchaseFailed", heart.Err);
                Assert.Contains("Get\n    Pick_Me_On", heart.Out);
                Assert.Contains("Value [Text \"59,000\"]", heart.Out);
                Assert.DoesNotContain("gift_lucky", server.Output);
            }
        }
    }

    public class InboxTests
    {
        [Fact]
        public void TheInboxListsTheServersItemsAndClaimingOnePaysItAndTakesItAway()
        {
            using (var server = new GameServerRun())
            {
                const string Inbox = "PopUI(Clone)/Gifts/Tab/InboxBox";
                // Signs in as a guest and clears the stamp and the wheel by hand, since
                // FacebookStart would sign in with Facebook.
                var run = server.Play("click Canvas/BT_Guest\nwait 10\n" +
                    "click PopUI(Clone)/DailyStamp/Days/Day01/Today\nwait 2\nclick PopUI(Clone)/DailyStamp/CollectBT\nwait 3\n" + Lobby.CloseWheel +
                    "screen UI/LobbyUI/Gift\nclick UI/LobbyUI/Gift/Inbox\nwait 2\nscreen " + Inbox + "\n" +
                    "click " + Inbox + "/inboxTableCell1/inboxCell/Coins/CollectBtn\nwait 3\nscreen " + Inbox + "\nscreen UI/TopUI(Clone)/Balance\nscreen UI/LobbyUI/Gift\n");
                // The separator is the echo of the claim click followed by the wait; parts[0] is
                // the inbox before the claim and parts[1] after it.
                string[] parts = run.Out.Split("CollectBtn\n> wait 3");
                Assert.Contains("InboxNew\n    Num [Text \"1\"]", parts[0]);
                Assert.Contains("Name [Text \"Welcome to the casino! Here are some coins to start with.\"]", parts[0]);
                // The Text's string is printed as stored, rich-text tags included.
                Assert.Contains("Value [Text \"10,000 <color=#AFAFAFFF><size=25>  / 6 days left </size></color>\"]", parts[0]);
                Assert.Contains("user_inbox type query user 9000000000000000001", server.Output);
                // 10,000 on 52,000 gives 62,000.
                Assert.Contains("user_inbox type claim user 9000000000000000001 paycoin 10000 coin 62000", server.Output);
                Assert.DoesNotContain("Welcome to the casino!", parts[1]);
                Assert.Contains("Value [Text \"62,000\"]", parts[1]);
                // The new-item badge is gone once the only item is claimed.
                Assert.DoesNotContain("InboxNew", parts[1]);
            }
        }
    }

    public class MysteryTests
    {
        [Fact]
        public void MysteryCardsShowTheirLockAndMissionsAndAFinishedCardOpensToPrizesUsedAtOnceOrKeptInTheInbox()
        {
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_PAID"] = "1" }))
            {
                string data = PlayerRun.NewDataDir();
                const string Card = "LobbyMain/Stage/Content/StageFirst(Clone)/mf";
                // One data dir serves both plays: the card's missions are done in the first, and
                // its prizes are opened in the second.
                var missions = server.Play("click Canvas/BT_Guest\nwait 10\nscreen LobbyMain/Stage/Content/Stage(Clone)/za/Status\n" +
                    "click " + Card + "/MysteryBT\nwait 2\nscreen " + Card + "/Status\nclick " + Card + "/Status/MissionLeft/CloseBT\n" +
                    "click PopUI(Clone)/DailyStamp/Days/Day01/Today\nwait 2\nclick PopUI(Clone)/DailyStamp/CollectBT\nwait 3\n" + Lobby.CloseWheel +
                    "click UI/LobbyUI/TimeBonus/CollectBtn\nwait 2\nclick " + Card + "/MysteryBT\nwait 2\nscreen " + Card + "/Status\n", data);
                // The za machine's card shows a lock at level 87.
                Assert.Contains("MysteryLock [Button]\n    Level [ImageFont \"87\"]", missions.Out);
                // panels[1] is the card before the stamp is collected and panels[2] the card after
                // the time bonus: the stamp at 0/1, then the time bonus at 1/1 with a full bar and
                // a check.
                string[] panels = missions.Out.Split("> screen " + Card + "/Status");
                Assert.Contains("Text [Text \"Collect the daily stamp\"]\n        Value [Text \"0/1\"]", panels[1]);
                Assert.Contains("Text [Text \"Collect the timely bonus\"]\n        Value [Text \"1/1\"]", panels[2]);
                Assert.Contains("Value [Text \"1/1\"]\n        Bar [Image fill=1]\n        BarComplete\n        Check", panels[2]);
                // The logged j number differs by step: 4098 here, 48 when the finished card opens,
                // and 4099 for each prize.
                Assert.Contains("mystery j 4098 slotid 4 user 9000000000000000001", server.Output);

                // The next start: the finished card opens to its three prizes.
                var prizes = server.Play("wait 10\n" + Lobby.CloseWheel + "click " + Card + "/MysteryBT\nwait 3\nscreen PopUI(Clone)/MysteryDeal\n" +
                    "click PopUI(Clone)/MysteryDeal/BT_Inbox\nwait 2\nscreen PopUI(Clone)/MysteryLevelBooster\nclick PopUI(Clone)/MysteryLevelBooster/BT_OK\nwait 2\nscreen UI/TopUI(Clone)\n" +
                    "screen PopUI(Clone)/MysteryMultiplier\nclick PopUI(Clone)/MysteryMultiplier/BT_OK\nwait 3\nscreen UI/LobbyUI\n" +
                    "click UI/TopUI(Clone)/BuyCoins/Type03/Btn_Deal\nwait 1\nscreen PopUI(Clone)/MysteryDeal/PopImage\nclick PopUI(Clone)/MysteryDeal/BT_Buy\nwait 2\n" +
                    "screen " + Card + "\nclick UI/LobbyUI/Gift/Inbox\nwait 2\nscreen PopUI(Clone)/Gifts/Tab/InboxBox\n", data);
                Assert.Contains("mystery j 48 slotid 4 user 9000000000000000001", server.Output);
                // The deal sells at 4.99 against a was-price of 9.99.
                Assert.Contains("NowValue [ImageFont \"4.99\"]", prizes.Out);
                Assert.Contains("MysteryLevelBooster\n  PopBG(Clone)\n  BT_OK [Button]", prizes.Out);
                // The booster used at once: the top bar's 2x mark and booster bar with its day counting down.
                string top = PlayerRun.After(prizes, "> screen UI/TopUI(Clone)\n");
                Assert.Contains("2XImg\n  Boost\n", top);
                // A 24-hour booster started seconds ago reads 23:59:xx; likewise the three-day
                // deal below reads 71:59:xx, which is 72 hours less a few seconds.
                Assert.Contains("Time [ImageFont \"23:59:", top);
                // The deal kept in the inbox: the top bar's deal button counts its 3 days; its purchase ends unpaid.
                Assert.Contains("Type03\n      Btn_Buy [Button]\n      Btn_Deal [Button]\n      Time [ImageFont \"71:59:", top);
                Assert.Contains("WasValue [ImageFont \"9.99\"]", PlayerRun.After(prizes, "> screen PopUI(Clone)/MysteryDeal/PopImage"));
                // The purchase of the deal's product fails in the Player.
                Assert.Contains("OnPurchaseFailed: FAIL. Product: '7000500'", prizes.Err);
                Assert.Contains("MysteryMultiplier\n  PopBG(Clone)\n  BT_OK [Button]", prizes.Out);
                // Three prizes: the deal went to the inbox, and the booster and the multiplier
                // were used at once.
                Assert.Contains("mystery j 4099 slotid 4 rewardkey DEAL_2X_4.99 target INBOX", server.Output);
                Assert.Contains("mystery j 4099 slotid 4 rewardkey LEVEL_BOOST_2X_24_HOUR target INSTANT", server.Output);
                Assert.Contains("mystery j 4099 slotid 4 rewardkey MULTIPLIER_20X_24_HOUR target INSTANT", server.Output);
                // The 20X multiplier used at once: the lobby's daily spin and time bonus show 20x.
                Assert.Contains("Multiplier\n      20x\n  TimeBonus\n    TimeBar\n      Bar\n      20x\n", PlayerRun.After(prizes, "> screen UI/LobbyUI"));
                // The card shows a full machine button, and the kept deal appears under its title.
                Assert.Contains("MachineBT [Image fill=1] [Button]", prizes.Out);
                Assert.Contains("SUPER SPECIAL DEAL", prizes.Out);
            }
        }
    }

    public class RateUsTests
    {
        [Fact]
        public void BackInTheLobbyAtLevelSixRateUsAsksAndItsYesClaimsTheBonus()
        {
            // Five level-ups on TF, then back to the lobby: the stored level is 6, so the lobby asks.
            string spin = "click UI/BottomUI/btnSpin\nwait 5\n";
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_FORCE"] = "levelup" }))
            {
                var run = server.Play("click Canvas/BT_Guest\nwait 12\nclick LobbyMain/Stage/Content/Stage(Clone)/tf/MachineBT\nwait 5\n" +
                    spin + spin + spin + spin + spin + "click UI/TopUI(Clone)/Btn_Lobby\nwait 6\nscreen PopUI(Clone)/RateUs\n" +
                    "click PopUI(Clone)/RateUs/01/BT_Yes\nwait 1\nclick PopUI(Clone)/RateUs/02/BT_OK\nwait 3\nscreen PopUI(Clone)\n");
                // The first panel asks with Yes and No; after Yes and OK, the store link is opened
                // and a claim is logged.
                Assert.Contains("RateUs\n  PopBG(Clone)\n  BT_Close [Button]\n  01\n    BT_Yes [Button]\n    BT_No [Button]", run.Out);
                Assert.Contains("rate_us kind check", server.Output);
                Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=com.example.slots", run.Out);
                // The claim's pay is not fixed here, so any balance matches.
                Assert.Matches(@"rate_us kind claim .*coin \d+", server.Output);
                // Only the last PopUI dump counts, cut from the final screen echo; if that echo
                // were missing, LastIndexOf would give -1 and Substring would throw.
                Assert.DoesNotContain("RateUs", run.Out.Substring(run.Out.LastIndexOf("> screen PopUI(Clone)")));
            }
        }
    }
}
