using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// The machines SC, SP, SS, TC, TR, WJ, WR and ZA: each entered from its lobby card (the player
    /// starts at level 90, so every card is open), spun with its feature forced, its own result on
    /// the screen and its balance from the server.
    /// </summary>
    public class MachinesCTests
    {
        static PlayerRun.Result Play(string bundle, string force, string script)
        {
            string card = "click LobbyMain/Stage/Content/" + (bundle == "sp" ? "StageFirst" : "Stage") + "(Clone)/" + bundle + "/MachineBT\n";
            var env = new Dictionary<string, string> { ["GAME_SERVER_FORCE"] = force, ["GAME_SERVER_LEVEL"] = "90", ["GAME_SERVER_MYSTERY"] = "mf" };
            using (var server = new GameServerRun(env))
            {
                // The first tap downloads the machine's bundle, the second enters.
                var run = server.Play("click Canvas/BT_Guest\nwait 10\n" + card + "wait 3\n" + card + "wait 8\n" + script);
                run.Err += "\n[server]\n" + server.Output;
                return run;
            }
        }

        /// <summary>The balance on the top bar equals the coins the server gave with the last spin.</summary>
        static void BalanceFromServer(PlayerRun.Result run, int kind, string screen)
        {
            var spins = Regex.Matches(run.Err, @"/slot/\w+\.php (?:spin|choice|next) kind " + kind + @" user \d+ coin (\d+)").Cast<Match>().ToList();
            Assert.True(spins.Count > 0, run.Err);
            var shown = Regex.Match(screen, @"Balance \[Button[^\]]*\]\n\s+Value \[Text ""([0-9,]+)""\]");
            Assert.True(shown.Success, screen);
            Assert.Equal(spins.Last().Groups[1].Value, shown.Groups[1].Value.Replace(",", ""));
        }

        /// <summary>The four jackpot labels show the server's four progs, read in reverse (ZA in order).</summary>
        static void JackpotLabels(PlayerRun.Result run, bool reversed)
        {
            string screen = After(run, "> screen SceneSlotGame/Slot\n");
            var shown = Regex.Matches(screen, @"JackpotUI\d \[ImageFont ""([0-9,]+)""\]").Cast<Match>().Select(m => long.Parse(m.Groups[1].Value.Replace(",", ""))).ToList();
            Assert.True(shown.Count == 4 && !screen.Contains("JackpotUI4"), screen);
            Assert.Equal(reversed ? shown.OrderByDescending(v => v) : shown.OrderBy(v => v), shown);
        }

        [Fact]
        public void SPOpensTheChoiceFreeGameAndPlaysThePick()
        {
            // The pick's buttons are under its intro: the total-win popup shows none.
            var run = Play("sp", "choice", "screen SceneSlotGame/Slot\nclick UI/BottomUI/btnSpin\nwait 6\nscreen SceneSlotGame/Freespin\nclick SceneSlotGame/Freespin/intro/BT03\n"
                + "wait 6\nscreen UI/BottomUI/InfoText\n" + string.Concat(Enumerable.Repeat("wait 1.5\nscreen SceneSlotGame/Freespin\n", 20)) + "wait 6\nscreen UI\n");
            JackpotLabels(run, true);
            string pick = After(run, "> screen SceneSlotGame/Freespin");
            Assert.Contains("BT01 [Button]", pick);
            Assert.Contains("BT03 [Button]", pick);
            var after = Regex.Matches(run.Out, @"> wait 1.5\n> screen SceneSlotGame/Freespin\n([^>]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Contains(after, shot => shot.Contains("totalwin"));
            Assert.All(after, shot => Assert.DoesNotContain("BT0", shot));
            Assert.Contains("/slot/choice.php choice kind 2", run.Err);
            Assert.Contains("/slot/next.php next kind 2", run.Err);
            // The third pick is a round of 9 (SPFreespin.ClickFreeGame), its total the server's.
            Assert.Matches(@"InfoText \[ImageFont ""[1-9]/9""\]", After(run, "> screen UI/BottomUI/InfoText"));
            string screen = After(run, "> screen UI\n");
            Assert.Contains("InfoText [ImageFont \"9/9\"]", screen);
            Assert.Equal(Paid(run, 2, screen), Number(screen, "textTotalWin"));
            BalanceFromServer(run, 2, screen);
        }

        [Fact]
        public void WJPlaysTheJackpotPick()
        {
            var picks = string.Concat(new[] { "01", "02", "03", "11", "12", "13", "21", "22", "23", "31", "32", "33" }.Select(m => "click SceneSlotGame/Freespin/pick/Moon" + m + "\n"));
            var run = Play("wj", "win,pay-2:0,jackpot=1,extras=[2],syms=[2049 1 2 4 8 16 1 2 4 8 32 1 2 4 8]",
                "screen SceneSlotGame/Slot\nclick UI/BottomUI/btnSpin\nwait 7\nscreen SceneSlotGame/Freespin\n" + picks + "wait 4\nscreen SceneSlotGame/Freespin\n"
                + "click SceneSlotGame/Freespin/jackpot/OKBT\nwait 32\nscreen UI\n");
            JackpotLabels(run, true);
            Assert.Equal(12, Regex.Matches(After(run, "> screen SceneSlotGame/Freespin"), @"Moon\d\d \[Button\]").Count);
            string jackpot = run.Out.Substring(run.Out.LastIndexOf("> screen SceneSlotGame/Freespin"));
            Assert.Contains("Major", jackpot);
            Assert.Contains("SpinValue [ImageFont \"10,000\"]", jackpot);
            BalanceFromServer(run, 9, After(run, "> screen UI\n"));
        }

        [Fact]
        public void SSPlaysItsFreeSpins()
        {
            var run = Play("ss", "freespin,win", "screen SceneSlotGame/Slot\nclick UI/BottomUI/btnSpin\nwait 7\nscreen SceneSlotGame/Freespin\nwait 20\nscreen UI\n");
            JackpotLabels(run, true);
            Assert.Contains("intro", After(run, "> screen SceneSlotGame/Freespin"));
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 11").Count);
            string screen = After(run, "> screen UI\n");
            Assert.Contains("InfoText [ImageFont \"5/5\"]", screen);
            BalanceFromServer(run, 11, screen);
        }

        [Fact]
        public void SCExpandsTheWildOverItsReel()
        {
            var run = Play("sc", "win,extras=[0 0 2048 0 0],syms=[1 1 2 4 8 1 2 4096 2 4 1 4 8 16 32]",
                "click UI/BottomUI/btnSpin\nwait 4\nscreen SceneSlotGame/Slot/Reel2\nwait 5\nscreen UI\n");
            Assert.Equal(3, Regex.Matches(After(run, "> screen SceneSlotGame/Slot/Reel2"), @"expanding-wild\(Clone\)").Count);
            BalanceFromServer(run, 33, After(run, "> screen UI\n"));
        }

        [Fact]
        public void TCSpinsItsBonusWheel()
        {
            var run = Play("tc", "pay-1:0,extras=[3 -1 -1]",
                "click UI/BottomUI/btnSpin\nwait 5\nscreen SceneSlotGame/Freespin\nwait 8\nscreen SceneSlotGame/Slot/TCWheel\nwait 24\nscreen UI\n");
            Assert.Contains("intro", After(run, "> screen SceneSlotGame/Freespin"));
            // extras[0] = 3 stops the left wheel on its fourth value, 75.
            Assert.Contains("LeftCountText [ImageFont \"75\"]", After(run, "> screen SceneSlotGame/Slot/TCWheel"));
            // The server pays what it shows: 75 line bets (9 lines).
            string screen = After(run, "> screen UI\n");
            Assert.Equal(75 * Number(screen, "textTotalBet") / 9, Paid(run, 34, screen));
            BalanceFromServer(run, 34, screen);
        }

        static long Number(string screen, string name)
        {
            var m = Regex.Match(screen, name + @" \[Text ""([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        /// <summary>What the server paid since the bet, for the one spin (of textTotalBet) and its round.</summary>
        static long Paid(PlayerRun.Result run, int kind, string screen) =>
            ServerCoins(run, kind).Last() - ServerCoins(run, kind, "bet").Last() + Number(screen, "textTotalBet");

        [Fact]
        public void TRShowsAMultipliedWin()
        {
            var run = Play("tr", "win,mul:3", "screen UI/TopUI(Clone)/Balance\nclick UI/BottomUI/btnSpin\nwait 4\nscreen SceneSlotGame/Slot\nwait 6\nscreen UI\n");
            long before = Number(After(run, "> screen UI/TopUI(Clone)/Balance"), "Value");
            Assert.Contains("Boom", After(run, "> screen SceneSlotGame/Slot"));
            string screen = After(run, "> screen UI\n");
            long win = Number(screen, "textTotalWin"), bet = Number(screen, "textTotalBet");
            Assert.True(win > 0 && win % 3 == 0, screen);
            Assert.Equal(before - bet + win, Number(screen, @"Balance \[Button\]\n\s+Value"));
            BalanceFromServer(run, 35, screen);
        }

        [Fact]
        public void WRRespinsWithoutANewBet()
        {
            var run = Play("wr", "respin", "click UI/BottomUI/btnSpin\nwait 2\nscreen SceneSlotGame/Slot\nwait 10\nscreen UI\n");
            Assert.Contains("respinPopup", After(run, "> screen SceneSlotGame/Slot"));
            var spin = Regex.Match(run.Err, @"/slot/spin.php spin kind 36 user \d+ coin (\d+)");
            var next = Regex.Match(run.Err, @"/slot/next.php next kind 36 user \d+ coin (\d+)");
            Assert.True(spin.Success && next.Success, run.Err);
            // The respin is not charged: the coins only grow by its win.
            Assert.True(long.Parse(next.Groups[1].Value) >= long.Parse(spin.Groups[1].Value), run.Err);
            BalanceFromServer(run, 36, After(run, "> screen UI\n"));
        }

        // ZA, the last machine of the table, is now the server's mystery machine: its card shows the
        // mystery button until its missions are done, so the card does not enter it (ran before that).
        [Fact]
        public void ZAPlaysItsFreeSpinPickBonus()
        {
            // Cells 2, 7 and 12 sticky; the pick pairs after extras[15]: spin-count level 2, multiplier level 1, line bet level 1.
            var run = Play("za", "freespin,extras=[0 0 1 0 0 0 0 1 0 0 0 0 1 0 0 61440 2 61441 1 5 1]",
                "screen SceneSlotGame/Slot\nclick UI/BottomUI/btnSpin\nwait 6\nscreen SceneSlotGame/Slot/PickLayer\nwait 10\nscreen SceneSlotGame/Slot/mulValue\nwait 25\nscreen UI\n");
            JackpotLabels(run, false);
            string pick = After(run, "> screen SceneSlotGame/Slot/PickLayer");
            Assert.Contains("spinSymbolsArray1(Clone)", pick);
            Assert.Contains("mulSymbolsArray0(Clone)", pick);
            // The multiplier pick of level 1 adds its 1 to the free spins' multiplier.
            Assert.Contains("mulValue [Text \"2\"]", After(run, "> screen SceneSlotGame/Slot/mulValue"));
            // 3 spins and the spin pick's 2; the round total shown (with the line-bet pick's 25 line bets) the server's.
            Assert.Equal(5, Regex.Matches(run.Err, "/slot/next.php next kind 37").Count);
            string screen = After(run, "> screen UI\n");
            Assert.Equal(Paid(run, 37, screen), Number(screen, "textTotalWin"));
            BalanceFromServer(run, 37, screen);
        }
    }
}
