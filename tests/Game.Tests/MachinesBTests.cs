using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// The machines GB, GD, GD2, GS, Gold, IG, LF, MF, MR, QA and RS: each entered from its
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

        static long Number(string screen, string name)
        {
            var m = Regex.Match(screen, name + @" \[(?:Text|ImageFont) ""\$? ?([0-9,]+)""\]");
            Assert.True(m.Success, name + " not on the screen:\n" + screen);
            return long.Parse(m.Groups[1].Value.Replace(",", ""));
        }

        [Fact]
        public void MFOffersItsBonusAndPaysTheTakenOffer()
        {
            const string bonus = "SceneSlotGame/Slot/MFBonusGame";
            var run = Play("StageFirst(Clone)", "mf", "click UI/BottomUI/btnSpin\nwait 12\nclick " + bonus + "/ObjStart/BT_Start\nwait 6\nscreen "
                + bonus + "/ObjSave\nclick " + bonus + "/ObjSave/BT_Take\nwait 26\nscreen " + Balance + "\n", "freespin");
            string offer = After(run, "> screen " + bonus + "/ObjSave");
            Assert.Contains("BT_Take [Button]", offer);
            // The round is four offers; the first is labelled so, three more to go.
            Assert.Contains("OfferText [Text \"FIRST OFFER\"]", offer);
            Assert.Contains("OfferValue [Text \"3\"]", offer);
            long win = Number(offer, "WinValue");
            Assert.True(win > 0, offer);
            var spin = Regex.Match(run.Err, @"spin.php spin kind 4 user \d+ coin (\d+)");
            Assert.Equal(long.Parse(spin.Groups[1].Value) + win, ServerCoins(run, 4).Last());
            PlayerRun.AssertBalanceFromServer(run, 4);
        }

        [Fact]
        public void GBBombsItsExtraReelIntoEightFreeSpins()
        {
            const string free = "SceneSlotGame/Freespin";
            // Row 1 (GB's line 1, cells 4-7 of its 4-a-row numbering) holds four 1s; the extra reel a blank.
            var run = Play("Stage(Clone)", "gb", "click UI/BottomUI/btnSpin\nwait 3\nscreen SceneSlotGame/Slot/Line\nwait 6\nscreen " + Balance + "\nscreen " + free
                + "\nclick " + free + "/intro/BT_Spin\nwait 8\nscreen " + free + "\nwait 4\nscreen UI/BottomUI/InfoText\n",
                "freespin,draw=[2 4 8 16 32768 1 1 1 1 32768 2 4 8 16 32768 4 8 16 2 32768 8 16 2 4 32768]");
            Assert.Equal("Line1", Regex.Match(After(run, "> screen SceneSlotGame/Slot/Line"), @"Line\d+").Value);
            Assert.Contains("BT_Spin [Button]", After(run, "> screen " + free + "\n"));
            string award = run.Out.Substring(run.Out.LastIndexOf("> screen " + free));
            Assert.Contains("spinStart", award);
            Assert.Contains("Free8", award);
            // The round of eight is counted (how far it got by then depends on the draws' wins).
            Assert.Matches(@"InfoText \[ImageFont ""[1-8]/8""\]", After(run, "> screen UI/BottomUI/InfoText"));
            var spin = Regex.Match(run.Err, @"spin.php spin kind 5 user \d+ coin (\d+)");
            Assert.Equal(long.Parse(spin.Groups[1].Value), Number(After(run, "> screen " + Balance + "\n"), "Value"));
            Assert.Contains("/slot/next.php next kind 5", run.Err);
        }
    

        /// <summary>
        /// Signs in at a level where every card is open and taps the machine's card (on a Stage
        /// page), then plays through <paramref name="play"/> one command at a time.
        /// </summary>
        static void Session(string bundle, string force, System.Action<PlayerRun.Session, GameServerRun> play)
        {
            var env = new Dictionary<string, string> { ["GAME_SERVER_LEVEL"] = "99", ["GAME_SERVER_FORCE"] = force };
            using (var server = new GameServerRun(env))
            using (var player = new PlayerRun.Session(new Dictionary<string, string> { ["GAME_SERVER_URL"] = server.Url }))
            {
                player.Send("click Canvas/BT_Guest\nwait 12\nclick LobbyMain/Stage/Content/Stage(Clone)/" + bundle + "/MachineBT\nwait 8");
                play(player, server);
            }
        }

        /// <summary>The screen at <paramref name="path"/> once it shows <paramref name="text"/> (checked each second).</summary>
        static string Until(PlayerRun.Session player, string path, string text, int seconds)
        {
            string screen = string.Empty;
            for (int i = 0; i < seconds; i++)
            {
                screen = player.Send("wait 1\nscreen " + path);
                if (screen.Contains(text)) return screen;
            }
            Assert.Fail(text + " not shown at " + path + " within " + seconds + " s:\n" + screen + "\n" + player.Err);
            return screen;
        }

        static long ServerCoin(GameServerRun server, int kind)
        {
            var coins = Regex.Matches(server.Output, @"/slot/\w+\.php \w+ kind " + kind + @" user \d+ coin (\d+)").Cast<Match>().ToList();
            Assert.True(coins.Count > 0, server.Output);
            return long.Parse(coins.Last().Groups[1].Value);
        }

        /// <summary>The balance counts up to the coins of the server's last slot reply.</summary>
        static void AssertBalanceFromServer(PlayerRun.Session player, GameServerRun server, int kind)
        {
            Until(player, Balance, "Value [Text \"" + ServerCoin(server, kind).ToString("#,##0") + "\"]", 30);
        }

        /// <summary>A forced free round played out: the count on the bottom bar, one 'next' a spin.</summary>
        static void AssertFreeRound(PlayerRun.Session player, GameServerRun server, int kind, int spins)
        {
            Until(player, "UI/BottomUI/InfoText", "InfoText [ImageFont \"" + spins + "/" + spins + "\"]", 60);
            Until(player, "UI/BottomUI/btnSpin", "btnSpin [Button]", 20);
            Assert.Equal(spins, Regex.Matches(server.Output, @"/slot/next.php next kind " + kind + " ").Count);
            AssertBalanceFromServer(player, server, kind);
        }

        [Fact]
        public void GDPlaysItsFreeGameAndShowsItsWin()
        {
            Session("gd", "freespin,win", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                Until(player, "SceneSlotGame/Freespin", "intro", 12);
                Assert.True(Number(Until(player, "SceneSlotGame/Freespin", "totalwin", 60), "SpinValue") > 0);
                AssertFreeRound(player, server, 7, 5);
            });
        }

        [Fact]
        public void GD2PlaysItsFreeGame()
        {
            Session("gd2", "freespin,win", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                Until(player, "SceneSlotGame/Freespin", "intro", 12);
                Assert.True(Number(Until(player, "SceneSlotGame/Freespin", "totalwin", 60), "SpinValue") > 0);
                AssertFreeRound(player, server, 28, 5);
            });
        }

        [Fact]
        public void GSPlaysItsFreeGameInTheImperialGardenPopup()
        {
            Session("gs", "freespin,win", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                Assert.True(Number(Until(player, "SceneSlotGame/Slot/IGFreespin", "Num", 12), "Num") > 0);
                AssertFreeRound(player, server, 29, 5);
            });
        }

        [Fact]
        public void GoldCountsItsJackpotOfBucksFive()
        {
            // Bucks 5: the jackpot of the first label (progs read from the end), a big win.
            Session("gold", "bonus=5", (player, server) =>
            {
                long prog = Number(player.Send("screen SceneSlotGame/Slot/JackpotUI0"), "JackpotUI0");
                player.Send("click UI/BottomUI/btnSpin");
                // The full layout (its background) opens 2 s after the coin effect.
                string popup = Until(player, "SceneSlotGame/Freespin", "jackpotBg", 15);
                Assert.Contains("jackpotCnt0", popup);
                Assert.True(!popup.Contains("jackpotCnt1"), popup);
                Assert.True(Number(popup, "CountText") > 0, popup);
                // Skip ends the count and OK and Close come; the spin waits for OK, which closes the popup.
                string skipped = player.Send("click SceneSlotGame/Freespin/jackpot/SkipBT\nwait 1\nscreen SceneSlotGame/Freespin");
                Assert.Contains("OKBT [Button]\n    CloseBT [Button]", skipped);
                Assert.Contains("btnSpin [Button disabled]", player.Send("screen UI/BottomUI/btnSpin"));
                Assert.Contains("[screen] no active object", player.Send("click SceneSlotGame/Freespin/jackpot/OKBT\nwait 1\nscreen SceneSlotGame/Freespin"));
                // The pay is the label's prog (the label counts up to it from 90 % of it).
                long win = Number(skipped, "CountText");
                Assert.InRange(prog, win * 9 / 10, win);
                Assert.Equal(50000 - 450 + win, ServerCoin(server, 30));
                AssertBalanceFromServer(player, server, 30);
            });
        }

        [Fact]
        public void IGFillsItsFortuneBoxAndPicksItsMegaJackpot()
        {
            const string free = "SceneSlotGame/Freespin";
            // A full gauge shows the ninth box step.
            Session("ig", "gauge=\"22000\",bonus=1,syms=[1 1 2048 8 16 1 1 4 8 16 1 1 4 8 16]", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                Until(player, free, "pickSym", 20);
                Assert.Contains("jackpotBoxStep8", player.Send("screen SceneSlotGame/Slot"));
                for (int i = 0; i < 12 && !player.Send("screen " + free).Contains("MegaBg"); i++)
                    player.Send("click " + free + "/pickSym\nwait 1");
                string jackpot = Until(player, free, "MegaBg", 5);
                Assert.Equal(3, Regex.Matches(jackpot, "MegaOpen").Count);
                // The Mega jackpot: the pay's prog, once the total bet of 500.
                Assert.Contains("Num [ImageFont \"500\"]", jackpot);
                Assert.True(ServerCoin(server, 10) >= 50000 - 500 + 500, server.Output);
                player.Send("click " + free + "/jackpot/OKBT");
                AssertBalanceFromServer(player, server, 10);
            });
        }

        [Fact]
        public void LFExpandsItsWildsOnTheWinningReels()
        {
            Session("lf", "win,extras=[1 1 1 1 1]", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                string slot = Until(player, "SceneSlotGame/Slot", "WildWin0", 12);
                Assert.Contains("WinBox", slot);
                Assert.True(Number(player.Send("screen UI/BottomUI/textTotalWin"), "textTotalWin") > 0);
                AssertBalanceFromServer(player, server, 31);
            });
        }

        [Fact]
        public void LFChargesNoBetForItsRespin()
        {
            Session("lf", "respin", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                // The respin runs by itself as a 'next', which the server does not charge: the
                // balance never drops below the coins left after the paid spin.
                var shown = new List<long>();
                for (int i = 0; i < 60 && !(server.Output.Contains("/slot/next.php next kind 31 ")
                    && player.Send("screen UI/BottomUI/btnSpin").Contains("btnSpin [Button]")); i++)
                    shown.Add(Number(player.Send("wait 0.5\nscreen " + Balance), "Value"));
                Assert.Single(Regex.Matches(server.Output, @"/slot/next.php next kind 31 "));
                var spin = Regex.Match(server.Output, @"spin.php spin kind 31 user \d+ coin (\d+)");
                Assert.Equal(long.Parse(spin.Groups[1].Value), shown.Min());
                AssertBalanceFromServer(player, server, 31);
            });
        }

        [Fact]
        public void MRPaysTheBonusOfItsThirdChoice()
        {
            const string free = "SceneSlotGame/Freespin";
            Session("mr", "choice", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                string choice = Until(player, free, "BT02 [Button]", 12);
                Assert.Contains("GameValue [ImageFont \"20\"]", choice);
                Assert.Contains("GameValue [ImageFont \"7\"]", choice);
                long min = Number(choice, "MinValue"), max = Number(choice, "MaxValue");
                player.Send("click " + free + "/intro/BT01");
                long bonus = Number(Until(player, free, "ScoreNum", 10), "ScoreNum");
                Assert.InRange(bonus, min, max);
                var spin = Regex.Match(server.Output, @"spin.php spin kind 12 user \d+ coin (\d+)");
                Assert.Contains("/slot/choice.php choice kind 12", server.Output);
                Assert.Equal(long.Parse(spin.Groups[1].Value) + bonus, ServerCoin(server, 12));
                AssertBalanceFromServer(player, server, 12);
            });
        }

        [Fact]
        public void QAStacksItsWildsFromExtras()
        {
            Session("qa", "win,extras=[0 2048 8192 0 0]", (player, server) =>
            {
                player.Send("click UI/BottomUI/btnSpin");
                string stacks = Until(player, "SceneSlotGame/Slot/StackWild", "StackWild2X", 12);
                Assert.Matches(@"Reel01\n\s+StackWild\n", stacks);
                Assert.Matches(@"Reel02\n\s+StackWild2X\n", stacks);
                Assert.Single(Regex.Matches(stacks, @"\n\s+StackWild\n"));
                Assert.Single(Regex.Matches(stacks, @"\n\s+StackWild2X\n"));
                AssertBalanceFromServer(player, server, 14);
            });
        }

        [Fact]
        public void RSPlaysItsFreeGameOfSevenOnItsAnimationEvents()
        {
            const string free = "SceneSlotGame/Freespin";
            Session("rs", "freespin,win", (player, server) =>
            {
                Assert.DoesNotMatch("FreeCnt|CreditValue", player.Send("screen " + free));
                player.Send("click UI/BottomUI/btnSpin");
                Assert.Single(Regex.Matches(Until(player, free, "FreeCnt0", 12), "FreeCnt"));
                Until(player, "UI/BottomUI/InfoText", "\"1/7\"", 12);
                Until(player, "UI/BottomUI/InfoText", "\"7/7\"", 40);
                // The result popup shows the round's win for its clip (a second): looked at each quarter second.
                string result = Enumerable.Range(0, 80).Select(i => player.Send("wait 0.25\nscreen " + free)).First(s => s.Contains("CreditValue"));
                Assert.True(Number(result, "CreditValue") > 0);
                AssertFreeRound(player, server, 32, 7);
                // The popup's end (Title's Default) hides its badge and win.
                Assert.DoesNotMatch("FreeCnt|CreditValue", player.Send("screen " + free));
            });
        }
    }
}
