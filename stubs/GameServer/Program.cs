// Stands in for the game's servers: the game server (API under /*.php) and the CDN (asset catalog,
// packs, images), as one small HTTP server on port 80 of a loopback address.
// Settings (environment):
//   GAME_SERVER_ADDRESS  the address to listen on, port 80 (default 127.0.0.1)
//   GAME_SERVER_SEED     an integer that makes the random answers repeatable
//   GAME_SERVER_MODE     "maintenance" or "update": the login answers with that popup's fields
//   GAME_SERVER_OPEN_TO_ALL seconds from the start during which every machine is open to all
//   GAME_SERVER_COMING_SOON the machines (bundle names, separated by commas) the lobby shows as coming soon
//   GAME_SERVER_CDN_SECONDS seconds a pack takes to download (a slow CDN; default 0)
//   GAME_SERVER_CLOCK    a file holding seconds added to the server's clock, read on each request
//                        (days pass for the daily bonuses and the welcome back without waiting)
//   GAME_SERVER_POPUPS   the event popups the lobby shows at its start, targets separated by commas
//                        (NEWSLOT, SALE, OPENTOALL; default none); SALE also runs a 2x coin sale
//   GAME_SERVER_MACHINES the machine table (default machines.json beside the program, a copy of the
//                        shared stubs/machines.json); the packs are in packs.json beside the program
using System;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public class Settings
    {
        public string Address = "127.0.0.1";
        public int Port = 80;
        public int? Seed;
        public string Mode = string.Empty;
        public string MachinesPath;
        // How long a new account is offered the welcome offer (GAME_SERVER_WELCOME_OFFER, seconds).
        public long WelcomeOfferSeconds = 3600;
        public string ClockPath;
        public string[] Popups = new string[0];
        // The mystery machines by bundle name (GAME_SERVER_MYSTERY, default "mf,za"); the first opens at level 1.
        public string[] Mystery = { "mf", "za" };

        /// <summary>The server's clock: unix time, moved on by the seconds in the clock file.</summary>
        public long Now()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long shift;
            if (!string.IsNullOrEmpty(ClockPath) && File.Exists(ClockPath) && long.TryParse(File.ReadAllText(ClockPath).Trim(), out shift))
            {
                now += shift;
            }
            return now;
        }
        public string PacksPath;
        public long Started;
        public long OpenToAllUntil;
        public double CdnSeconds;
        public string[] ComingSoon = new string[0];

        public string BaseUrl
        {
            get { return Port == 80 ? "http://" + Address : "http://" + Address + ":" + Port; }
        }

        public static Settings FromEnvironment()
        {
            Settings s = new Settings();
            string v = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS");
            if (!string.IsNullOrEmpty(v))
            {
                s.Address = v;
            }
            v = Environment.GetEnvironmentVariable("GAME_SERVER_SEED");
            int seed;
            if (!string.IsNullOrEmpty(v) && int.TryParse(v, out seed))
            {
                s.Seed = seed;
            }
            s.Mode = (Environment.GetEnvironmentVariable("GAME_SERVER_MODE") ?? string.Empty).Trim().ToLowerInvariant();
            long welcome;
            if (long.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_WELCOME_OFFER"), out welcome))
            {
                s.WelcomeOfferSeconds = welcome;
            }
            s.ClockPath = Environment.GetEnvironmentVariable("GAME_SERVER_CLOCK");
            s.Started = s.Now();
            s.OpenToAllUntil = s.Started;
            v = Environment.GetEnvironmentVariable("GAME_SERVER_OPEN_TO_ALL");
            int open;
            if (!string.IsNullOrEmpty(v) && int.TryParse(v, out open))
            {
                s.OpenToAllUntil = s.Started + open;
            }
            string mystery = Environment.GetEnvironmentVariable("GAME_SERVER_MYSTERY");
            if (!string.IsNullOrEmpty(mystery))
            {
                s.Mystery = mystery.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            }
            s.Popups = (Environment.GetEnvironmentVariable("GAME_SERVER_POPUPS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            s.ComingSoon = (Environment.GetEnvironmentVariable("GAME_SERVER_COMING_SOON") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            double cdn;
            if (double.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_CDN_SECONDS"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out cdn))
            {
                s.CdnSeconds = cdn;
            }
            v = Environment.GetEnvironmentVariable("GAME_SERVER_MACHINES");
            s.MachinesPath = !string.IsNullOrEmpty(v) ? v : Path.Combine(AppContext.BaseDirectory, "machines.json");
            s.PacksPath = Path.Combine(AppContext.BaseDirectory, "packs.json");
            return s;
        }
    }

    public static class Program
    {
        static readonly object Sync = new object();
        static Settings _settings;
        static Api _api;
        static Cdn _cdn;

        public static void Main(string[] args)
        {
            _settings = Settings.FromEnvironment();
            MachineTable table = MachineTable.Load(_settings.PacksPath, _settings.MachinesPath);
            Random random = _settings.Seed.HasValue ? new Random(_settings.Seed.Value) : new Random();
            _api = new Api(_settings, table, random);
            _cdn = new Cdn(table);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(_settings.Address), _settings.Port));
            WebApplication app = builder.Build();
            app.Run(Serve);

            Console.WriteLine("[server] listening on " + _settings.BaseUrl + (_settings.Seed.HasValue ? " seed " + _settings.Seed.Value : string.Empty)
                + (_settings.Mode.Length > 0 ? " mode " + _settings.Mode : string.Empty)
                + " (" + table.Machines.Count + " machines, " + table.Packs.Count + " packs)");
            app.Run();
        }

        static void Log(string line)
        {
            Console.WriteLine("[server] " + line);
        }

        static async Task Serve(HttpContext ctx)
        {
            string path = ctx.Request.Path.Value ?? "/";
            if (HttpMethods.IsPost(ctx.Request.Method))
            {
                await ServeApi(ctx, path);
                return;
            }
            if (HttpMethods.IsGet(ctx.Request.Method) || HttpMethods.IsHead(ctx.Request.Method))
            {
                await ServeCdn(ctx, path);
                return;
            }
            Log(path + " " + ctx.Request.Method + " not allowed");
            ctx.Response.StatusCode = 405;
        }

        // ------------------------------------------------------------------ CDN

        static async Task ServeCdn(HttpContext ctx, string path)
        {
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3 && parts[0] == "AssetBundles")
            {
                string contentType;
                byte[] data = _cdn.GetFile(parts[1], parts[2], out contentType);
                if (data == null)
                {
                    Log(path + " GET not found");
                    ctx.Response.StatusCode = 404;
                    return;
                }
                Log(path + " GET " + (contentType == "application/json" ? "catalog " : "pack ") + data.Length + " bytes");
                // The downloader reads a raw response: Content-Length, then the body to the end
                // of the connection.
                ctx.Response.ContentType = contentType;
                ctx.Response.ContentLength = data.Length;
                ctx.Response.Headers.Connection = "close";
                // Only packs are slowed. The catalog always comes in one write. A HEAD request
                // gets the headers, including Content-Length, but no body.
                if (HttpMethods.IsGet(ctx.Request.Method) && contentType != "application/json" && _settings.CdnSeconds > 0)
                {
                    // A slow CDN: the pack comes in ten parts over CdnSeconds.
                    for (int part = 0; part < 10; part++)
                    {
                        // The pack is cut into ten slices by integer division. For example, 1000
                        // bytes gives 0 to 100, 100 to 200, and so on up to 900 to 1000, and a
                        // CdnSeconds of 5 pauses 0.5 s after each slice, the last pause included.
                        int from = data.Length * part / 10, to = data.Length * (part + 1) / 10;
                        await ctx.Response.Body.WriteAsync(data, from, to - from);
                        await ctx.Response.Body.FlushAsync();
                        await Task.Delay(TimeSpan.FromSeconds(_settings.CdnSeconds / 10.0));
                    }
                }
                else if (HttpMethods.IsGet(ctx.Request.Method))
                {
                    await ctx.Response.Body.WriteAsync(data, 0, data.Length);
                }
                return;
            }
            // Any path that IsImagePath accepts gets the same blank PNG, so an image URL never
            // gives a 404 here.
            if (Cdn.IsImagePath(path))
            {
                Log(path + " GET image " + _cdn.Png.Length + " bytes");
                ctx.Response.ContentType = "image/png";
                ctx.Response.ContentLength = _cdn.Png.Length;
                if (HttpMethods.IsGet(ctx.Request.Method))
                {
                    await ctx.Response.Body.WriteAsync(_cdn.Png, 0, _cdn.Png.Length);
                }
                return;
            }
            Log(path + " GET not found");
            ctx.Response.StatusCode = 404;
        }

        // ------------------------------------------------------------------ API

        class Decoded
        {
            public string Json;
            public string AesKey;
            public string KeyName;
            public bool BadSignature;
        }

        /// <summary>
        /// Tries the keys the client may have used (CProtocol): the session's keys from the
        /// login, md5/sha1 of the session id (the login itself), the fixed HI keys (support
        /// tickets) and the fixed key of the configuration request, which is not signed.
        /// </summary>
        static Decoded Decode(string signed, string sessId)
        {
            Session s = _api.Players.GetSession(sessId);
            // The keys are tried in this order, and the first one that decrypts to a JSON object
            // with a matching HMAC wins. The last entry has no HMAC key, so its text only has to
            // parse as an object.
            string[][] keys =
            {
                s != null ? new[] { s.SessKey, s.DataKey, "session" } : null,
                !string.IsNullOrEmpty(sessId) ? new[] { Crypto.Md5Hex(sessId), Crypto.Sha1Hex(sessId), "sessid" } : null,
                new[] { "YOUR_AES_KEY", "YOUR_HMAC_KEY", "hi" },
                new[] { "YOUR_SESSION_KEY", null, "initstub" },
            };
            Decoded bad = null;
            foreach (string[] k in keys)
            {
                if (k == null)
                {
                    continue;
                }
                string plain = Crypto.Decrypt(signed, k[0]);
                if (plain == null)
                {
                    continue;
                }
                if (k[1] == null)
                {
                    if (ParseObject(plain) != null)
                    {
                        return new Decoded { Json = plain, AesKey = k[0], KeyName = k[2] };
                    }
                    continue;
                }
                int bar = plain.LastIndexOf('|');
                if (bar < 0 || ParseObject(plain.Substring(0, bar)) == null)
                {
                    continue;
                }
                string json = plain.Substring(0, bar);
                if (plain.Substring(bar + 1) == Crypto.HmacSha1Hex(json, k[1]))
                {
                    return new Decoded { Json = json, AesKey = k[0], KeyName = k[2] };
                }
                // A key whose text decrypts and parses but whose HMAC differs is kept. It is
                // returned only if no later key fits, and ServeApi then answers 401.
                bad = new Decoded { Json = json, AesKey = k[0], KeyName = k[2], BadSignature = true };
            }
            return bad;
        }

        static JsonObject ParseObject(string json)
        {
            try
            {
                return JsonNode.Parse(json) as JsonObject;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static async Task ServeApi(HttpContext ctx, string path)
        {
            string signed = null;
            if (ctx.Request.HasFormContentType)
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                signed = form["signed_request"];
            }
            string sessId = ctx.Request.Query["sessid"];
            if (string.IsNullOrEmpty(signed))
            {
                Log(path + " - no signed_request");
                await Reply(ctx, Api.Fail(string.Empty, "bad_request"), string.Empty);
                return;
            }

            string line;
            JsonObject reply;
            string replyKey;
            // One lock covers decoding and all player and session work, so two API requests never
            // run at once. The reply is encrypted and written after the lock is released.
            lock (Sync)
            {
                Decoded d = Decode(signed, sessId);
                if (d == null || d.BadSignature)
                {
                    Log(path + " - " + (d == null ? "undecodable request (unknown session?)" : "bad signature (" + d.KeyName + " key)") + " -> 401");
                    // Requests that fail to decode get a bare 401 with no encrypted body.
                    ctx.Response.StatusCode = 401;
                    return;
                }
                JsonObject body = ParseObject(d.Json);
                ApiRequest req = new ApiRequest();
                req.Path = path;
                req.Body = body;
                req.Proto = body["proto"] != null ? body["proto"].ToString() : string.Empty;
                req.Now = _settings.Now();
                // The query string's sessid wins, and the body's sessid is used only when the
                // query has none.
                req.SessId = !string.IsNullOrEmpty(sessId) ? sessId : (body["sessid"] != null ? body["sessid"].ToString() : null);
                replyKey = d.AesKey;

                if (d.KeyName == "initstub" || path.EndsWith("/initstub.php"))
                {
                    reply = _api.InitStub(req.Now);
                    // The configuration reply is encrypted under the empty key string, not under
                    // the key the request came in with.
                    replyKey = string.Empty;
                    line = path + " initstub ver " + body["ver"];
                }
                else if (req.Proto == "login")
                {
                    reply = _api.Login(req);
                    line = path + " login user " + (req.Player != null ? req.Player.Id : "?") + " guest " + body["guest"]
                        + (reply["state"] != null ? " state " + reply["state"] : string.Empty)
                        + ((long?)reply["reward_bonus"] > 0 ? " reward_bonus " + reply["reward_bonus"] : string.Empty)
                        + ((long?)reply["welcomeback_bonus"] > 0 ? " welcomeback_bonus " + reply["welcomeback_bonus"] : string.Empty)
                        + (req.Player != null && reply["coin"] != null ? " coin " + req.Player.Coin : string.Empty)
                        + (_settings.Mode.Length > 0 ? " mode " + _settings.Mode : string.Empty);
                }
                else
                {
                    Session s = _api.Players.GetSession(req.SessId);
                    req.Session = s;
                    req.Player = s != null ? _api.Players.Get(s.PlayerId) : null;
                    // A request under the hi keys may have no session, so the player is then
                    // looked up by the body's userid.
                    if (req.Player == null && d.KeyName == "hi")
                    {
                        req.Player = _api.Players.Get(body["userid"] != null ? body["userid"].ToString() : null);
                    }
                    if (req.Player == null)
                    {
                        Log(path + " " + req.Proto + " - no session for this player -> 401");
                        ctx.Response.StatusCode = 401;
                        return;
                    }
                    reply = _api.Handle(req);
                    line = path + " " + req.Proto + Detail(req, body, reply);
                    if (reply == null)
                    {
                        // A proto that Handle does not know still gets an encrypted Fail reply
                        // rather than an HTTP error. Detail runs first, so its log line carries no
                        // paycoin or retcode.
                        reply = Api.Fail(req.Proto, "unknown");
                        line += " unknown request";
                    }
                }
            }
            Log(line);
            await Reply(ctx, reply, replyKey);
        }

        /// <summary>
        /// Builds only the log text. It reads req.Player.Id and req.Player.Coin, so it is called
        /// only once a player has been found.
        /// </summary>
        static string Detail(ApiRequest req, JsonObject body, JsonObject reply)
        {
            string d = string.Empty;
            if (req.Proto == "api" && body["cmds"] != null)
            {
                d += " " + string.Join(",", body["cmds"].AsArray());
            }
            foreach (string key in new[] { "kind", "type", "j", "productid", "users", "reward_kind", "push_onoff" })
            {
                if (body[key] != null)
                {
                    d += " " + key + " " + body[key].ToJsonString().Trim('"');
                }
                // A mystery request's machine, reward and target.
                if (key == "j" && req.Proto == "mystery")
                {
                    foreach (string k in new[] { "slotid", "rewardkey", "target" })
                    {
                        if (body[k] != null)
                        {
                            d += " " + k + " " + body[k].ToJsonString().Trim('"');
                        }
                    }
                }
            }
            d += " user " + req.Player.Id;
            if (reply != null)
            {
                if (reply["is_valid"] != null && (string)reply["is_valid"] != "ok")
                {
                    d += " -> " + reply["is_valid"] + " " + reply["state"];
                }
                if (reply["retcode"] != null)
                {
                    d += " retcode " + reply["retcode"];
                }
                if (reply["talkid"] != null)
                {
                    d += " talkid " + reply["talkid"];
                }
                if (reply["reply"] is JsonArray replies)
                {
                    d += " replies " + replies.Count;
                }
                if (req.Proto == "bingo")
                {
                    JsonNode turn = reply["prize"] != null ? reply["prize"]["thisturn"] : null;
                    JsonNode progress = reply["body"] != null ? reply["body"]["progress"] : null;
                    if (turn != null)
                    {
                        d += " ball " + turn["lastball"] + " leftdraws " + turn["leftdraws"] + " matches " + reply["prize"]["matches"];
                    }
                    else if (progress != null)
                    {
                        d += " stage " + progress["stage"] + " leftdraws " + progress["leftdraws"];
                    }
                    d += " code " + reply["code"];
                }
                if (reply["lobby_stage"] is JsonObject stage && stage["opentoall"] is JsonObject open)
                {
                    d += " opentoall " + open["activated"];
                }
                if (reply["paycoin"] != null)
                {
                    d += " paycoin " + reply["paycoin"];
                }
            }
            d += " coin " + req.Player.Coin;
            return d;
        }

        static async Task Reply(HttpContext ctx, JsonObject reply, string key)
        {
            string text = Crypto.Encrypt(reply.ToJsonString(), key);
            ctx.Response.ContentType = "text/plain";
            await ctx.Response.WriteAsync(text);
        }
    }
}
