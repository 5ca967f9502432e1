using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// The machines CW, DF, DR, FP, FS and FW: each entered from its lobby
    /// card, spun with its feature forced by the server, its own result on the screen and the
    /// balance the server keeps.
    /// </summary>
    public class MachinesA2Tests
    {
        const string Balance = "UI/TopUI(Clone)/Balance";
        const string Spin = "click UI/BottomUI/btnSpin\n";

        /// <summary>
        /// Signs in as a guest at a level where every card is open, taps the machine's card (its
        /// bundle's name under the lobby stage), then plays <paramref name="script"/>.
        /// </summary>
        static PlayerRun.Result Play(string stage, string bundle, string script, string force)
        {
            var env = new Dictionary<string, string> { ["GAME_SERVER_LEVEL"] = "99", ["GAME_SERVER_FORCE"] = force };
            using (var server = new GameServerRun(env))
            {
                var run = server.Play("click Canvas/BT_Guest\nwait 12\nclick LobbyMain/Stage/Content/" + stage + "/" + bundle
                    + "/MachineBT\nwait 8\n" + script);
                run.Err += "\n[server]\n" + server.Output;
                return run;
            }
        }

        static long Number(string screen, string name, string kind = "Text")
        {
            var m = Regex.Match(screen, name + @" \[" + kind + @" ""\$? ?([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        [Fact]
        public void CWLandsItsScattersIntoFreeSpinsAndShowsTheRoundsTotal()
        {
            const string free = "SceneSlotGame/Freespin";
            var run = Play("StageFirst(Clone)", "cw", Spin + "wait 4\nscreen SceneSlotGame/Slot/Reel1\nscreen UI/BottomUI/textTotalWin\nwait 1.5\nscreen "
                + free + "\nwait 12.5\nscreen " + free + "\nscreen UI/BottomUI/InfoText\nwait 6\nscreen " + Balance + "\n", "freespin");
            // The scatter chain on the middle row, paid as a scatter (the total bet).
            Assert.Contains("sym514(Clone)\n    Scatter", After(run, "> screen SceneSlotGame/Slot/Reel1"));
            long win = Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin");
            Assert.True(win > 0, run.Out);
            Assert.Contains("intro", After(run, "> screen " + free + "\n"));
            string total = run.Out.Substring(run.Out.LastIndexOf("> screen " + free));
            Assert.True(Number(total, "SpinValue", "ImageFont") >= win, total);
            Assert.Contains("InfoText [ImageFont \"5/5\"]", After(run, "> screen UI/BottomUI/InfoText"));
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 3").Count);
            AssertBalanceFromServer(run, 3);
        }

        [Fact]
        public void DFSpinsItsBonusWheelOntoTheServersWin()
        {
            const string wheel = "SceneSlotGame/Slot/BonusWheel";
            var run = Play("StageFirst(Clone)", "df", Spin + "wait 4\nscreen SceneSlotGame/Slot/Reel2\nscreen UI/BottomUI/textTotalBet\nwait 4\nscreen " + wheel
                + "\nclick " + wheel + "/startBG/BT\nwait 7\nscreen " + wheel + "\nwait 22\nscreen " + Balance + "\n", "wheel");
            Assert.Contains("sym128(Clone)\n    Win", After(run, "> screen SceneSlotGame/Slot/Reel2"));
            Assert.Contains("startBG\n    BT [Button]", After(run, "> screen " + wheel + "\n"));
            // The wheel lands on the server's line -1 pay: its multiplier of the line bet.
            string result = run.Out.Substring(run.Out.LastIndexOf("> screen " + wheel));
            long win = Number(result, "ScoreNum", "ImageFont"), mul = Number(result, "TotalBet", "ImageFont");
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            Assert.Equal(win, mul * bet / 9);
            List<long> coins = ServerCoins(run, 1);
            Assert.Equal(coins.First() - bet + win, coins.Last());
            AssertBalanceFromServer(run, 1);
        }

        [Fact]
        public void DRPicksItsFreeGameAndPlaysThePickedSpins()
        {
            const string pick = "SceneSlotGame/Freespin/intro";
            var run = Play("Stage(Clone)", "dr", Spin + "wait 8\nscreen " + pick + "\nclick " + pick + "/Wild\nwait 3\nscreen UI/BottomUI/InfoText\nscreen "
                + "SceneSlotGame/Slot/freeSpinTitle\nwait 22\nscreen " + Balance + "\n", "choice");
            // Three scatters offer four packages; the wild one is six spins.
            string offer = After(run, "> screen " + pick);
            Assert.Contains("Wild [Button]\n    Font [ImageFont \"6\"]", offer);
            Assert.Contains("High1 [Button]\n    Font [ImageFont \"15\"]", offer);
            Assert.Contains("/slot/choice.php choice kind 25", run.Err);
            Assert.Contains("InfoText [ImageFont \"1/6\"]", After(run, "> screen UI/BottomUI/InfoText"));
            Assert.Contains("Cnt [ImageFont \"5\"]", After(run, "> screen SceneSlotGame/Slot/freeSpinTitle"));
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 25").Count);
            AssertBalanceFromServer(run, 25);
        }

        [Fact]
        public void FPHoldsItsPiggiesThroughTheRespinsAndPaysTheJackpotOfTheirCount()
        {
            const string free = "SceneSlotGame/Freespin", slot = "SceneSlotGame/Slot";
            // The jackpot, a big win: its popup holds the reels until its OK; Skip ends its count.
            string views = string.Concat(Enumerable.Range(0, 5).Select(i => "click " + free + "/jackpotView" + i + "/{0}\n"));
            var run = Play("Stage(Clone)", "fp", "click UI/BottomUI/btnBetPlus\nwait 1\nscreen " + slot + "/JackpotUI5\n" + Spin + string.Concat(Enumerable.Repeat("wait 0.5\nscreen " + free + "\n", 8)) + "screen " + slot + "\nscreen UI/BottomUI/textTotalBet\nwait 30\nscreen " + slot
                + "\nscreen SceneSlotGame/Game\nscreen " + free + "\n" + string.Format(views, "SkipBT") + "wait 2\nscreen " + free + "\nscreen UI/BottomUI/btnSpin\n" + string.Format(views, "OKBT") + "wait 1\nscreen " + free + "\nscreen UI/BottomUI/textTotalWin\nscreen " + Balance + "\n", "respin");
            // The respin popup shows no jackpot view.
            var popups = Regex.Matches(run.Out, @"> wait 0.5\n> screen SceneSlotGame/Freespin\n([^>]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Contains(popups, p => p.Contains("respin"));
            Assert.All(popups, p => Assert.DoesNotContain("jackpot", p));
            // The respin lands piggies (0x80) on the middle row; they fly in and are held.
            Assert.Matches(@"Reel3\n    sym128\(Clone\)\n      Seclect\n  Reel4\n    sym128\(Clone\)\n      Seclect\n  Reel5\n    sym128\(Clone\)\n      Seclect", After(run, "> screen " + slot + "\n"));
            // The respins (three, given back by each new piggy) run by themselves and the held piggies stay.
            string end = run.Out.Substring(run.Out.LastIndexOf("> screen " + slot));
            int held = Regex.Matches(end, @"Reel\d\n    sym128\(Clone\)").Count;
            Assert.Matches(@"Reel3\n    sym128\(Clone\)[^R]*Reel4\n    sym128\(Clone\)[^R]*Reel5\n    sym128\(Clone\)", end);
            // The last respin pays the jackpot of the piggies' count (bucks): the prog its label shows (bucks-5).
            long bet = Number(After(run, "> screen UI/BottomUI/textTotalBet"), "textTotalBet");
            long win = Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin");
            Assert.Equal(Number(end, "JackpotUI" + (held - 5), "ImageFont"), win);
            // A bet change answers the jackpots; the last shows three total bets.
            Assert.Equal(3 * bet, Number(After(run, "> screen " + slot + "/JackpotUI5"), "JackpotUI5", "ImageFont"));
            Assert.Contains("jackpotAni" + (held - 4), After(run, "> screen SceneSlotGame/Game"));
            Assert.Contains("jackpotView" + (held - 5) + "\n    SkipBT [Button]", end);
            // Skipped, the view's count shows the win and OK and Close come; the spin waits for OK.
            string view = After(run, "> wait 2\n> screen " + free);
            Assert.Contains("jackpotView" + (held - 5) + "\n    OKBT [Button]\n    CloseBT [Button]", view);
            Assert.Equal(win, Number(view, "JackpotText", "ImageFont"));
            Assert.Contains("btnSpin [Button disabled]", After(run, "> screen UI/BottomUI/btnSpin"));
            Assert.Contains("[screen] no active object", After(run, "> wait 1\n> screen " + free));
            // The respins are not charged: the server's coins stay until the last one adds the win.
            List<long> coins = ServerCoins(run, 13, "next");
            Assert.True(coins.Count >= 3, run.Err);
            Assert.All(coins.Take(coins.Count - 1), c => Assert.Equal(ServerCoins(run, 13, "spin").Last(), c));
            Assert.Equal(coins[coins.Count - 2] + win, coins.Last());
            AssertBalanceFromServer(run, 13);
        }

        [Fact]
        public void FSMultipliesItsLinesAndBoomsTheWinningSymbols()
        {
            var run = Play("Stage(Clone)", "fs", Spin + "wait 3\nscreen SceneSlotGame/Slot\nwait 10\nscreen UI/BottomUI/textTotalWin\nscreen " + Balance + "\n", "win,mul:3");
            // A multiplied line (pays[].mul 3) plays Boom on its symbols and pays three times its line pay.
            Assert.Contains("Boom", After(run, "> screen SceneSlotGame/Slot"));
            long win = Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin");
            Assert.True(win > 0 && win % 3 == 0, run.Out);
            AssertBalanceFromServer(run, 26);
        }

        [Fact]
        public void FWPicksItsFreeSpinsAndShowsTheStackedMultiplierWild()
        {
            const string free = "SceneSlotGame/Freespin", slot = "SceneSlotGame/Slot";
            // Reels 0 and 1 full of the 4096 wild, paid on the top row; the paid spin's scatters open the pick.
            var run = Play("Stage(Clone)", "fw", Spin + "wait 11\nscreen " + free + "\nscreen " + slot + "\nscreen UI/BottomUI/textTotalWin\nclick " + free
                + "/intro/Free5\nwait 3\nscreen " + slot + "\nwait 8\nscreen " + slot + "/StackedMulWildSym2\nwait 4\nscreen UI/BottomUI/InfoText\nscreen " + Balance + "\n",
                "choice,draw=[4096 4096 4096 2 1 4096 4096 8 16 32 4096 4096 64 128 256]");
            Assert.Contains("intro\n    Free24 [Button]\n    Free12 [Button]\n    Free5 [Button]", After(run, "> screen " + free));
            // The jackpot labels show the server's progs from the end (the last one first).
            Assert.Matches(@"JackpotUI0 \[Text ""[0-9,]+""\]", After(run, "> screen " + slot + "\n"));
            Assert.True(Number(After(run, "> screen UI/BottomUI/textTotalWin"), "textTotalWin") > 0, run.Out);
            Assert.Contains("/slot/choice.php choice kind 27", run.Err);
            // The first picked spin: the stacked-wild chance popup, then reel 1's stacked multiplier wild.
            string chance = After(run, "/Free5\n> wait 3\n> screen " + slot + "\n");
            Assert.Contains("ChancePopup2", chance);
            Assert.DoesNotContain("ChancePopup0", chance);
            Assert.Contains("StackedMulWildSym2\n  Reel1", After(run, "> screen " + slot + "/StackedMulWildSym2"));
            // The second of the server's five spins (pick 3), the balance after the first.
            Assert.Contains("InfoText [ImageFont \"2/5\"]", After(run, "> screen UI/BottomUI/InfoText"));
            Assert.Equal(ServerCoins(run, 27, "choice").Last(), Number(After(run, "> screen " + Balance + "\n"), "Value"));
        }
    }
}
