using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    /// <summary>Plays a script of Player commands in a Player process of its own; returns what it printed.</summary>
    public static class PlayerRun
    {
        public sealed class Result
        {
            public string Out;
            public string Err;
        }

        public static Result Play(string script, IDictionary<string, string> env = null, string dataDir = null)
        {
            using (var p = Process.Start(StartInfo(env, dataDir)))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(script.Replace("\r", ""));
                p.StandardInput.Close();
                if (!p.WaitForExit(240000))
                {
                    p.Kill(true);
                    throw new TimeoutException("the Player did not quit:\n" + output.Result);
                }
                return new Result { Out = output.Result, Err = NoException(err.Result) };
            }
        }

        /// <summary>A Player that takes its commands one by one, for tests that act between them.</summary>
        public sealed class Session : IDisposable
        {
            readonly Process process;
            readonly System.Text.StringBuilder output = new System.Text.StringBuilder();
            readonly System.Text.StringBuilder errors = new System.Text.StringBuilder();

            public Session(IDictionary<string, string> env, string dataDir = null)
            {
                process = Process.Start(StartInfo(env, dataDir));
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            /// <summary>An exception the game's code prints on this run's path and that the test knows of.</summary>
            public string Allowed;
            public string Out { get { lock (output) return output.ToString(); } }
            public string Err { get { lock (errors) return errors.ToString(); } }

            /// <summary>Sends a command; returns what the Player printed for it, once it has run.</summary>
            public string Send(string command, int timeoutSeconds = 120)
            {
                const string Mark = "# done";
                int start = Out.Length;
                process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("screen " + Mark);
                process.StandardInput.Flush();
                var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
                while (DateTime.UtcNow < until)
                {
                    string text = Out.Substring(start);
                    int end = text.IndexOf("> screen " + Mark);
                    if (end >= 0)
                    {
                        NoException(Err, Allowed);
                        return text.Substring(0, end);
                    }
                    System.Threading.Thread.Sleep(100);
                }
                throw new TimeoutException("the Player did not answer " + command + ":\n" + Out.Substring(start));
            }

            public void Dispose()
            {
                if (!process.HasExited) process.Kill(true);
                process.WaitForExit();
            }
        }

        /// <summary>A run whose Player printed an exception fails: a job that throws does not work.</summary>
        static string NoException(string err, string allowed = null)
        {
            Xunit.Assert.False((allowed == null ? err : err.Replace(allowed, "")).Contains("Exception:"), "the Player printed an exception:\n" + err);
            return err;
        }

        static ProcessStartInfo StartInfo(IDictionary<string, string> env, string dataDir)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataDir ?? NewDataDir();
            if (env != null)
                foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
            return info;
        }

        /// <summary>What the Player printed for the command at <paramref name="marker"/>, up to the next command.</summary>
        public static string After(Result run, string marker)
        {
            int i = run.Out.IndexOf(marker);
            Xunit.Assert.True(i >= 0, marker + " not played:\n" + run.Out + run.Err);
            int next = run.Out.IndexOf("\n> ", i + marker.Length);
            return next < 0 ? run.Out.Substring(i) : run.Out.Substring(i, next - i);
        }

        /// <summary>The coins the server gave the player in its slot replies to <paramref name="proto"/>, in order.</summary>
        public static List<long> ServerCoins(Result run, int kind, string proto = @"\w+")
        {
            var coins = Regex.Matches(run.Err, @"/slot/\w+\.php " + proto + " kind " + kind + @" user \d+ coin (\d+)").Cast<Match>()
                .Select(m => long.Parse(m.Groups[1].Value)).ToList();
            Xunit.Assert.True(coins.Count > 0, run.Err);
            return coins;
        }

        /// <summary>The top bar's balance, as the last screen of it shows, is the coins of the server's last slot reply.</summary>
        public static void AssertBalanceFromServer(Result run, int kind)
        {
            string screen = After(run, "> screen UI/TopUI(Clone)/Balance\n");
            var m = Regex.Match(screen, @"Value \[(?:Text|ImageFont) ""\$? ?([0-9,]+)""\]");
            Xunit.Assert.True(m.Success, "Value not on the screen:\n" + screen);
            Xunit.Assert.Equal(ServerCoins(run, kind).Last(), long.Parse(m.Groups[1].Value.Replace(",", "")));
        }

        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
