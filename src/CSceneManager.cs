/*
 * Keeps one persistent Unity component that switches between the login, lobby and slot scenes,
 * hands out prefabs and shows loading overlays. Prefabs come first from inspector lists cached by
 * Init under "bundle_name" keys, and otherwise from asset bundles. Each public Replace* call sets
 * the shared ReplaceScene flag and starts a coroutine that readies bundles and then runs
 * SceneManager.LoadSceneAsync; OnSceneLoaded clears the flag again. OnSceneUnloaded unloads the
 * shared bundles, clears tweens and frees unused assets. Unlocking a slot first asks the server
 * for entry, then downloads the slot bundle and hands off to ReplaceLoadingSlotScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using AssetBundles;
using Facebook.Unity;
using SytaTo.Slot;

namespace SytaTo {
    
    /// <summary>
    /// Prefab lists and loading prefabs are set in the inspector; Init null-checks each list, so a
    /// list left unset is simply skipped.
    /// </summary>
    public class CSceneManager : MonoBehaviour {

        const string LOG_TAG = "SceneManager";

        //----------------------------------------------------------------------
        // singleton
        //----------------------------------------------------------------------
        public static CSceneManager _instance = null;
        /// <summary>
        /// Resolves the singleton lazily: the cached field first, then any CSceneManager already in
        /// a loaded scene, then a new "_CSceneManager_" object. Init runs only on the access that
        /// fills _instance, so it runs again only if _instance later compares equal to null.
        /// </summary>
        public static CSceneManager Instance {
            get {
                if (null != _instance)
                    return _instance;

                _instance = FindObjectOfType(typeof(CSceneManager)) as CSceneManager;
                if (null == _instance) {
                    GameObject newObj = new GameObject("_CSceneManager_");
                    _instance = newObj.AddComponent(typeof(CSceneManager)) as CSceneManager;
                }

                _instance.Init();
                return _instance;
            }
        }

        /// <summary>
        /// Read from the active scene on every call, so during an additive load it names whichever
        /// scene is active, not the one last requested.
        /// </summary>
        public string SceneName {
            get {
                return SceneManager.GetActiveScene().name;
            }
        }

        private string _prevSceneName = string.Empty;
        /// <summary>
        /// Set by OnSceneUnloaded to the name of the scene just unloaded; empty until the first
        /// unload.
        /// </summary>
        public string PrevSceneName {
            get {
                return _prevSceneName;
            }
        }


        //----------------------------------------------------------------------
        // prefab properties
        //----------------------------------------------------------------------
        public GameObject _loadingPrefab = null;
        /// <summary>
        /// Used by CreateLoadingSlotLayer; while it is null, every slot-overlay call is a no-op.
        /// </summary>
        public GameObject _loadingSlotPrefab = null;

        /// <summary>
        /// Each list is copied into prefabCache by Init under bundle name, "_" and prefab name; a
        /// prefab "Popup" in _slotpop is stored as "slotpop_Popup", so
        /// GetPrefabFromCache("slotpop", "Popup") finds it without loading a bundle.
        /// </summary>
        public List<GameObject> _slotbottom = null;
        public List<GameObject> _slotpop = null;
        public List<GameObject> _sloteffect = null;
        public List<GameObject> _topframe = null;
        public List<GameObject> _newevent = null;
        public List<GameObject> _dailyspin = null;
        public List<GameObject> _dailystamp = null;
        public List<GameObject> _commonpop = null;
        public List<GameObject> _inbox = null;
        public List<GameObject> _shop = null;
        public List<GameObject> _slotbillboard = null;
        public List<GameObject> _lobby = null;
        public List<GameObject> _saleevent = null;

        /// <summary>
        /// Only each object's name is used, passed to Resources.LoadAll&lt;Sprite&gt; as a path, so
        /// the name must match a Resources path.
        /// </summary>
        public List<UnityEngine.Object> _slotbillboardatlas = null;

        [Header("[BINGO]")]
        public PhysicsMaterial2D _matBingoBallStart = null;
        public PhysicsMaterial2D _matBingoBallEnd = null;

        /// <summary>
        /// Filled once in Init with Dictionary.Add, which throws ArgumentException when two prefabs
        /// in one list share a name and so a key.
        /// </summary>
        private Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

        /// <summary>
        /// Keyed by sprite name; when several atlases contain the same sprite name, the first one
        /// loaded is kept and later ones are skipped.
        /// </summary>
        private Dictionary<string, Sprite> _atlasImage = new Dictionary<string, Sprite>();

        public Dictionary<string, Sprite> AtlasImage {
            get { return _atlasImage; }
        }

        //----------------------------------------------------------------------
        // InGame scene properties
        //----------------------------------------------------------------------
        public class BuildInScene {
            /// <summary>
            /// Taken from a build-settings path: "Assets/Scenes/Slot01.unity" gives sceneName
            /// "Slot01" and assetBundle "slot01", the lowercase form.
            /// </summary>
            public string sceneName;    // scene name
            public string assetBundle;  // assetbundle name in Lobby scene
        }

        /// <summary>
        /// Holds every build scene except index 0, Login, Login_Mobile and Lobby;
        /// ReplaceLoadingSlotScene and IsDownloadedScene compare bundle names against it to tell
        /// whether a slot ships inside the build.
        /// </summary>
        private List<BuildInScene> _slots = new List<BuildInScene>();
        public List<BuildInScene> BuildInSlotScene {
            get {
                return _slots;
            }
        }

        //----------------------------------------------------------------------
        // LoadingScene properties
        //----------------------------------------------------------------------
        private CLobbyScene _lobbyScene = null;
        /// <summary>
        /// Both overlay instances are created on first use and then reused, so each layer exists at
        /// most once while this object lives.
        /// </summary>
        private GameObject _loadingInstance = null;
        private CLoadingScene _loadingLayer = null;       
        private GameObject _loadingSlotInstance = null;
        private CLoadingScene _loadingSlotLayer = null;       
        private GameObject _statView = null;
        private GameObject _debugView = null;

        public CLoadingScene LoadingLayer {
            get {
                return _loadingLayer;
            }
        }

        public CLoadingScene LoadingSlotLayer {
            get {
                return _loadingSlotLayer;
            }
        }

        //----------------------------------------------------------------------
        // Loading scene progress
        //----------------------------------------------------------------------

        AsyncOperation _requestScene = null;
        /// <summary>
        /// Non-null only while a LoadNewScene coroutine is waiting on the scene operation; reset to
        /// null after the callback runs.
        /// </summary>
        public AsyncOperation RequestScene {
            get {
                return _requestScene;
            }
        }

        public CLobbyScene LobbyScene {
            get {
                return _lobbyScene;
            }
            set {
                _lobbyScene = value;
            }
        }

        /// <summary>
        /// Set while a LoadNewScene coroutine runs; a new load that finds it set waits one frame
        /// and then goes on.
        /// </summary>
        bool _loadingScene = false;
        /// <summary>
        /// Entry guard for scene changes: set by ReplaceLobbyScene, ReplaceUnlockSlotScene and
        /// ReplaceLoadingSlotScene, cleared by OnSceneLoaded, by a failed bundle load and by
        /// errEnterCallBack.
        /// </summary>
        bool _replaceScene = false;

        /// <summary>
        /// Set when the server allows an unlock-slot entry; cleared on the next scene unload, but
        /// only when CGameManager.Place is above zero.
        /// </summary>
        bool _unlockSlotLoad = false;

        /// <summary>
        /// The slot, bundle and callback are kept here across the asynchronous server call, because
        /// the server callbacks only receive the reply.
        /// </summary>
        string _unlockSlot = null;
        string _unlockAssetBundle = null;
        Action<bool> _unlockCbLoaded = null;

        public bool ReplaceScene {
            get {
                return _replaceScene;
            }
            set {
                _replaceScene = value;
            }
        }

        public bool IsUnlockSlotLoad {
            get { return _unlockSlotLoad; }
        }

        /// <summary>
        /// Stored by ReplaceLobbyScene and exposed only through UseLoadingScene.
        /// </summary>
        bool _useLoadingScene = false;

        //----------------------------------------------------------------------
        // Init
        //----------------------------------------------------------------------
        private void Init() {
            // Keeps this object alive across scene loads, so its coroutines and scene event
            // handlers outlive the scene that started them.
            DontDestroyOnLoad(this);

            // The scene events are static, so each Init call adds one more subscription for each
            // handler.
            SceneManager.activeSceneChanged += OnActiveSceneChanged;
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            // One key variable is reused for every list; each key comes from GetAssetCacheKey.
            string cacheKey = string.Empty;
            if (null != _commonpop)
            {
                for (int i = 0; i < _commonpop.Count; ++i)
                {
                    if (_commonpop[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("commonpop", _commonpop[i].name);
                        prefabCache.Add(cacheKey, _commonpop[i]);
                    }
                }
            }

            if (null != _slotbottom)
            {
                for (int i = 0; i < _slotbottom.Count; ++i)
                {
                    if (_slotbottom[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("slotbottom", _slotbottom[i].name);
                        prefabCache.Add(cacheKey, _slotbottom[i]);
                    }
                }
            }

            if (null != _slotpop)
            {
                for (int i = 0; i < _slotpop.Count; ++i)
                {
                    if (_slotpop[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("slotpop", _slotpop[i].name);
                        prefabCache.Add(cacheKey, _slotpop[i]);
                    }
                }
            }

            if (null != _sloteffect)
            {
                for (int i = 0; i < _sloteffect.Count; ++i)
                {
                    if (_sloteffect[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("sloteffect", _sloteffect[i].name);
                        prefabCache.Add(cacheKey, _sloteffect[i]);
                    }
                }
            }

            if (null != _slotbillboard)
            {
                for (int i = 0; i < _slotbillboard.Count; ++i)
                {
                    if (_slotbillboard[i] != null)
                    {
                        // Billboard prefabs are keyed under "billboard-ani" rather than the list's
                        // own name, so lookups must use that bundle name.
                        cacheKey = GetAssetCacheKey("billboard-ani", _slotbillboard[i].name);
                        prefabCache.Add(cacheKey, _slotbillboard[i]);
                    }
                }
            }

            if (null != _topframe)
            {
                for (int i = 0; i < _topframe.Count; ++i)
                {
                    if (_topframe[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("topframe", _topframe[i].name);
                        prefabCache.Add(cacheKey, _topframe[i]);
                    }
                }
            }

            if (null != _newevent)
            {
                for (int i = 0; i < _newevent.Count; ++i)
                {
                    if (_newevent[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("newevent", _newevent[i].name);
                        prefabCache.Add(cacheKey, _newevent[i]);
                    }
                }
            }

            if (null != _dailyspin)
            {
                for (int i = 0; i < _dailyspin.Count; ++i)
                {
                    if (_dailyspin[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("dailyspin", _dailyspin[i].name);
                        prefabCache.Add(cacheKey, _dailyspin[i]);
                    }
                }
            }

            if (null != _dailystamp)
            {
                for (int i = 0; i < _dailystamp.Count; ++i)
                {
                    if (_dailystamp[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("dailystamp", _dailystamp[i].name);
                        prefabCache.Add(cacheKey, _dailystamp[i]);
                    }
                }
            }

            if (null != _inbox)
            {
                for (int i = 0; i < _inbox.Count; ++i)
                {
                    if (_inbox[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("inbox", _inbox[i].name);
                        prefabCache.Add(cacheKey, _inbox[i]);
                    }
                }
            }

            if (null != _shop)
            {
                for (int i = 0; i < _shop.Count; ++i)
                {
                    if (_shop[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("shop", _shop[i].name);
                        prefabCache.Add(cacheKey, _shop[i]);
                    }
                }
            }

            if (null != _lobby)
            {
                for (int i = 0; i < _lobby.Count; ++i)
                {
                    if (_lobby[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("lobby", _lobby[i].name);
                        prefabCache.Add(cacheKey, _lobby[i]);
                    }
                }
            }

            if (null != _saleevent)
            {
                for (int i = 0; i < _saleevent.Count; ++i)
                {
                    if (_saleevent[i] != null)
                    {
                        cacheKey = GetAssetCacheKey("saleevent", _saleevent[i].name);
                        prefabCache.Add(cacheKey, _saleevent[i]);
                    }
                }
            }

            // Starts at build index 1, so the scene at index 0 never becomes a slot entry.
            for (int i = 1; i < SceneManager.sceneCountInBuildSettings; ++i) {
                string path = UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i);
                int start = path.LastIndexOf("/");
                // Keeps the file name without folder or extension: for
                // "Assets/Scenes/Lobby.unity", start is the index of the last '/' and the length
                // runs to just before the last '.', giving "Lobby".
                string name = path.Substring(start + 1, path.LastIndexOf(".") - start - 1);
                string lowname = name.ToLower();
                // Login, Login_Mobile and Lobby are left out; every other scene at index 1 or
                // above is treated as a built-in slot.
                if (name != "Login" && name != "Login_Mobile" && name != "Lobby") {
                    BuildInScene slot = new BuildInScene();
                    slot.sceneName = name;
                    slot.assetBundle = lowname;
                    _slots.Add(slot);
                }
            }

            if (null != _slotbillboardatlas)
            {
                for (int i = 0; i < _slotbillboardatlas.Count; ++i)
                {
                    // When no sprite is found at that path the result is empty, so the inner loop
                    // adds nothing.
                    Sprite[] spt = Resources.LoadAll<Sprite>(_slotbillboardatlas[i].name);
                    if (null != spt)
                    {
                        for (int j = 0; j < spt.Length; ++j)
                        {
                            if (!_atlasImage.ContainsKey(spt[j].name))
                            {
                                _atlasImage.Add(spt[j].name, spt[j]);                         
                            }
                        }
                    }
                }
            }
        }

        private void OnSceneUnloaded(Scene scene) {

            // Recorded before any cleanup, so PrevSceneName names the scene being removed.
            _prevSceneName = scene.name;

            // close unused assetbundles
            int place = CGameManager.Instance.Place;
            // The unlock-slot flag is cleared only when CGameManager.Place is above zero;
            // otherwise it carries over into the next scene.
            if (place > 0 && _unlockSlotLoad)
            {
                _unlockSlotLoad = false;
            }

            // These ten shared bundles are unloaded on every scene unload; "lobby", "saleevent"
            // and "billboard-ani" are not, and later Load calls bring unloaded bundles back when
            // needed.
            AssetBundleManager.Instance.Unload("topframe");
            AssetBundleManager.Instance.Unload("shop");
            AssetBundleManager.Instance.Unload("commonpop");
            AssetBundleManager.Instance.Unload("inbox");
            AssetBundleManager.Instance.Unload("dailyspin");
            AssetBundleManager.Instance.Unload("dailystamp");
            AssetBundleManager.Instance.Unload("newevent");
            AssetBundleManager.Instance.Unload("slotpop");
            AssetBundleManager.Instance.Unload("slotbottom");
            AssetBundleManager.Instance.Unload("sloteffect");

            // The unloaded scene's own bundle is found through its scene name; nothing happens
            // when the manager has no meta for it.
            if (!string.IsNullOrEmpty(scene.name)) {
                AssetBundleMeta meta = AssetBundleManager.Instance.GetMetaFromSceneName(scene.name);
                if (null != meta) {
                    meta.Unload();
                }
            }
            
            // Resets the asset bundle manager's three callbacks to null, so no callback set during
            // the old scene runs afterwards.
            AssetBundleManager.Instance.SetCallback(null,null,null);            

            // clear tween
            DOTween.Clear();

            
            // Started on this persistent object, so the asset sweep continues after the scene is
            // gone.
            StartCoroutine(UnloadUnusedAssets());
        }

        /// <summary>
        /// Waits for Resources.UnloadUnusedAssets to finish; nothing in this class waits on this
        /// coroutine.
        /// </summary>
        private IEnumerator UnloadUnusedAssets() {

            AsyncOperation req = Resources.UnloadUnusedAssets();
            if (null == req)
                yield break;

            while (!req.isDone) {
                yield return null;
            }
        }

        /// <summary>
        /// Runs for every loaded scene, including additive ones, and opens the ReplaceScene guard
        /// again.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            ReplaceScene = false;
        }

        private void OnActiveSceneChanged(Scene prevScene, Scene activeScene) {
        }

        //-----------------------------------------------------------------------------
        // common for prefab method
        //-----------------------------------------------------------------------------
        public void CreateLoadingLayer(LoadingSceneType type) {
            // The instance is built once; LoadingType is set only then, so later calls with
            // another type keep the first one.
            if (null != _loadingPrefab) {
                if (null == _loadingInstance) {
                    _loadingInstance = Instantiate<GameObject>(_loadingPrefab);
                    _loadingLayer = _loadingInstance.GetComponent<CLoadingScene>();
                    _loadingLayer.LoadingType = type;
                    _loadingInstance.name = "Common_LoadingLayer";
                }

                // While a game kind is selected the layer sits under the SysUI of CTopScene;
                // otherwise it is moved to the scene root.
                if (CGameManager.Instance.GameKind > -1) {
                    _loadingLayer.transform.SetParent(CTopScene.Instance.SysUI.transform);                    
                }
                else {
                    _loadingLayer.transform.SetParent(null);
                }

                // Placing it first among its siblings makes it draw behind them; position and
                // scale are then reset because SetParent keeps world values by default.
                _loadingLayer.transform.SetAsFirstSibling();
                _loadingLayer.transform.localPosition = new Vector3(0, 0, 0);
                _loadingLayer.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// Init(null) runs on every call, whether the layer is shown or hidden.
        /// </summary>
        public void ShowLoadingLayer(bool active = true) {
            if (null != _loadingLayer) {
                _loadingLayer.Init(null);
                if (active) {
                    _loadingLayer.gameObject.SetActive(true);
                }
                else {
                    _loadingLayer.gameObject.SetActive(false);
                }
            }
        }

        public void ShowLoadingProgress(float progress) {
            if (null != _loadingLayer) {
                _loadingLayer.SetProgressBar(progress);
            }
        }

        /// <summary>
        /// The slot overlay is always of type EnterSlotFromLobby and always parented under the
        /// SysUI of CTopScene, so that object must exist before this call.
        /// </summary>
        public void CreateLoadingSlotLayer() {
            if (null != _loadingSlotPrefab) {
                if (null == _loadingSlotInstance) {
                    _loadingSlotInstance = Instantiate<GameObject>(_loadingSlotPrefab);
                    _loadingSlotLayer = _loadingSlotInstance.GetComponent<CLoadingScene>();
                    _loadingSlotLayer.LoadingType = LoadingSceneType.EnterSlotFromLobby;
                    _loadingSlotInstance.name = "Slot_LoadingLayer";
                }

                _loadingSlotLayer.transform.SetParent(CTopScene.Instance.SysUI.transform);
                _loadingSlotLayer.transform.localPosition = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Activation comes before Init, so Init runs on an active object when showing; hiding also
        /// sets scale to zero as well as deactivating.
        /// </summary>
        public void ShowLoadingSlotLayer(bool active = true, SlotData slot = null) {
            if (null != _loadingSlotLayer) {
                _loadingSlotLayer.gameObject.SetActive(active);
                _loadingSlotLayer.Init(slot);
                if (active) {                    
                    _loadingSlotLayer.gameObject.transform.localScale = new Vector3(1, 1, 1);
                }
                else {
                    _loadingSlotLayer.gameObject.transform.localScale = new Vector3(0, 0, 0);
                }
            }
        }

        public void ShowLoadingSlotProgress(float progress) {
            if (null != _loadingSlotLayer) {
                _loadingSlotLayer.SetProgressBar(progress);
            }
        }

        // API for resources

        string GetAssetCacheKey(string assetBundleName, string assetName)
        {
            // Joins the parts with "_" only when a bundle name is given: ("shop", "Btn") gives
            // "shop_Btn", ("", "Btn") gives "Btn" and ("shop", "") gives "shop_".
            string cacheKey = string.Empty;
            if (!string.IsNullOrEmpty(assetBundleName))
            {
                cacheKey += assetBundleName;
                cacheKey += "_";
            }
            if (!string.IsNullOrEmpty(assetName))
            {
                cacheKey += assetName;
            }
            return cacheKey;
        }

        /// <summary>
        /// Returns null on a miss, since TryGetValue leaves the out value at its default.
        /// </summary>
        public GameObject GetPrefabFromCache(string bundleName, string prefabName)
        {
            GameObject asset = null;
            string cacheKey = GetAssetCacheKey(bundleName, prefabName);
            prefabCache.TryGetValue(cacheKey, out asset);
            return asset;
        }

        /// <summary>
        /// Same lookup as LoadAssetPrefab but returns the prefab asset itself without instantiating
        /// it; prefabs found in a bundle are not added to prefabCache, so each call asks the bundle
        /// manager again.
        /// </summary>
        public GameObject PreLoadAssetPrefab(string assetBundleName, string prefabName)
        {
            GameObject asset = null;

            asset = GetPrefabFromCache(assetBundleName, prefabName);
            if (asset == null)
            {
                AssetBundleMeta assetBundle = AssetBundleManager.Instance.Load(assetBundleName);
                if (null != assetBundle)
                {
                    asset = assetBundle.GetAsset(prefabName);
                }
            }

            if (asset == null)
            {
                return null;
            }

            return asset;
        }

        /// <summary>
        /// Looks in the inspector cache first, then in the named bundle; returns null when neither
        /// has the prefab, otherwise a new instance owned by the caller.
        /// </summary>
        public GameObject LoadAssetPrefab(string assetBundleName, string prefabName) {
            GameObject asset = null;

            asset = GetPrefabFromCache(assetBundleName, prefabName);
            if (asset == null) {
                AssetBundleMeta assetBundle = AssetBundleManager.Instance.Load(assetBundleName);
                if(null != assetBundle) {
                    asset = assetBundle.GetAsset(prefabName);
                }
            }

            if (asset == null) {
                return null;
            }

            return Instantiate<GameObject>(asset);
        }

        

        /// <summary>
        /// Reading Renderer.materials yields per-renderer material instances, so the shader swap
        /// touches only this object's renderers, inactive children included.
        /// </summary>
        public void ReAssignShader(GameObject obj)
        {
            Renderer[] renders = obj.transform.GetComponentsInChildren<Renderer>(true);
            foreach (var render in renders)
            {
                if (render.materials != null)
                {
                    foreach (var mat in render.materials)
                    {
                        var shader = mat.shader;
                        // The shader found by name is assigned back to the material.
                        shader = Shader.Find(shader.name);
                        // Shader.Find returns null when no shader of that name is available, and
                        // the material then keeps the shader it had.
                        if (null != shader) {
                            mat.shader = shader;
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// Position and scale are reset after parenting whatever stayWorldPos says, so the result
        /// sits at the parent's origin at unit scale; with no parent it lands at the world origin.
        /// </summary>
        public GameObject CreatePrefab(GameObject parent, string assetbundleName, string prefabName, bool stayWorldPos = true) {
            GameObject prefab = LoadAssetPrefab(assetbundleName, prefabName);
            if (null == prefab) {
                return null;
            }

            if (null != parent) {
                prefab.transform.SetParent(parent.transform, stayWorldPos);
            }
            prefab.transform.localScale = new Vector3(1, 1, 1);
            prefab.transform.localPosition = new Vector3(0, 0, 0);

            return prefab;
        }

        // Game Scene Transitions

        // Load new scene. (CG, SlotScene : assetbundle integration)
        IEnumerator LoadNewScene(string sceneName, string assetBundle, Action<bool> callback) {
            // With no bundle name, the scene is loaded synchronously by name and the callback is
            // told true at once.
            if (null == assetBundle || assetBundle == string.Empty) {
                SceneManager.LoadScene(sceneName);
                if (null != callback) {
                    callback(true);
                }
                yield return null;
            }

            // A load already in progress delays this one by a single frame only.
            if (_loadingScene) {
                yield return null;
            }

            _loadingScene = true;
            float totalTime = 0;

            float loadTime = Time.realtimeSinceStartup;

            // assetbundle

            AssetBundleMeta asset = AssetBundleManager.Instance.Load(assetBundle);
            // A bundle that cannot be started, or that ends in the error state, clears both flags
            // and stops without calling the callback.
            if (null == asset) {
                _loadingScene = false;
                ReplaceScene = false;
                yield break;
            }

            // Polls the bundle once per frame until it reports loaded.
            while (!asset.IsLoaded()) {
                yield return null;
            }

            float elapsedTime = Time.realtimeSinceStartup - loadTime;
            totalTime += elapsedTime;
            
            if (asset.GetState() == DownloadState.ERROR) {
                _loadingScene = false;
                ReplaceScene = false;
                yield break;
            }

            // scene

            loadTime = Time.realtimeSinceStartup;

            // Unity returns no operation when it cannot load the scene, and the coroutine stops
            // here.
            _requestScene = SceneManager.LoadSceneAsync(sceneName);
            if (null == _requestScene) {
                yield break;
            }

            long frameCount = 0;

            // The slot overlay is shown only when the current game kind maps to slot data and the
            // target is not Lobby.
            SlotData slotData = CGameManager.Instance.GetSlotInfo(CGameManager.Instance.GameKind);
            if(null != slotData && sceneName != "Lobby")
            {
                CreateLoadingSlotLayer();
                ShowLoadingSlotLayer(true, slotData);
            }

            while (!_requestScene.isDone) {

                if(null != slotData && sceneName != "Lobby")
                {
                    // The bar is held at 0.99 on each frame until Unity reports the scene done.
                    ShowLoadingSlotProgress(0.99f);
                }

                frameCount++;
                yield return null;
            }

            // The callback runs once the scene operation is done, before the flags are cleared.
            if (null != callback) {
                callback(true);
            }

            _loadingScene = false;
            _requestScene = null;

            loadTime = Time.realtimeSinceStartup - loadTime;
            totalTime += loadTime;
        }

        // Load based built-in scene (Loading, Login, Lobby)
        IEnumerator LoadNewScene(string sceneName, Action<bool> cbLoaded) {

            // For built-in scenes: no bundle step, and the same one-frame wait if another load is
            // running.
            if (_loadingScene) {
                yield return null;
            }

            _loadingScene = true;
            float startTime = Time.realtimeSinceStartup;

            _requestScene = SceneManager.LoadSceneAsync(sceneName);
            if (null == _requestScene) {
                yield break;
            }

            long frameCount = 0;

            SlotData slotData = CGameManager.Instance.GetSlotInfo(CGameManager.Instance.GameKind);
            if (null != slotData && sceneName != "Lobby") {
                CreateLoadingSlotLayer();
                ShowLoadingSlotLayer(true, slotData);                
            }

            while (!_requestScene.isDone) {

                if (null != slotData && sceneName != "Lobby") {
                    ShowLoadingSlotProgress(0.99f);
                }

                frameCount++;
                // Yielding a bool waits one frame, as yield return null does.
                yield return _requestScene.isDone;
            }

            if (null != cbLoaded) {
                cbLoaded(true);
            }

            _loadingScene = false;
            _requestScene = null;

            float elapsedTime = Time.realtimeSinceStartup - startTime;
        }

        /// <summary>
        /// Waits a frame, then loads "Lobby" through the built-in overload, so Lobby must be in the
        /// build settings.
        /// </summary>
        IEnumerator LoadLobbyPrefabsNoLoadingScene(Action<bool> cbLoaded = null) {

            // when Login -> Lobby replace scene, jumping black screeen
            yield return null;
            StartCoroutine(LoadNewScene("Lobby", cbLoaded));
        }

        public bool UseLoadingScene {
            get {
                return _useLoadingScene;
            }
        }

        // changing scene : Login -> Lobby, ... , Slot -> Lobby
        public void ReplaceLobbyScene(Action<bool> cbLoaded = null, bool useLoadingScene = true) {
            // A call made while another replace is pending returns here, and its callback is never
            // called.
            if(ReplaceScene) {
                return;
            }

            ReplaceScene = true;

            _useLoadingScene = useLoadingScene;

            StartCoroutine(LoadLobbyPrefabsNoLoadingScene(cbLoaded));
        }

        /// <summary>
        /// Unlike the other Replace methods, this one neither checks nor sets ReplaceScene.
        /// </summary>
        public void ReplaceLoginScene(Action<bool> cbLoaded = null) {
            StartCoroutine(LoadNewScene("Login_Mobile", cbLoaded));
        }

        /// <summary>
        /// Arguments go into fields because okEnterCallback receives only the server reply.
        /// </summary>
        public void ReplaceUnlockSlotScene(string slot, string assetBunndle, Action<bool> cbLoaded = null) {
            if(ReplaceScene) {
                return;
            }
            ReplaceScene = true;

            _unlockSlot = slot;
            _unlockAssetBundle = assetBunndle;
            _unlockCbLoaded = cbLoaded;

            CTopScene.Instance.ShowWaitSpinner(true);

            // Asks the server for entry before anything is downloaded. Entry is never attempted on
            // error, and ReplaceScene is then cleared.
            CSlotProtocol.SlotEnter(-1).Call(okEnterCallback, errEnterCallBack, false);
        }

        /// <summary>
        /// Stores the pay lines from the reply, records the slot as the last one played and shows
        /// the slot overlay before the downloads start.
        /// </summary>
        private void okEnterCallback(LitJson.JsonData obj) {
            CTopScene.Instance.ShowWaitSpinner(false);

            PayLines payLines = LitJson.JsonMapper.ToObject<PayLines>(obj.ToJson());
            CGameManager.Instance.Paylines = payLines;

            SlotData slot = CGameManager.Instance.GetSlotInfo(_unlockSlot);
            Settings.Instance.SetLastSlotGameTime(slot.scene);
            Settings.Instance.SetLastSlotKind(slot.kind);

            _unlockSlotLoad = true;

            // loading slot spinner
            CreateLoadingSlotLayer();
            ShowLoadingSlotLayer(true, slot);

            StartCoroutine(LoadDownloadUnlockSlotScene(_unlockSlot, _unlockAssetBundle, _unlockCbLoaded));            
        }

        /// <summary>
        /// Loads the six shared bundles one by one, then downloads the slot bundle while showing
        /// its progress, then hands the scene load to ReplaceLoadingSlotScene.
        /// </summary>
        IEnumerator LoadDownloadUnlockSlotScene(string slot, string assetBundle, Action<bool> cbLoaded = null) {

            string[] param = { 
                "topframe", 
                "shop", 
                "commonpop", 
                "slotpop", "slotbottom", "sloteffect"
            };

            // Stays at zero, so the bar shows no movement while the shared bundles load.
            float progress = 0f;
            int total = param.Length;

            int i = 0;
            while (i < param.Length) {
                AssetBundleMeta meta = AssetBundleManager.Instance.Load(param[i]);
                // A bundle the manager cannot start returns null and is skipped; otherwise this
                // polls once per frame until it is loaded.
                while (null != meta) {
                    if (meta.IsLoaded()) {
                        break;
                    }

                    ShowLoadingSlotProgress(progress);
                    yield return null;
                }
                ++i;
            }

            
            AssetBundleMeta slotScene = AssetBundleManager.Instance.Download(assetBundle, true, false);
            // Polls every 0.1 seconds and shows the download's own progress until the bundle
            // reports downloaded.
            while(null != slotScene) {
                if (slotScene.IsDownloaded()) {
                    break;
                }

                ShowLoadingSlotProgress(slotScene.progress);
                yield return new WaitForSeconds(0.1f);
            }
            
            // for tick down speed
            CTopScene.Instance.ShowWaitSpinner(true);
            ShowLoadingSlotProgress(0.99f);
            // Holds the bar at 0.99 for 0.2 seconds, with the spinner showing, before the scene
            // load starts.
            yield return new WaitForSeconds(0.2f);

            // Must be cleared first, because ReplaceLoadingSlotScene returns at once while
            // ReplaceScene is set and the handoff would then be lost.
            ReplaceScene = false;
            SlotData slotData = CGameManager.Instance.GetSlotInfoFromAssetBundle(assetBundle);
            // The slot data's image field is passed as the scene name; the completion callback
            // given here only hides the spinner.
            ReplaceLoadingSlotScene(slotData.image, slotData.assetBundle, (bool b) => {
                CTopScene.Instance.ShowWaitSpinner(false);
            });
        }

        /// <summary>
        /// Clears the guard so later scene requests are not blocked, and passes the error text to
        /// CProtocolManager.
        /// </summary>
        private void errEnterCallBack(string obj) {
            CTopScene.Instance.ShowWaitSpinner(false);
            ReplaceScene = false;
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }        

        /// <summary>
        /// Loads the same six shared bundles as the unlock path, without progress display, then
        /// loads the slot scene through its bundle.
        /// </summary>
        IEnumerator LoadDownloadedSlotScene(string slot, string assetBunndle, Action<bool> cbLoaded = null) {

            string[] param = { 
                "topframe", 
                "shop", 
                "commonpop", 
                "slotpop", "slotbottom", "sloteffect"
            };

            int i = 0;
            while (i < param.Length) {
                AssetBundleMeta meta = AssetBundleManager.Instance.Load(param[i]);
                while (null != meta) {
                    if (meta.IsLoaded()) {
                        break;
                    }

                    yield return null;
                }
                ++i;
            }

            StartCoroutine(LoadNewScene(slot, assetBunndle, cbLoaded));
        }

        // changing between two slots, includes 'same game'
        public void ReplaceLoadingSlotScene(string slot, string assetBundle, Action<bool> cbLoaded = null) {

            // Returns silently while another replace is pending, so the callback is not called.
            if (ReplaceScene) {
                return;
            }

            ReplaceScene = true;

            // A bundle name that matches a build scene loads that scene directly by its build name
            // and ignores slot; e.g. "slot01" matches ("Slot01", "slot01") and loads "Slot01". Any
            // other name goes through the bundle path.
            bool locked = false;
            for (int i = 0; i < _slots.Count; ++i) {
                if (_slots[i].assetBundle == assetBundle) {
                    locked = true;
                    StartCoroutine(LoadNewScene(_slots[i].sceneName, cbLoaded));
                    break;
                }
            }

            if (!locked) {
                StartCoroutine(LoadDownloadedSlotScene(slot, assetBundle, cbLoaded));
            }
        }

        public bool IsDownloadedScene(string assetBundle) {

            // Null or empty names are false; build scenes are true; any other name depends on the
            // meta's download state, and an unknown bundle is false.
            if (null == assetBundle || assetBundle.Length <= 0) {
                return false;
            }

            for(int i=0; i<_slots.Count; ++i) {
                if(_slots[i].assetBundle == assetBundle) {
                    return true;
                }
            }

            AssetBundleMeta meta = AssetBundleManager.Instance.GetMeta(assetBundle);
            if (null != meta) {
                return meta.IsDownloaded();
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the "StatView" prefab from Resources each time. Login and Loading attach it to
        /// "Canvas" and Lobby to "LobbyMain", at (530, -290); in other scenes it goes under the
        /// debug view at (100, 200) if one exists, and it is destroyed when no parent is found.
        /// </summary>
        private void MakeStatView() {
            string name = SceneName;

            if (null != _statView) {
                GameObject.DestroyImmediate(_statView);
            }

            _statView = Instantiate(Resources.Load("StatView", typeof(GameObject))) as GameObject;
            GameObject parent = null;
            if (name == "Login") {
                parent = GameObject.Find("Canvas");
            }
            else if (name == "Lobby") {
                parent = GameObject.Find("LobbyMain");
            }
            else if (name == "Loading") {
                parent = GameObject.Find("Canvas");
            }
            else if (null != _debugView) {
                _statView.transform.parent = _debugView.transform;
                _statView.transform.localPosition = new Vector3(100, 200, 0);
                _statView.transform.localScale = new Vector3(1, 1, 1);
                return;
            }

            if (null == parent) {
                GameObject.DestroyImmediate(_statView);
                return;
            }

            // Setting transform.parent keeps world position, which is why the local position is
            // set again afterwards.
            _statView.transform.parent = parent.transform;
            _statView.transform.localPosition = new Vector3(530, -290, 0);
            _statView.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Any earlier debug view is destroyed first, so none remains in Loading, Login or Lobby.
        /// In other scenes a "Cheet" prefab with SlotDebug is created and placed under the root
        /// object named "Camera", or left at the root when there is none.
        /// </summary>
        private void MakeDebugView() {
            string name = SceneName;

            if (null != _debugView) {
                GameObject.DestroyImmediate(_debugView);
            }

            if (name != "Loading" && name != "Login" && name != "Lobby") {
                _debugView = Instantiate(Resources.Load("Cheet", typeof(GameObject))) as GameObject;
                _debugView.AddComponent<SlotDebug>();

                Scene sc = SceneManager.GetActiveScene();
                List<GameObject> rootObjects = new List<GameObject>();
                sc.GetRootGameObjects(rootObjects);

                for (int i = 0; i < rootObjects.Count; ++i) {
                    GameObject obj = rootObjects[i];
                    if (null != obj && obj.name == "Camera") {
                        _debugView.transform.parent = obj.transform;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the coroutine on this persistent object so it survives scene changes; null is
        /// ignored.
        /// </summary>
        public void StartGlobalCoroutine(IEnumerator enumerator) {
            if (null == enumerator) {
                return;
            }
            StartCoroutine(enumerator);
        }

        /// <summary>
        /// Lets a caller yield on this to wait until the coroutine has finished.
        /// </summary>
        public IEnumerator StartGlobalCoroutineAndWait(IEnumerator enumerator) {
            if(null == enumerator) {
                yield break;
            }
            yield return StartCoroutine(enumerator);
        }

        /// <summary>
        /// StopCoroutine with an IEnumerator stops only a coroutine started on this component from
        /// that same enumerator instance.
        /// </summary>
        public void StopGlobalCoroutine(IEnumerator enumerator) {
            if (null == enumerator) {
                return;
            }
            StopCoroutine(enumerator);
        }

        /// <summary>
        /// Stops every coroutine on this component, including any scene load or asset sweep it
        /// started.
        /// </summary>
        public void StopGlobalCoroutine() {
            StopAllCoroutines();
        }
    }
}
