using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// The machines ALLS, AS, BB, BC, BE, BF and BP: each entered from its lobby card, spun with
    /// its feature forced by the server, its own result on the screen and the balance the server keeps.
    /// </summary>
    public class MachinesA1Tests
    {
        const string Balance = "UI/TopUI(Clone)/Balance";
        const string Spin = "click UI/BottomUI/btnSpin\n";

        /// <summary>
        /// Signs in as a guest at a level where every card is open, taps the machine's card (its
        /// bundle's name under the lobby stage), then plays <paramref name="script"/>.
        /// </summary>
        static PlayerRun.Result Play(string bundle, string script, string force)
        {
            var env = new Dictionary<string, string> { ["GAME_SERVER_LEVEL"] = "99", ["GAME_SERVER_FORCE"] = force };
            using (var server = new GameServerRun(env))
            {
                var run = server.Play("click Canvas/BT_Guest\nwait 12\nclick LobbyMain/Stage/Content/Stage(Clone)/" + bundle
                    + "/MachineBT\nwait 8\n" + script);
                run.Err += "\n[server]\n" + server.Output;
                return run;
            }
        }

        static long Number(string screen, string name)
        {
            var m = Regex.Match(screen, name + @" \[(?:Text|ImageFont) ""\$? ?([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        [Fact]
        public void ALLSShowsItsJackpotPopupForABonusPay()
        {
            // A line -2 pay with 5 bucks: the jackpot popup's "5" counter, the win banner in place
            // of the second progressive; skipped, the popup's total is the spin's win.
            const string pop = "SceneSlotGame/Freespin";
            var run = Play("alls", "screen UI/BottomUI/textTotalBet\n" + Spin + "wait 6\nscreen " + pop + "\nscreen SceneSlotGame/Slot\nclick " + pop + "/SkipBT\nwait 1\nscreen " + pop
                + "\nclick " + pop + "/OKBT\nwait 2\nscreen " + pop + "\nscreen " + Balance + "\n", "win,bonus=5");
            string popup = After(run, "> screen " + pop + "\n");
            Assert.Matches(@"JackpotCount\n\s+5\n", popup);
            string slot = After(run, "> screen SceneSlotGame/Slot\n");
            Assert.Contains("JackpotWinUI1", slot);
            Assert.DoesNotContain("JackpotUI1", slot);
            Assert.True(Number(slot, "JackpotUI0") > Number(slot, "JackpotUI3"), slot);
            long before = ServerCoins(run, 22, "bet").Last(), after = ServerCoins(run, 22, "spin").Last();
            string skipped = run.Out.Split("> screen " + pop + "\n")[2];
            Assert.Contains("OKBT [Button]", skipped);
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            Assert.Equal(after - before + bet, Number(skipped, "TotalWin"));
            Assert.Contains("no active object", run.Out.Split("> screen " + pop + "\n")[3]);
            AssertBalanceFromServer(run, 22);
        }

        [Fact]
        public void ASPlaysAFreeRoundThroughIGFreespin()
        {
            // A forced round of 5: IGFreespin (the IG family's popup) opens, the round goes on with
            // 'next' and counts in the bottom bar; the balance is the server's at its end.
            const string pop = "SceneSlotGame/Slot/IGFreespin";
            var run = Play("as", Spin + "wait 5\nscreen " + pop + "\nwait 6\nscreen UI/BottomUI/InfoText\nwait 16\nscreen UI/BottomUI\nscreen "
                + Balance + "\n", "win,freespin");
            Assert.Contains("totalwin", After(run, "> screen " + pop));
            Assert.Matches(@"InfoText \[ImageFont ""[1-4]/5""\]", After(run, "> screen UI/BottomUI/InfoText"));
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 20").Count);
            string bottom = After(run, "> screen UI/BottomUI\n");
            Assert.Contains("InfoText [ImageFont \"5/5\"]", bottom);
            Assert.Contains("btnSpin [Button]", bottom);
            // The win shown is the paid spin's and the round's: what the server added over the bet.
            List<long> coins = ServerCoins(run, 20);
            Assert.Equal(coins.Last() - coins[0] + Number(bottom, "textTotalBet"), Number(bottom, "textTotalWin"));
            AssertBalanceFromServer(run, 20);
        }

        [Fact]
        public void BBStopsItsExtraReelAndLightsTheTopForAWin()
        {
            // A win on the middle row: the 4th reel (BBExtraReel) stops on its own symbols (256-8192
            // and blanks), and as it settles BBGame lights the top animation for the win.
            var run = Play("bb", "screen SceneSlotGame/Game\n" + Spin + "wait 6\nscreen SceneSlotGame/Slot/Reel3\nscreen SceneSlotGame/Game\nscreen " + Balance + "\n", "win");
            Assert.DoesNotContain("topAni", After(run, "> screen SceneSlotGame/Game"));
            var syms = Regex.Matches(After(run, "> screen SceneSlotGame/Slot/Reel3"), @"\[Sprite (\w+)\]").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(5, syms.Count);
            Assert.All(syms, s => Assert.Matches("^(sym(256|512|1024|2048|4096|8192)|BB_BLANK)$", s));
            Assert.Contains(syms, s => s != "BB_BLANK");
            Assert.Contains("topAni", run.Out.Substring(run.Out.LastIndexOf("> screen SceneSlotGame/Game")));
            List<long> coins = ServerCoins(run, 23);
            Assert.True(coins.Last() > coins[0], run.Err);
            AssertBalanceFromServer(run, 23);
        }

        [Fact]
        public void BCCountsItsCoinBonusThenPaysIt()
        {
            // Coins of 50 and 100 in extras (cells 6 and 8, the server's coin symbols under them) with a
            // line -2 pay on those cells: the coin bonus panel, each coin counted in the banner and
            // shown on its cell when the bonus ends, then the pay added to the win.
            var run = Play("bc", "screen UI/BottomUI/textTotalBet\n" + Spin + "wait 5\nscreen SceneSlotGame/Freespin\nwait 13\nscreen SceneSlotGame/Game/bonusBanner\n"
                + "screen SceneSlotGame/Slot/Reel1\nscreen SceneSlotGame/Slot/Reel3\nscreen UI/BottomUI/textTotalWin\nscreen " + Balance + "\n",
                "win,bonus=6,extras=[0 0 0 0 0 0 50 0 100 0 0 0 0 0 0]");
            Assert.Contains("bonus", After(run, "> screen SceneSlotGame/Freespin"));
            Assert.Equal(150, Number(After(run, "> screen SceneSlotGame/Game/bonusBanner"), "BonusCountValue"));
            Assert.Contains("NumX [Sprite CoinImge2]", After(run, "> screen SceneSlotGame/Slot/Reel1"));
            Assert.Contains("NumX [Sprite CoinImge3]", After(run, "> screen SceneSlotGame/Slot/Reel3"));
            List<long> coins = ServerCoins(run, 6);
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            Assert.Equal(coins.Last() - coins[0] + bet, Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin"));
            AssertBalanceFromServer(run, 6);
        }

        [Fact]
        public void BEShowsItsCoinsValuesFromExtrasAndItsMultiplierWildsInFreeSpins()
        {
            // Coins (2048) on reel 4's top and bottom rows and five 4s on the middle line: each coin
            // carries the value the server put in extras (the line bet times a coin multiplier),
            // and the spin pays. It opens a round of 5 whose spins show the 2x and 3x wilds
            // (8192, 16384) on reel 2.
            var run = Play("be", "screen UI/BottomUI/textTotalBet\n" + Spin + "wait 6\nscreen SceneSlotGame/Slot/Reel4\n"
                + "screen UI/BottomUI/textTotalWin\nwait 12\nscreen UI/BottomUI/InfoText\nscreen SceneSlotGame/Slot/Reel2\nwait 28\nscreen UI/BottomUI\nscreen " + Balance + "\n",
                "freespin,draw=[8 16 8192 64 2048 4 4 4 4 4 128 256 16384 1024 2048]");
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            var coins = Regex.Matches(After(run, "> screen SceneSlotGame/Slot/Reel4"), @"\n\s+coin \[Sprite ([0-9,]+)\]").Cast<Match>()
                .Select(m => long.Parse(m.Groups[1].Value.Replace(",", ""))).ToList();
            Assert.Equal(2, coins.Count);
            var values = new long[] { 6, 12, 18, 30, 60, 120, 180, 300, 600, 3000 }.Select(x => x * bet / 25);
            Assert.All(coins, c => Assert.Contains(c, values));
            Assert.True(Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin") > 0);
            Assert.Matches("InfoText \\[ImageFont \"[1-4]/5\"\\]", After(run, "> screen UI/BottomUI/InfoText"));
            string wilds = After(run, "> screen SceneSlotGame/Slot/Reel2");
            Assert.Contains("Win2X", wilds);
            Assert.Contains("Win3X", wilds);
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 15").Count);
            // The round's total win is what the server paid over the bet: its first spin counted once.
            List<long> paid = ServerCoins(run, 15);
            Assert.Equal(paid.Last() - paid[0] + bet, Number(After(run, "> screen UI/BottomUI\n"), "textTotalWin"));
            AssertBalanceFromServer(run, 15);
        }

        [Fact]
        public void BEPlaysTheMultiplierWildOfAWinningReelThoughALaterWildIsOffTheLines()
        {
            // A 2x wild on reel 2 inside the 4s' win and a 3x wild on reel 4 that no line reaches:
            // the winning reel's wild still plays its 2x effect.
            var run = Play("be", Spin + "wait 6\nscreen SceneSlotGame/Slot/Reel2\n", "draw=[4 4 8192 8 16 4 4 4 8 16 128 256 1024 64 16384]");
            Assert.Contains("Win2X", After(run, "> screen SceneSlotGame/Slot/Reel2"));
        }

        [Fact]
        public void BFWildSpinTurnsItsCellsIntoTheServersWildsAndPaysTheMultipliedWin()
        {
            // A wild spin: the 128 cells of reels 1-3 take the multiplier wilds extras holds; the
            // bottom line's pays come doubled (mul 2, ori the pay before), counted in two stages.
            var run = Play("bf", "screen UI/BottomUI/textTotalBet\n" + Spin + "wait 4\nscreen SceneSlotGame/Slot/Reel2\nwait 5\nscreen UI/BottomUI/textTotalWin\nscreen "
                + Balance + "\n", "draw=[1 128 128 128 16 4 128 128 128 32 2 2 2 2 64],extras=[0 2048 4096 2048 0 0 8192 16384 2048 0 0 0 0 0 0],mul:2");
            string reel = After(run, "> screen SceneSlotGame/Slot/Reel2");
            Assert.Matches(@"sym2\(Clone\)[^\n]*\n\s+sym16384\(Clone\)\n[\s\S]*sym4096\(Clone\)", reel);
            Assert.DoesNotContain("sym128", reel);
            List<long> coins = ServerCoins(run, 24);
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            long win = Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin");
            Assert.True(win > 0);
            Assert.Equal(coins.Last() - coins[0] + bet, win);
            AssertBalanceFromServer(run, 24);
        }

        [Fact]
        public void BPPlaysTheJackpotAnimationOfItsBucksAndItsButterflyRound()
        {
            // Three butterflies (the forced round's trigger) and a line -2 pay with 6 bucks: the
            // second jackpot's animation plays in place of its label (index bucks-5) until the
            // free-game intro; the round of 5 ends on its total, the balance the server's.
            var run = Play("bp", "screen UI/BottomUI/textTotalBet\n" + Spin + "wait 2\nscreen SceneSlotGame/Game\n"
                + "screen SceneSlotGame/Slot\nwait 5\nscreen SceneSlotGame/Game\nscreen SceneSlotGame/Slot\nscreen SceneSlotGame/Freespin\n"
                + "screen UI/BottomUI/textTotalWin\nwait 14\n" + string.Concat(Enumerable.Repeat("wait 2\nscreen SceneSlotGame/Freespin\n", 6)) + "screen UI/BottomUI\nscreen " + Balance + "\n", "win,bonus=6,freespin");
            string[] game = run.Out.Split("> screen SceneSlotGame/Game\n"), slot = run.Out.Split("> screen SceneSlotGame/Slot\n");
            Assert.Contains("AnyAnimation1", game[1]);
            Assert.DoesNotContain("AnyAnimation0", game[1]);
            Assert.DoesNotContain("JackpotUI1", slot[1].Substring(0, slot[1].IndexOf("\n> ")));
            Assert.DoesNotContain("AnyAnimation", game[2]);
            Assert.Contains("JackpotUI1", slot[2]);
            Assert.Contains("intro", run.Out.Split("> screen SceneSlotGame/Freespin\n")[1]);
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            Assert.Equal(ServerCoins(run, 8, "spin").Last() - ServerCoins(run, 8).First() + bet, Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin"));
            // The round's total popup (sampled every 2 s): what the server added over the paid spin's bet.
            string total = run.Out.Split("> screen SceneSlotGame/Freespin\n").Skip(2).FirstOrDefault(f => f.Contains("totalwin")) ?? run.Out;
            Assert.Equal(ServerCoins(run, 8).Last() - ServerCoins(run, 8).First() + bet, Number(total, "Score"));
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 8").Count);
            Assert.Contains("InfoText [ImageFont \"5/5\"]", After(run, "> screen UI/BottomUI\n"));
            AssertBalanceFromServer(run, 8);
        }
    }
}
