/*
 * Keeps a local cache of Unity asset bundles in the persistent-data folder, and handles
 * downloading, async loading, freeing and evicting them. A platform catalog JSON is parsed into a
 * static name-to-meta map and a scene-name map. The catalog is checked against two files on disk:
 * one records which bundles finished downloading and one records when each was last used. Download
 * adds metas to a shared linked list guarded by lockObj and pulses it. GetDownList, GetLock,
 * AddAsset, SetWorking and SetLastUpdate give the download side access to that queue and its
 * bookkeeping. Update polls loads started by Load and, while last_update is set, raises normal,
 * delay or problem callbacks and stops the queue after 30 seconds. Awake must run before the rest,
 * since it sets the file paths, starts two DownloadManager instances and registers the catalog
 * meta.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;


using UnityEngine;
using LitJson;

using SytaTo;

namespace AssetBundles
{
	/// <summary>
	/// Singleton component; nearly all of its state is static, so it is shared by every caller
	/// whichever instance they reach.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		public const string	LOG_TAG = "AssetBundleManager";
		/// <summary>
		/// Set by the Instance getter or by Awake; any further component that wakes while this is
		/// set destroys itself.
		/// </summary>
		static public AssetBundleManager _instance = null;

		/// <summary>
		/// Unix epoch in UTC, the base for CurrentTimeMillis.
		/// </summary>
		static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static string HOST = "assets.cdn.example";
		public static string URL_BASE = "/AssetBundles/";
		public const int PORT = 80;

		/// <summary>
		/// Filled in Awake and used as the dictionary key and file-name prefix of the catalog meta.
		/// </summary>
		public static string PLATFORM;

		/// <summary>
		/// 50 * 1024 * 1024 = 52,428,800 bytes of free space, the threshold below which
		/// CheckStorage evicts bundles.
		/// </summary>
		private const ulong MIN_AVALIABLE_SPACE = 50 * 1024 * 1024;//50M

		/// <summary>
		/// Holds every known bundle by name, plus the catalog entry whose meta flag is true;
		/// SetAssetBundleMeta replaces entries when a catalog is parsed.
		/// </summary>
		static Dictionary<string, AssetBundleMeta> metas = new Dictionary<string, AssetBundleMeta>();
        /// <summary>
        /// Maps each scene name listed by a bundle to that bundle; when two bundles list one scene,
        /// the one processed later wins.
        /// </summary>
        static Dictionary<string, AssetBundleMeta> sceneMetas = new Dictionary<string, AssetBundleMeta>();

        /// <summary>
        /// FIFO download queue shared with the workers; it is changed only while holding lockObj,
        /// and a Pulse follows each append so a waiting thread wakes.
        /// </summary>
        static LinkedList<AssetBundleMeta> downList = new LinkedList<AssetBundleMeta>();

        /// <summary>
        /// Count of completed, non-permanent bundles on disk. AddAsset and SetAssetBundleMeta raise
        /// it; Delete and catalog replacement lower it, never below 0.
        /// </summary>
        static int downloadedSlots = 0;

        static private object lockObj = new object();

		/// <summary>
		/// Number of busy workers as reported through SetWorking; IsAllDone needs it at 0.
		/// </summary>
		static int working = 0;

        /// <summary>
        /// Pending async loads by bundle name; Load adds an entry and CheckLoad removes it once the
        /// request is done.
        /// </summary>
        static Dictionary<string, AssetBundleCreateRequest> loadList = new Dictionary<string, AssetBundleCreateRequest>();

        static List<DownloadManager> downloadManagers = new  List<DownloadManager>();

        /// <summary>
        /// Cap on downloadedSlots used by CheckStorage; 0 turns slot-based eviction off.
        /// </summary>
        private static int maxSlots = 0;



        /// <summary>
        /// Set once in OnApplicationQuit and never cleared; IsStop and IsQuit report it.
        /// </summary>
        private static bool quit = false;
		/// <summary>
		/// Set by Stop after a 30-second stall and cleared again by Download and Load.
		/// </summary>
		private static bool stop = false;
        /// <summary>
        /// Millisecond timestamp of the last SetLastUpdate; 0 means idle, and Update then skips the
        /// timeout checks.
        /// </summary>
        private static long last_update = 0;
        private static bool bResponseDelay = false;

        private Action problemCallbak;
        private Action delayCallback;
        private Action normalCallback;

        /// <summary>
        /// These four paths are set in Awake; every save and read below depends on them.
        /// </summary>
        private static string save_dir;
		private static string save_meta;
		private static string download_meta;
        private static string recent_meta;


        /// <summary>
        /// Taken once, on the first Awake, and passed to Utility.ParseAssetBundleMeta for a newly
        /// downloaded catalog.
        /// </summary>
        private static long _nowTime = 0;

        /// <summary>
        /// Total bytes of the data partition from CheckTotalSpace; 0 when StatFs could not be
        /// queried.
        /// </summary>
        public static ulong totalSpace=0;

        //----------------------------------------------------------------------
        public static AssetBundleManager Instance
		{
			// Returns the cached instance, else finds one in the scene, else creates a GameObject
			// for it.
			get
			{
				if (_instance != null)
				{
					return _instance;
				}

				_instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;

				if (_instance == null)
				{
					GameObject obj = new GameObject("_AssetBundleManager_");
					// AddComponent runs Awake at once, which already stores the new component in
					// _instance; this assignment stores the same object.
					_instance = obj.AddComponent(typeof(AssetBundleManager)) as AssetBundleManager;
				}

				return _instance;
			}
		}
        //----------------------------------------------------------------------
        void Awake()
        {
			// Assign the calling instance.
			if (_instance == null)
			{
				// The first instance to wake becomes the singleton.
				_instance = (AssetBundleManager)this;
			}
			else if (_instance != this)
			{
				// Only the extra component is destroyed, not its GameObject, and the return skips
				// the one-time setup below.
				Destroy(this);
				return;
			}

			// Because the field is static, a recreated component keeps the first timestamp instead
			// of taking a new one.
			if(_nowTime <= 0)
            {
				_nowTime = TimeUtil.GetTimeStamp();
            }

            // Keeps the manager alive across scene loads so downloads and the Update checks go on.
            DontDestroyOnLoad(this.gameObject);

            save_dir = Path.Combine(Application.persistentDataPath, "assetBundle");
            save_meta = Path.Combine(save_dir, "SaveAssetBundle.meta");
            download_meta = Path.Combine(save_dir, "DownLoadedAssetBundle.meta");
            recent_meta = Path.Combine(save_dir, "RecentlyUsedAssetBundle.meta");

            // The folder must exist before any meta file or bundle is written into it.
            if (!Directory.Exists(save_dir))
            {
                Directory.CreateDirectory(save_dir);
            }

			totalSpace = AssetBundleManager.CheckTotalSpace();

			// Two download workers are created and started; SwitchNetwork and OnApplicationQuit
			// reach them through downloadManagers.
			DownloadManager downloadManager = new DownloadManager();
			downloadManagers.Add(downloadManager);
			downloadManager.Start();

			downloadManager = new DownloadManager();
			downloadManagers.Add(downloadManager);
			downloadManager.Start();

            // Registers the platform catalog itself as an entry, so it can be fetched through
            // Download(PLATFORM) like any bundle.
            AssetBundleMeta meta = new AssetBundleMeta();
			AssetBundleManager.PLATFORM = Utility.GetPlatformName();

			meta.name = AssetBundleManager.PLATFORM;
			// For example, a platform name of Android gives the file name Android_1.3.4.json
			// inside save_dir.
			meta.fileName = meta.name + "_" + "1.3.4" + ".json";
			meta.metaResourcesName = meta.name + "_" + "1.3.4";

			// meta = true makes AddAsset parse this entry's bytes as catalog JSON, and makes the
			// save, evict, load and unload paths skip it.
			meta.meta = true;
			meta.permanent = false;
            
            meta.saveName = Path.Combine(save_dir, meta.fileName);
            AssetBundleManager.metas.Add(meta.name, meta);

            // Restores the cached catalog from disk so bundles downloaded earlier are known before
            // any network fetch.
            this.InitPlatformMeta(meta);
        }

        /// <summary>
        /// Leaves the catalog INIT when no cached file exists, when it is empty or when it does not
        /// parse. Otherwise it marks the catalog COMPLETE, so a later Download without force
        /// returns it unqueued. The download record is then rewritten from the reconciled map.
        /// </summary>
        private void InitPlatformMeta(AssetBundleMeta meta)
        {
            meta.state = DownloadState.INIT;

            if (!File.Exists(meta.saveName))
            {
                return;
            }

            string json = File.ReadAllText(meta.saveName);

            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            if (!AssetBundleManager.SetAssetBundleMeta(json))
            {
                return;
            }

            meta.state = DownloadState.COMPLETE;
            lock (lockObj)
            {
                AssetBundleManager.SaveDownloadMeta();
            }

        }

        //----------------------------------------------------------------------
        void Update()
        {
            // Load completions are polled every frame, whether or not a download is active.
            CheckLoad();

            if (AssetBundleManager.last_update <= 0)
            {
                return;
            }

            // Milliseconds since the last SetLastUpdate. For example, 5 s gives the normal
            // callback, 12 s the delay callback, and 31 s calls Stop and then the problem
            // callback.
            long current = AssetBundleManager.CurrentTimeMillis() - AssetBundleManager.last_update;

            if (current >= 30000)
            {
                // Stop resets last_update to 0, so the problem callback runs once per stall rather
                // than every frame.
                this.Stop();
                if (this.problemCallbak != null)
                {
                    this.problemCallbak();
                }
            }
            else if (current >= 10000)
            {
                // While the gap stays between 10 and 30 seconds, the delay callback runs every
                // frame.
                AssetBundleManager.bResponseDelay = true;

                if (this.delayCallback != null)
                {
                    this.delayCallback();
                }
            }
            else
            {

                // The normal callback also runs every frame while activity is under 10 seconds
                // old.
                if (this.normalCallback != null)
                {
                    this.normalCallback();
                }

                AssetBundleManager.bResponseDelay = false;
            }
        }
        //----------------------------------------------------------------------
        void OnApplicationQuit()
        {
            // Sets quit under the lock and then uses PulseAll, so every thread waiting on lockObj
            // wakes and can see IsQuit. Pending entries are then dropped, and the heartbeat reset
            // halts the timeout callbacks.
            lock (lockObj)
            {
                quit = true;
                last_update = 0;
                for (int i = 0; i < downloadManagers.Count; i++)
                {
                    downloadManagers[i].SetAppQuit();
                }

                System.Threading.Monitor.PulseAll(lockObj);

                downList.Clear();

            }   
        }
        //----------------------------------------------------------------------

        public static long CurrentTimeMillis()
        {
            // Milliseconds elapsed since the Unix epoch in UTC, truncated to long.
            return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }

        //----------------------------------------------------------------------
        public static LinkedList<AssetBundleMeta> GetDownList()
        {
            // Returns the live list, not a copy; callers must hold GetLock() while they touch it.
            return downList;
        }

        /// <summary>
        /// Exposes lockObj so the download side can Wait, Pulse and lock on the same monitor as
        /// this class.
        /// </summary>
        public static System.Object GetLock()
        {
            System.Object obj = null;
            obj = lockObj;

            return obj;
        }

        /// <summary>
        /// bReset true sets the heartbeat to 0, which turns off the Update timeout checks;
        /// otherwise it stamps the current time.
        /// </summary>
        public static void SetLastUpdate(bool bReset = false)
        {
            if(bReset)
            {
                last_update = 0;
            }
            else
            {
                last_update = AssetBundleManager.CurrentTimeMillis();
            }
        }

        /// <summary>
        /// True after either a timeout Stop or an application quit.
        /// </summary>
        public static bool IsStop()
        {
            bool r = false;

            if(stop||quit)
            {
                r = true;
            }

            return r;
        }

        public static bool IsQuit()
        {
            return quit;
        }


        ///***************************************************************/
        public static void AddAsset(AssetBundleMeta item)
        {

            // Records a finished download. For the catalog, it decodes the buffered bytes as ASCII
            // JSON and hands them to SetAssetBundleMeta, which stores them and rebuilds the map.
            // For a bundle, it needs the file to exist at saveName. A missing buffer or missing
            // file sets ERROR and returns before anything is saved.
            if(item == null)
            {
                return;
            }
            if (item.meta)
            {
                if (item.meta_stream != null)
                {
                    string json = Encoding.ASCII.GetString(item.meta_stream.ToArray());
                    AssetBundleManager.SetAssetBundleMeta(json);
                    item.meta_stream.Close();
                    item.meta_stream = null;
                    item.state = DownloadState.COMPLETE;
                }
                else
                {
                    item.state = DownloadState.ERROR;
                    return;
                }
            }
            else
            {
                // Last-use time is stored in seconds, not milliseconds.
                item.recentlyUsedTime = AssetBundleManager.CurrentTimeMillis() / 1000;

                if (File.Exists(item.saveName))
                {
                    try
                    {
                        // The size comes from the bytes the download wrote; permanent bundles are
                        // not counted as slots.
                        item.fileSize = item.write_bytes;
                        if (!item.permanent)
                        {
                            downloadedSlots++;
                        }
                    }
                    catch
                    {
                    }

                }
                else
                {
                    item.state = DownloadState.ERROR;
                    return;
                }
            }

            // SaveDownloadMeta writes only entries whose state is already COMPLETE.
            lock (lockObj)
            {
                AssetBundleManager.SaveDownloadMeta();
            }
        }

        /// <summary>
        /// Each true call must be matched by a false call, or IsAllDone never returns true.
        /// </summary>
        public static void SetWorking(bool work)
        {
            if (work)
            {
                working++;
            }
            else
            {
                working--;
            }
        }

		/// <summary>
		/// Done means the queue is empty and no worker reports being busy; both are read under the
		/// lock.
		/// </summary>
		public bool IsAllDone()
		{
			bool r = false;

            lock(lockObj)
            {
                if (downList.Count == 0 && working == 0)
                {
                    r = true;
                }
            }

			return r;
		}

		/// <summary>
		/// Also false after a timeout Stop; quit is not considered here.
		/// </summary>
		public bool IsAllSuccess()
		{
			return this.IsAllDone() && !stop;
		}

		//-----------------------------------------------

		public static int GetSlotKind(string bundleName)
        {
            // Returns 0 when the game manager has no slot data for the bundle.
            int kind = 0;

			SlotData slotData =  CGameManager.Instance.GetSlotInfoFromAssetBundle(bundleName);
            if (slotData != null)
            {
                kind = slotData.kind;
            }

            return kind;
        }

		//----------------------------------------------------------------------
        private static int getSDKInt()
        {
            // Reads Build.VERSION.SDK_INT through JNI; the using block releases the Java class
            // reference.
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return version.GetStatic<int>("SDK_INT");
            }
        }
        //----------------------------------------------------------------------

		public static ulong CheckTotalSpace()
		{
			// Block size times block count from android.os.StatFs on the persistent data path,
			// both widened to ulong before multiplying. For example, 4096 × 1,000,000 gives
			// 4,096,000,000. Any exception, such as one without an Android runtime, leaves the
			// result at 0.
			ulong result = 0;
            try
            {
                AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath);
                if (stat != null)
                {
                    result = (ulong)stat.Call<int>("getBlockSize") * (ulong)stat.Call<int>("getBlockCount");
                }
            }
            catch (System.Exception)
            {
            }

            return result;
		}


		// https://source.android.com/devices/tech/debug/managing-space.html
        // free space check
        public static ulong CheckAvailableSpace()
        {
            // Same as CheckTotalSpace but uses available blocks. The thread is attached to the JVM
            // first so worker threads can call it, and detached only if that attach succeeded.
            // Failures return 0.
            ulong bytesAvailable = 0;

			bool attachCurrentThread = false;
            try
            {
				AndroidJNI.AttachCurrentThread();
				attachCurrentThread = true;

				AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath);
                if (stat != null)
                {
                    bytesAvailable = (ulong)stat.Call<int>("getBlockSize") * (ulong)stat.Call<int>("getAvailableBlocks");
                }
            }
            catch (System.Exception)
            {
            }
			finally
			{
				try
				{
					if (attachCurrentThread)
					{
						AndroidJNI.DetachCurrentThread();
					}
				}
				catch
				{
				}
			}

            return bytesAvailable;
        }

        public static bool CheckStorage()
        {
            // The space branch runs only when free space is known (above 0) and below 50 MB. It
            // deletes bundles from the least recently used end, adding each freed size, until the
            // threshold is reached; it returns false if still short. For example, 30 MB free plus
            // 15, 10 and 8 MB bundles reaches 63 MB on the third delete, which returns true.
            bool r = true;

            ulong available = AssetBundleManager.CheckAvailableSpace();

            if(available > 0 && available < MIN_AVALIABLE_SPACE)
            {
                // clean
                r = false;
                List<AssetBundleMeta> list = GetRecentlyMeta();
                for (int i = 0; i < list.Count; i++)
                {
                    // Delete returns null for loaded, permanent or incomplete bundles, so those
                    // are skipped and their size is not counted.
                    if(AssetBundleManager.Delete(list[i].name) != null)
                    {
                        available += list[i].fileSize;
                    }
                    if(available >= MIN_AVALIABLE_SPACE)
                    {
                        r = true;
                        break;
                    }
                }
                
            }
            else if (AssetBundleManager.maxSlots>0 && downloadedSlots >= AssetBundleManager.maxSlots)
            {
                List<AssetBundleMeta> list = GetRecentlyMeta();
                int count = Math.Min(list.Count, downloadedSlots + 1 - AssetBundleManager.maxSlots);
                for (int i = 0; i < count; i++)
                {
                    AssetBundleManager.Delete(list[i].name);
                }
            }

            return r;
        }

        public static void SetMaxSlots(int slots)
        {
            AssetBundleManager.maxSlots = slots;
        }

        //-----------------------------------------------
        public AssetBundleMeta Download(string name, bool gzip = true, bool force = false)
		{
            // Clears any earlier timeout stop. Unknown names return null. Entries that are
            // COMPLETE, DOWNLOADING or PROCESSING are returned without queueing unless force is
            // set.
            AssetBundleMeta r = null;
			AssetBundleManager.stop = false;
			AssetBundleManager.metas.TryGetValue(name, out r);

			// force resets any known entry to INIT, even one already in flight, so it passes the
			// check below and is queued again.
			if (r != null && force)
			{
				r.state = DownloadState.INIT;
			}

			if (r == null || r.state == DownloadState.COMPLETE || r.state == DownloadState.DOWNLOADING || r.state == DownloadState.PROCESSING)
			{
				return r;
			}

            SetLastUpdate();

			// Reset sets DOWNLOADING before the append, so a repeated call without force returns
			// early instead of queueing twice.
			r.Reset();
			// gzip false marks the entry as meta, so AddAsset treats its bytes as catalog JSON.
			if (!gzip)
			{
				r.meta = true;
			}
            lock (lockObj)
            {
                downList.AddLast(r);
                // Pulse wakes only one waiting thread for the one new entry.
                System.Threading.Monitor.Pulse(lockObj);
            }

			return r;
		}

		//-------------------------------------------------
		public AssetBundleMeta Load(string name)
		{
			// Returns null for unknown or catalog entries, for entries that are not COMPLETE, and
			// when the file is missing. A bundle that is already loaded or still loading returns
			// its meta at once. Otherwise it starts an async load and returns the meta with
			// assetBundle still null; CheckLoad fills it in later.
			AssetBundleMeta r = null;

			AssetBundleManager.stop = false;

			AssetBundleManager.metas.TryGetValue(name, out r);
			if (r == null || r.state != DownloadState.COMPLETE || r.meta)
			{
				return null;
			}

			if (r.assetBundle != null)
			{
				return r;
			}

			if (!File.Exists(r.saveName))
			{
				return null;
			}

            if (loadList.ContainsKey(r.name))
            {
                return r;
            }

				AssetBundleCreateRequest request1 = AssetBundle.LoadFromFileAsync(r.saveName);

                loadList.Add(r.name, request1);

			return r;
		}

        public void CheckLoad()
        {
            if (loadList.Count == 0)
            {
                return;
            }

            // Finished names are collected first and removed after the loop, because removing
            // inside the foreach would break the enumeration.
            List<string> finihsh = new List<string>();
            string name;
            AssetBundleCreateRequest request = null;
            AssetBundleMeta meta = null;
            foreach (KeyValuePair<string, AssetBundleCreateRequest> item in loadList)
            {
                name = item.Key;
                request = item.Value;

                if (request.isDone)
                {
                    finihsh.Add(name);
                    metas.TryGetValue(name, out meta);
                    if(meta!=null)
                    {
                        // This takes whatever the request produced, which may be null if the load
                        // failed.
                        meta.assetBundle = request.assetBundle;

                        // Non-permanent bundles get a new last-use time, which persists the LRU
                        // order that CheckStorage evicts by.
                        if (!meta.permanent)
                        {
                            meta.recentlyUsedTime = AssetBundleManager.CurrentTimeMillis() / 1000;
                            lock (lockObj)
                            {
                                SaveRecentlyMeta();
                            }
                        }
                    }


                }
            }

            if (finihsh.Count > 0)
            {
                for (int i = 0; i < finihsh.Count; i++)
                {
                    loadList.Remove(finihsh[i]);
                }
            }


        }

        /// <summary>
        /// Under the lock, it sets stop, clears the heartbeat and wakes every waiting thread. Every
        /// queued entry not yet COMPLETE becomes ERROR, and the queue is emptied.
        /// </summary>
        private void Stop()
        {
            lock (lockObj)
            {
                stop = true;
                last_update = 0;
                System.Threading.Monitor.PulseAll(lockObj);

                foreach(AssetBundleMeta item in downList)
                {
                    if(item.state != DownloadState.COMPLETE)
                    {
                        item.state = DownloadState.ERROR;
                    }
                }
                downList.Clear();
            }
        }

        public void SwitchNetwork()
        {
            // Closes the socket of each worker.
            for(int i = 0;i< downloadManagers.Count;i++)
            {
                downloadManagers[i].SockClose();
            }
        }
		//-------------------------------------------------
		public GameObject GetAsset(string bundle, string asset)
		{
			AssetBundleMeta r = null;

			AssetBundleManager.metas.TryGetValue(bundle, out r);

			// Assets are available only after Load and CheckLoad have filled in the bundle.
			if (r == null || r.assetBundle == null)
			{
				return null;
			}

            return r.GetAsset(asset);
		}

		//-------------------------------------------------
		public void SetCallback(Action normal, Action delay, Action problem)
		{
            this.normalCallback = normal;
			this.delayCallback = delay;
			this.problemCallbak = problem;
		}
		//-------------------------------------------------
		public Dictionary<string, AssetBundleMeta> GetMetas()
		{
			// Returns the live dictionary, not a copy.
			return AssetBundleManager.metas;
		}

		public AssetBundleMeta GetMeta(string name)
		{
			AssetBundleMeta r = null;
			AssetBundleManager.metas.TryGetValue(name, out r);
			return r;
		}

        public AssetBundleMeta GetMetaFromSceneName(string scene)
        {
            AssetBundleMeta r = null;
            AssetBundleManager.sceneMetas.TryGetValue(scene, out r);
            return r;
        }



		//-------------------------------------------------
		public AssetBundleMeta Unload(string name)
		{
			// Returns null for unknown, catalog or unloaded entries. Otherwise it frees the
			// AssetBundle and returns the meta; the file and its COMPLETE state stay as they were.
			AssetBundleMeta r = null;

			AssetBundleManager.metas.TryGetValue(name, out r);
			if(r==null ||r.meta||r.assetBundle==null)
			{
                return null;
			}

            r.Unload();
            return r;
		}

		/// <summary>
		/// All of it runs under the lock. It refuses catalog, permanent, loaded and incomplete
		/// entries. A failed file delete is ignored, yet the entry still returns to INIT so a later
		/// Download fetches it again. Both meta files are then rewritten.
		/// </summary>
		public static AssetBundleMeta Delete(string name)
		{
			AssetBundleMeta r = null;

			lock (lockObj)
			{
				AssetBundleManager.metas.TryGetValue(name, out r);
				if (r == null || r.meta || r.permanent)
				{
					return null;
				}

				if (r.IsLoaded())
				{
					return null;
				}

				if (r.state != DownloadState.COMPLETE)
				{
					return null;
				}

				try
				{
					File.Delete(r.saveName);
				}
				catch (System.Exception)
				{
				}
                downloadedSlots--;
                if (downloadedSlots < 0)
                {
                    downloadedSlots = 0;
                }

                r.state = DownloadState.INIT;


                SaveDownloadMeta();
                SaveRecentlyMeta();
            }

			return r;
		}
        //-------------------------------------------
        private static void SaveDownloadMeta()
        {
			// Collects every completed bundle entry, skipping the catalog, and writes them through
			// Utility.ToJsonAssetBundleMeta. Each caller in this file holds lockObj.
			Dictionary<string, AssetBundleMeta>.Enumerator it = metas.GetEnumerator();

			Dictionary<string, AssetBundleMeta> downloadedMetas = new Dictionary<string, AssetBundleMeta>();

			AssetBundleMeta meta = null;
			while (it.MoveNext())
			{
				meta = it.Current.Value;
				if (meta.meta)
				{
					continue;
				}

				if (meta.state == DownloadState.COMPLETE)
				{
					downloadedMetas.Add(meta.name, meta);
				}
			}

			// When no pack is complete the old file is removed, so a deleted last pack does not
			// remain in it.
			if (downloadedMetas.Count > 0)
			{
				string json = Utility.ToJsonAssetBundleMeta(downloadedMetas);
				if (!string.IsNullOrEmpty(json))
				{
					File.WriteAllText(download_meta, json);
				}
			}
			else if (File.Exists(download_meta))
			{
				File.Delete(download_meta);
			}

        }
        //----------------------------------------------------------------------
        private static void SaveRecentlyMeta()
        {
            // Writes a JSON array of objects with assetBundle and time keys for completed,
            // non-permanent bundles, for example [{"assetBundle":"a","time":12345}] with time in
            // seconds.
            List<Hashtable> recentlyList = new List<Hashtable>();

            Dictionary<string, AssetBundleMeta>.Enumerator it = metas.GetEnumerator();

            AssetBundleMeta meta = null;
            while (it.MoveNext())
            {
                meta = it.Current.Value;
                if (meta.meta)
                {
                    continue;
                }

                if (meta.state == DownloadState.COMPLETE && !meta.permanent)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("assetBundle", meta.name);
                    ht.Add("time", meta.recentlyUsedTime);

                    recentlyList.Add(ht);
                }
            }

            string json1 = LitJson.JsonMapper.ToJson(recentlyList);
            if(!string.IsNullOrEmpty(json1))
            {
                File.WriteAllText(recent_meta, json1);
            }
        }
        //----------------------------------------------------------------------
        private static Dictionary<string, long> ReadRecentlyMeta()
        {
            // Returns an empty map when the file is missing, empty or not a JSON array; items that
            // are not objects are skipped. A name that repeats makes Dictionary.Add throw.
            Dictionary<string, long> result = new Dictionary<string, long>();
            if (!File.Exists(recent_meta))
            {
                return result;
            }

            string json = File.ReadAllText(recent_meta);
            if (string.IsNullOrEmpty(json))
            {
                return result;
            }

            JsonData data = JsonMapper.ToObject(json);
            if (data == null || !data.IsArray)
            {
                return result;
            }

            JsonData item = null;
            string name;
            long time;
            for (int i = 0; i < data.Count; i++)
            {
                item = data[i];
                if (!item.IsObject)
                {
                    continue;
                }


                name = JsonWrapper.GetString(item, "assetBundle");
                time = JsonWrapper.GetLong(item, "time");

                result.Add(name, time);


            }

            return result;
        }
        //----------------------------------------------------------------------

        private static List<AssetBundleMeta> GetRecentlyMeta()
        {
            // Sorted by recentlyUsedTime ascending, so index 0 is the least recently used bundle,
            // which is why CheckStorage deletes from the front.
            Dictionary<string, AssetBundleMeta>.Enumerator it = metas.GetEnumerator();
            List<AssetBundleMeta> result = new List<AssetBundleMeta>();
            AssetBundleMeta meta = null;
            while (it.MoveNext())
            {
                meta = it.Current.Value;
                if (meta.meta)
                {
                    continue;
                }

                if (meta.state == DownloadState.COMPLETE && !meta.permanent)
                {
                    result.Add(meta);
                }
            }

            if(result.Count>0)
            {
                result.Sort(delegate (AssetBundleMeta a1, AssetBundleMeta a2)
                {
                    if (a1.recentlyUsedTime > a2.recentlyUsedTime)
                        return 1;
                    if (a1.recentlyUsedTime < a2.recentlyUsedTime)
                        return -1;
                    return 0;
                });
            }

            return result;
        }

        //----------------------------------------------
        private static bool SetAssetBundleMeta(string json)
        {
            // With empty input, the catalog saved in save_meta is reparsed without _nowTime. With
            // new JSON, it is parsed with _nowTime, and the saved catalog is used when that yields
            // nothing. Returns false when neither yields any entry.
            Dictionary<string, AssetBundleMeta> metaList = null;
            if (string.IsNullOrEmpty(json))
            {
                json = File.ReadAllText(save_meta);
                metaList = Utility.ParseAssetBundleMeta(json);
                if (metaList == null || metaList.Count == 0)
                {
                    return false;
                }
            }
            else
            {
                metaList = Utility.ParseAssetBundleMeta(json, AssetBundleManager._nowTime);
                if (metaList == null || metaList.Count == 0)
                {
                    json = File.ReadAllText(save_meta);
                    metaList = Utility.ParseAssetBundleMeta(json);
                    if (metaList == null || metaList.Count == 0)
                    {
                        return false;
                    }
                }
            }

            // Whichever text was accepted is written back, so the next start can fall back to it.
            File.WriteAllText(save_meta, json);

            Dictionary<string, AssetBundleMeta> localList = null;
            if (File.Exists(download_meta))
            {
                string ljson = File.ReadAllText(download_meta);
                localList = Utility.ParseAssetBundleMeta(ljson);
            }
			
            AssetBundleMeta localItem = null;
            Dictionary<string, long> recentDict = ReadRecentlyMeta();
            Dictionary<string, AssetBundleMeta>.Enumerator it = metaList.GetEnumerator();


            AssetBundleMeta bundle = null;
            while (it.MoveNext())
            {
                bundle = it.Current.Value;
                // The file name joins the name and the version with one decimal, for example
                // version 2 gives name_2.0 and 0.1 gives name_0.1.
                bundle.fileName = $"{bundle.name}_{bundle.version:#0.0}";

                AssetBundleMeta oldItem = null;
                // A replaced entry hands over its loaded AssetBundle and gives back its slot
                // count; the count is taken again below if the bundle is still valid.
                if(AssetBundleManager.metas.TryGetValue(bundle.name, out oldItem))
                {
                    bundle.assetBundle = oldItem.assetBundle;
                    if (oldItem.state == DownloadState.COMPLETE && !oldItem.permanent && !oldItem.meta)
                    {
                        downloadedSlots--;
                        if (downloadedSlots < 0)
                        {
                            downloadedSlots = 0;
                        }
                    }
                    AssetBundleManager.metas.Remove(bundle.name);
                }
                AssetBundleManager.metas.Add(bundle.name, bundle);

                if (bundle.sceneNames != null && bundle.sceneNames.Count>0)
                {
                    for(int i =0;i< bundle.sceneNames.Count;i++)
                    {
                        if(sceneMetas.ContainsKey(bundle.sceneNames[i]))
                        {
                            sceneMetas.Remove(bundle.sceneNames[i]);
                        }
                        sceneMetas.Add(bundle.sceneNames[i], bundle);
                    }
                }


                bundle.saveName = Path.Combine(save_dir, bundle.fileName);



                bool exist = File.Exists(bundle.saveName);
                localItem = null;
                if (localList != null)
                {
                    localList.TryGetValue(bundle.name, out localItem);
                }

                // With no download record, a file at this path cannot be trusted and is deleted,
                // so the bundle will be fetched again.
                if (localItem == null)
                {
                    //new AssetBundle
                    if (exist)
                    {
                        // file exists, bad meta file(.json)
                        // remove file
                        File.Delete(bundle.saveName);
                    }
                    
                    continue;
                }

                // When versions differ, the file named by the recorded version is deleted and the
                // entry is left at INIT.
                if (!bundle.version.Equals(localItem.version))
                {
                    // version mismatch, remove file
                    localItem.fileName = $"{localItem.name}_{localItem.version:#0.0}";
                    localItem.saveName = Path.Combine(save_dir, localItem.fileName);
                    if (File.Exists(localItem.saveName))
                    {
                        File.Delete(localItem.saveName);
                    }
                    bundle.state = DownloadState.INIT;
                    continue;
                }

                // The bundle becomes COMPLETE with the recorded size and last use. A positive time
                // from the recently-used file overrides the download record.
                long recentTime = 0;

                recentDict.TryGetValue(bundle.name, out recentTime);

                bundle.state = DownloadState.COMPLETE;
                bundle.recentlyUsedTime = localItem.recentlyUsedTime;
                bundle.fileSize = localItem.fileSize;
                if (recentTime > 0)
                {
                    bundle.recentlyUsedTime = recentTime;
                }

                if (!bundle.permanent)
                {
                    downloadedSlots++;
                }
            }

            return true;
        }
        //----------------------------------------------

    }

}
