// The Player's scene table for the slot machines (stands in for the slot scenes, which are not here):
// one scene per row of the machine table (machines.json, shared with the game server stand-in),
// built in one way for every machine, as the scene held it:
//   SceneSlotGame             the sounds (CSoundManager, found by name)
//     Game                    the row's game class (CGame), with Slot wired
//     Slot                    the row's slot and callbacks classes (CSlot): Reels, Symbols (code and a
//                             blank prefab each), RowCount, and the four events wired to the CGame
//                             methods that receive them
//       Reel0..ReelN          one reel component per reel (CReel) with rows+1 symbol objects
//       Line, <others>        the row's other classes (a CPayLines kind goes on "Line")
//     PayTable                the row's paytable class with its pages, their image names and
//                             its buttons (BT_Prev, BT_Next, BT_Close)
//     Effect                  the row's effect class (CEffect)
// The SlotPop prefab (slotpop) gets the SlotPopup component it carried.
//   ReelCamera, POPCamera, EffectCamera, PaytableCamera   the cameras the code looks for by name
// Scene fields that the row's own classes (and CEffect, and the classes the row names) declare and that the code reads without
// finding them itself are filled with blank objects named after the field (a component field takes
// the scene's component of that type when there is one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StandIn;
using SytaTo;
using SytaTo.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Machines
    {
        static readonly string[] Cameras = { "ReelCamera", "POPCamera", "EffectCamera", "PaytableCamera" };
        const int PaytablePages = 3;
        static bool slotPopReady;
        // The clips' animation events by animator state or trigger name (the scene's row).
        static readonly Dictionary<string, Action> stateEvents = new Dictionary<string, Action>();
        const float ClipLength = 1f;

        /// <summary>Adds every row's scene to the build settings and the scene table.</summary>
        public static void Register()
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_MACHINES");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "machines.json");
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("[machines] no machine table at " + path + ": no slot scenes");
                return;
            }
            foreach (JsonNode n in JsonNode.Parse(File.ReadAllText(path))["machines"].AsArray())
            {
                JsonObject row = n.AsObject();
                string scene = (string)row["scene"];
                if (scene == null || Engine.SceneBuilders.ContainsKey(scene)) continue;
                // GAME_BUILT_IN_SLOTS=none: no machine is in the build settings, so each comes as a
                // download from the CDN (its card's Unlock) before it is entered by name.
                if (Environment.GetEnvironmentVariable("GAME_BUILT_IN_SLOTS") != "none") Engine.BuildScenes.Add(scene);
                Engine.SceneBuilders[scene] = () => Build(row);
            }
            Engine.PlaceholderComponentAdded += FillPrefab;
            Animator.StatePlayed += (animator, state) =>
            {
                Action fire;
                if (stateEvents.TryGetValue(state, out fire)) fire();
            };
        }

        static Type Class(string name)
        {
            return name == null ? null : typeof(CSlot).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
        }

        static void Build(JsonObject row)
        {
            JsonObject classes = row["classes"].AsObject();
            Type slotType = Class((string)classes["slot"]), gameType = Class((string)classes["game"]);
            if (slotType == null || gameType == null)
            {
                Debug.LogError("[machines] " + row["prefix"] + ": its classes are not in the build");
                return;
            }
            int reels = (int)row["reels"], rows = (int)row["rows"];
            var root = Engine.CreatePlaceholder("SceneSlotGame", null);
            root.SetActive(false);
            var owned = new List<Component>();

            var slotGo = Engine.CreatePlaceholder("Slot", root.transform);
            var slot = (CSlot)slotGo.AddComponent(slotType);
            owned.Add(slot);
            Add(owned, slotGo, (string)classes["callbacks"]);
            slot.RowCount = rows;

            // One blank prefab per symbol code, its sprite named after the symbol (its id, else sym and its code).
            slot.Symbols = new List<Symbol>();
            foreach (JsonNode s in row["symbols"].AsArray())
            {
                string id = (string)s["id"] ?? "sym" + s["code"];
                var prefab = Engine.CreatePlaceholderAsset(id);
                prefab.AddComponent<SpriteRenderer>().sprite = (Sprite)Engine.LoadPlaceholderAsset(id, typeof(Sprite));
                string role = (string)s["role"];
                slot.Symbols.Add(new Symbol { prfab = prefab, code = (int)s["code"], isScatter = role == "scatter", isWild = role == "wild" });
            }

            // The reels, left to right, each with rows+1 symbol objects from the bottom up.
            float pitch = (slot.SymbolSize + slot.MarginSize) / 100f;
            JsonArray perIndex = classes["reel_per_index"] as JsonArray;
            JsonNode perReel = row["symbol_objects_per_reel"];
            slot.Reels = new List<CReel>();
            for (int i = 0; i < reels; i++)
            {
                var reelGo = Engine.CreatePlaceholder("Reel" + i, slotGo.transform);
                reelGo.transform.localPosition = new Vector3(i * pitch, 0, 0);
                var reel = (CReel)reelGo.AddComponent(Class(perIndex != null ? (string)perIndex[i] : (string)classes["reel"]));
                reel.ID = i;
                int count = perReel != null ? (int)perReel : rows + 1;
                reel.Symbols = new GameObject[count];
                reel.SymbolPos = new Vector3[count];
                for (int j = 0; j < count; j++)
                {
                    reel.SymbolPos[j] = new Vector3(0, j * pitch, 0);
                    reel.Symbols[j] = Engine.CreatePlaceholder("Symbol" + j, reelGo.transform);
                    reel.Symbols[j].AddComponent<SpriteRenderer>();
                    reel.Symbols[j].transform.localPosition = reel.SymbolPos[j];
                }
                slot.Reels.Add(reel);
                owned.Add(reel);
            }

            foreach (JsonNode other in (classes["others"] as JsonArray) ?? new JsonArray())
            {
                Type t = Class((string)other);
                if (t == null) continue;
                owned.Add(Engine.CreatePlaceholder(typeof(CPayLines).IsAssignableFrom(t) ? "Line" : t.Name, slotGo.transform).AddComponent(t));
            }

            var gameGo = Engine.CreatePlaceholder("Game", root.transform);
            var game = (CGame)gameGo.AddComponent(gameType);
            owned.Add(game);
            game.Slot = slot;
            slot.ReelStopCallback.AddListener(game.OnReelStop);
            slot.SpinEndCallback.AddListener(game.OnSpinEnd);
            slot.EffectShowCallback.AddListener(game.OnEffectShow);
            slot.EffectEndCallback.AddListener(game.OnEffectEnd);

            var paytable = (CPaytable)Add(owned, Engine.CreatePlaceholder("PayTable", root.transform), (string)classes["paytable"] ?? "CPaytable");
            for (int p = 1; p <= PaytablePages; p++)
            {
                var page = Engine.CreatePlaceholder("Page" + p, paytable.transform);
                page.AddComponent<Image>();
                paytable.pages.Add(page);
                paytable.images.Add(row["prefix"] + "_paytable_" + p);
            }
            // The paytable's buttons, wired in the scene to the game's page calls.
            Button(paytable.transform, "BT_Prev", game.OnButtonPayTablePrev);
            Button(paytable.transform, "BT_Next", game.OnButtonPayTableNext);
            Button(paytable.transform, "BT_Close", paytable.Hide);
            var winEffect = (CEffect)Add(owned, Engine.CreatePlaceholder("Effect", root.transform), (string)classes["effect"] ?? "CEffect");
            // The effect popup's buttons (CEffect.Start finds Share, Close and OK under PopupEffect and
            // shows them through its *BtnObject fields), wired in the scene to its own handlers.
            winEffect.PopupEffect = Child(winEffect, "PopupEffect");
            winEffect.shareBtnObject = Button(winEffect.PopupEffect.transform, "Share", winEffect.OnCollect);
            winEffect.okBtnObject = Button(winEffect.PopupEffect.transform, "OK", winEffect.OnCollect);
            winEffect.closeBtnObject = Button(winEffect.PopupEffect.transform, "Close", winEffect.OnClose);
            winEffect.skipBtnObject = Button(winEffect.PopupEffect.transform, "Skip", winEffect.onSkip);
            Add(owned, Engine.CreatePlaceholder("Freespin", root.transform), (string)classes["freespin"]);

            // The slot popup prefab carried its component (SlotPopup.Show needs its instance).
            GameObject slotPop = CSceneManager._instance?._slotpop?.FirstOrDefault(p => p != null && p.name == "SlotPop");
            if (slotPop != null && !slotPopReady)
            {
                slotPop.AddComponent<SlotPopup>();
                slotPopReady = true;
            }

            foreach (string name in Cameras) Engine.CreatePlaceholder(name, null).AddComponent<Camera>();

            string prefix = (string)row["prefix"];
            JsonObject wiring = row["wiring"] as JsonObject;
            // The row's classes of another family (GS's IGFreespin) are filled as its own (not the core's CPayLines, which makes its own line renderers).
            var named = new HashSet<string>(classes.Select(kv => kv.Value).OfType<JsonArray>().SelectMany(a => a).Select(x => (string)x));
            // "fill": more of another family's classes the machine uses as its own (WR's IGFreespin).
            var borrowed = ((row["fill"] as JsonArray) ?? new JsonArray()).Select(n => (string)n).ToList();
            foreach (Component c in owned.Where(c => c != null))
                Fill(c, root, t => t.Name.StartsWith(prefix) || t == typeof(CEffect) || (named.Contains(t.Name) || borrowed.Contains(t.Name)) && t != typeof(CPayLines), wiring, reels);
            // Buttons the scene wired to a method ("buttons": path under the class's object ->
            // "Class.Method(n)" or "Class.Method()"), as a pick panel's buttons.
            foreach (var b in (row["buttons"] as JsonObject) ?? new JsonObject())
            {
                Action call = Call(owned, (string)b.Value);
                if (call == null) continue;
                Component at = owned.First(c => c != null && c.GetType().Name == ((string)b.Value).Split('.')[0]);
                foreach (string part in b.Key.Split('/')) at = Child(at, part).transform;
                at.gameObject.AddComponent<Button>().onClick.AddListener(() => call());
            }
            AnimationEvents(root, row["animation_events"] as JsonObject);
            // What the clips of an animator state or trigger showed and hid ("state_objects": state ->
            // {object path under the scene: active}), set as the state plays.
            foreach (var s in (row["state_objects"] as JsonObject) ?? new JsonObject())
            {
                var set = s.Value.AsObject().Select(o => (go: root.transform.Find(o.Key).gameObject, active: (bool)o.Value)).ToList();
                stateEvents.TryGetValue(s.Key, out Action fire);
                stateEvents[s.Key] = fire + (() => set.ForEach(x => x.go.SetActive(x.active)));
            }
            // Animation events that end the clip an effect slot starts ("effect_events": slot ->
            // "Class.Method()"), raised a second after the slot is shown.
            foreach (var e in (row["effect_events"] as JsonObject) ?? new JsonObject())
            {
                Action call = Call(owned, (string)e.Value);
                int effect = int.Parse(e.Key);
                if (call != null) slot.EffectShowCallback.AddListener(v => { if (v == effect) DG.Tweening.DOVirtual.DelayedCall(1f, () => call()); });
            }
            root.SetActive(true);
        }

        /// <summary>"Class.Method(n)" or "Class.Method()" on the scene's component of that class.</summary>
        static Action Call(List<Component> owned, string text)
        {
            Match m = Regex.Match(text, @"^(\w+)\.(\w+)\((-?\d*)\)$");
            Component target = owned.FirstOrDefault(c => c != null && c.GetType().Name == m.Groups[1].Value);
            MethodInfo method = target?.GetType().GetMethod(m.Groups[2].Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!m.Success || method == null) return null;
            object[] args = m.Groups[3].Value.Length > 0 ? new object[] { int.Parse(m.Groups[3].Value) } : new object[0];
            return () => method.Invoke(target, args);
        }

        /// <summary>
        /// The animation events the scene's clips raised (the row's animation_events): a key with a
        /// '/' is an object under the scene whose clip plays when it becomes active, any other key an
        /// animator state or trigger; the value "Class.method" is called on the scene's component of
        /// that class a clip's length later.
        /// </summary>
        static void AnimationEvents(GameObject root, JsonObject events)
        {
            stateEvents.Clear();
            foreach (var e in events ?? new JsonObject())
            {
                string[] call = ((string)e.Value).Split('.');
                var receiver = (MonoBehaviour)root.GetComponentsInChildren(Class(call[0]), true).FirstOrDefault();
                if (receiver == null) continue;
                Action fire = () => { if (receiver != null) receiver.Invoke(call[1], ClipLength); };
                if (!e.Key.Contains('/'))
                {
                    stateEvents[e.Key] = fire;
                    continue;
                }
                Transform t = root.transform;
                foreach (string name in e.Key.Split('/'))
                    t = t.Find(name) ?? Engine.CreatePlaceholder(name, t).transform;
                t.gameObject.SetActive(false);
                t.gameObject.AddComponent<ClipEvent>().Fire = fire;
            }
        }

        /// <summary>A clip that plays when its object becomes active.</summary>
        class ClipEvent : MonoBehaviour
        {
            public Action Fire;

            void OnEnable()
            {
                if (Fire != null) Fire();
            }
        }

        static GameObject Button(Transform parent, string name, UnityEngine.Events.UnityAction call)
        {
            var go = Engine.CreatePlaceholder(name, parent);
            go.AddComponent<Button>().onClick.AddListener(call);
            return go;
        }

        static Component Add(List<Component> owned, GameObject go, string className)
        {
            Type t = Class(className);
            if (t == null) return null;
            var c = go.AddComponent(t);
            owned.Add(c);
            return c;
        }

        /// <summary>
        /// The slot screen's prefabs (bottom bar, popups, effects) carried components whose fields
        /// pointed at the prefab's own objects: filled the same way when the code asks a placeholder
        /// for such a component.
        /// </summary>
        static void FillPrefab(Component c)
        {
            // The top frame's coin effect (CoinCanvas) carried its coin prefabs; the slot's level-up
            // and win counts fly coins.
            if (c is CoinEffect coins && coins._coinPrefab == null)
            {
                coins._coinPrefab = Engine.CreatePlaceholderAsset("Coin");
                coins._coinLightPrefab = Engine.CreatePlaceholderAsset("CoinLight");
            }
            if (c.GetType().Namespace == typeof(CSlot).Namespace && !(c is CSlot) && !(c is CGame) && !(c is CReel))
                Fill(c, null, t => t.Namespace == typeof(CSlot).Namespace, null, 1);
        }

        /// <summary>
        /// The fields that the types <paramref name="declares"/> picks declare, left empty: a blank
        /// child named after the field (GameObject, component), or for the slot namespace's component types and the picked ones (BC's global BCFreespin)
        /// the one under <paramref name="root"/> (the scene's, when given); a GameObject array or an empty list of scene objects gets
        /// the length its wiring note gives ("GameObject[3]", "4 GameObjects"), else one a reel.
        /// </summary>
        static void Fill(Component c, GameObject root, Func<Type, bool> declares, JsonObject wiring, int reels)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (!declares(t)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    object value = f.GetValue(c);
                    if (ft == typeof(GameObject) && (GameObject)value == null)
                    {
                        f.SetValue(c, Child(c, f.Name));
                        if (Hidden(wiring, t, f)) ((GameObject)f.GetValue(c)).SetActive(false);
                    }
                    else if (ft == typeof(AnimationCurve) && value == null)
                    {
                        // A curve the scene serialized (DF's wheel turn): linear from 0 to 1.
                        f.SetValue(c, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (Component)value == null && !IsSingleton(ft))
                    {
                        Component found = root != null && (ft.Namespace == typeof(CSlot).Namespace || declares(ft)) ? root.GetComponentsInChildren(ft, true).FirstOrDefault(x => x != c) : null;
                        f.SetValue(c, found != null ? found : Child(c, f.Name).GetComponent(ft));
                    }
                    else if (ft == typeof(GameObject[]) && ((GameObject[])value).All(x => x == null))
                    {
                        // Empty, or sized by the code and left unset (BF's new GameObject[4]).
                        int n = ((GameObject[])value).Length > 0 ? ((GameObject[])value).Length : Count(wiring, t, f, reels);
                        f.SetValue(c, Enumerable.Range(0, n).Select(i => Child(c, f.Name + i)).ToArray());
                        if (Hidden(wiring, t, f)) foreach (GameObject go in (GameObject[])f.GetValue(c)) go.SetActive(false);
                    }
                    else if (ft == typeof(Sprite[]) && (value == null || ((Sprite[])value).All(x => x == null)))
                    {
                        // The art a scene field listed (BC's coin values): blank sprites named after the field.
                        int n = value != null && ((Sprite[])value).Length > 0 ? ((Sprite[])value).Length : Count(wiring, t, f, reels);
                        f.SetValue(c, Enumerable.Range(0, n).Select(i => (Sprite)Engine.LoadPlaceholderAsset(f.Name + i, typeof(Sprite))).ToArray());
                    }
                    else if (value is IList list && list.Count == 0 && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)
                        && (ft.GetGenericArguments()[0] == typeof(GameObject) || ft.GetGenericArguments()[0] == typeof(Sprite)
                            || typeof(Component).IsAssignableFrom(ft.GetGenericArguments()[0])))
                    {
                        // A list of scene objects (jackpot labels and banners) or sprites: as many as the wiring note says.
                        Type et = ft.GetGenericArguments()[0];
                        for (int i = Count(wiring, t, f, reels); i > 0; i--)
                        {
                            if (et == typeof(Sprite))
                            {
                                list.Add(Engine.LoadPlaceholderAsset(f.Name + list.Count, et));
                                continue;
                            }
                            GameObject go = Child(c, f.Name + list.Count);
                            list.Add(et == typeof(GameObject) ? (object)go : go.GetComponent(et));
                        }
                    }
                }
            }
        }

        /// <summary>The length a wiring note gives a field ("GameObject[3]", "4 GameObjects", "4 Text labels"), else one a reel.</summary>
        static int Count(JsonObject wiring, Type t, FieldInfo f, int reels)
        {
            string note = (string)wiring?[t.Name + "." + f.Name] ?? string.Empty;
            Match m = Regex.Match(note, @"GameObject\[(\d+)\]|^(\d+) ");
            return m.Success ? int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : reels;
        }

        /// <summary>Objects the scene kept hidden until the code shows them (a wiring note saying "hidden": FW's chance popups, BB's top animation).</summary>
        static bool Hidden(JsonObject wiring, Type t, FieldInfo f)
        {
            return ((string)wiring?[t.Name + "." + f.Name] ?? "").Contains("hidden");
        }

        static GameObject Child(Component c, string name)
        {
            Transform found = c.transform.Find(name);
            return found != null ? found.gameObject : Engine.CreatePlaceholder(name, c.transform);
        }

        static bool IsSingleton(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)) return true;
            return false;
        }
    }
}
