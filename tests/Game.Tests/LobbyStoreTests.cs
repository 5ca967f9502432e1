/*
 * Runs the game Player through scripted lobby sessions against a local game server and checks two
 * things: the screen dumps the Player prints and the lines the server logs. Each test builds a
 * script of click, wait and screen commands from the Lobby prefix and the TopUI path. It plays the
 * script with server.Play, sometimes with server settings or a prepared data directory. It then
 * cuts the printed output into one piece per screen command with After and asserts on texts,
 * toggles, stored prefs and server log lines. Every server is created and disposed inside its own
 * using block, so each log covers only one run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SytaTo;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's own jobs: the store, the top bar, the vault and VIP, the settings.</summary>
    public class LobbyStoreTests
    {
        /// <summary>What the Player printed for one command of a script (up to the next command).</summary>
        static string After(string output, string command, int occurrence = 0)
        {
            // Starting at -1 makes the first search begin at index 0. Each later pass searches
            // from just after the previous hit, so occurrence 2 finds the third matching prompt.
            int start = -1;
            for (int i = 0; i <= occurrence; i++)
                start = output.IndexOf("> " + command + "\n", start + 1, StringComparison.Ordinal);
            // If the requested occurrence is not in the output, the test fails with the whole
            // output attached.
            Assert.True(start >= 0, "no command " + command + " in:\n" + output);
            // Skips the two characters of "> ", the command and its newline, hence the 3. For
            // "screen Canvas", which is 13 characters long, start moves 16 past the prompt to the
            // first line of the dump.
            start += command.Length + 3;
            // The search text ends in a newline, so "screen X/Product" does not match a prompt for
            // "screen X/Product/Toggle". The next prompt begins right after a newline.
            int end = output.IndexOf("\n> ", start, StringComparison.Ordinal);
            // Taking end + 1 keeps the dump's final newline, which exact checks such as "Layer\n
            // FAQ\n" rely on. The last command of a script gets the rest of the output.
            return end < 0 ? output.Substring(start) : output.Substring(start, end + 1 - start);
        }

        /// <summary>
        /// Every script begins by signing in as a guest and waiting ten seconds for the lobby.
        /// </summary>
        const string Lobby = "click Canvas/BT_Guest\nwait 10\n";
        const string TopUI = "UI/TopUI(Clone)";

        [Fact]
        public void StoreTabsDealOffersAndRestoreEndUnpaid()
        {
            // A receipt left by a purchase whose check never answered: the lobby restores it.
            string data = PlayerRun.NewDataDir();
            // The receipt table is written into a fresh data directory before the Player starts,
            // so the lobby finds the pending receipt when it loads.
            using (var db = new SQLite4Unity3d.SQLiteConnection(Path.Combine(data, "payment_restore.db"),
                SQLite4Unity3d.SQLiteOpenFlags.ReadWrite | SQLite4Unity3d.SQLiteOpenFlags.Create))
            {
                // The table has to exist before the row can be inserted into the newly created
                // file.
                db.CreateTable<PaymentReceipt>();
                db.Insert(new PaymentReceipt { TransactionId = "GPA.1", ProductId = "1001000", CouponKind = "none",
                    ReceiptJson = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.1\",\"Payload\":\"{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"\\\"}\"}" });
            }
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_WELCOME_OFFER"] = "20" }))
            {
                // The order matters here. The deal button is tapped first to show the welcome
                // offer, and then the store is opened and switched to the high-roller tab for a
                // purchase. The lobby then waits ten seconds, and the same deal button is tapped
                // again. Passing data points the Player at the seeded receipt database.
                var run = server.Play(Lobby
                    + "click " + TopUI + "/BuyCoins/Type06/Btn_Deal\nwait 1\nscreen PopUI(Clone)/WelcomeOffer\n"
                    + "click PopUI(Clone)/WelcomeOffer/BT_Close\nwait 0.5\n"
                    + "click " + TopUI + "/BuyCoins/Type06/Btn_Buy\nwait 2\nscreen PopUI(Clone)/StoreShop/Product/Rookie/05\n"
                    + "click PopUI(Clone)/StoreShop/Product/Toggle/HighRollerTab\nwait 0.5\nscreen PopUI(Clone)/StoreShop/Product\n"
                    + "click PopUI(Clone)/StoreShop/Product/HighRoller/05/BT_BG/BT_Buy\nwait 2\n"
                    + "screen PopUI(Clone)/StoreShop/Product/Toggle\nscreen " + TopUI + "/Balance\n"
                    + "click PopUI(Clone)/StoreShop/BT_Close\nwait 10\n"
                    + "click " + TopUI + "/BuyCoins/Type06/Btn_Deal\nwait 1\nscreen PopUI(Clone)/FirstPurchase\n", data);

                // Restore: the left-over receipt is checked again, not paid, and cleared.
                Assert.Contains("payment_check productid 1001000 user 9000000000000000001 retcode unverified paycoin 0 coin 50000", server.Output);
                // The file is reopened after the run without the Create flag, and an empty table
                // shows the restore removed the receipt.
                using (var db = new SQLite4Unity3d.SQLiteConnection(Path.Combine(data, "payment_restore.db"), SQLite4Unity3d.SQLiteOpenFlags.ReadWrite))
                    Assert.Empty(db.Table<PaymentReceipt>().ToList());

                Assert.Contains("CoinValue [ImageFont \"300,000\"]", After(run.Out, "screen PopUI(Clone)/WelcomeOffer"));
                string rookie = After(run.Out, "screen PopUI(Clone)/StoreShop/Product/Rookie/05");
                Assert.Contains("WasCoins [ImageFont \"130,000\"]", rookie);
                Assert.Contains("Coins [ImageFont \"143,000\"]", rookie);
                Assert.Contains("Dollar [ImageFont \"9.99\"]", rookie);
                // Because After matches the command and its newline, this picks the bare Product
                // dump and not the Rookie or Toggle dumps.
                string high = After(run.Out, "screen PopUI(Clone)/StoreShop/Product");
                Assert.Contains("Dollar [ImageFont \"299.99\"]", high);
                // The node name followed by a newline means the rookie tab's entry itself is
                // absent once the high-roller tab is on.
                Assert.DoesNotContain("Rookie\n", high);

                // The high-roller purchase goes through the billing stand-in and ends unpaid.
                Assert.Contains("OnPurchaseFailed: FAIL. Product: '1005000', PurchaseFailureReason: UserCancelled", run.Err);
                Assert.Contains("HighRollerTab [Toggle on]", After(run.Out, "screen PopUI(Clone)/StoreShop/Product/Toggle"));
                // The balance still reads 50,000 because the failed purchase added nothing.
                Assert.Contains("Value [Text \"50,000\"]", After(run.Out, "screen " + TopUI + "/Balance"));
                // No payment check for the cancelled product reaches the server.
                Assert.DoesNotContain("productid 1005000", server.Output);

                // Once the welcome offer's time has run down in the lobby, the deal button offers the first purchase.
                Assert.Contains("CoinValue [ImageFont \"30,000\"]", After(run.Out, "screen PopUI(Clone)/FirstPurchase"));
            }
            // A 2x sale (its popup's): the store shows the sale's tabs, twice the coins; a purchase ends unpaid.
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_POPUPS"] = "SALE" }))
            {
                // With the sale popups the store opens on the Product2X set, and its rookie offer
                // is dumped before its buy button is tapped.
                var run = server.Play(Lobby + "click " + TopUI + "/BuyCoins/Type05/Btn_Buy\nwait 3\nscreen PopUI(Clone)/StoreShop/Product2X/Rookie/05\n"
                    + "click PopUI(Clone)/StoreShop/Product2X/Rookie/05/BT_BG/BT_Buy\nwait 2\n");
                // The was-price and new-price are checked together with their Mark children, so
                // the nesting is checked too. 130,000 plus 110% is 273,000, just as 143,000 in the
                // normal store is 130,000 plus 10%.
                Assert.Contains("WasCoins [ImageFont \"130,000\"]\n    Mark\n  Percent [ImageFont \"110%\"]\n    Mark\n  Coins [ImageFont \"273,000\"]", run.Out);
                Assert.Contains("OnPurchaseFailed: FAIL. Product: '1001000', PurchaseFailureReason: UserCancelled", run.Err);
            }
        }

        [Fact]
        public void TopBarCountsTheBalanceUpAndShowsLevelAndMultiplier()
        {
            // TF's spins send a multiplier of 5; the lobby's time bonus sends the player's, 1.
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_FORCE"] = "lose,multiplier=5" }))
            {
                // The script claims the first daily stamp and dumps the balance twice, four
                // seconds apart. It then opens the level check and dumps the multiplier in the
                // lobby. It spins once in the machine and dumps the multiplier again, then again
                // back in the lobby, and finally taps the multiplier to show its timer.
                var run = server.Play(Lobby
                    + "click PopUI(Clone)/DailyStamp/Days/Day01/Today\nwait 0.5\nscreen " + TopUI + "/Balance\nwait 4\nscreen " + TopUI + "/Balance\n"
                    + "click " + TopUI + "/Level\nwait 0.5\nscreen " + TopUI + "/LevelCheck\nscreen " + TopUI + "/Level\n"
                    + "screen " + TopUI + "/Multiplier\n"
                    + "click LobbyMain/Stage/Content/Stage(Clone)/tf/MachineBT\nwait 5\nclick UI/BottomUI/btnSpin\nwait 4\nscreen " + TopUI + "/Multiplier\n"
                    + "click " + TopUI + "/Btn_Lobby\nwait 8\nscreen " + TopUI + "/Multiplier\n"
                    + "click " + TopUI + "/Multiplier\nwait 0.5\nscreen " + TopUI + "/Multiplier/Time\n");
                // Captured after the whole script has run, this value is the reference for
                // checking the timer's countdown.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                // The claim is paid at once on the server; the top bar counts up to it after a second.
                Assert.Contains("daily_stamp kind claim user 9000000000000000001 paycoin 2000 coin 52000", server.Output);
                // Half a second after the claim the bar still shows the old balance. The second
                // dump shows 50,000 plus the 2,000 paid.
                Assert.Contains("Value [Text \"50,000\"]", After(run.Out, "screen " + TopUI + "/Balance"));
                Assert.Contains("Value [Text \"52,000\"]", After(run.Out, "screen " + TopUI + "/Balance", 1));

                string level = After(run.Out, "screen " + TopUI + "/LevelCheck");
                Assert.Contains("XP\n    Value [Text \"0 / 1,000\"]", level);
                Assert.Contains("NextLevelReward\n    Value [Text \"10,000\"]", level);
                // At level 1 with no XP the bar fill and percent are both zero.
                Assert.Contains("Value [Text \"1\"]\n  Bar [Image fill=0]\n  Percent [Text \"0%\"]", After(run.Out, "screen " + TopUI + "/Level"));

                // The multiplier's gauge has run to the player's 1 (ADD and GaugeEFF gone with it), its timer hidden.
                string multiplier = After(run.Out, "screen " + TopUI + "/Multiplier");
                Assert.Contains("Bar [Image fill=0]", multiplier);
                Assert.DoesNotContain("ADD", multiplier);
                Assert.DoesNotContain("GaugeEFF", multiplier);
                // No Time node appears in the first dump, because the timer shows only after the
                // tap.
                Assert.DoesNotContain("Time", multiplier);

                // A spin's 5x shows in the machine; back in the lobby the multiplier is 1 again.
                Assert.Contains("5x", After(run.Out, "screen " + TopUI + "/Multiplier", 1));
                // The third multiplier dump, taken after returning to the lobby, must read 1x and
                // no longer 5x.
                string back = After(run.Out, "screen " + TopUI + "/Multiplier", 2);
                Assert.Contains("1x", back);
                Assert.DoesNotContain("5x", back);

                // A tap shows the timer, which counts down to the server's end of the day.
                string time = After(run.Out, "screen " + TopUI + "/Multiplier/Time");
                // The 7 skips the seven characters of [Text " and the next 8 characters are the
                // hh:mm:ss text the timer shows.
                string shown = time.Substring(time.IndexOf("[Text \"", StringComparison.Ordinal) + 7, 8);
                long left = (long)TimeSpan.Parse(shown).TotalSeconds;
                // 86400 - now % 86400 is the number of seconds left until the next UTC midnight.
                // Adding two days to both sides leaves the check unchanged: left may be up to 20
                // seconds below that figure or 5 above it. At 01:00 UTC that leaves 82,800
                // seconds, and a shown 22:59:50 (82,790) passes.
                Assert.InRange(left - (86400 - now % 86400) + 86400 * 2, 86400 * 2 - 20, 86400 * 2 + 5);
            }
        }

        [Fact]
        public void VaultShowsItsCoinsAndItsPurchaseEndsUnpaidThenTheVipTabsSwitch()
        {
            using (var server = new GameServerRun())
            {
                // The script first dumps the vault button and opens it, then buys. Next it opens
                // VIP from the landing banner page and dumps its status, tabs, layer and member
                // card. Finally it switches to the FAQ and Benefit tabs, dumping the layer after
                // each switch.
                var run = server.Play(Lobby
                    + "screen " + TopUI + "/Btn_Vault\nclick " + TopUI + "/Btn_Vault\nwait 1\n"
                    + "click PopUI(Clone)/VaultPop/Contents/Buy_BT\nwait 2\nscreen PopUI(Clone)/VaultPop/Contents\n"
                    + "click PopUI(Clone)/VaultPop/Close_BT\nwait 1\n"
                    + "click LobbyMain/Stage/Content/Landing(Clone)/Landing_Event/Banner/Content/Page(Clone)#3\nwait 1\n"
                    + "screen PopUI(Clone)/VIP/Status\nscreen PopUI(Clone)/VIP/Toggle\nscreen PopUI(Clone)/VIP/Layer\nscreen PopUI(Clone)/VIP/Layer/MyCard\n"
                    + "click PopUI(Clone)/VIP/Toggle/FAQ\nwait 0.5\nscreen PopUI(Clone)/VIP/Layer\n"
                    + "click PopUI(Clone)/VIP/Toggle/Benefit\nwait 0.5\nscreen PopUI(Clone)/VIP/Layer\n");

                // The vault button: its coins, and no hover boxes (the prefab held them hidden).
                string button = After(run.Out, "screen " + TopUI + "/Btn_Vault");
                // The button shows the same 100,000 as the popup, in short form.
                Assert.Contains("Processing\n    Text [Text \"100K\"]", button);
                Assert.DoesNotContain("OverPop", button);
                string vault = After(run.Out, "screen PopUI(Clone)/VaultPop/Contents");
                Assert.Contains("Saved\n", vault);
                Assert.Contains("CoinValue [Text \"100,000\"]", vault);
                Assert.Contains("Value [ImageFont \"4.99\"]", vault);
                Assert.Contains("OnPurchaseFailed: FAIL. Product: '8000500', PurchaseFailureReason: UserCancelled", run.Err);
                // The cancelled vault purchase sends no payment check of any kind.
                Assert.DoesNotContain("payment_check", server.Output);

                // The grade and its benefits from the server's vip_info.
                Assert.Contains("MyCardStatus\n    10\n  NextCardStatus\n    20\n", After(run.Out, "screen PopUI(Clone)/VIP/Status"));
                Assert.Contains("/vip/vip_info.php vip_info user 9000000000000000001", server.Output);
                // VIP opens on its first tab, one layer shown; each tab shows its own.
                Assert.Contains("MyCard [Toggle on]", After(run.Out, "screen PopUI(Clone)/VIP/Toggle"));
                string first = After(run.Out, "screen PopUI(Clone)/VIP/Layer");
                // A dump starts with the node's own name, so StartsWith pins the first child shown
                // under Layer.
                Assert.StartsWith("Layer\n  MyCard\n", first);
                Assert.DoesNotContain("FAQ", first);
                Assert.DoesNotContain("Benefit", first);
                // The exact match shows the FAQ tab leaves only its own layer under Layer.
                Assert.Equal("Layer\n  FAQ\n", After(run.Out, "screen PopUI(Clone)/VIP/Layer", 1));
                string benefit = After(run.Out, "screen PopUI(Clone)/VIP/Layer", 2);
                Assert.StartsWith("Layer\n  Benefit\n    Benefits\n      BenefitLayerCard\n        10\n", benefit);
                // The member card: its number from the user id, valid a year from the account's start.
                string card = After(run.Out, "screen PopUI(Clone)/VIP/Layer/MyCard");
                // The expected date is today plus 365 days. The slash is quoted in the format so
                // it stays a slash whatever the culture.
                Assert.Contains("ValidValue [Text \"" + DateTime.UtcNow.AddDays(365).ToString("MM'/'yy") + "\"]\n  CardNumber [Text \"0000 0000 0000 0001\"]", card);
            }
            // A paid spin saves a tenth of its bet: the vault fills up and shows full.
            using (var server = new GameServerRun(new Dictionary<string, string> { ["GAME_SERVER_VAULT"] = "4999999" }))
            {
                // The vault starts one coin below the 5,000,000 shown as full, so the saving from
                // a single spin fills it.
                var run = server.Play(Lobby + "click LobbyMain/Stage/Content/Stage(Clone)/tf/MachineBT\nwait 5\nclick UI/BottomUI/btnSpin\nwait 5\n"
                    + "screen " + TopUI + "/Btn_Vault/Max\nclick " + TopUI + "/Btn_Vault\nwait 1\nscreen PopUI(Clone)/VaultPop/Contents\n");
                Assert.Contains("Text01 [Text \"5M\"]", After(run.Out, "screen " + TopUI + "/Btn_Vault/Max"));
                // The popup shows Full and the capped 5,000,000.
                Assert.Contains("Full\n  CoinValue [Text \"5,000,000\"]", After(run.Out, "screen PopUI(Clone)/VaultPop/Contents"));
            }
        }

        [Fact]
        public void SettingsTogglesLinksFacebookConnectAndSignOut()
        {
            using (var server = new GameServerRun())
            {
                // A fresh data directory means playerprefs.json afterwards holds only what this
                // run saved.
                string data = PlayerRun.NewDataDir();
                string setting = "PopUI(Clone)/Setting";
                // Each toggle is clicked once, taking it from on to off. The push toggle asks for
                // confirmation before its change goes to the server. The Facebook connect is
                // followed by a twelve-second wait for the login scene. Settings is then reopened
                // to dump the user, and finally the player signs out.
                var run = server.Play(Lobby
                    + "click " + TopUI + "/Btn_Option\nwait 1\n"
                    + "click " + setting + "/SoundToggle\nclick " + setting + "/BGMToggle\nclick " + setting + "/PushToggle\nwait 0.5\n"
                    + "click PopUI(Clone)/PushNotice/BT_OK\nwait 1\nscreen " + setting + "\n"
                    + "click " + setting + "/TermsofServiceBT\nclick " + setting + "/PrivacyPolicyBT\n"
                    + "click " + setting + "/Guest/ConnectBtn\nwait 0.5\nclick PopUI(Clone)/SignIn/BT_SignIn\nwait 12\n"
                    + "click " + TopUI + "/Btn_Option\nwait 1\nscreen " + setting + "/User\n"
                    + "click " + setting + "/User/BT_Signout\nwait 0.5\nclick PopUI(Clone)/SignOut/BT_SignOut\nwait 5\nscreen Canvas\n", data);

                string shown = After(run.Out, "screen " + setting);
                Assert.Contains("PushToggle [Toggle off]", shown);
                Assert.Contains("SoundToggle [Toggle off]", shown);
                Assert.Contains("BGMToggle [Toggle off]", shown);
                // Turning push off is also recorded on the server for the guest user.
                Assert.Contains("update push_onoff 0 user 9000000000000000001", server.Output);
                // The three toggles persist as 0 in the prefs file in the run's data directory.
                string prefs = File.ReadAllText(Path.Combine(data, "playerprefs.json"));
                Assert.Contains("\"PushEnable\":0", prefs);
                Assert.Contains("\"EffectEnable\":0", prefs);
                Assert.Contains("\"BGMEnable\":0", prefs);
                Assert.Contains("[OpenURL] https://legal.example/service/terms.php", run.Out);
                Assert.Contains("[OpenURL] https://legal.example/service/privacy.php", run.Out);

                // The guest's account becomes the Facebook account; the login scene signs it in.
                Assert.Contains("user_merge user 100000000000001", server.Output);
                Assert.Contains("login user 100000000000001 guest 0", server.Output);
                Assert.Contains("Name [Text \"Alex Player\"]", After(run.Out, "screen " + setting + "/User"));

                // Signing out goes back to the login scene.
                string login = After(run.Out, "screen Canvas");
                // After sign-out the login canvas offers both sign-in buttons and shows no
                // connection failure.
                Assert.Contains("BT_Guest [Button]", login);
                Assert.Contains("BT_Facebook [Button]", login);
                Assert.DoesNotContain("ConnectFail", login);
            }
        }
    }
}
