/*
 * Loads textures for UI Image components by URL. It checks an in-memory cache first, then a PNG
 * under the persistent data path, then downloads in a coroutine. NORMAL entries go to a plain
 * dictionary, and other entries go to an LRUDictionary built with 100. Concurrent requests for one
 * URL share a single DownloadingImage that gathers callbacks and target folders. When the download
 * ends, the texture is cached and/or written to disk per its flags, every callback is invoked, and
 * the entry is dropped. Friend, invite and tournament icons are saved to their own folders without
 * memory caching; LoadNormalImage lets the caller choose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using template;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CImageManager
    {
        private const string LOG_TAG = "ImageManager";

        public static CImageManager _instance = null;

        Dictionary<string, Texture2D> _imageCache = new Dictionary<string, Texture2D>();

        LRUDictionary<string, Texture2D> _lruImageCache = new LRUDictionary<string, Texture2D>(100);

        /// <summary>
        /// Keyed by the requested URL; an entry exists only while its download is in flight.
        /// </summary>
        Dictionary<string, DownloadingImage> _downloadingImages = new Dictionary<string, DownloadingImage>();

        Dictionary<string, WWW> _requestCache = new Dictionary<string, WWW>();

        const string FRIEND_PATH = "friend";
        const string INVITE_PATH = "invite";
        const string TOURNAMENT_PATH = "tonerment";

        const string NORMAL_PATH = "images";

        long _totalCachingSize;

        /// <summary>
        /// Initialize runs here, so the storage folders exist before the first load.
        /// </summary>
        private CImageManager()
        {
            Initialize();
        }

        /**
        * @brief Get a instance of CImageManager
        * @return CImageManager instance
        */

        public static CImageManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
				}
				_instance = new CImageManager();
                return _instance;
            }
        }

        /// <summary>
        /// Returns the text after the last '/'. "a/b/c.png" gives "c.png", while "a/b/" and a
        /// string with no '/' both give an empty string.
        /// </summary>
        public static string GetUrlFromFileName(string url)
        {
            string fileName = string.Empty;
            int index = url.LastIndexOf("/") + 1;
            if (index < url.Length && index != 0)
            {
                fileName = url.Substring(index);
            }
            return fileName;
        }

        /**
        * @brief Create a singleton instance
        */
        void Initialize()
        {
            // Creates the friend, invite, tournament and normal image folders; only the invite
            // folder is created with MkDir's second argument set to true.
            string path;
            //Facebookの友達情報をローカルに保存する
            path = CUtil.GetPersistentDataPath(FRIEND_PATH);
            CUtil.MkDir(path);

            //招待の友達情報をローカルに保存する
            path = CUtil.GetPersistentDataPath(INVITE_PATH);
            CUtil.MkDir(path, true);

            //トーナメントの友達情報をローカルに保存する
            path = CUtil.GetPersistentDataPath(TOURNAMENT_PATH);
            CUtil.MkDir(path);

            path = CUtil.GetPersistentDataPath(NORMAL_PATH);
            CUtil.MkDir(path);
        }

        /// <summary>
        /// Caching adds only when the URL is absent, so an existing entry is kept. Saving writes
        /// the same file name into every non-empty folder gathered from joined requests.
        /// </summary>
        void SaveAndCacheDownloadImage(DownloadingImage download, Texture2D texture)
        {
            if (download == null || texture == null)
                return;

            if (download.Cache)
            {
                Texture2D cache = null;
                if (download.CacheType == ImageCacheType.NORMAL)
                {
                    _imageCache.TryGetValue(download.Url, out cache);
                    if (cache == null)
                        _imageCache.Add(download.Url, texture);
                }
                else
                {
                    cache = _lruImageCache.TryGetValue(download.Url);
                    if (cache == null)
                        _lruImageCache.Add(download.Url, texture);
                }
            }

            if (download.Save)
            {
                // These early returns come after the cache step, so a download without a file name
                // or folder is still cached.
                if (string.IsNullOrEmpty(download.FileName))
                    return;

                if (download.Folder.Count == 0)
                    return;

                foreach (string folder in download.Folder)
                {
                    if (string.IsNullOrEmpty(folder))
                        continue;
                    SaveLocalTexture(folder, download.FileName, texture);
                }
            }
        }

        /// <summary>
        /// Creates the directory if missing and gives up silently if that fails; an existing file
        /// of the same name is overwritten with the PNG encoding.
        /// </summary>
        void SaveLocalTexture(string path, string fileName, Texture2D texture)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(fileName) || texture == null)
            {
                return;
            }

            // ディレクトリを作る
            string directoryPath = CUtil.GetPersistentDataPath(path);
            if (!Directory.Exists(directoryPath))
            {
                if (!CUtil.MkDir(directoryPath))
                {
                    return;
                }
            }

            // パスを解決
            string filePath = Path.Combine(directoryPath, fileName);

            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(filePath, bytes);
        }

        /// <summary>
        /// Returns null when the path is missing, the file is absent, or the file is too old, and
        /// the caller then downloads instead.
        /// </summary>
        Texture2D LoadLocalTexture(string path, string fileName)
        {
            Texture2D texture = null;

            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            // パスを解決
            string directoryPath = CUtil.GetPersistentDataPath(path);
            string filePath = Path.Combine(directoryPath, fileName);

            if (!File.Exists (filePath))
            {
                return null;
            }

            DateTime dt = DateTime.Now;
            DateTime creationTime = File.GetCreationTime(filePath);
            TimeSpan ts = dt - creationTime;
            // Whole weeks since file creation: 6 days gives 0 and the file is used, 7 days gives 1
            // and it is treated as stale.
            int diffDays = ((int)ts.Days) / 7;
            if (diffDays > 0)
            {
                return null;
            }

            byte[] bytes = File.ReadAllBytes(filePath);

            // The 2x2 size is only a starting point; LoadImage resizes the texture to the decoded
            // image.
            texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.LoadImage(bytes);

            return texture;
        }

        /// <summary>
        /// The NORMAL dictionary is checked before the LRU cache; null means neither holds the URL.
        /// </summary>
        Texture2D LoadCacheTexture(string url)
        {
            Texture2D cache = null;
            _imageCache.TryGetValue(url, out cache);
            if (cache == null)
            {
                cache = _lruImageCache.TryGetValue(url);
            }
            return cache;
        }

        /**
        * @brief フレンド用のアイコンをロードする
        */
        public void LoadFriendImage(string fbId, Image image, Action<string, Image, Texture2D> callback)
        {
            bool save = false;
            bool cache = false;
            ImageCacheType type = ImageCacheType.LRU;
            string path = string.Empty;

            // The icon is stored in the friend folder under the id as file name and is not kept in
            // memory, so the LRU type has no effect here.
            string fileName = fbId;
            save = true;
            cache = false;
            path = FRIEND_PATH;

            // FBから持ってくる
            string url = FacebookManager.Instance.GetPictureURL(fbId);
            InternalDownloadImage(url, image, callback, fileName, path, save, cache, type);
        }

        /**
        * @brief 招待友達用のアイコンをロードする
        */
        public void LoadInviteFriendImage(string inviteId, string url, Image image, Action<string, Image, Texture2D> callback)
        {
            bool save = false;
            bool cache = false;
            string path = string.Empty;
            ImageCacheType type = ImageCacheType.LRU;

            // Same pattern as friend icons, but the URL comes from the caller and files go to the
            // invite folder.
            string fileName = inviteId;
            save = true;
            cache = false;
            path = INVITE_PATH;

            // InviteDataから持ってくる
            InternalDownloadImage(url, image, callback, fileName, path, save, cache, type);
        }

        /**
         * @brief トーナメント用のアイコンをロードする
         */
        public void LoadTournamentImage(string fbId, Image image, Action<string, Image, Texture2D> callback)
        {
            bool save = false;
            bool cache = false;
            ImageCacheType type = ImageCacheType.LRU;
            string path = string.Empty;

            // Same as friend icons except that files go to the tournament folder.
            string fileName = fbId;
            save = true;
            cache = false;
            path = TOURNAMENT_PATH;

            // FBから持ってくる
            string url = FacebookManager.Instance.GetPictureURL(fbId);
            InternalDownloadImage(url, image, callback, fileName, path, save, cache, type);
        }

        /**
        * @brief 一般的な画像をロードする
        */
        public void LoadNormalImage(string url, Image image, Action<string, Image, Texture2D> callback, bool save=false, bool cache=false, ImageCacheType cacheType=ImageCacheType.NORMAL, string folder="")
        {
            // A file name is derived only when saving, and the folder then defaults to the images
            // folder.
            string fileName = string.Empty;

            if (save)
            {
                if (string.IsNullOrEmpty(folder))
                {
                    folder = NORMAL_PATH;
                }

                if (!string.IsNullOrEmpty(url))
                {
                    fileName = CImageManager.GetUrlFromFileName(url);
                }
            }

			// With an asset update flagged, "?q=" plus the update time is appended, for example
			// "a.png?q=1700". force skips the local file. The cache and download key is then the
			// versioned URL, while the file name comes from the plain URL.
			if (CGameManager.Instance.AssetBundleVersionUpdate)
			{
				string versionedUrl = string.Format("{0}?q={1}", url, CGameManager.Instance.AssetBundleVersionUpdateTime);
				InternalDownloadImage(versionedUrl, image, callback, fileName, folder, save, cache, cacheType, true);
			}
			else
			{
				InternalDownloadImage(url, image, callback, fileName, folder, save, cache, cacheType);
			}
        }

        /// <summary>
        /// The lookup order is memory cache, then local file unless forced, then an in-flight
        /// download, then a new download. A hit returns early only when a callback is given; with a
        /// null callback the lookup continues.
        /// </summary>
        void InternalDownloadImage(string url, Image image, Action<string, Image, Texture2D> callback,
                                   string fileName, string folder, bool save, bool cache, ImageCacheType cacheType, bool force=false)
        {
            Texture2D texture = null;

            texture = LoadCacheTexture(url);
            if (texture != null && callback != null)
            {
                callback(string.Empty, image, texture);
                return;
            }

            // リソースからロード
            if (!force)
            {
                texture = LoadLocalTexture(folder, fileName);
                if (texture != null && callback != null)
                {
                    callback(string.Empty, image, texture);
                    return;
                }
            }

            // ダウンロードキューに登録されているか
            DownloadingImage download = null;
            // A request that joins an in-flight download adds its callback and, when saving, its
            // folder. The file name set by the first request is kept.
            _downloadingImages.TryGetValue(url, out download);
            if (download != null)
            {
                // 通知を登録
                download.AddCallback(image, callback);

                if (save)
                {
                    download.AddFolder(folder);
                }

                return;
            }

            //	ダウンロードを開始する
            download = new DownloadingImage(url, cache, cacheType, save);
            download.AddCallback(image, callback);

            if (save)
            {
                download.AddFolder(folder);
                download.FileName = fileName;
            }
            // The entry is registered before the coroutine starts, so requests made while it runs
            // join it rather than downloading again.
            _downloadingImages.Add(url, download);

			// Runs through CSceneManager's global coroutine host, since this class has no
			// coroutine runner of its own.
			CSceneManager.Instance.StartGlobalCoroutine(DownloadImage(url));
        }
        
        /// <summary>
        /// After the request completes, a returned texture is cached or saved and then passed to
        /// all callbacks, while a missing texture or an error passes null. The entry is then
        /// removed, so a later request starts a fresh download.
        /// </summary>
        IEnumerator DownloadImage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;

            DownloadingImage download = null;
            _downloadingImages.TryGetValue(www.url, out download);
            if (www.isDone && www.error == null && download != null)
            {
                Texture2D downloaded = www.texture;
                if (downloaded)
                {
                    SaveAndCacheDownloadImage(download, downloaded);
                    download.InvokeCallback(downloaded);
                }
                else
                {
                    download.InvokeCallback(null);
                }
            }
            else if (www.isDone && www.error != null)
            {
                download.InvokeCallback(null);
            }

            _downloadingImages.Remove(www.url);
            www.Dispose();
            www = null;
        }
    }
}
