using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The machines of issue 8 (GB, GD, GD2, GS, Gold, IG, LF, MF, MR, QA, RS): each entered from its
    /// lobby card, spun with its feature forced by the server, its own result on the screen and the
    /// balance the server keeps.
    /// </summary>
    public class MachinesBTests
    {
        const string Balance = "UI/TopUI(Clone)/Balance";

        /// <summary>
        /// Signs in as a guest at a level where every card is open, taps the machine's card (its
        /// bundle's name under the lobby stage), then plays <paramref name="script"/>.
        /// </summary>
        static PlayerRun.Result Play(string stage, string bundle, string script, string force)
        {
            var env = new Dictionary<string, string> { ["GAME_SERVER_LEVEL"] = "99", ["GAME_SERVER_FORCE"] = force, ["GAME_SERVER_MYSTERY"] = "za" };
            using (var server = new GameServerRun(env))
            {
                var run = server.Play("click Canvas/BT_Guest\nwait 12\nclick LobbyMain/Stage/Content/" + stage + "/" + bundle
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
            var m = Regex.Match(screen, name + @" \[Text ""\$? ?([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        /// <summary>The coins the server gave the player in its last slot reply.</summary>
        static long ServerCoin(PlayerRun.Result run, int kind)
        {
            var coins = Regex.Matches(run.Err, @"/slot/\w+\.php \w+ kind " + kind + @" user \d+ coin (\d+)").Cast<Match>().ToList();
            Assert.True(coins.Count > 0, run.Err);
            return long.Parse(coins.Last().Groups[1].Value);
        }

        static void AssertBalanceFromServer(PlayerRun.Result run, int kind)
        {
            Assert.Equal(ServerCoin(run, kind), Number(After(run, "> screen " + Balance + "\n"), "Value"));
        }

        [Fact]
        public void MFOffersItsBonusAndPaysTheTakenOffer()
        {
            const string bonus = "SceneSlotGame/Slot/MFBonusGame";
            var run = Play("StageFirst(Clone)", "mf", "click UI/BottomUI/btnSpin\nwait 12\nclick " + bonus + "/ObjStart/BT_Start\nwait 6\nscreen "
                + bonus + "/ObjSave\nclick " + bonus + "/ObjSave/BT_Take\nwait 26\nscreen " + Balance + "\n", "freespin");
            string offer = After(run, "> screen " + bonus + "/ObjSave");
            Assert.Contains("BT_Take [Button]", offer);
            Assert.Contains("OfferValue [Text \"2\"]", offer);
            long win = Number(offer, "WinValue");
            Assert.True(win > 0, offer);
            var spin = Regex.Match(run.Err, @"spin.php spin kind 4 user \d+ coin (\d+)");
            Assert.Equal(long.Parse(spin.Groups[1].Value) + win, ServerCoin(run, 4));
            AssertBalanceFromServer(run, 4);
        }

        [Fact]
        public void GBBombsItsExtraReelIntoEightFreeSpins()
        {
            const string free = "SceneSlotGame/Freespin";
            var run = Play("Stage(Clone)", "gb", "click UI/BottomUI/btnSpin\nwait 9\nscreen " + Balance + "\nscreen " + free + "\nclick " + free
                + "/intro/BT_Spin\nwait 8\nscreen " + free + "\nwait 4\nscreen UI/BottomUI/InfoText\n", "freespin");
            Assert.Contains("BT_Spin [Button]", After(run, "> screen " + free + "\n"));
            string award = run.Out.Substring(run.Out.LastIndexOf("> screen " + free));
            Assert.Contains("spinStart", award);
            Assert.Contains("Free8", award);
            Assert.Contains("InfoText [ImageFont \"1/8\"]", After(run, "> screen UI/BottomUI/InfoText"));
            var spin = Regex.Match(run.Err, @"spin.php spin kind 5 user \d+ coin (\d+)");
            Assert.Equal(long.Parse(spin.Groups[1].Value), Number(After(run, "> screen " + Balance + "\n"), "Value"));
            Assert.Contains("/slot/next.php next kind 5", run.Err);
        }
    }
}
