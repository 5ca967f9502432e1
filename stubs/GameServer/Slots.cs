// Stands in for the game server's slot API (src/Slot/CSlotProtocol.cs): /slot/enter.php, bet.php,
// spin.php, next.php, choice.php and giveup.php, answered from the machine's row of the machine
// table (stubs/machines.json) in the shapes the client reads (PayLines, SpinData, PayData).
// Spins are drawn at random (GAME_SERVER_SEED makes them repeatable): each reel stops at a random
// place of its strip (or on random symbols when the row has no strips), and a payline pays when its
// symbols match from the left (wilds stand in for the symbols they substitute), line bet times the
// row's line_pays. The coins, the level and the xp are the player's state.
// Setting GAME_SERVER_FORCE (comma-separated) forces a feature on every spin, so that a run or a test
// reaches it: "win", "lose", "bigwin" (wilds on every shown cell), "levelup" (the xp of the next
// level), "freespin" (a free-spin round of 5, of the row's free_spins, or of ZA's pick), "bonus=N" (a line -2 pay
// with bucks N, N total bets or on a row with jackpot_progs that jackpot's prog; with "extras=[...]"
// the coin symbol under its nonzero cells), "choice" (the round
// opens with the free-game pick), "pay-2:5" (a pay on line -2 with bucks 5), "mul:3" (line pays
// multiplied by 3), "draw=[...]" (the symbols drawn, the pays theirs), "respin" (a paid spin answers
// respin 1, the next 'next' respins free; a row with a respin_symbol holds it in a round of
// respins, 5-9 held paying a jackpot), or "field=value" (that field of the reply, "[1 0 2]" an array, "\"5000\"" a string;
// "coin=N" also sets the player's coins).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Api
    {
        public class SlotPlay
        {
            public int Kind;
            public long Bet;
            public int Line;
            public int FreeSpins;
            public int FreeIndex;
            public long FreeWin;
            public bool Respin;
            public List<int> Held = new List<int>();
            public int RespinsLeft;
            public long[] ChoiceRange;
            public long PickMul;
            public long[] PickExtras;
        }

        readonly Dictionary<string, SlotPlay> _plays = new Dictionary<string, SlotPlay>();
        static readonly int[][] BetChans =
        {
            new[] { 1, 2, 3, 5, 10 },
            new[] { 20, 25, 50, 75, 100 },
            new[] { 150, 200, 250, 500, 1000 },
        };
        const int FreeSpinRound = 5;
        const int RespinRound = 3;

        static List<string> Forced()
        {
            string v = Environment.GetEnvironmentVariable("GAME_SERVER_FORCE") ?? string.Empty;
            return v.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        /// <summary>A forced array ("extras=[1 0 2]", "draw=[...]"); null when not forced.</summary>
        static long[] ForcedArray(List<string> forced, string field)
        {
            string f = forced.FirstOrDefault(x => x.StartsWith(field + "="));
            return f == null ? null : JsonNode.Parse(f.Substring(field.Length + 1).Replace(' ', ',')).AsArray().Select(v => (long)v).ToArray();
        }

        /// <summary>The slot requests, by path; null for the others.</summary>
        JsonObject HandleSlot(ApiRequest req)
        {
            if (!req.Path.StartsWith("/slot/") || req.Path.EndsWith("/list.php"))
            {
                return null;
            }
            Machine m = _machines.Find((int)Num(req.Body, "kind")) ?? _machines.Find((int)Num(req.Body, "slotid"));
            SlotPlay play;
            if (!_plays.TryGetValue(req.Player.Id, out play) || (m != null && play.Kind != m.Kind))
            {
                play = new SlotPlay { Kind = m != null ? m.Kind : 0 };
                _plays[req.Player.Id] = play;
            }
            if (req.Path.EndsWith("/giveup.php"))
            {
                play.FreeSpins = 0;
                play.FreeIndex = 0;
                return Envelope(req, req.Proto);
            }
            if (m == null)
            {
                return Fail(req.Proto, "no_slot");
            }
            if (req.Path.EndsWith("/enter.php"))
            {
                return SlotEnter(req, m, play);
            }
            if (req.Path.EndsWith("/bet.php"))
            {
                play.Bet = Num(req.Body, "bet");
                JsonObject o = Envelope(req, "bet");
                o["kind"] = m.Kind;
                o["chan"] = Num(req.Body, "chan");
                o["bet"] = play.Bet.ToString(CultureInfo.InvariantCulture);
                o["progs"] = Progs(m, play.Bet);
                return o;
            }
            if (req.Path.EndsWith("/spin.php") || req.Path.EndsWith("/next.php") || req.Path.EndsWith("/choice.php"))
            {
                return SlotSpin(req, m, play);
            }
            return null;
        }

        JsonArray Progs(Machine m, long bet)
        {
            JsonArray a = new JsonArray();
            int count = m.Row["progs"] != null ? (int)m.Row["progs"] : 4;
            for (int i = 0; i < count; i++)
            {
                a.Add(Math.Max(1, bet) * Lines(m).Count * (10L << (2 * i)) + m.Kind);
            }
            return a;
        }

        static int Reels(Machine m)
        {
            return (int)m.Row["reels"];
        }

        static int Rows(Machine m)
        {
            return (int)m.Row["rows"];
        }

        static List<int[]> Lines(Machine m)
        {
            List<int[]> lines = new List<int[]>();
            JsonArray cells = m.Row["payline_cells"] as JsonArray;
            if (cells != null)
            {
                foreach (JsonNode l in cells)
                {
                    lines.Add(l.AsArray().Select(c => (int)c).ToArray());
                }
                return lines;
            }
            int reels = Reels(m);
            foreach (JsonNode l in (m.Row["paylines"] as JsonArray) ?? new JsonArray())
            {
                int[] rows = l.AsArray().Select(r => (int)r).ToArray();
                lines.Add(rows.Select((row, reel) => row * reels + reel).ToArray());
            }
            return lines;
        }

        static JsonArray Ints(IEnumerable<int> values)
        {
            JsonArray a = new JsonArray();
            foreach (int v in values)
            {
                a.Add(v);
            }
            return a;
        }

        /// <summary>PayLines (payline, paylines, betchans, initbets) and the free game left unplayed.</summary>
        JsonObject SlotEnter(ApiRequest req, Machine m, SlotPlay play)
        {
            req.Player.LastPlayed = m.Kind;
            JsonObject o = Envelope(req, "enter");
            List<int[]> lines = Lines(m);
            o["kind"] = m.Kind;
            o["payline"] = lines.Count;
            JsonArray paylines = new JsonArray();
            foreach (int[] l in lines)
            {
                paylines.Add(Ints(l));
            }
            o["paylines"] = paylines;
            JsonArray chans = new JsonArray();
            foreach (int[] c in BetChans)
            {
                chans.Add(Ints(c));
            }
            o["betchans"] = chans;
            // Bet indexes (5 a row of betchans) that the lobby matches against the level bet range.
            o["initbets"] = Ints(new[] { 2, 4, 6, 8, 10, 12 });
            o["coin"] = req.Player.Coin;
            o["freegame"] = play.FreeSpins > 0 ? 1 : 0;
            if (play.FreeSpins > 0)
            {
                o["freespin"] = play.FreeSpins;
                o["freeindx"] = play.FreeIndex;
                o["bet"] = play.Bet.ToString(CultureInfo.InvariantCulture);
                o["line"] = play.Line;
                o["totwin"] = play.FreeWin.ToString(CultureInfo.InvariantCulture);
            }
            return o;
        }

        /// <summary>
        /// A spin (or a free spin): SpinData's fields. Forced features for the rows that name them:
        /// a granted free round (and the two below) lands the row's free_trigger, paid as a scatter;
        /// "wheel" a wheel round (freegame 3) of the row's wheel multipliers; "choice" a pick of a
        /// free round (freegame 2), choice.php then starts the row's choices[pick] free spins;
        /// "linemul=N" multiplies each line pay by N (mul N, ori the pay before it).
        /// </summary>
        JsonObject SlotSpin(ApiRequest req, Machine m, SlotPlay play)
        {
            PlayerState p = req.Player;
            List<string> forced = Forced();
            int reels = Reels(m), rows = Rows(m);
            List<int[]> lines = Lines(m);
            long bet = Num(req.Body, "bet");
            int line = (int)Num(req.Body, "line");
            if (line <= 0 || line > lines.Count)
            {
                line = lines.Count;
            }
            // choice.php: the pick (the row's choices: the spins of each pick) starts the free round.
            JsonObject choices = m.Row["choices"] as JsonObject;
            long pick = Num(req.Body, "choice");
            if (req.Path.EndsWith("/choice.php") && choices != null && choices[pick.ToString(CultureInfo.InvariantCulture)] != null)
            {
                play.FreeSpins = (int)choices[pick.ToString(CultureInfo.InvariantCulture)];
                play.FreeIndex = 0;
                play.FreeWin = 0;
            }
            // The third pick of a choice round with a bonus range (the row's choice_range, MR) pays a
            // bonus between the range's ends (earn) instead of spins.
            bool pickBonus = req.Path.EndsWith("/choice.php") && pick == 3 && play.ChoiceRange != null;
            if (pickBonus)
            {
                play.FreeSpins = 0;
            }
            // MF's Take (MFBonusGame.OnTake) ends its round of offers without a request: a paid spin ends it.
            if (req.Path.EndsWith("/spin.php") && m.Row["offer_tiles"] != null)
            {
                play.FreeSpins = 0;
            }
            bool free = play.FreeSpins > 0 && play.FreeIndex < play.FreeSpins || pickBonus;
            if (free)
            {
                bet = play.Bet;
                line = play.Line;
            }
            long total = bet * line;
            // The 'next' after a respin reply is the respin: the bet is not charged again.
            bool respin = play.Respin && req.Path.EndsWith("/next.php");
            play.Respin = false;
            if (!free && !respin && (bet <= 0 || p.Coin < total))
            {
                return Fail(req.Proto, "not_enough_coin");
            }
            if (!free && !respin)
            {
                p.Coin -= total;
            }
            play.Bet = bet;
            play.Line = line;

            int[] syms = null;
            List<JsonObject> pays = null;
            // A granted free round lands the row's free_trigger (cell: code) and pays it as a scatter (line -1).
            bool choice = !free && forced.Contains("choice") && choices != null;
            JsonObject trigger = !free && (forced.Contains("freespin") || forced.Contains("wheel") || choice) ? m.Row["free_trigger"] as JsonObject : null;
            // "wheel" (the row's wheel multipliers): a wheel round (freegame 3), its win one multiplier times the line bet.
            JsonArray wheel = forced.Contains("wheel") ? m.Row["wheel"] as JsonArray : null;
            // A row's respin_symbol (FP's 0x80) holds: the forced respin lands it on the row's
            // respin_trigger cells, and in the respins the held cells keep it, the others drawn anew.
            int sticky = m.Row["respin_symbol"] != null ? (int)m.Row["respin_symbol"] : 0;
            bool holding = sticky != 0 && (respin || !free && forced.Contains("respin"));
            List<int> hold = !holding ? new List<int>() : respin ? play.Held : m.Row["respin_trigger"].AsArray().Select(c => (int)c).ToList();
            // "bonus=N" with "extras=[...]" (BC's coin values): the row's coin symbol under each
            // nonzero value, and those cells the bonus pay's pos.
            int coin = Symbols(m).Where(s => (string)s["role"] == "coin").Select(s => (int)s["code"]).FirstOrDefault();
            long[] values = coin != 0 && forced.Any(f => f.StartsWith("bonus=")) ? ForcedArray(forced, "extras") : null;
            int[] coinCells = values == null ? new int[0] : values.Select((v, i) => v > 0 ? i : -1).Where(i => i >= 0).ToArray();
            for (int tries = 0; tries < 5000; tries++)
            {
                syms = Draw(m, reels, rows, forced.Contains("bigwin"), free);
                // "draw=[...]": the symbols drawn, so that the pays and extras follow them ("syms=" only
                // replaces the reply's).
                long[] given = ForcedArray(forced, "draw");
                if (given != null)
                {
                    syms = given.Select(v => (int)v).ToArray();
                }
                foreach (KeyValuePair<string, JsonNode> t in trigger ?? new JsonObject())
                {
                    syms[int.Parse(t.Key)] = (int)t.Value;
                }
                foreach (int c in hold)
                {
                    syms[c] = sticky;
                }
                foreach (int c in coinCells)
                {
                    syms[c] = coin;
                }
                // A row's line_reels (GB: 4) numbers the line cells that many a row, not reels a row.
                int lineReels = m.Row["line_reels"] != null ? (int)m.Row["line_reels"] : reels;
                pays = LinePays(m, syms, reels, lines.Take(line).Select(l => l.Select(c => c / lineReels * reels + c % lineReels).ToArray()).ToList(), bet);
                if (trigger != null || wheel != null)
                {
                    int pos = (trigger ?? new JsonObject()).Select(t => 1 << int.Parse(t.Key)).Sum();
                    long pay = wheel != null ? bet * (long)wheel[_random.Next(wheel.Count)] : total;
                    pays.Add(new JsonObject { ["line"] = -1, ["pos"] = pos, ["pay"] = pay, ["oripay"] = pay, ["mul"] = 1 });
                }
                // "linemul=N": each line pay N times its ori (FS's multiplier lines).
                foreach (JsonObject lp in pays.Where(x => (int)x["line"] >= 0 && forced.Any(f => f.StartsWith("linemul="))))
                {
                    lp["mul"] = int.Parse(forced.First(f => f.StartsWith("linemul=")).Substring(8));
                    lp["pay"] = (long)lp["ori"] * (int)lp["mul"];
                }
                bool wins = pays.Count > 0;
                if (forced.Contains("win") && !wins || forced.Contains("lose") && wins)
                {
                    continue;
                }
                break;
            }
            // ZA's pick (the row's pick): a granted round draws 1-4 picks, or takes the forced extras'
            // pairs after the 15 sticky cells; a kind's level picks its value: 61440 adds spins to the
            // first ones, 61441 to the round's line pay multiplier (from 1), any other pays its value
            // times the line bet at once, as the line -1 pay that ZASlot.calcPay leaves to the pick
            // (ZAFreespin.initPickSymbols and endMoveSym, ZAGame.updatePickCoin).
            JsonObject pickRow = m.Row["pick"] as JsonObject;
            long pickSpins = 0, prize = 0;
            if (pickRow != null && !free && forced.Contains("freespin"))
            {
                long[] given = ForcedArray(forced, "extras");
                List<long> extras = new List<long>(given ?? new long[15]);
                for (int n = given != null ? 0 : 1 + _random.Next(4); n > 0; n--)
                {
                    long kind = 61440 + _random.Next(3);
                    extras.Add(kind);
                    extras.Add(1 + _random.Next(pickRow[kind.ToString(CultureInfo.InvariantCulture)].AsArray().Count));
                }
                pickSpins = (long)pickRow["spins"];
                play.PickMul = 1;
                for (int i = 15; i + 1 < extras.Count; i += 2)
                {
                    long v = (long)(pickRow[extras[i].ToString(CultureInfo.InvariantCulture)] ?? pickRow["61442"])[(int)extras[i + 1] - 1];
                    pickSpins += extras[i] == 61440 ? v : 0;
                    play.PickMul += extras[i] == 61441 ? v : 0;
                    prize += extras[i] != 61440 && extras[i] != 61441 ? v * bet : 0;
                }
                play.PickExtras = extras.ToArray();
                if (prize > 0)
                {
                    pays.Add(new JsonObject { ["line"] = -1, ["pos"] = 0, ["pay"] = prize, ["oripay"] = prize, ["mul"] = 1 });
                }
            }
            foreach (JsonObject lp in pays.Where(x => pickRow != null && free && play.PickMul > 1 && (int)x["line"] >= 0))
            {
                lp["mul"] = play.PickMul;
                lp["pay"] = (long)lp["ori"] * play.PickMul;
            }
            // GB's extra reel (extra_reel_strips): its middle symbol multiplies the line pays
            // (10102-10110: x2-x10), makes the next spin a free chance (10200: extras [200]) or adds
            // free spins (101, 102) (GBSlot.ApplyResult, GBGame.Spin2 and ExtraSpinCoroutine).
            int extraSym = m.Row["extra_reel_strips"] != null ? syms[rows / 2 * reels + reels - 1] : 0;
            foreach (JsonObject lp in pays.Where(x => extraSym > 10100 && extraSym < 10200 && (int)x["line"] >= 0))
            {
                lp["mul"] = extraSym - 10100;
                lp["pay"] = (long)lp["ori"] * (extraSym - 10100);
            }
            // A row's jackpot_progs (FP, Gold): the index in progs of the jackpot of bucks 5, 6, ... (the
            // label that shows it); that jackpot pays its prog.
            JsonArray jackpots = m.Row["jackpot_progs"] as JsonArray;
            Func<long, long, long> jackpot = (b, pay) => jackpots != null && b >= 5 && b - 5 < jackpots.Count ? (long)Progs(m, bet)[(int)jackpots[(int)b - 5]] : pay;
            // A new held symbol gives the round's respins back; the respins pay no lines, and when they
            // run out (or every cell holds) the round pays the total bet a held symbol, on line -2
            // with bucks their count (5-9 the jackpots, their progs).
            if (holding)
            {
                int held = respin ? play.Held.Count : 0;
                play.Held = Enumerable.Range(0, syms.Length).Where(c => syms[c] == sticky).ToList();
                play.RespinsLeft = play.Held.Count > held ? RespinRound : play.RespinsLeft - 1;
                if (respin)
                {
                    pays.Clear();
                }
                if (respin && (play.RespinsLeft == 0 || play.Held.Count == syms.Length))
                {
                    long pay = jackpot(play.Held.Count, total * play.Held.Count);
                    play.RespinsLeft = 0;
                    pays.Add(new JsonObject { ["line"] = -2, ["pos"] = play.Held.Sum(c => 1 << c), ["pay"] = pay, ["oripay"] = pay, ["ori"] = pay, ["mul"] = 0, ["bucks"] = play.Held.Count, ["prog"] = pay });
                }
            }
            // "bonus=N": a line -2 pay (the jackpot or coin bonus the features read) with bucks N,
            // N times the total bet (a row's jackpot of bucks N its prog), its prog the same.
            string bonus = forced.FirstOrDefault(f => f.StartsWith("bonus="));
            if (bonus != null)
            {
                long b = long.Parse(bonus.Substring(6)), pay = jackpot(b, total * b);
                pays.Add(new JsonObject { ["line"] = -2, ["pos"] = coinCells.Sum(c => 1 << c), ["pay"] = pay, ["oripay"] = pay, ["ori"] = pay, ["mul"] = 0, ["bucks"] = b, ["prog"] = pay });
            }
            // "mul:3": every line pay multiplied by 3 (pays[].mul, ori the pay before it).
            foreach (string f in forced.Where(f => f.StartsWith("mul:")))
            {
                int times = int.Parse(f.Substring(4), CultureInfo.InvariantCulture);
                foreach (JsonObject pay in pays)
                {
                    pay["mul"] = times;
                    pay["pay"] = (long)pay["ori"] * times;
                }
            }
            // "pay-2:5": a special pay on line -2 (or -1, ...) with bucks 5, as the features read it (jackpots, wheels).
            // On a row with wheels (TC) the line -1 pay is the wheels' win, their stops (extras) forced
            // or drawn (left and right): each side wheel pays the line bet times its value, and the
            // center's value multiplies that (2, 3) or adds its line bets (100-400; its jackpots are
            // pay-2's) (TCWheel.showWheelCount, TCSlot.calcPay).
            JsonObject wheels = m.Row["wheels"] as JsonObject;
            long[] stops = null;
            foreach (string f in forced.Where(f => f.StartsWith("pay-")))
            {
                string[] parts = f.Substring(3).Split(':');
                JsonObject special = new JsonObject();
                special["line"] = int.Parse(parts[0], CultureInfo.InvariantCulture);
                special["pos"] = 0;
                special["pay"] = 20 * bet * line;
                special["oripay"] = 20 * bet * line;
                special["ori"] = 20 * bet * line;
                special["mul"] = 0;
                special["bucks"] = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
                special["prog"] = 40 * bet * line;
                if (wheels != null && (int)special["line"] == -1)
                {
                    stops = ForcedArray(forced, "extras") ?? new long[] { _random.Next(wheels["left"].AsArray().Count), _random.Next(wheels["right"].AsArray().Count), -1 };
                    long sides = bet * ((stops[0] >= 0 ? (long)wheels["left"][(int)stops[0]] : 0) + (stops[1] >= 0 ? (long)wheels["right"][(int)stops[1]] : 0));
                    long center = stops[2] >= 0 ? (long)wheels["center"][(int)stops[2]] : 1;
                    special["pay"] = center < 10 ? sides * center : center < 10000 ? sides + bet * center : sides;
                    special["oripay"] = (long)special["pay"];
                    special["ori"] = (long)special["pay"];
                }
                pays.Add(special);
            }
            if (pickBonus)
            {
                long pay = play.ChoiceRange[0] + (long)(_random.NextDouble() * (play.ChoiceRange[1] - play.ChoiceRange[0]));
                pays.Clear();
                pays.Add(new JsonObject { ["line"] = -1, ["pos"] = 0, ["pay"] = pay, ["oripay"] = pay, ["mul"] = 1 });
                play.ChoiceRange = null;
            }
            long won = pays.Sum(x => (long)x["pay"]);
            // A round of offers (the row's offer_tiles, MF's board): each free 'next' reveals three
            // of the board's tiles (2 doubles the others), then the win; it replaces the offer before it.
            // Rows whose code reads a fixed number of extras (LF's five reels) get zeros.
            JsonArray tiles = m.Row["offer_tiles"] as JsonArray, offer = Ints(new int[m.Row["extras_count"] != null ? (int)m.Row["extras_count"] : 0]);
            if (free && tiles != null)
            {
                long[] picks = Enumerable.Range(0, tiles.Count).OrderBy(i => _random.Next()).Take(3).Select(i => (long)tiles[i]).ToArray();
                long win = total * picks.Where(t => t != 2).Sum() << picks.Count(t => t == 2);
                pays.Clear();
                won = win - play.FreeWin;
                offer = new JsonArray(picks.Concat(new[] { win }).Select(t => (JsonNode)t).ToArray());
            }
            p.Coin += won;

            JsonObject o = Envelope(req, req.Proto);
            o["kind"] = m.Kind;
            o["chan"] = Num(req.Body, "chan");
            o["lob"] = Num(req.Body, "lob");
            o["bet"] = bet.ToString(CultureInfo.InvariantCulture);
            o["line"] = line;
            o["symn"] = syms.Length;
            o["syms"] = Ints(syms);
            JsonArray payArray = new JsonArray();
            foreach (JsonObject pay in pays)
            {
                payArray.Add(pay);
            }
            o["pays"] = payArray;
            o["progs"] = Progs(m, bet);
            o["extras"] = stops != null ? Ints(stops.Select(v => (int)v)) : pickRow != null && play.PickExtras != null && (free || pickSpins > 0) ? new JsonArray(play.PickExtras.Select(v => (JsonNode)v).ToArray()) : offer;
            // A row's coin_extras (BE): each coin symbol's value in extras, cell for cell as syms,
            // the line bet times one of the row's multipliers.
            if (m.Row["coin_extras"] is JsonArray muls)
            {
                o["extras"] = Ints(syms.Select(v => v == coin ? (int)(bet * (long)muls[_random.Next(muls.Count)]) : 0));
            }
            o["jackpot"] = 0;
            o["respin"] = 0;
            // "respin": a paid spin answers respin 1, and the next 'next' is the respin (WR).
            if (!free && !respin && forced.Contains("respin"))
            {
                o["respin"] = 1;
                play.Respin = true;
            }
            if (holding)
            {
                o["respin"] = play.RespinsLeft;
                play.Respin = play.RespinsLeft > 0;
            }
            o["multiplier"] = 1;
            o["earn"] = won.ToString(CultureInfo.InvariantCulture);

            // Free spins: a forced round starts on a paid spin; each free spin counts one up.
            if (free)
            {
                play.FreeIndex++;
                play.FreeWin += won;
                play.FreeSpins += extraSym == 101 || extraSym == 102 ? extraSym - 100 : 0;
            }
            else if (forced.Contains("freespin") || forced.Contains("choice"))
            {
                play.FreeSpins = pickSpins > 0 ? (int)pickSpins : m.Row["free_spins"] != null ? (int)m.Row["free_spins"] : FreeSpinRound;
                play.FreeIndex = 0;
                play.FreeWin = 0;
            }
            if (play.FreeSpins > 0)
            {
                o["freegame"] = 1;
                o["freespin"] = play.FreeSpins;
                o["freeindx"] = play.FreeIndex;
                o["totwin"] = play.FreeWin.ToString(CultureInfo.InvariantCulture);
                if (play.FreeIndex >= play.FreeSpins)
                {
                    play.FreeSpins = 0;
                    play.FreeIndex = 0;
                }
            }
            else
            {
                o["freegame"] = 0;
                o["freespin"] = 0;
                o["freeindx"] = 0;
                o["totwin"] = won.ToString(CultureInfo.InvariantCulture);
            }

            if (extraSym == 10200 && play.FreeSpins == 0)
            {
                o["extras"] = Ints(new[] { 200 });
                play.Respin = true;
            }
            if (wheel != null)
            {
                o["freegame"] = 3;
            }
            // "choice": the pick of a free round (freegame 2), freespin the scatters landed.
            if (choice)
            {
                o["freegame"] = 2;
                o["freespin"] = Math.Max(3, trigger != null ? trigger.Count : 0);
                // A pick with a bonus range (MR): the round's spins, the range in extras.
                JsonArray range = m.Row["choice_range"] as JsonArray;
                if (range != null)
                {
                    o["freespin"] = play.FreeSpins;
                    play.ChoiceRange = new[] { total * (long)range[0], total * (long)range[1] };
                    o["extras"] = new JsonArray(play.ChoiceRange[0], play.ChoiceRange[1]);
                }
            }
            if (req.Path.EndsWith("/choice.php"))
            {
                o["freekind"] = pick;
            }
            // Xp: the total bet; a forced level-up gives what the next level needs.
            int before = p.Level;
            p.AddXp(forced.Contains("levelup") ? Math.Max(1, PlayerState.NeedXp(p.Level) - p.Xp) : total);
            foreach (string f in forced.Where(f => f.Contains("=") && !f.StartsWith("bonus=") && !f.StartsWith("draw=")))
            {
                string key = f.Substring(0, f.IndexOf('=')).Trim();
                string value = f.Substring(f.IndexOf('=') + 1).Trim();
                long n;
                if (key == "coin" && long.TryParse(value, out n))
                {
                    p.Coin = n;
                }
                o[key] = long.TryParse(value, out n) ? (JsonNode)n : value.StartsWith("[") ? JsonNode.Parse(value.Replace(' ', ',')) : value.Trim('"');
            }
            JsonObject level = LevelInfo(p);
            level["reward"] = p.Level > before ? PlayerState.LevelReward(p.Level) : 0;
            o["level_info"] = level;
            o["coin"] = p.Coin;
            return o;
        }

        /// <summary>
        /// Row-major symbols (syms[row*reels+reel]): each reel a run of its strip from a random stop,
        /// or random symbols when the row has none; "bigwin" puts wilds on every cell. A row's
        /// extra_reel_strips (GB) give its last reel ("base", or "after_free_spin" in a free round),
        /// and the other reels draw no bonus symbols.
        /// </summary>
        int[] Draw(Machine m, int reels, int rows, bool allWild, bool free)
        {
            int[] syms = new int[reels * rows];
            JsonArray strips = m.Row["strips"] as JsonArray;
            JsonObject extra = m.Row["extra_reel_strips"] as JsonObject;
            List<int> codes = Symbols(m).Where(s => (string)s["role"] != "blank" && (string)s["role"] != "prefab" && (extra == null || (string)s["role"] != "bonus")).Select(s => (int)s["code"]).ToList();
            int wild = Symbols(m).Where(s => (string)s["role"] == "wild").Select(s => (int)s["code"]).FirstOrDefault();
            for (int reel = 0; reel < reels; reel++)
            {
                JsonArray strip = extra != null && reel == reels - 1 ? extra[free ? "after_free_spin" : "base"].AsArray() : strips != null && reel < strips.Count ? strips[reel].AsArray() : null;
                int stop = strip != null ? _random.Next(strip.Count) : 0;
                for (int row = 0; row < rows; row++)
                {
                    int v = strip != null ? (int)strip[(stop + row) % strip.Count] : codes[_random.Next(codes.Count)];
                    // A strip's display placeholder (BC's 8192) is sent as one of the symbols it stands for.
                    JsonArray stand = (m.Row["strip_placeholder"] as JsonObject)?[v.ToString(CultureInfo.InvariantCulture)] as JsonArray;
                    if (stand != null) v = (int)stand[_random.Next(stand.Count)];
                    syms[row * reels + reel] = allWild && wild != 0 ? wild : v;
                }
            }
            return syms;
        }

        static IEnumerable<JsonNode> Symbols(Machine m)
        {
            return (m.Row["symbols"] as JsonArray) ?? new JsonArray();
        }

        /// <summary>
        /// Line wins: from the left, the cells that match the line's first symbol that is not wild
        /// (a wild stands in for the codes it substitutes; the row's match_any groups count as one
        /// symbol); three or more pay line bet times line_pays[code][count-3].
        /// </summary>
        List<JsonObject> LinePays(Machine m, int[] syms, int reels, List<int[]> lines, long bet)
        {
            List<JsonObject> pays = new List<JsonObject>();
            JsonObject linePays = m.Row["line_pays"] as JsonObject;
            Dictionary<int, HashSet<int>> subs = new Dictionary<int, HashSet<int>>();
            HashSet<int> payable = new HashSet<int>();
            foreach (JsonNode s in Symbols(m))
            {
                string role = (string)s["role"];
                int code = (int)s["code"];
                if (role == "normal" || role == "wild")
                {
                    payable.Add(code);
                }
                if (s["substitutes"] is JsonArray sub)
                {
                    subs[code] = new HashSet<int>(sub.Select(x => (int)x));
                }
            }
            List<HashSet<int>> groups = new List<HashSet<int>>();
            foreach (JsonNode g in (m.Row["match_any"] as JsonArray) ?? new JsonArray())
            {
                groups.Add(new HashSet<int>(g.AsArray().Select(x => (int)x)));
            }

            for (int li = 0; li < lines.Count; li++)
            {
                int[] cells = lines[li];
                int[] v = cells.Select(c => c < syms.Length ? syms[c] : -1).ToArray();
                int target = v.FirstOrDefault(x => payable.Contains(x) && !subs.ContainsKey(x));
                if (target == 0)
                {
                    target = v[0];
                }
                if (!payable.Contains(target))
                {
                    continue;
                }
                Func<int, bool> matches = x => x == target || subs.ContainsKey(x) && subs[x].Contains(target);
                int count = 0;
                while (count < v.Length && matches(v[count]))
                {
                    count++;
                }
                string key = target.ToString(CultureInfo.InvariantCulture);
                if (count < Math.Min(3, v.Length))
                {
                    // A mix of one group's symbols (with wilds) is a match of its own.
                    HashSet<int> group = groups.FirstOrDefault(g => v.All(x => g.Contains(x) || subs.ContainsKey(x) && subs[x].Overlaps(g)));
                    if (group == null)
                    {
                        continue;
                    }
                    count = v.Length;
                    key = "any";
                }
                long mul = Multiplier(linePays, key, count, target);
                if (mul <= 0)
                {
                    continue;
                }
                int pos = 0;
                for (int k = 0; k < count; k++)
                {
                    pos |= 1 << cells[k];
                }
                JsonObject pay = new JsonObject();
                pay["line"] = li;
                pay["pos"] = pos;
                pay["pay"] = mul * bet;
                pay["oripay"] = mul * bet;
                // mul > 0 marks a multiplied pay (TR, FS, BF, BE): pay is ori times mul.
                pay["ori"] = mul * bet;
                pay["mul"] = 0;
                pays.Add(pay);
            }
            return pays;
        }

        static long Multiplier(JsonObject linePays, string key, int count, int code)
        {
            JsonArray a = linePays != null ? linePays[key] as JsonArray : null;
            if (a != null)
            {
                int i = Math.Min(count - 3, a.Count - 1);
                return i >= 0 ? (long)a[i] : 0;
            }
            // A row without line_pays: 5, 10 or 20 times the line bet for 3, 4 or 5 symbols.
            return linePays == null ? 5L << Math.Min(Math.Max(count - 3, 0), 2) : 0;
        }
    }
}
