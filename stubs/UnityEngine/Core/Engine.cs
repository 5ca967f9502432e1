// The engine stand-in's heart (stands in for Unity's player loop): scenes and their roots, the lifecycle
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) found by
// name on the runtime type, coroutines, Invoke, SendMessage, Destroy at the end of the frame, Instantiate,
// and the placeholders that stand in for the scenes and art that are not here. The host (stubs/Player)
// fills BuildScenes and SceneBuilders and calls Frame about 60 times a second.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Engine
    {
        class SceneData { public string name; public readonly List<GameObject> roots = new List<GameObject>(); }

        const int DontDestroyScene = 1;
        static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData> { { DontDestroyScene, new SceneData { name = "DontDestroyOnLoad" } } };
        static readonly List<GameObject> assets = new List<GameObject>();
        static readonly Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(UnityEngine.Object obj, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, int> logged = new Dictionary<string, int>();
        static int nextScene = 2;
        static (string name, LoadSceneMode mode, AsyncOperation op)? pendingLoad;
        static double lastReal;
        internal static int activeScene;
        internal static float levelLoadTime;

        /// <summary>The scenes of the build settings, in order (scene 0 starts).</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        /// <summary>What each scene held: builds its roots (the scene files are not here).</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /// <summary>Raised once a frame after LateUpdate (tweens advance there).</summary>
        public static event Action AfterLateUpdate;
        public static bool QuitRequested { get; private set; }
        /// <summary>Raised when a placeholder is given a component it was asked for: the host may fill in what the prefab held.</summary>
        public static event Action<Component> PlaceholderComponentAdded;
        /// <summary>Set by the host: the component types a placeholder does not conjure when asked for
        /// them (what the code adds itself when it finds none, as the prefabs did not carry it).</summary>
        public static Func<Type, bool> PlaceholderLacks;
        /// <summary>Set by the host: the placeholders that the prefabs held inactive (the code shows them later).</summary>
        public static Func<GameObject, bool> PlaceholderHeldInactive;

        // ---- logging ----
        internal static void Log(string prefix, object message)
        {
            string text = prefix + (message is Exception e ? e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace : message?.ToString() ?? "Null");
            logged.TryGetValue(text, out int n);
            // Each distinct text is printed at most three times, and later repeats are dropped;
            // Unity's Debug.Log writes every call.
            if (n >= 3) return;
            logged[text] = n + 1;
            Console.Error.WriteLine(text);
        }

        internal static void Out(string line) { Console.Out.WriteLine(line); Console.Out.Flush(); }

        // ---- scenes and roots ----
        internal static IEnumerable<int> LoadedScenes() => scenes.Keys.Where(h => h != DontDestroyScene);
        internal static string SceneName(int handle) => scenes.TryGetValue(handle, out var s) ? s.name : null;
        internal static IEnumerable<GameObject> Roots(int handle) => scenes.TryGetValue(handle, out var s) ? s.roots : Enumerable.Empty<GameObject>();

        internal static void AddRoot(GameObject go)
        {
            if (go.asset) { assets.Add(go); return; }
            if (!scenes.ContainsKey(activeScene))
            {
                activeScene = nextScene++;
                scenes[activeScene] = new SceneData { name = "Untitled" };
            }
            go.sceneHandle = activeScene;
            scenes[activeScene].roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.asset) assets.Remove(go);
            else if (scenes.TryGetValue(go.sceneHandle, out var s)) s.roots.Remove(go);
        }

        internal static int RootIndex(GameObject go) => scenes.TryGetValue(go.sceneHandle, out var s) ? s.roots.IndexOf(go) : 0;

        internal static void DontDestroyOnLoad(UnityEngine.Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            if (go.asset || go.sceneHandle == DontDestroyScene) return;
            RemoveRoot(go);
            go.sceneHandle = DontDestroyScene;
            scenes[DontDestroyScene].roots.Add(go);
        }

        /// <summary>Every object of the loaded scenes, depth first, inactive ones too.</summary>
        public static IEnumerable<GameObject> SceneObjects() =>
            scenes.Values.SelectMany(s => s.roots.ToList()).SelectMany(r => Subtree(r, true));

        /// <summary>The roots of the loaded scenes, DontDestroyOnLoad ones first.</summary>
        public static IEnumerable<GameObject> AllRoots() => scenes.OrderBy(kv => kv.Key).SelectMany(kv => kv.Value.roots.ToList());

        internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            if (go.destroyed || !includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in Subtree(c.gameObject, includeInactive)) yield return g;
        }

        static bool IsAsset(GameObject go) => go.transform.root.gameObject.asset;
        static bool Live(GameObject go) => go != null && !go.destroyed && go.activeInHierarchy && !IsAsset(go);

        internal static void QueueSceneLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (!SceneBuilders.ContainsKey(name))
            {
                Log("Error: ", "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // Progress jumps straight to 0.9, and the load runs at the end of a frame once
            // allowSceneActivation is true. In Unity, progress climbs during the load and halts at
            // 0.9 only while activation is held back.
            op?.SetProgress(0.9f);
            pendingLoad = (name, mode, op);
        }

        internal static void UnloadScene(int handle)
        {
            if (!scenes.TryGetValue(handle, out var s) || handle == DontDestroyScene) return;
            foreach (var r in s.roots.ToList()) DestroyNow(r);
            scenes.Remove(handle);
            SceneManager.RaiseUnloaded(new Scene(handle));
        }

        /// <summary>Loads a scene now: what LoadScene does at the end of the frame.</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var old = new Scene(activeScene);
            if (mode == LoadSceneMode.Single)
                foreach (var h in LoadedScenes().ToList()) UnloadScene(h);
            activeScene = nextScene++;
            scenes[activeScene] = new SceneData { name = name };
            levelLoadTime = Time.time;
            SceneBuilders[name]();
            var scene = new Scene(activeScene);
            SceneManager.RaiseActiveChanged(old, scene);
            SceneManager.RaiseLoaded(scene, mode);
        }

        // ---- placeholders and assets ----
        public static bool IsPlaceholder(GameObject go) => go != null && go.placeholder;

        /// <summary>A blank scene object standing in for one the missing scene held.</summary>
        public static GameObject CreatePlaceholder(string name, Transform parent)
        {
            var go = new GameObject(name, false, true);
            if (parent != null)
            {
                RemoveRoot(go);
                go.transform.parentTr = parent;
                parent.children.Add(go.transform);
            }
            return HeldInactive(go);
        }

        /// <summary>A blank prefab (an asset: not in a scene, no lifecycle) standing in for missing art.</summary>
        public static GameObject CreatePlaceholderAsset(string name) => HeldInactive(new GameObject(name, true, true));

        static GameObject HeldInactive(GameObject go)
        {
            go.selfActive = PlaceholderHeldInactive == null || !PlaceholderHeldInactive(go);
            return go;
        }

        internal static UnityEngine.Object LoadAsset(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loadedAssets.TryGetValue(key, out var cached) && cached) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            UnityEngine.Object asset;
            // A missing asset yields a blank placeholder here, or a new instance for other
            // concrete Object types, where a Unity load of a path holding no asset gives null;
            // abstract and non-Object types still give null.
            if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) asset = CreatePlaceholderAsset(name);
            else if (typeof(Component).IsAssignableFrom(type)) asset = CreatePlaceholderAsset(name).GetComponent(type);
            else if (type.IsAbstract || !typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
            else { asset = (UnityEngine.Object)Activator.CreateInstance(type, true); asset.name = name; }
            loadedAssets[key] = asset;
            return asset;
        }

        /// <summary>Loads an asset placeholder of a type, named after the asset (for asset bundles).</summary>
        public static UnityEngine.Object LoadPlaceholderAsset(string name, Type type) => LoadAsset(name, type);

        internal static Transform FindChild(Transform t, string path, bool createInPlaceholders)
        {
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (next == null)
                {
                    if (!createInPlaceholders || !t.gameObject.placeholder) return null;
                    // Under a placeholder, a missing child on the path is built rather than
                    // reported; Unity's lookup of a child by path gives null when the path is not
                    // found.
                    next = CreatePlaceholder(part, t).transform;
                }
                t = next;
            }
            return t;
        }

        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var matches = SceneObjects().Where(g => Matches(g, parts, rooted)).ToList();
            if (matches.Count > 0) return matches.FirstOrDefault(g => g.activeInHierarchy);
            // When no object matches, the path is built from existing roots and new placeholders
            // instead of giving null as Unity's GameObject.Find does; the result is null only if
            // the end object is inactive, for example a placeholder held inactive.
            var root = scenes.Values.SelectMany(s => s.roots).FirstOrDefault(r => r.name == parts[0] && !r.destroyed)
                       ?? CreatePlaceholder(parts[0], null);
            for (int i = 1; i < parts.Length; i++)
            {
                var t = root.transform;
                root = (t.children.FirstOrDefault(c => c.name == parts[i]) ?? CreatePlaceholder(parts[i], t).transform).gameObject;
            }
            return root.activeInHierarchy ? root : null;
        }

        static bool Matches(GameObject g, string[] parts, bool rooted)
        {
            var t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.parent;
            }
            return !rooted || t == null;
        }

        // ---- components and lifecycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.SetTransform(new RectTransform());
                return go.transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && go.GetComponents(t).Length == 0 && !t.IsAbstract) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            InitSerializedFields(c);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (Live(go)) Activate(c);
            return c;
        }

        /// <summary>As Unity's serializer does, a serialized field of a serializable type is never null.</summary>
        static void InitSerializedFields(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface || typeof(Delegate).IsAssignableFrom(ft)) continue;
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || ft.IsSerializable && ft.IsClass && ft.Assembly != typeof(object).Assembly)
                        value = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
                    if (value != null) f.SetValue(target, value);
                }
        }

        internal static Component AddForPlaceholder(GameObject go, Type type)
        {
            if (type.IsInterface || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters) return null;
            if (PlaceholderLacks != null && PlaceholderLacks(type)) return null;
            var c = AddComponent(go, type);
            PlaceholderComponentAdded?.Invoke(c);
            return c;
        }

        static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enableCalled && Live(c.gameObject) && !c.destroyed)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
        }

        internal static void OnEnabledChanged(Behaviour b, bool value)
        {
            if (IsAsset(b.gameObject)) return;
            if (value) Activate(b);
            else if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
        }

        internal static List<(GameObject go, bool active)> ActiveStates(GameObject root) =>
            Subtree(root, true).Select(g => (g, Live(g))).ToList();

        internal static void ApplyActiveChanges(List<(GameObject go, bool active)> before)
        {
            foreach (var (g, was) in before)
            {
                bool now = Live(g);
                if (now == was) continue;
                foreach (var c in g.components.ToList())
                {
                    if (now) Activate(c);
                    else Deactivate(c);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        static void Call(Component c, string message, object arg = null, bool hasArg = false)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return;
            Invoke(c, m, arg, hasArg);
        }

        static void Invoke(Component c, MethodInfo m, object arg, bool hasArg)
        {
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
                var result = m.Invoke(c, args);
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e)
            {
                Log("Exception: ", e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Log("Exception: ", e);
            }
        }

        internal static void SendMessage(GameObject go, string method, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = false;
            if (go.activeInHierarchy)
                foreach (var c in go.components.ToList())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = FindMethod(c.GetType(), method);
                    if (m == null) continue;
                    found = true;
                    Invoke(c, m, value, hasValue);
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Log("Error: ", "SendMessage " + method + " has no receiver!");
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!Live(owner.gameObject))
            {
                Log("Error: ", "Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && !c.done && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            c.endOfFrame = false;
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Log("Exception: ", e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                if (y is WaitForEndOfFrame) { c.endOfFrame = true; c.readyFrame = Time.frameCount; }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount < c.readyFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.waitUntil;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.endOfFrame != endOfFrame) continue;
                if (!c.owner || !Live(c.owner.gameObject)) { c.done = true; continue; }
                if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add((owner, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!invokes.Remove(inv)) continue;
                if (!inv.owner) continue;
                if (inv.repeat > 0) invokes.Add((inv.owner, inv.method, inv.at + inv.repeat, inv.repeat));
                var m = FindMethod(inv.owner.GetType(), inv.method);
                if (m != null) Invoke(inv.owner, m, null, false);
                else Log("Error: ", "Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---- destroy and instantiate ----
        internal static void Destroy(UnityEngine.Object obj, float t)
        {
            if (obj) destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go, true).ToList();
                foreach (var g in all)
                    foreach (var c in g.components.ToList()) EndComponent(c);
                foreach (var g in all) g.destroyed = true;
                var t = go.transform;
                if (t.parentTr != null) t.parentTr.children.Remove(t);
                else RemoveRoot(go);
            }
            else if (obj is Transform) Log("Error: ", "Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                EndComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
            if (c.awoken && !IsAsset(c.gameObject)) Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
        }

        internal static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneShallow();
            var map = new Dictionary<object, object>();
            var clone = Clone(source, map);
            foreach (var copy in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) CopyFields(copy, map, 0);
            clone.name = source.name + "(Clone)";
            clone.asset = false;
            assets.Remove(clone);
            if (parent != null)
            {
                clone.transform.parentTr = parent;
                parent.children.Add(clone.transform);
                // Only the world position is kept for worldStays; Unity's instantiateInWorldSpace
                // keeps world rotation and scale as well.
                if (worldStays) clone.transform.position = source.transform.position;
            }
            else AddRoot(clone);
            if (at != null)
            {
                clone.transform.position = at.Item1;
                clone.transform.rotation = at.Item2;
            }
            foreach (var g in Subtree(clone, false).ToList())
                foreach (var c in g.components.ToList())
                    if (Live(g)) Activate(c);
            if (original is GameObject) return clone;
            return clone.components[source.components.IndexOf((Component)original)];
        }

        static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, true, source.placeholder, t);
            map[source] = go;
            map[source.transform] = t;
            t.CopyLocal(source.transform);
            go.selfActive = source.selfActive;
            go.tag = source.tag;
            go.layer = source.layer;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.CloneShallow();
                copy.go = go;
                copy.awoken = copy.started = copy.enableCalled = false;
                map[c] = copy;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (var child in source.transform.children)
            {
                var cc = Clone(child.gameObject, map);
                assets.Remove(cc);
                cc.transform.parentTr = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// What Unity's copy does beyond the shallow one: references into the copied hierarchy point at
        /// the copies, lists and serializable objects are the copy's own, and events keep no runtime listeners.
        /// </summary>
        static void CopyFields(object target, Dictionary<object, object> map, int depth)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsValueType) continue;
                    var v = f.GetValue(target);
                    if (v != null) f.SetValue(target, CopyValue(v, map, depth));
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case UnityEngine.Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEngine.Events.UnityEventBase e:
                    return Activator.CreateInstance(e.GetType());
                case Array a when depth < 3:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) if (arr.GetValue(i) != null) arr.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when depth < 3 && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(item == null ? null : CopyValue(item, map, depth + 1));
                    return copy;
            }
            var type = v.GetType();
            if (depth < 3 && type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && !(v is Delegate))
            {
                var copy = memberwiseClone.Invoke(v, null);
                CopyFields(copy, map, depth + 1);
                return copy;
            }
            return v;
        }

        // ---- the frame ----
        public static void Frame()
        {
            double now = Time.clock.Elapsed.TotalSeconds;
            // The first frame counts as 1/60 s, and later frames are capped at 0.25 s of real
            // time; Unity's default Time.maximumDeltaTime is about a third of a second.
            float dt = lastReal == 0 ? 1f / 60f : (float)Math.Min(now - lastReal, 0.25);
            lastReal = now;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (var b in behaviours.ToList())
                if (!b.started && !b.destroyed && b.enabled && b.awoken && Live(b.gameObject)) { b.started = true; Call(b, "Start"); }
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.enabled && Live(b.gameObject)) Call(b, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.enabled && Live(b.gameObject)) Call(b, "LateUpdate");
            try { AfterLateUpdate?.Invoke(); }
            catch (Exception e) { Log("Exception: ", e); }
            StepCoroutines(true);

            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingLoad is var p && p != null && (p.Value.op == null || p.Value.op.allowSceneActivation))
            {
                pendingLoad = null;
                LoadSceneNow(p.Value.name, p.Value.mode);
                p.Value.op?.SetDone();
            }
            Input.EndFrame();
        }

        /// <summary>Application.Quit: OnApplicationQuit on every behaviour, then the host stops.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            Out("[Quit]");
            QuitRequested = true;
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && b.awoken) Call(b, "OnApplicationQuit");
        }
    }
}
