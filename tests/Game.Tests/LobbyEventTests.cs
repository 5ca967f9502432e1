/*
 * End-to-end tests of the lobby drive a Player through script commands (click, wait, type, screen,
 * hold, key) against a GameServerRun. They check what the Player prints, its error output and the
 * server's log lines. Most scripts start with Lobby.Enter, so the lobby is open with its start-up
 * popups gone. Where two Plays share a directory from PlayerRun.NewDataDir, the second one starts
 * without Lobby.Enter and depends on the state kept there. Environment dictionaries passed to the
 * server or the Player switch features on or off for a single test. BingoDataTests is the only
 * class that calls its data class directly, with no server.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests.LobbyEvents
{
    /// <summary>The lobby's own jobs: support, the event banner, bingo, the slot cards, the back key.</summary>
    static class Lobby
    {
        /// <summary>Signs in as a guest and closes the start-up popups (daily stamp collected, daily spin closed).</summary>
        public const string Enter =
            "click Canvas/BT_Guest\nwait 10\n" +
            "click PopUI(Clone)/DailyStamp/Days/Day01/Today\nwait 2\nclick PopUI(Clone)/DailyStamp/CollectBT\nwait 3\n" +
            "click PopUI(Clone)/DailySpin/Free/BT_Close\nwait 1\n";

        /// <summary>
        /// The tests reach the banner's six pages by appending /Content/Page(Clone)#1 to #6 to this
        /// path.
        /// </summary>
        public const string Banner = "LobbyMain/Stage/Content/Landing(Clone)/Landing_Event/Banner";
        /// <summary>
        /// Parent of the slot cards; each card is a child named by its machine code (sp, df, gb, cw
        /// in SlotCardTests).
        /// </summary>
        public const string Cards = "LobbyMain/Stage/Content/StageFirst(Clone)";
    }

    public class SupportTests
    {
        [Fact]
        public void ATicketsAnswerLightsTheHelpBadgeBackFromASlotAndAnotherShowsAtTheNextStart()
        {
            using (var server = new GameServerRun())
            {
                // Both Plays use this directory, so the second run starts signed in without
                // Lobby.Enter and finds the answer to the second ticket.
                string data = PlayerRun.NewDataDir();
                // Opens the Help popup and focuses its input so that the following type command
                // fills the question; it is used once for ticket 1 and once for ticket 2.
                const string Send = "click UI/TopUI(Clone)/Btn_Help\nwait 1\nclick PopUI(Clone)/SupportHelp/SendOutput/Input\n";
                // Sends ticket 1, enters a slot through MachineBT and returns with Btn_Lobby so
                // the badge is seen on the way back, reads the answer, then sends ticket 2 before
                // the run ends.
                var sent = server.Play(Lobby.Enter + Send +
                    "type My coins did not arrive.\nwait 1\nclick PopUI(Clone)/SupportHelp/Send/BT_Send\nwait 2\nscreen PopUI(Clone)\n" +
                    "click PopUI(Clone)/SupportSendOK/BT_OK\nclick LobbyMain/Stage/Content/Stage(Clone)/tf/MachineBT\nwait 6\nclick UI/TopUI(Clone)/Btn_Lobby\nwait 6\n" +
                    "screen UI/TopUI(Clone)/Btn_Help\nclick UI/TopUI(Clone)/Btn_Help\nwait 1\nscreen PopUI(Clone)/SupportHelp\nscreen UI/TopUI(Clone)/Btn_Help\n" +
                    "click PopUI(Clone)/SupportHelp/Receive/BT_OK\nwait 1\n" + Send + "type Still waiting.\nwait 1\nclick PopUI(Clone)/SupportHelp/Send/BT_Send\nwait 2\n", data);
                Assert.Contains("SupportSendOK", sent.Out);
                // talkid 1 is the first ticket, matching the "ticket #1" in the answer checked
                // below.
                Assert.Contains("/support/ttl_submit.php ttl_request user 9000000000000000001 talkid 1", server.Output);
                // Back from a slot the answer lights the Help button's "New" badge; reading it puts it out.
                Assert.Contains("Btn_Help [Button]\n  New", PlayerRun.After(sent, "> screen UI/TopUI(Clone)/Btn_Help"));
                Assert.Contains("A. Thank you for writing to us (ticket #1)", PlayerRun.After(sent, "> screen PopUI(Clone)/SupportHelp"));
                // The second screen of Btn_Help, taken right after the popup was opened, has no
                // New child: reading the answer turned the badge off.
                Assert.Contains("> screen UI/TopUI(Clone)/Btn_Help\nBtn_Help [Button]\n> click PopUI(Clone)/SupportHelp/Receive/BT_OK", sent.Out);

                // The popup is expected to be open with the second answer after the wait; once
                // BT_OK closes it, Btn_Help opens the Send form instead.
                var read = server.Play("wait 10\nscreen PopUI(Clone)/SupportHelp\nclick PopUI(Clone)/SupportHelp/Receive/BT_OK\nwait 1\n" +
                    "click UI/TopUI(Clone)/Btn_Help\nwait 1\nscreen PopUI(Clone)/SupportHelp/Send\n", data);
                Assert.Contains("Q. Still waiting.", read.Out);
                Assert.Contains("A. Thank you for writing to us (ticket #2)", read.Out);
                Assert.Contains("/support/ttl_check.php ttl_reply user 9000000000000000001 replies 1", server.Output);
                // Read once: the Help button then opens the form to send a new ticket.
                Assert.Contains("BT_Send [Button disabled]", read.Out);
            }
        }
    }

    public class EventBannerTests
    {
        /// <summary>
        /// Reads the page number from the banner's screen: "Banner [Page 3 of 6]" gives 3. The
        /// single \d covers only pages 1 to 9, and a screen with no match makes int.Parse throw on
        /// the empty group.
        /// </summary>
        static int Page(string screen) => int.Parse(Regex.Match(screen, @"Banner \[Page (\d) of 6\]").Groups[1].Value);

        [Fact]
        public void BannersRollEachOpensItsActionAndTheOpenToAllPeriodEndsWithARefresh()
        {
            // The period length of 30 is what the wait 20 near the end of this test depends on.
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_OPEN_TO_ALL"] = "30" }))
            {
                string page = Lobby.Banner + "/Content/Page(Clone)#";
                // A Session keeps one Player running, and each Send returns the output of its own
                // commands; GAME_BUILT_IN_SLOTS none leaves no machine built in.
                using (var player = new PlayerRun.Session(new Dictionary<string, string> { ["GAME_SERVER_URL"] = server.Url, ["GAME_BUILT_IN_SLOTS"] = "none" }))
                {
                    player.Send(Lobby.Enter);
                    // Status of the first Stage(Clone) card: OpenToAll while the period lasts,
                    // Lock with level 6 after it.
                    string bc = "LobbyMain/Stage/Content/Stage(Clone)#1/bc/Status";
                    Assert.Contains("OpenToAll", player.Send("screen " + bc));
                    int first = Page(player.Send("screen " + Lobby.Banner));
                    // Pages wrap from 6 to 1: when first is 6, 6 % 6 + 1 gives 1; when first is 2,
                    // it gives 3. A wait of 5.5 s must advance exactly one page.
                    Assert.Equal(first % 6 + 1, Page(player.Send("wait 5.5\nscreen " + Lobby.Banner)));

                    // Each page opens its own action: the store, an outside URL, VIP, bingo, the
                    // mystery slot list and the mobile popup. Each popup is closed before the next
                    // page is clicked.
                    Assert.Contains("StoreShop", player.Send("click " + page + "1\nwait 2\nscreen PopUI(Clone)"));
                    // Page 2 opens no popup; the Player prints an [OpenURL] line, so there is
                    // nothing to close before page 3.
                    Assert.Contains("[OpenURL] https://www.facebook.com/", player.Send("click PopUI(Clone)/StoreShop/BT_Close\nwait 1\nclick " + page + "2"));
                    Assert.Contains("VIP", player.Send("click " + page + "3\nwait 1\nscreen PopUI(Clone)"));
                    Assert.Contains("BingoGame", player.Send("click PopUI(Clone)/VIP/BT_Close\nwait 1\nclick " + page + "4\nwait 1\nscreen PopUI(Clone)"));
                    Assert.Contains("MysterySlotList", player.Send("click PopUI(Clone)/BingoGame/BT_Close\nwait 1\nclick " + page + "5\nwait 1\nscreen PopUI(Clone)"));
                    Assert.Contains("MobilePop", player.Send("click PopUI(Clone)/MysterySlotList/CloseBT\nwait 1\nclick " + page + "6\nwait 1\nscreen PopUI(Clone)"));

                    // 30 s after the server's start the period ends; 5 s later the lobby asks for the stage again.
                    string after = player.Send("wait 20\nscreen " + bc);
                    // After the wait the card shows Lock with level 6 where it showed OpenToAll.
                    Assert.Contains("Lock\n    Level [ImageFont \"6\"]", after);
                    // The lobby asks for the stage again with opentoall N once the period is over.
                    Assert.Contains("/api.php api lobby_stage user 9000000000000000001 opentoall N", server.Output);
                }
            }
        }
    }

    public class BingoTests
    {
        [Fact]
        public void DrawsCompleteAStageWhosePrizeIsCollectedThenBuyingDrawsEndsUnpaid()
        {
            using (var server = new GameServerRun())
            {
                // Ends in a wait, so each "click " + board below plays stage 1 once; the script
                // does it four times.
                string board = "PopUI(Clone)/BingoGame/Stage_1/Btn_Play\nwait 5\n";
                var run = server.Play(Lobby.Enter + "click " + Lobby.Banner + "/Content/Page(Clone)#4\nwait 2\n" +
                    "screen PopUI(Clone)/BingoGame/Stage_1/DrawImg_Font\n" +
                    "click " + board + "click " + board + "click " + board + "click " + board + "wait 5\n" +
                    "screen PopUI(Clone)/BingoGamePopUp/Completed\nclick PopUI(Clone)/BingoGamePopUp/Completed/Btn_Collect\nwait 5\n" +
                    "screen UI/TopUI(Clone)/Balance\nscreen PopUI(Clone)/BingoGamePopUp/Stage_Clear/Stage_All/Stage2\n" +
                    "click PopUI(Clone)/BingoGamePopUp/Stage_Clear/Stage_All/Stage2/Btn_Playnow\nwait 2\n" +
                    "click PopUI(Clone)/BingoGame/Stage_2/Btn_Play\nwait 6\nclick PopUI(Clone)/BingoGame/Stage_2/Btn_Play\nwait 1\n" +
                    "click PopUI(Clone)/BingoGamePopUp/Purchase/Btn_Bronze\nwait 2\n" +
                    "screen PopUI(Clone)/BingoGame/Stage_2/DrawImg_Font\nscreen PopUI(Clone)/BingoGamePopUp\nscreen UI/TopUI(Clone)/Balance\n");
                // Stage 1 shows 5 draws, read before any draw is played.
                Assert.Contains("Draw_Value [ImageFont \"5\"]", run.Out);
                // The stage's prize: 20,000 now, 40,000 for the next stage; collected into the balance.
                Assert.Contains("Imgfont_0 [ImageFont \"40,000\"]", run.Out);
                Assert.Contains("Imgfont_1 [ImageFont \"20,000\"]", run.Out);
                // The balance after collecting the 20,000 prize; the server's coin 72000 reports
                // the same total.
                Assert.Contains("Value [Text \"72,000\"]", run.Out);
                Assert.Contains("matches 1 code ok paycoin 20000 coin 72000", server.Output);
                Assert.Contains("bingo j 16 user 9000000000000000001 stage 2 leftdraws 1", server.Output);
                // Stage2 in the clear popup shows the 40,000 that Imgfont_0 gave as the next
                // prize.
                Assert.Contains("Stage2\n  ImgFont [ImageFont \"40,000\"]\n    Mark\n  Btn_Playnow [Button]", run.Out);
                // No draws left: the purchase ends unpaid, the draws stay at 0 and the balance as it was.
                Assert.Contains("OnPurchaseFailed", run.Err);
                // No payment check reaches the server, because the purchase fails in the Player.
                Assert.DoesNotContain("payment_check", server.Output);
                // The \r characters are stripped so the expected lines match with either line
                // ending; the output ends with [Quit] after the last screen.
                Assert.EndsWith("Draw_Value [ImageFont \"0\"]\n    Mark\n> screen PopUI(Clone)/BingoGamePopUp\nBingoGamePopUp\n  PopBG(Clone)\n  Purchase\n    Btn_Close [Button]\n    Btn_Bronze [Button]\n    Btn_Gold [Button]\n  BT_Close [Button]\n> screen UI/TopUI(Clone)/Balance\nBalance [Button]\n  Value [Text \"72,000\"]\n[Quit]\n", run.Out.Replace("\r", ""));
            }
        }
    }

    public class BingoEndTests
    {
        [Fact]
        public void AnEventWhoseEndHasPassedShowsOopsNotTheBoard()
        {
            // The path of this temp file is handed to the server as GAME_SERVER_CLOCK; its content
            // is the only thing that sets this run apart from BingoTests.
            string clock = Path.GetTempFileName();
            File.WriteAllText(clock, "-86500");
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_CLOCK"] = clock }))
            {
                var run = server.Play(Lobby.Enter + "click " + Lobby.Banner + "/Content/Page(Clone)#4\nwait 2\nscreen PopUI(Clone)\n");
                // Oops sits inside BingoGamePopUp, where BingoTests gets the BingoGame board.
                Assert.Contains("BingoGamePopUp\n    PopBG(Clone)\n    Oops", run.Out.Replace("\r", ""));
            }
        }
    }

    public class BingoDataTests
    {
        [Fact]
        public void ASecondReplyReplacesTheStagePrizes()
        {
            var bingo = new SytaTo.BingoGameData();
            bingo.SetJsonData(LitJson.JsonMapper.ToObject("{\"body\":{\"progress\":{\"stage\":1},\"prizelist\":{\"1\":100,\"2\":200,\"3\":300,\"4\":400,\"5\":500}}}"));
            // A second reply for the same stage: its prizes replace the first set, so stage 1
            // gives 1000, not 100, and stage 5 gives 5000, not 500.
            bingo.SetJsonData(LitJson.JsonMapper.ToObject("{\"body\":{\"progress\":{\"stage\":1},\"prizelist\":{\"1\":1000,\"2\":2000,\"3\":3000,\"4\":4000,\"5\":5000}}}"));
            Assert.Equal(1000, bingo.GetCurrentStagePrize());
            Assert.Equal(5000, bingo.GetStagePrize(5));
        }

        [Fact]
        public void ATurnWithNoWinningLineStillReadsTheTurn()
        {
            var bingo = new SytaTo.BingoGameData();
            // With matches 0 and an empty paylines list, lastball and leftdraws must still be read
            // from thisturn.
            bingo.SetGamePlayData(LitJson.JsonMapper.ToObject("{\"prize\":{\"matches\":0,\"paylines\":[],\"thisturn\":{\"lastball\":7,\"leftdraws\":2}}}"));
            Assert.Equal(7, bingo.lastball);
            Assert.Equal(2, bingo.leftdraws);
        }
    }

    public class SlotCardTests
    {
        [Fact]
        public void CardsShowTheirStatesTheArrowsTurnPagesAndASlotIsDownloadedThenRemoved()
        {
            // GAME_SERVER_COMING_SOON names cw, the card that is expected to show ComingSoon.
            var env = new Dictionary<string, string> { ["GAME_SERVER_CDN_SECONDS"] = "3", ["GAME_SERVER_COMING_SOON"] = "cw" };
            using (var server = new GameServerRun(env))
            {
                // No machine is built into the Player: each is downloaded from the CDN.
                var player = new Dictionary<string, string> { ["GAME_BUILT_IN_SLOTS"] = "none" };
                string data = PlayerRun.NewDataDir();
                // sp is downloaded and then removed; df is downloaded and played so that the lobby
                // reloads its cards on return.
                string sp = Lobby.Cards + "/sp", df = Lobby.Cards + "/df";
                // From page 2 the arrows go Right to 3, then Left twice to 1, where Left is
                // disabled. The script then downloads sp, long-presses it to remove it, plays df
                // and comes back to screen sp.
                var run = server.Play(Lobby.Enter +
                    "screen LobbyMain/Stage\nclick LobbyMain/Stage/Arrow/Right\nwait 1\nscreen LobbyMain/Stage\n" +
                    "click LobbyMain/Stage/Arrow/Left\nwait 1\nclick LobbyMain/Stage/Arrow/Left\nwait 1\nscreen LobbyMain/Stage/Arrow\n" +
                    "click " + sp + "/Status/Unlock\nwait 1\nscreen " + sp + "/Status\nwait 4\nscreen " + sp + "\n" +
                    "hold " + sp + "/MachineBT 4\nscreen PopUI(Clone)/RemoveSlot/Frame\nclick PopUI(Clone)/RemoveSlot/BT_Remove\nwait 1\nscreen " + sp + "/Status\n" +
                    "click " + df + "/Status/Unlock\nwait 5\nclick " + df + "/MachineBT\nwait 6\nclick UI/TopUI(Clone)/Btn_Lobby\nwait 8\nscreen " + sp + "\n", data, player);
                // The \r characters are removed so the multi-line expectations below match on any
                // platform.
                string o = run.Out.Replace("\r", "");
                // Level 1: the first page's machines are unlocked, cw is coming soon, gb (level 3) is locked.
                Assert.Contains("sp\n        Loading\n          Text [Text \"Shiny Pearl\"]\n        SlotMachine\n        MachineBT [Image fill=1] [Button]\n        MysteryBT [Button]\n        Status\n          Unlock [Button]", o);
                Assert.Contains("Status\n          ComingSoon", o);
                // gb needs level 3, so at level 1 its MachineBT is disabled and its status shows
                // Lock with 3.
                Assert.Contains("gb\n        Loading\n          Text [Text \"Gold Bomb\"]\n        SlotMachine\n        MachineBT [Image fill=1] [Button disabled]\n        MysteryBT [Button]\n        Status\n          Lock\n            Level [ImageFont \"3\"]", o);
                // A new player starts on page 2 of 10; the arrows turn the pages.
                Assert.Contains("Stage [Page 2 of 10]", o);
                Assert.Contains("Stage [Page 3 of 10]", o);
                Assert.Contains("Arrow\n  Navigation\n  Left [Button disabled]\n  Right [Button]", o);
                // The download's progress, the bundle from the CDN, then the card is playable.
                Assert.Matches(@"Downloading\n    Bar\n    Value \[ImageFont ""[1-9]\d?%""\]", o);
                // sp_1.0 is also the file name checked as deleted at the end of the test.
                Assert.Contains("/AssetBundles/Android/sp_1.0 GET pack", server.Output);
                // After the download Status is empty and MachineAni appears, so the card can be
                // played.
                Assert.Contains("sp\n  Loading\n    Text [Text \"Shiny Pearl\"]\n  SlotMachine\n  MachineBT [Image fill=1] [Button]\n  MysteryBT [Button]\n  Status\n  MachineAni", o);
                // A long press removes it: the bundle is gone and the card unlocked again.
                Assert.Contains("01 [Text \"REMOVE 'Shiny Pearl'\"]", o);
                // Right after BT_Remove, Status shows Unlock again.
                Assert.Contains("> screen " + sp + "/Status\nStatus\n  Unlock [Button]\n> click", o);
                // Back from df, whose image the featured and last-played landing cards share, the cards load again.
                Assert.EndsWith("  MachineBT [Image fill=1] [Button]\n  MysteryBT [Button]\n  Status\n    Unlock [Button]\n[Quit]\n", o);
                // The removed bundle is deleted from the assetBundle folder in the data directory.
                Assert.False(File.Exists(Path.Combine(data, "assetBundle", "sp_1.0")));
            }
        }

        [Fact]
        public void ASlotRemovedWhenNoOtherIsDownloadedIsToUnlockAgainAtTheNextStart()
        {
            using (var server = new GameServerRun())
            {
                var player = new Dictionary<string, string> { ["GAME_BUILT_IN_SLOTS"] = "none" };
                string data = PlayerRun.NewDataDir();
                string sp = Lobby.Cards + "/sp";
                // Downloads sp and removes it, so the shared data directory holds no downloaded
                // slot when the second run starts.
                server.Play(Lobby.Enter + "click " + sp + "/Status/Unlock\nwait 5\n" +
                    "hold " + sp + "/MachineBT 4\nclick PopUI(Clone)/RemoveSlot/BT_Remove\nwait 1\n", data, player);
                // The guest signs in again by itself; the removed slot is not taken for downloaded.
                var run = server.Play("wait 10\nscreen " + sp + "/Status\n", data, player);
                // At the next start sp still shows Unlock, so its removal was kept.
                Assert.Contains("> screen " + sp + "/Status\nStatus\n  Unlock [Button]\n", run.Out.Replace("\r", ""));
            }
        }
    }

    public class LobbyBackKeyTests
    {
        [Fact]
        public void TheBackKeyInTheLobbyAsksToExitNoStaysYesQuits()
        {
            using (var server = new GameServerRun())
            {
                // No closes only the popup; the second Escape opens it again, and Yes quits.
                var run = server.Play(Lobby.Enter + "key Escape\nwait 1\nscreen PopUI(Clone)\nclick PopUI(Clone)/AndroidExit/BT_No\nwait 1\n" +
                    "screen PopUI(Clone)\nkey Escape\nwait 1\nclick PopUI(Clone)/AndroidExit/BT_Yes\nwait 1\nscreen UI/TopUI(Clone)/Balance\n");
                string o = run.Out.Replace("\r", "");
                Assert.Contains("PopUI(Clone)\n  AndroidExit\n    PopBG(Clone)\n    BT_Close [Button]\n    BT_No [Button]\n    BT_Yes [Button]\n", o);
                // After No, PopUI(Clone) has no children left.
                Assert.Contains("BT_No\n> wait 1\n> screen PopUI(Clone)\nPopUI(Clone)\n> key Escape", o);
                // Yes quits at once: the commands after it are not played.
                Assert.EndsWith("click PopUI(Clone)/AndroidExit/BT_Yes\n[Quit]\n", o);
            }
        }
    }
}
