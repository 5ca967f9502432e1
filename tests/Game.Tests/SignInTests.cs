/*
 * Tests of signing in, each driving a Player process with a script of click, wait, screen and key
 * commands, then checking what it printed and the requests the server logged. Most tests play
 * through a GameServerRun. The two unreachable-server tests set GAME_SERVER_URL to an address and
 * use a PlayerRun.Session, which sends commands one at a time so the test can act between them,
 * such as starting a listener or a server. The back-key test runs with no server.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>Signing in to the lobby against the game server stand-in.</summary>
    public class GuestSignInTests
    {
        [Fact]
        public void GuestReachesTheLobbyWithTheServersBalanceLevelAndSlotCards()
        {
            using (var server = new GameServerRun())
            {
                // The 12-second wait lets the login and catalog requests finish before the three
                // screens are taken. The assertions below match the printed tree exactly,
                // including its two-space indent.
                var run = server.Play("click Canvas/BT_Guest\nwait 12\nscreen UI/TopUI(Clone)/Balance\nscreen UI/TopUI(Clone)/Level\nscreen LobbyMain/Stage/Content\n");
                Assert.Contains("Balance [Button]\n  Value [Text \"50,000\"]", run.Out);
                Assert.Contains("Level [Button]\n  Value [Text \"1\"]", run.Out);
                Assert.Contains("[Text \"Double Fortune Jewels\"]", run.Out);
                Assert.Contains("/login/login.php login user 9000000000000000001 guest 1", server.Output);
                Assert.Contains("Android_1.3.4.json GET catalog", server.Output);
            }
        }
    }

    public class FacebookSignInTests
    {
        [Fact]
        public void FacebookSignInUsesTheStandInAccount()
        {
            using (var server = new GameServerRun())
            {
                var run = server.Play("click Canvas/BT_Facebook\nwait 12\nclick UI/TopUI(Clone)/Btn_Option\nwait 1\nscreen PopUI(Clone)/Setting/User\n");
                Assert.Contains("Name [Text \"Alex Player\"]", run.Out);
                Assert.Contains("login user 100000000000001 guest 0", server.Output);
            }
        }
    }

    public class AutoSignInTests
    {
        [Fact]
        public void TheNextStartSignsInWithNoTap()
        {
            using (var server = new GameServerRun())
            {
                // Both plays share this data directory. The second play sends no click, so its
                // balance can only appear if the first run's saved data signs it in.
                string data = PlayerRun.NewDataDir();
                server.Play("click Canvas/BT_Guest\nwait 10\n", data);
                var again = server.Play("wait 10\nscreen UI/TopUI(Clone)/Balance\n", data);
                Assert.Contains("Value [Text \"50,000\"]", again.Out);
                // Splitting on the login line gives one more piece than there are matches, so 2
                // means exactly two logins, one per start.
                Assert.Equal(2, server.Output.Split("login user 9000000000000000001 guest 1").Length - 1);
            }
        }
    }

    public class ServerAnswerTests
    {
        [Theory]
        [InlineData("maintenance", "MainTenance(Clone)")]
        [InlineData("update", "UpdateCheck(Clone)")]
        public void MaintenanceAndForcedUpdateShowTheirPopupsInsteadOfTheLobby(string mode, string popup)
        {
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_MODE"] = mode }))
            {
                // A bare screen prints the whole scene, so the TopUI(Clone) check covers
                // everything shown.
                var run = server.Play("click Canvas/BT_Guest\nwait 6\nscreen\n");
                Assert.Contains(popup, run.Out);
                Assert.DoesNotContain("TopUI(Clone)", run.Out);
            }
        }
    }

    public class ServerStopsAnsweringTests
    {
        [Fact]
        public void WithNoAnswerTheDelayAndProblemPopupsShowThenATapSignsInOnceTheServerIsBack()
        {
            // The listener accepts connections on port 80 but never answers, so requests hang
            // instead of being refused as in ServerRefusesTests.
            string address = GameServerRun.NewAddress();
            // Takes the connections and never answers.
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Parse(address), 80);
            silent.Start();
            using (var player = new PlayerRun.Session(new Dictionary<string, string> { ["GAME_SERVER_URL"] = "http://" + address + ":80" }))
            {
                string start = player.Send("screen Canvas");
                Assert.Contains("BT_Guest [Button]", start);
                Assert.Contains("BT_Facebook [Button]", start);
                Assert.DoesNotContain("ConnectFail", start);
                // After 12 seconds without an answer the delay popup shows; 21 seconds more bring
                // the problem popup.
                Assert.Contains("ConnectFail(Clone)\n    PopBG(Clone)", player.Send("click Canvas/BT_Guest\nwait 12\nscreen Canvas/PopUI"));
                Assert.Contains("ConnectProblem(Clone)\n    PopBG(Clone)", player.Send("wait 21\nscreen Canvas/PopUI"));
                Assert.Contains("http://" + address + ":80/initstub.php", player.Err);
                // Stopping the listener frees the address and port so the GameServerRun below can
                // bind them, standing for the server coming back.
                silent.Stop();
                using (var server = new GameServerRun(address: address))
                {
                    // OK downloads the asset catalog again, from a CDN no answer has named yet: new Uri(null)
                    // throws (CLoginScene.cs:629), as the code has it; the next tap signs in.
                    player.Allowed = "Exception: ArgumentNullException: Value cannot be null. (Parameter 'uriString')";
                    // Session.Send removes Allowed from the error text before its exception check,
                    // so it must be set before the send that prints this exception.
                    player.Send("click Canvas/PopUI/ConnectProblem(Clone)/BT_OK");
                    Assert.Contains("Value [Text \"50,000\"]", player.Send("click Canvas/BT_Guest\nwait 10\nscreen UI/TopUI(Clone)/Balance"));
                }
            }
        }
    }

    public class ServerRefusesTests
    {
        [Fact]
        public void ARefusedConnectionShowsTheProblemPopupAtOnce()
        {
            // Nothing listens on a fresh address, so the connection is refused and the problem
            // popup shows without the delay popup first.
            using (var player = new PlayerRun.Session(new Dictionary<string, string> { ["GAME_SERVER_URL"] = "http://" + GameServerRun.NewAddress() + ":80" }))
            {
                string popups = player.Send("click Canvas/BT_Guest\nwait 6\nscreen Canvas/PopUI");
                Assert.Contains("ConnectProblem(Clone)\n    PopBG(Clone)", popups);
                Assert.DoesNotContain("ConnectFail", popups);
            }
        }
    }

    public class LoginBackKeyTests
    {
        [Fact]
        public void TheBackKeyAtLoginAsksToExit()
        {
            // Answering yes on the exit popup makes the Player print [Quit], which the last
            // assertion expects.
            var run = PlayerRun.Play("key Escape\nwait 1\nscreen Canvas/PopUI\nclick Canvas/PopUI/AndroidExit/BT_Yes\nwait 1\n");
            Assert.Contains("AndroidExit\n", run.Out);
            Assert.Contains("[Quit]", run.Out);
        }
    }
}
