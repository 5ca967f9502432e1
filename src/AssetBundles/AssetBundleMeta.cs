/*
 * Holds one bundle's catalog fields, its download progress, and its loaded Unity AssetBundle with
 * a cache of GameObjects taken from it. AssetBundleManager keeps one per bundle name, plus the
 * catalog entry whose meta flag is true.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleMeta
	{
		public string name;
		/// <summary>
		/// Default 0.1, so an unset version gives a file name ending in _0.1.
		/// </summary>
		public double version = 0.1;
		/// <summary>
		/// True for the catalog JSON entry; the manager skips such entries when it saves, evicts,
		/// loads and unloads.
		/// </summary>
		public bool meta;

		// Json
		public string fileName;
		public string	metaResourcesName;
		public string saveName;
		public ulong fileSize = 0;
		public ulong orgSize = 0;
        public int kind=0;
        public string alias = "";
        public string badge = "";
        public string image = "";
        public string code = "";

        /// <summary>
        /// Buffer of downloaded catalog bytes; AssetBundleManager.AddAsset decodes, closes and
        /// clears it.
        /// </summary>
        public MemoryStream meta_stream;

        // DownloadTask
        public DownloadState state;
        public string error = string.Empty;
        public int status_code;
        public ulong content_length;
        public ulong recv_bytes;
        public ulong write_bytes;
        public float progress;
        public long elap;
        /// <summary>
        /// Seconds since the Unix epoch; eviction removes the lowest values first.
        /// </summary>
        public long recentlyUsedTime = 0;
        public bool sceneAssetBundle;
        /// <summary>
        /// Permanent bundles are never evicted or deleted and do not count as slots.
        /// </summary>
        public bool permanent = false;
        public List<string> sceneNames;
        public List<string> prefabs;

        // AssetBundle
        public AssetBundle assetBundle;
        public Dictionary<string, GameObject> loadedAssets = new Dictionary<string, GameObject>();

        /// <summary>
        /// Prepares a new download: the state becomes DOWNLOADING and progress counters are zeroed.
        /// The loaded bundle and fileSize are left unchanged.
        /// </summary>
        public void Reset()
		{
			this.state = DownloadState.DOWNLOADING;
			this.error = string.Empty;
			this.status_code = 0;
			this.content_length = 0;
			this.recv_bytes = 0;
			this.write_bytes = 0;
			this.progress = 0;
			this.elap = 0;
		}

        /// <summary>
        /// Returns null for unloaded or scene bundles. Found assets are cached; a missing name is
        /// not cached, so it is looked up again on each call.
        /// </summary>
        public GameObject GetAsset(string name)
        {
            GameObject asset = null;

            if(this.assetBundle == null || sceneAssetBundle)
                return asset;
            this.loadedAssets.TryGetValue(name, out asset);

            if(asset!=null)
            {
                return asset;
            }

            asset = this.assetBundle.LoadAsset<GameObject>(name);

            if(asset != null)
            {
                this.loadedAssets.Add(name, asset);
            }
             
            return asset;
        }

        /// <summary>
        /// Unload(false) frees the bundle but leaves objects already loaded from it alive; only the
        /// cache of references is cleared.
        /// </summary>
        public void Unload()
        {
            if(this.assetBundle != null)
            {
                this.loadedAssets.Clear();
                this.assetBundle.Unload(false);
                this.assetBundle = null;
            }
        }

        public bool IsLoaded()
        {
            if(this.assetBundle!=null)
            {
                return true;
            }
             
            return false;
        }

		public bool IsDownloaded()
		{
			return this.state == DownloadState.COMPLETE;
		}

		public bool IsDownloading()
		{
			bool r = false;

			if (this.state == DownloadState.DOWNLOADING || this.state == DownloadState.PROCESSING)
			{
				r = true;
			}

			return r;
		}

		/// <summary>
		/// STORAGE_ERROR counts as an error too.
		/// </summary>
		public bool IsError()
		{
			if (this.state == DownloadState.ERROR || this.state == DownloadState.STORAGE_ERROR)
			{
				return true;
			}
			return false;
		}

		public DownloadState GetState()
		{
			return this.state;
		}
	}
}
