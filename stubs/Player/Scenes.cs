// The Player's scene table: what each scene of the build held, since the scene files are not here.
// Only what the code cannot find or make itself: the roots that carry the scene's own components, and
// the prefab fields of CSceneManager (blank placeholder prefabs, named as the code asks for them).
using System.Collections.Generic;
using System.Linq;
using StandIn;
using SytaTo;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
        {
            ["topframe"] = new[] { "CoinCanvas", "CommonSound", "PopUI", "PurchaseWait", "SpinnerWait", "SystemUI", "TopUI" },
            ["commonpop"] = new[] { "About", "AndroidExit", "Bingo_Board", "Bingo_PopUp", "Bingo_Slot_Cut", "CollectGift",
                "ConnectError", "ConnectFail", "ConnectLost", "ConnectProblem", "FacebookRewards", "Freegame", "Freegame_Lobby",
                "InitialBet", "InviteGift", "MainTenance", "MobilePop", "Mystery20xMultiplier", "Mystery2xBooster",
                "MysteryComplete", "MysterySlot", "NotEnoughCoins", "PopBG", "PushNotice", "RateUs", "RemoveSlot", "SignIn",
                "Setting", "SignOut", "StorageFull", "Support", "SupportSuccess", "UpdateCheck", "VIP", "VIPUP", "Vault", "WelcomeBack" },
            ["shop"] = new[] { "1stPurchase", "BuyCoins", "BuyCoins_AOS", "MysteryDeal", "Purchase", "SpecialDeal", "WelcomeOffer" },
            ["inbox"] = new[] { "GiftHeart", "Gifts", "MysteryGift", "RewardCoin" },
            ["dailyspin"] = new[] { "DailySpin" },
            ["dailystamp"] = new[] { "DailyStamp" },
            ["newevent"] = new[] { "EventPop", "OpenToAll" },
            ["saleevent"] = new[] { "SaleEvent" },
            ["slotpop"] = new[] { "SlotPop" },
            ["slotbottom"] = new[] { "BottomUI" },
            ["sloteffect"] = new[] { "NewEffect" },
        };

        // What the prefabs held inactive until the code shows them (it never hides them first), by their
        // path in the prefab: the connection popup (CLoginScene, CTopScene), the top bar's multiplier ADD,
        // GaugeEFF (CTopScene.cs:641 starts the gauge only while ADD is hidden) and timer, the vault's hover
        // boxes, and the VIP popup's FAQ and Benefit layers (it opens on its first tab, MyCard).
        static readonly string[] HeldInactive = { "ConnectFail", "TopUI/Multiplier/ADD", "TopUI/Multiplier/GaugeEFF",
            "TopUI/Multiplier/Time", "TopUI/Btn_Vault/OverPop", "TopUI/Btn_Vault/OverPopMax", "TopUI/Btn_Vault_S/OverPop",
            "TopUI/Btn_Vault_S/OverPopMax", "VIP/Layer/FAQ", "VIP/Layer/Benefit" };

        public static void Register()
        {
            Engine.BuildScenes.AddRange(new[] { "Login_Mobile", "Lobby" });
            Engine.SceneBuilders["Login_Mobile"] = BuildLogin;
            Engine.SceneBuilders["Lobby"] = () => Engine.CreatePlaceholder("Lobby", null).AddComponent<CLobbyScene>();
            Engine.PlaceholderComponentAdded += FillPrefabArt;
            // The game adds its own event triggers where it finds none (the lobby's stage, the top
            // bar's vault, the support field): the prefabs did not carry them.
            Engine.PlaceholderLacks = t => t == typeof(UnityEngine.EventSystems.EventTrigger);
            Engine.PlaceholderHeldInactive = go => HeldInactive.Any(p => PrefabPath(go.transform).EndsWith("/" + p));
            Animator.StatePlayed += RaiseAnimationEvents;
            Machines.Register();
        }

        /// <summary>The animation events that the missing clips raised at their end.</summary>
        static void RaiseAnimationEvents(Animator animator, string state)
        {
            // The mystery card's opening (SlotOpen 2) ends in CLobbyEffectCallback.MysterySlotOpen.
            if (state == "SlotOpen" && animator.GetInteger("SlotOpen") == 2)
                animator.gameObject.SendMessage("MysterySlotOpen");
        }

        /// <summary>The art that prefabs carried in their components: blank sprites, named after what they showed.</summary>
        static void FillPrefabArt(Component c)
        {
            if (c is ImageFont font && font.list.Count == 0)
            {
                // The price, timer and free-spin count fonts (vault, store, deal, the bottom bar's "3/10")
                // carried the '.', '%', ':' and '/' glyphs too.
                font.GLYPHS = font.GLYPHS.Union(new[] { ".", "%", ":", "/" }).ToArray();
                font.list = font.GLYPHS.Select(g => (Sprite)Engine.LoadPlaceholderAsset("glyph_" + g, typeof(Sprite))).ToList();
            }
            if (c is ImageFontNonPool plainFont && plainFont.list.Count == 0)
            {
                plainFont.GLYPHS = plainFont.GLYPHS.Union(new[] { ".", "%" }).ToArray();
                plainFont.list = plainFont.GLYPHS.Select(g => (Sprite)Engine.LoadPlaceholderAsset("glyph_" + g, typeof(Sprite))).ToList();
            }
            if (c is CoinEffect coins && coins._coinPrefab == null)
            {
                coins._coinPrefab = Engine.CreatePlaceholderAsset("Coin");
                coins._coinLightPrefab = Engine.CreatePlaceholderAsset("CoinLight");
            }
            if (c is InputField input && input.textComponent == null)
                input.textComponent = Engine.CreatePlaceholder("Text", input.transform).AddComponent<Text>();
            if (c is Toggle tab && (tab.name == "RookieTab" || tab.name == "HighRollerTab") && tab.group == null)
                tab.group = tab.transform.parent.GetComponent<ToggleGroup>(); // the store's two tabs: one on at a time
            if (c is Toggle first && PrefabPath(first.transform).EndsWith("/VIP/Toggle/MyCard"))
                first.isOn = true; // the VIP popup's first tab: CVipLayer turns none on
            if (c is PageView pages && pages.m_content == null)
            {
                pages.m_content = (RectTransform)pages.transform.Find("Content");
                pages._center = (RectTransform)pages.transform.Find("Center");
                pages._RectPanel = pages.GetComponent<ScrollRect>();
                pages.m_prefab = Engine.CreatePlaceholderAsset("Page");
                pages.m_prefabLanding = Engine.CreatePlaceholderAsset("Landing");
                pages.m_prefabStageFirst = Engine.CreatePlaceholderAsset("StageFirst");
                pages.m_prefabStage = Engine.CreatePlaceholderAsset("Stage");
                pages.m_prefabMystery = Engine.CreatePlaceholderAsset("Mystery");
            }
            if (c is CSoundManager sound && sound.audioClip.Length == 0)
            {
                sound.audioClip = sound.AudioName.Select(n => (AudioClip)Engine.LoadPlaceholderAsset(n, typeof(AudioClip))).ToArray();
                sound.IsBGM = sound.AudioName.Select(n => n.EndsWith("_BGM")).ToArray();
            }
            if (c is CGiftsLayer gifts && gifts._prefabSendGift01 == null)
            {
                // The friends' rows hold a left and a right friend, found from the cell's root.
                gifts._prefabSendGift01 = PrefabWith("SendGift01", "BG", "Left", "Right");
                gifts._prefabSevenGift01 = Engine.CreatePlaceholderAsset("SevenGift01");
                gifts._prefabCollectGift01 = Engine.CreatePlaceholderAsset("CollectGift01");
                gifts._prefabInviteGift01 = PrefabWith("InviteGift01", "BG", "Left", "Right");
                // The four tabs are one toggle group: one tab on at a time.
                var tabs = gifts.transform.Find("Tab/Toggle");
                var group = tabs.gameObject.AddComponent<ToggleGroup>();
                foreach (var name in new[] { "InBoxTab", "SendTab", "CollectTab", "InviteTab" })
                    tabs.Find(name).GetComponent<Toggle>().group = group;
            }
        }

        static string PrefabPath(Transform t) => t == null ? "" : PrefabPath(t.parent) + "/" + t.name.Replace("(Clone)", "");

        static GameObject PrefabWith(string name, params string[] children)
        {
            var prefab = Engine.CreatePlaceholderAsset(name);
            foreach (var child in children) prefab.transform.Find(child);
            return prefab;
        }

        static List<GameObject> List(string bundle) => Prefabs[bundle].Select(Engine.CreatePlaceholderAsset).ToList();

        static void BuildLogin()
        {
            if (CSceneManager._instance == null)
            {
                var manager = Engine.CreatePlaceholder("SceneManager", null).AddComponent<CSceneManager>();
                manager._loadingPrefab = Engine.CreatePlaceholderAsset("Loading");
                manager._loadingSlotPrefab = Engine.CreatePlaceholderAsset("LoadingSlot");
                manager._topframe = List("topframe");
                manager._commonpop = List("commonpop");
                manager._shop = List("shop");
                manager._inbox = List("inbox");
                manager._dailyspin = List("dailyspin");
                manager._dailystamp = List("dailystamp");
                manager._newevent = List("newevent");
                manager._saleevent = List("saleevent");
                manager._slotpop = List("slotpop");
                manager._slotbottom = List("slotbottom");
                manager._sloteffect = List("sloteffect");
                manager._slotbillboard = new List<GameObject>();
                manager._lobby = new List<GameObject>();
                // The bingo board's free centre holds no number: its stages have no Text_No12.
                var bingo = manager._commonpop.First(p => p.name == "Bingo_Board");
                for (int stage = 1; stage <= 5; stage++)
                {
                    var numbers = new GameObject("Text_All");
                    numbers.transform.SetParent(Engine.CreatePlaceholder("Stage_" + stage, bingo.transform).transform, false);
                    for (int n = 0; n < 25; n++)
                        if (n != 12) Engine.CreatePlaceholder("Text_No" + n, numbers.transform);
                }
            }
            Engine.CreatePlaceholder("Login", null).AddComponent<CLoginScene>();
        }
    }
}
