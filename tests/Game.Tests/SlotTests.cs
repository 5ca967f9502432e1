/*
 * Checks the spin cycle on the TF machine, kind 21, by driving a Player process against a game
 * server started for each test. Each test's Play puts the guest sign-in and lobby-card tap in
 * front of its own script, so every script starts inside the slot scene. When a force string is
 * given, the server's result is set through GAME_SERVER_FORCE. The server's output is added to the
 * run's Err, and tests match its request lines, such as "/slot/spin.php spin kind 21 user N coin
 * M", against what the screens printed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The spin cycle every machine shares, played on TF (Triple Fortune Jewels, kind 21).</summary>
    public class SlotTests
    {
        // Sign in as a guest, then tap TF's card in the lobby: enter.php, the bundle download, the
        // slot loading layer, the scene.
        const string Card = "LobbyMain/Stage/Content/Stage(Clone)/tf/MachineBT";
        const string EnterTF = "click Canvas/BT_Guest\nwait 12\nclick " + Card + "\nwait 5\n";

        static PlayerRun.Result Play(string script, string force = null)
        {
            // With no force, env stays null and the server starts with no extra variables.
            var env = force != null ? new Dictionary<string, string> { ["GAME_SERVER_FORCE"] = force } : null;
            // The server is disposed when Play returns, so every test gets a fresh account and
            // balance.
            using (var server = new GameServerRun(env))
            {
                var run = server.Play(EnterTF + script);
                // Appending the server log to Err lets later regexes find its request lines, and
                // puts the log in every failure message built from Err.
                run.Err += "\n[server]\n" + server.Output;
                return run;
            }
        }

        static long Number(string screen, string name)
        {
            // The name goes into the pattern unescaped, so a caller can pass a regex: "Balance
            // \[Button\]\n\s+Value" matches the Value text nested under the Balance button. Commas
            // are removed before parsing, so "1,250" becomes 1250.
            var m = Regex.Match(screen, name + @" \[Text ""([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        [Fact]
        public void EnterTFFromItsLobbyCard()
        {
            // The bare "screen" prints the whole scene tree, so the checks below can look at every
            // node of the slot scene.
            var run = Play("screen\n");
            Assert.Contains("/slot/enter.php enter kind 21", run.Err);
            string screen = After(run, "> screen");
            Assert.Contains("SceneSlotGame", screen);
            Assert.Contains("Reel2", screen);
            Assert.Contains("[Sprite TRIPLEJEWEL_", screen);
            Assert.Contains("btnSpin [Button]", screen);
            Assert.Contains("/slot/bet.php bet kind 21", run.Err);
        }

        [Fact]
        public void BetUpMaxAndDownShowInTheBottomBar()
        {
            // Level 1 enters on its highest bet: down, up, down twice, then max bet.
            var run = Play("screen UI/BottomUI/textTotalBet\nclick UI/BottomUI/btnBetMinus\nwait 0.5\nscreen UI/BottomUI/textTotalBet\n"
                + "click UI/BottomUI/btnBetPlus\nwait 0.5\nscreen UI/BottomUI/textTotalBet\n"
                + "click UI/BottomUI/btnBetMinus\nwait 0.5\nclick UI/BottomUI/btnBetMinus\nwait 0.5\nscreen UI/BottomUI/textTotalBet\n"
                + "click UI/BottomUI/btnMaxBet\nwait 0.5\nscreen UI/BottomUI/textTotalBet\nscreen UI/BottomUI/btnBetPlus\n");
            // This expects one bet reading for each of the five textTotalBet screens, in script
            // order: start, minus, plus, minus twice, max.
            var bets = Regex.Matches(run.Out, @"textTotalBet \[Text ""([0-9,]+)""\]").Cast<Match>().Select(m => long.Parse(m.Groups[1].Value.Replace(",", ""))).ToList();
            Assert.Equal(5, bets.Count);
            Assert.True(bets[1] < bets[0], run.Out);
            Assert.Equal(bets[0], bets[2]);
            // Two steps down from the start must fall below the single step down, so the start is
            // not the lowest bet.
            Assert.True(bets[3] < bets[1], run.Out);
            Assert.Equal(bets[0], bets[4]);
            Assert.Contains("btnBetPlus [Button disabled]", After(run, "> screen UI/BottomUI/btnBetPlus"));
            // One bet request comes on entering the machine and one for each of the five bet
            // clicks, which makes at least 6.
            Assert.True(Regex.Matches(run.Err, "/slot/bet.php bet kind 21").Count >= 6, run.Err);
        }

        [Fact]
        public void SpinsStopOnTheServersSymbolsAndPayItsCoin()
        {
            var run = Play("screen UI/TopUI(Clone)/Balance\nclick UI/BottomUI/btnSpin\nwait 4.5\nclick UI/BottomUI/btnSpin\nwait 4.5\n"
                + "click UI/BottomUI/btnSpin\nwait 4.5\nscreen\n", "win");
            // The starting balance is read before the first spin, to show later that the spins
            // changed it.
            long before = Number(After(run, "> screen UI/TopUI(Clone)/Balance"), "Value");
            string screen = After(run, "> screen\n");
            Assert.Equal(3, Regex.Matches(run.Err, "/slot/spin.php spin kind 21").Count);
            // Only the last spin's coin counts, because the top bar should show the balance after
            // the final reply.
            string coin = Regex.Matches(run.Err, @"/slot/spin.php spin kind 21 user \d+ coin (\d+)").Cast<Match>().Last().Groups[1].Value;
            Assert.Equal(long.Parse(coin), Number(screen, "Balance \\[Button\\]\n\\s+Value"));
            Assert.NotEqual(before, long.Parse(coin));
            Assert.Contains("(Clone) [Sprite TRIPLEJEWEL_", screen);
            Assert.Matches(@"Line\n\s+Lines\n\s+Line\d", screen);
            Assert.Matches(@"\n\s+Win\n", screen);
            Assert.True(Number(screen, "textTotalWin") > 0, screen);
        }

        [Fact]
        public void AutoSpinRunsUntilTurnedOff()
        {
            var run = Play("click UI/BottomUI/ToggleAutoSpin\nwait 9\nscreen UI/BottomUI/ToggleAutoSpin\nclick UI/BottomUI/ToggleAutoSpin\nwait 5\n"
                + "screen UI/BottomUI\n");
            Assert.Contains("ToggleAutoSpin [Toggle on]", After(run, "> screen UI/BottomUI/ToggleAutoSpin"));
            string after = After(run, "> screen UI/BottomUI\n");
            Assert.Contains("ToggleAutoSpin [Toggle off]", after);
            Assert.Contains("btnSpin [Button]", after);
            // Nine seconds of auto spin should fit at least three spins, given that a single spin
            // is waited out in about 4.5 seconds elsewhere in this file.
            Assert.True(Regex.Matches(run.Err, "/slot/spin.php spin kind 21").Count >= 3, run.Err);
        }

        [Fact]
        public void PaytablePagesTurn()
        {
            var run = Play("click UI/BottomUI/btnPayTable\nwait 0.3\nscreen SceneSlotGame/PayTable\nclick SceneSlotGame/PayTable/BT_Next\nwait 0.2\n"
                + "screen SceneSlotGame/PayTable\nclick SceneSlotGame/PayTable/BT_Prev\nclick SceneSlotGame/PayTable/BT_Prev\nwait 0.2\n"
                + "screen SceneSlotGame/PayTable\nclick SceneSlotGame/PayTable/BT_Close\nwait 0.2\nscreen SceneSlotGame/PayTable\n");
            // The substring starts at the first marker, so the split yields an empty first piece;
            // Skip(1) drops it, leaving screens[i] as the i-th PayTable screen.
            var screens = Regex.Split(run.Out.Substring(run.Out.IndexOf("> screen SceneSlotGame/PayTable")), "> screen SceneSlotGame/PayTable").Skip(1).ToList();
            Assert.Contains("Page1", screens[0]);
            Assert.Contains("Page2", screens[1]);
            // Two Prev taps from Page2 are expected to land on Page3, so paging wraps past Page1.
            Assert.Contains("Page3", screens[2]);
            // After Close, the PayTable node is gone, and screen reports no active object.
            Assert.Contains("no active object", screens[3]);
        }

        [Fact]
        public void LevelUpShowsItsPopupAndThenTheUnlockPopup()
        {
            var run = Play("click UI/BottomUI/btnSpin\nwait 1.5\nscreen SlotPop\nwait 5\nclick UI/BottomUI/btnSpin\nwait 5\nscreen SlotPop\nscreen UI/TopUI(Clone)/Level\n",
                "levelup");
            Assert.Contains("Levelup", After(run, "> screen SlotPop"));
            // After matches the first SlotPop screen, which holds Levelup; LastIndexOf picks the
            // second one, which holds UnlockSlot.
            Assert.Contains("UnlockSlot", run.Out.Substring(run.Out.LastIndexOf("> screen SlotPop")));
            Assert.Contains("Value [Text \"3\"]", After(run, "> screen UI/TopUI(Clone)/Level"));
        }

        [Fact]
        public void ABigWinShowsTheEffect()
        {
            // Skip ends the count (a guest gets OK and Close), OK collects and closes the effect.
            var run = Play("click UI/BottomUI/btnSpin\nwait 4.5\nscreen SceneSlotGame/Effect\nclick SceneSlotGame/Effect/PopupEffect/Skip\nwait 1\n"
                + "click SceneSlotGame/Effect/PopupEffect/OK\nwait 1\nscreen SceneSlotGame/Effect\nscreen UI/BottomUI/btnSpin\n", "bigwin");
            string screen = After(run, "> screen SceneSlotGame/Effect");
            Assert.Contains("PopupEffect", screen);
            Assert.Matches("Bigwin|Megawin|Greatwin", screen);
            // Both Effect screens follow a wait, and the prefix "> wait 1\n" picks the second one,
            // taken after OK.
            Assert.Contains("[screen] no active object", After(run, "> wait 1\n> screen SceneSlotGame/Effect"));
            Assert.Contains("btnSpin [Button]", After(run, "> screen UI/BottomUI/btnSpin"));
        }

        [Fact]
        public void NotEnoughCoinsOpensTheDeal()
        {
            var run = Play("click UI/BottomUI/btnSpin\nwait 4.5\nclick UI/BottomUI/btnSpin\nwait 1\nscreen PopUI(Clone)\n", "coin=5");
            // A 5-coin balance covers the first spin but not the second, so the second tap never
            // reaches the server.
            Assert.Equal(1, Regex.Matches(run.Err, "/slot/spin.php spin kind 21").Count);
            // A new account has the welcome offer running, so the game opens the deal (CGame's NoGold case).
            Assert.Contains("WelcomeOffer", After(run, "> screen PopUI(Clone)"));
        }

        [Fact]
        public void TheLobbyButtonGoesBackToTheLobby()
        {
            var run = Play("click UI/TopUI(Clone)/Btn_Lobby\nwait 5\nscreen\n");
            string screen = After(run, "> screen");
            // The leading newline requires a node named exactly Lobby at the start of a line, not
            // a substring of LobbyUI.
            Assert.Contains("\nLobby", screen);
            Assert.DoesNotContain("SceneSlotGame", screen);
            Assert.Contains("LobbyUI", screen);
        }
    }
}
