// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the roots that are not
// DontDestroyOnLoad, raises sceneUnloaded and sceneLoaded, and builds the new scene's roots from the
// host's scene table (StandIn.Engine.SceneBuilders; the scene files are not here).
using System.Linq;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => Engine.SceneName(handle);
        public int buildIndex => Engine.BuildScenes.IndexOf(name);
        public bool isLoaded => Engine.SceneName(handle) != null;
        /// <summary>
        /// Built from the name in this stub; Unity returns the scene asset's real project path.
        /// </summary>
        public string path => "Assets/Scenes/" + name + ".unity";
        public bool IsValid() => handle != 0 && isLoaded;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => Engine.Roots(handle).ToArray();
        public void GetRootGameObjects(System.Collections.Generic.List<GameObject> roots) { roots.Clear(); roots.AddRange(Engine.Roots(handle)); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Engine.LoadedScenes().Count();
        public static int sceneCountInBuildSettings => Engine.BuildScenes.Count;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        /// <summary>
        /// Always returns true and never raises activeSceneChanged here; Unity returns false for a
        /// scene that is not loaded and raises the event on a change.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { Engine.activeScene = scene.handle; return true; }
        public static Scene GetSceneByName(string name) => new Scene(Engine.LoadedScenes().FirstOrDefault(h => Engine.SceneName(h) == name));
        public static Scene GetSceneAt(int index) => new Scene(Engine.LoadedScenes().ElementAt(index));
        public static Scene GetSceneByBuildIndex(int index) => GetSceneByName(Engine.BuildScenes[index]);

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(Engine.BuildScenes[index], LoadSceneMode.Single);
        public static void LoadScene(int index, LoadSceneMode mode) => LoadScene(Engine.BuildScenes[index], mode);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.QueueSceneLoad(name, mode, null);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(Engine.BuildScenes[index], LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => LoadSceneAsync(Engine.BuildScenes[index], mode);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.QueueSceneLoad(name, mode, op);
            return op;
        }
        /// <summary>
        /// The unload happens at once and the operation is already done, unlike Unity, where it
        /// runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.UnloadScene(GetSceneByName(name).handle);
            op.SetDone();
            return op;
        }

        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int index) =>
            index >= 0 && index < Engine.BuildScenes.Count ? "Assets/Scenes/" + Engine.BuildScenes[index] + ".unity" : "";
        public static int GetBuildIndexByScenePath(string path) =>
            Engine.BuildScenes.IndexOf(System.IO.Path.GetFileNameWithoutExtension(path));
    }
}
