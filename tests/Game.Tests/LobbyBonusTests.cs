/*
 * Plays Player scripts of click, wait and screen commands against a fresh server and checks both
 * sides: the Player's printed screen dumps and the server's log lines with their paycoin and coin
 * balances. Where the server draws a pay, the helpers read it back from the log so that the screen
 * can be compared with it. Tests that span days write seconds into a clock file between plays and
 * reuse one data dir, so the later play continues the same account.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's own bonuses: played through the Player against the server stand-in.</summary>
    public class LobbyBonusTests
    {
        /// <summary>
        /// Popup paths under the lobby's popup clone, shared by the scripts below.
        /// </summary>
        const string Stamp = "PopUI(Clone)/DailyStamp";
        const string Spin = "PopUI(Clone)/DailySpin";

        static long Coins(string text) => long.Parse(text.Replace(",", ""));

        /// <summary>The last balance the server logged for a request of this proto.</summary>
        static long ServerCoin(string log, string proto)
        {
            // The last match is taken, so the newest request counts; the leading space keeps
            // "paycoin" from matching " coin". With no match, the index is -1 and the indexer
            // throws.
            var m = Regex.Matches(log, " " + proto + " .* coin (\\d+)");
            return long.Parse(m[m.Count - 1].Groups[1].Value);
        }

        /// <summary>The pay of the last claim the server logged for this proto.</summary>
        static long Paycoin(string log, string proto)
        {
            // Like ServerCoin, but only claim lines count, and the pay is read rather than the
            // balance.
            var m = Regex.Matches(log, " " + proto + " kind claim .* paycoin (\\d+)");
            return long.Parse(m[m.Count - 1].Groups[1].Value);
        }

        [Fact]
        public void StartUpPopupsShowOneAfterTheOtherAsEachCloses()
        {
            string clock = Path.GetTempFileName();
            File.WriteAllText(clock, "0");
            // The two named popups are expected last, in this order, after the lobby's own four.
            var env = new Dictionary<string, string> { ["GAME_SERVER_CLOCK"] = clock, ["GAME_SERVER_POPUPS"] = "NEWSLOT,SALE" };
            using (var server = new GameServerRun(env))
            {
                string data = PlayerRun.NewDataDir();
                // This first play only creates the guest account in data; the clock then jumps
                // three days (259,200 s) before the second play.
                server.Play("click Canvas/BT_Guest\nwait 10\n", data);
                File.WriteAllText(clock, (3 * 86400).ToString());
                const string Pop = "PopUI(Clone)";
                var run = server.Play("wait 10\nscreen " + Pop + "\nclick " + Pop + "/FBReward/BT_Collect\nwait 1\n"
                    + "screen " + Pop + "\nclick " + Pop + "/WelcomeBack/BT_Collect\nwait 1\n"
                    + "screen " + Pop + "\nclick " + Stamp + "/Days/Day01/Today\nwait 1\nclick " + Stamp + "/CollectBT\nwait 1\n"
                    + "screen " + Pop + "\nclick " + Spin + "/Free/BT_Close\nwait 1\n"
                    + "screen " + Pop + "\nclick " + Pop + "/NEWSLOT/BT_Close\nwait 1\n"
                    + "screen " + Pop + "\nscreen UI/TopUI(Clone)/Balance\n",
                    data, new Dictionary<string, string> { ["GAME_LAUNCH_LINK"] = "sytatoslots://open?reward_cat=clicker&reward_key=k1" });
                // Captures the first child printed under each PopUI(Clone) dump; six screens give
                // six names, the last one after NEWSLOT closes.
                var shown = Regex.Matches(run.Out, "> screen PopUI\\(Clone\\)\nPopUI\\(Clone\\)\n  (\\S+)\n");
                Assert.Equal(new[] { "FBReward", "WelcomeBack", "DailyStamp", "DailySpin", "NEWSLOT", "SALE" },
                    System.Linq.Enumerable.Select(shown, m => m.Groups[1].Value));
                Assert.Contains("Coin [Text \"5,000\"]", run.Out);
                Assert.Contains("Num [ImageFont \"15,000\"]\n        Mark\n    DaysValue [Text \"3 days 0 hours\"]", run.Out);
                // 70,000 is the 50,000 start plus the 5,000 link reward and the 15,000 welcome
                // back; the stamp's 2,000 then gives 72,000.
                Assert.Contains("login user 9000000000000000001 guest 1 state ok reward_bonus 5000 welcomeback_bonus 15000 coin 70000", server.Output);
                Assert.Contains("Balance [Button]\n  Value [Text \"72,000\"]", run.Out);
            }
        }

        [Fact]
        public void DailySpinFreeWheelPaysTheServersDrawTheShareReachesClickerAndStrikeItRichEndsUnpaid()
        {
            using (var server = new GameServerRun())
            {
                var run = server.Play("click Canvas/BT_Facebook\nwait 10\n"
                    + "click " + Stamp + "/Days/Day01/Today\nwait 1\nclick " + Stamp + "/CollectBT\nwait 1\n"
                    + "click " + Spin + "/Free/BT_Spin/Text\nwait 14\nscreen " + Spin + "/FreeResult/TotalWinBG\n"
                    + "click " + Spin + "/FreeResult/BT_Share\nclick " + Spin + "/FreeResult/BT_Collect\nwait 4\n"
                    + "screen UI/TopUI(Clone)/Balance\n"
                    + "click " + Spin + "/Purchase/Button/Spin1/BT_Spin\nwait 2\nscreen " + Spin + "/Purchase/Button\n");
                // The wheel's pay is the server's draw, so it is read from the log and formatted
                // with "#,##0"; for example, 12345 prints as 12,345.
                long pay = Paycoin(server.Output, "daily_bonus2");
                Assert.Contains("Num [ImageFont \"" + pay.ToString("#,##0") + "\"]", run.Out);
                Assert.Contains("Value [Text \"" + ServerCoin(server.Output, "daily_bonus2").ToString("#,##0") + "\"]", run.Out);
                Assert.Contains("/facebook/clicker.php clicker reward_kind dailybonus user 100000000000001", server.Output);
                // The paid spin's purchase fails in the Player, its button stays, and no
                // payment_wheel request reaches the server.
                Assert.Contains("OnPurchaseFailed", run.Err);
                Assert.Contains("Spin1\n    BT_Spin [Button]", run.Out);
                Assert.DoesNotContain("payment_wheel", server.Output);
            }
        }

        [Fact]
        public void DailyStampPaysDayOneThenTheNextDayOpensABoxOfThree()
        {
            string clock = Path.GetTempFileName();
            File.WriteAllText(clock, "0");
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_CLOCK"] = clock }))
            {
                string data = PlayerRun.NewDataDir();
                var first = server.Play("click Canvas/BT_Guest\nwait 10\nclick " + Stamp + "/Days/Day01/Today\nwait 2\n"
                    + "click " + Stamp + "/CollectBT\nwait 3\nscreen UI/TopUI(Clone)/Balance\n", data);
                // Day one pays 2,000 on the 50,000 start.
                Assert.Contains("daily_stamp kind claim user 9000000000000000001 paycoin 2000 coin 52000", server.Output);
                Assert.Contains("Value [Text \"52,000\"]", first.Out);

                File.WriteAllText(clock, "86400");
                // A double tap on Today claims once.
                var next = server.Play("wait 10\nclick " + Stamp + "/Days/Day02/Today\nclick " + Stamp + "/Days/Day02/Today\nwait 2\nclick " + Stamp + "/GiftBox/Gift02\nwait 1\n"
                    + "screen " + Stamp + "/GiftBox\nclick " + Stamp + "/GiftBox/CollectBT\nwait 4\nscreen " + Stamp + "/Days/Day02\n"
                    + "screen UI/TopUI(Clone)/Balance\n", data);
                long pay = Paycoin(server.Output, "daily_stamp");
                // Two claims in all, day one's and day two's, so the double tap claimed only once.
                Assert.Equal(2, Regex.Matches(server.Output, "daily_stamp kind claim").Count);
                Assert.Contains("Gift02 [Button]\n    Open\n      ImgFont [ImageFont \"" + pay.ToString("#,##0") + "\"]", next.Out);
                // The two boxes not picked show their values closed.
                Assert.Equal(2, Regex.Matches(next.Out, "Close\n      ImgFont \\[ImageFont \"[0-9,]+\"\\]").Count);
                Assert.Contains("Day02\n  Done", next.Out);
                // With a pay of 3,000, for example, this expects 55,000.
                Assert.Contains("Value [Text \"" + (52000 + pay).ToString("#,##0") + "\"]", next.Out);
            }
        }

        [Fact]
        public void TimeBonusCollectsOnTheBottomBarAndStartsTheNextWait()
        {
            using (var server = new GameServerRun())
            {
                var run = server.Play("click Canvas/BT_Guest\nwait 10\nscreen UI/LobbyUI/TimeBonus\n"
                    + "click UI/LobbyUI/TimeBonus/CollectBtn\nwait 5\nscreen UI/LobbyUI/TimeBonus\nscreen UI/TopUI(Clone)/Balance\n");
                // Before collecting, the button shows 2,000 at 1x.
                Assert.Contains("CollectBtn [Button]\n    Value [Text \"2,000\"]\n    Multiplier\n      1x", run.Out);
                Assert.Contains("time_bonus kind claim user 9000000000000000001 paycoin 2000 coin 52000", server.Output);
                // Five seconds after collecting, the timer is expected to read between 00:14:50
                // and 00:14:59.
                Assert.Matches("TimeBG\n    Time \\[Text \"00:14:5\\d\"\\]", run.Out);
                // 50,000 plus the 2,000 bonus.
                Assert.Contains("Balance [Button]\n  Value [Text \"52,000\"]", run.Out);
            }
        }
    }
}
