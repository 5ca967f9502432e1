using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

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
            using (var p = Process.Start(info))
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
                return new Result { Out = output.Result, Err = err.Result };
            }
        }

        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
