using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class LoginStartTests
    {
        [Fact]
        public void GuestTapWithNoServerSendsInitstubAndRaisesTheConnectionPopups()
        {
            // Nothing listens on this address: HttpPool2 retries, then its delay and problem popups show.
            var env = new Dictionary<string, string> { ["GAME_SERVER_URL"] = "http://127.0.0.1:9" };
            var run = PlayerRun.Play("screen\nclick Canvas/BT_Guest\nwait 33\nscreen\n", env);

            string before = run.Out.Substring(0, run.Out.IndexOf("> click"));
            Assert.Contains("Canvas", before);
            Assert.Contains("BT_Guest", before);
            Assert.Contains("BT_Facebook", before);
            Assert.Contains("http://127.0.0.1:9/initstub.php", run.Err);
            string after = run.Out.Substring(run.Out.IndexOf("> screen", run.Out.IndexOf("> click")));
            Assert.Contains("ConnectProblem(Clone)", after);
        }
    }
}
