using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Machines of issue 7 (ALLS, AS, BB, BC, BE, BF, BP): each entered from its lobby card, spun with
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

        /// <summary>What the screen after the command at <paramref name="marker"/> printed.</summary>
        static string After(PlayerRun.Result run, string marker)
        {
            int i = run.Out.IndexOf(marker);
            Assert.True(i >= 0, marker + " not played:\n" + run.Out + run.Err);
            int next = run.Out.IndexOf("\n> ", i + marker.Length);
            return next < 0 ? run.Out.Substring(i) : run.Out.Substring(i, next - i);
        }

        static long Number(string screen, string name)
        {
            var m = Regex.Match(screen, name + @" \[(?:Text|ImageFont) ""\$? ?([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        /// <summary>The coins the server gave the player in its slot replies to <paramref name="proto"/>.</summary>
        static List<long> ServerCoins(PlayerRun.Result run, int kind, string proto = @"\w+")
        {
            var coins = Regex.Matches(run.Err, @"/slot/\w+\.php " + proto + " kind " + kind + @" user \d+ coin (\d+)").Cast<Match>()
                .Select(m => long.Parse(m.Groups[1].Value)).ToList();
            Assert.True(coins.Count > 0, run.Err);
            return coins;
        }

        static void AssertBalanceFromServer(PlayerRun.Result run, int kind)
        {
            Assert.Equal(ServerCoins(run, kind).Last(), Number(After(run, "> screen " + Balance + "\n"), "Value"));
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
    }
}
