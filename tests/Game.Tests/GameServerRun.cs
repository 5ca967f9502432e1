/*
 * Starts GameServer.dll under dotnet as a child process on port 80 of a loopback address of its
 * own, and blocks until a TCP connect there succeeds. Its stdout and stderr collect in one locked
 * buffer that Output reads. Play points a Player script at the server through GAME_SERVER_URL, and
 * Dispose kills the process tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Game.Tests
{
    /// <summary>The game server stand-in in a process of its own, on port 80 of an address of its own.</summary>
    public sealed class GameServerRun : IDisposable
    {
        static int nextAddress;
        // Test runs side by side (several checkouts) take different 127.0.x networks.
        static readonly int network = 20 + Environment.ProcessId % 200;

        /// <summary>A loopback address no other server of this test run has.</summary>
        public static string NewAddress() => "127.0." + network + "." + (10 + Interlocked.Increment(ref nextAddress));
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public string Address { get; }
        public string Url => "http://" + Address + ":80";
        public string Output { get { lock (output) return output.ToString(); } }

        public GameServerRun(IDictionary<string, string> env = null, string address = null)
        {
            Address = address ?? NewAddress();
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll"))
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["GAME_SERVER_ADDRESS"] = Address;
            info.Environment["GAME_SERVER_SEED"] = "7";
            // These are applied after the address and seed, so the caller's env can override
            // either.
            if (env != null)
                foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
            process = Process.Start(info);
            // The handlers are attached before BeginOutputReadLine, so no line is missed; both run
            // on reader threads, hence the lock.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var until = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < until)
            {
                // Success disposes the probe and returns; each refused connect waits 200 ms, about
                // 150 tries before the timeout.
                try { using (new TcpClient(Address, 80)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            throw new TimeoutException("the game server did not start:\n" + Output);
        }

        /// <summary>Plays a script in the Player against this server.</summary>
        public PlayerRun.Result Play(string script, string dataDir = null, IDictionary<string, string> env = null)
        {
            var all = new Dictionary<string, string> { ["GAME_SERVER_URL"] = Url };
            if (env != null)
                foreach (var kv in env) all[kv.Key] = kv.Value;
            // GAME_SERVER_URL goes in first, so a caller's env entry of that name wins.
            return PlayerRun.Play(script, all, dataDir);
        }

        public void Stop()
        {
            // Kill(true) also ends child processes; the untimed WaitForExit also waits for the
            // redirected output to drain.
            if (!process.HasExited) process.Kill(true);
            process.WaitForExit();
        }

        public void Dispose() => Stop();
    }
}
