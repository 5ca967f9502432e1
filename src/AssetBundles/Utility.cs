/*
 * Prepares asset bundles at build time and converts bundle metadata between JSON and dictionaries
 * at run time. MakeAssetBundleMeta first renames the bundle named after the platform to a
 * fixed-version copy. It then loads each listed bundle to record its scene or prefab names and an
 * MD5 code. Next it renames or gzip-compresses each bundle into a versioned copy through
 * CopyBundleVersion. Finally it writes the list as JSON and copies it into Assets/Resources. At
 * run time ToJsonAssetBundleMeta and ParseAssetBundleMeta map AssetBundleMeta entries to and from
 * the same JSON field names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace AssetBundles
{
    /// <summary>
    /// Fields shared by the build-time entry and the run-time entry, so both serialize to JSON with
    /// the same keys and ParseAssetBundleMeta can read either shape.
    /// </summary>
    public abstract class AbstractMetaItem
    {
        public string name;
        public double version;
        public string code;
        public string alias;
        public int kind;
        public string badge;
        public string image;
    }

    /// <summary>
    /// Build-time entry written by MakeAssetBundleMeta; the constructor creates both lists so the
    /// scene and prefab loops can Add without null checks.
    /// </summary>
    public class MetaItem : AbstractMetaItem
    {
        public bool permanent;
        public long orgSize;
        public List<string> sceneNames;
        public List<string> prefabs;

        public MetaItem()
        {
            sceneNames = new List<string>();
            prefabs = new List<string>();
        }
    }

    /// <summary>
    /// Run-time entry written by ToJsonAssetBundleMeta: state holds the DownloadState as an int,
    /// and downloadTime holds AssetBundleMeta.recentlyUsedTime.
    /// </summary>
    public class DownloadedMetaItem : AbstractMetaItem
    {
        public int state;
        public ulong fileSize;
        public long downloadTime;
    }


    public class Utility
    {
        public const string META_POSTFIX = ".json";

        public const string AssetBundlesOutputPath = "AssetBundles";

        public const string ASSET_BUNDLE_META_PATH = "Assets/Resources";



        public const string SLOTS_SHARE_DEPENDENCY_NAME = "slots_shared_bundle";


        /// <summary>
        /// {1:#0.0} always prints one decimal and at least one integer digit, so version 2 gives
        /// "2.0" and 0.5 gives "0.5".
        /// </summary>
        public const string ASSET_BUNDLE_HASH_CODE_FORMAT = "SYTATO_HASH_{0}_{1:#0.0}";


        /// <summary>
        /// Uses the version text exactly as given, while the double overload below formats it to
        /// one decimal, e.g. ("slot", 3.0) gives "slot_3.0".
        /// </summary>
        public static string GetAssetBundleFileName(string bundleName, string version)
        {
            return string.Format("{0}_{1}", bundleName, version);
        }

        public static string GetAssetBundleFileName(string bundleName, double version)
        {
            return string.Format("{0}_{1:#0.0}", bundleName, version);
        }


        public static string GetAssetBundleVersion(double version)
        {
            return string.Format("{0:#0.0}", version);
        }


        /// <summary>
        /// The version part of the name is fixed, so on Android this gives "Android_1.3.4.json"; on
        /// an unlisted platform the null platform name concatenates as empty, giving "_1.3.4.json".
        /// </summary>
        public static string GetAssetBundleMetaName()
        {
            return Utility.GetPlatformName() + "_1.3.4" + META_POSTFIX;
        }


        /// <summary>
        /// The name and the one-decimal version go into the format string, and the result is the
        /// 32-character MD5 hex of that text, so equal name and version always give the same code.
        /// </summary>
        public static string GetAssetBundleHash128(string assetBundleName, double version)
        {
            string originString = string.Format(
                ASSET_BUNDLE_HASH_CODE_FORMAT,
                assetBundleName,
                version);

            return CheckMD5FromString(originString);
        }

        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        /// <summary>
        /// Returns null for any platform not listed; MakeAssetBundleMeta stops without writing
        /// anything when it gets null.
        /// </summary>
        static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                default:
                    return null;
            }
        }




        #region MakeAssetBundles
        /// <summary>
        /// Reads the whole bundle into memory and writes a gzip copy; WriteAllBytes overwrites an
        /// existing target. Non-meta downloads are decompressed with GZipStream in DownloadManager.
        /// </summary>
        public static void CompressAssetBundle(string bundleFileName, string newBundleFileName)
        {
            // zip 압축을 해서 별도의 파일에 복사해준다
            byte[] originBytes = File.ReadAllBytes(bundleFileName);
            byte[] compressedBytes = BestHTTP.Decompression.Zlib.GZipStream.CompressBuffer(originBytes);
            File.WriteAllBytes(newBundleFileName, compressedBytes);
        }

        public static string CopyBundleVersion(
            string path,
            string bundleName,
            double v,
            bool compress)
        {
            string version = GetAssetBundleVersion(v);
            return CopyBundleVersion(path, bundleName, version, compress);
        }

        /// <summary>
        /// Returns the path of the versioned bundle copy, or null when an argument is empty or a
        /// copy is missing. For example, path "AB", bundle "slot" and version "1.0" produce
        /// "AB/slot_1.0" and "AB/slot_1.0.manifest". If the source manifest is absent, File.Move
        /// throws rather than returning null.
        /// </summary>
        public static string CopyBundleVersion(string path, string bundleName, string version, bool compress)
        {
            if (string.IsNullOrEmpty(path) ||
                string.IsNullOrEmpty(bundleName) ||
                string.IsNullOrEmpty(version))
                return null;

            string copyName = string.Format("{0}_{1}", bundleName, version);

            string bundleFile = Path.Combine(path, bundleName);
            string copyFile = Path.Combine(path, copyName);

            // Check exist bundle file.
            if (File.Exists(bundleFile) != true)
            {
                return null;
            }


            // compress another file
            if (compress == true)
            {
                CompressAssetBundle(bundleFile, copyFile);

                // After compressing, the original is deleted, so only the versioned gzip file
                // stays in the folder.
                if (File.Exists(bundleFile) == true)
                    File.Delete(bundleFile);

            }
            // move asset
            else
            {
                // File.Move throws if the destination exists, so any earlier copy is removed
                // first.
                if (File.Exists(copyFile) == true)
                    File.Delete(copyFile);

                File.Move(bundleFile, copyFile);
                if (File.Exists(copyFile) != true)
                {
                    return null;
                }
            }


            // copy asset manifest file
            string manifestFileName = string.Format("{0}.manifest", bundleName);
            string copyManifestFileName = string.Format("{0}_{1}.manifest", bundleName, version);

            string manifestFile = Path.Combine(path, manifestFileName);
            string copyManifestFile = Path.Combine(path, copyManifestFileName);


            // Same reason as above: a leftover versioned manifest would make File.Move throw.
            if (File.Exists(copyManifestFile) == true)
                File.Delete(copyManifestFile);

            File.Move(manifestFile, copyManifestFile);

            // Check copy file.
            if (File.Exists(copyManifestFile) != true)
            {
                return null;
            }

            return copyFile;
        }


        // App의 버젼과 홈페이지의 에셋 번들 버젼을 맞춰야 함
        public static void MakeAssetBundleMeta(string path, string[] assetBundleList, bool gzipCompress)
        {
            string platform = Utility.GetPlatformName();
            if (string.IsNullOrEmpty(platform))
                return;
            string outFileName = GetAssetBundleMetaName();
            bool progressive = false;
            if (platform.Equals("Android") || platform.Equals("iOS"))
                progressive = true;


            List<MetaItem> assetBundleMetaList = new List<MetaItem>();
            // The platform bundle is renamed uncompressed to platform_1.3.4 before the loop, and a
            // null result there aborts the build before any meta file is written.
            string path2 = null;


            // AssetBundle 메타데이터는 Zip 압축을 하지 않는다
            if (CopyBundleVersion(path, platform, "1.3.4", false) == null)
                return;


            int i;
            for (i = 0; i < assetBundleList.Length; i++)
            {
                string assetBundleName = assetBundleList[i];

                string originPath = Path.Combine(path, assetBundleName);
                // A bundle that fails to load is skipped entirely: it gets no meta entry, no hash
                // and no versioned copy.
                var assetBundle = AssetBundle.LoadFromFile(originPath);
                if (assetBundle == null)
                    continue;

                MetaItem meta = new MetaItem();
                // The entry is added before its fields are set; the list holds the reference, so
                // the later assignments still appear in the JSON.
                assetBundleMetaList.Add(meta);

                // meta.version is not assigned in this loop, so it keeps 0. The hash is then taken
                // from the name with "0.0", and CopyBundleVersion receives 0.0, giving a copy
                // named like "slot_0.0".
                meta.name = assetBundleName;

                // get practical file size
                meta.orgSize = GetFileSize(originPath);

                // Create hashcode
                meta.code = GetAssetBundleHash128(meta.name, meta.version);



                // Scene bundles cannot load their content as assets, so they record scene names
                // from paths; all other bundles record the names of their GameObject assets.
                if (assetBundle.isStreamedSceneAssetBundle)
                {
                    string[] scenePaths = assetBundle.GetAllScenePaths();
                    if (scenePaths != null && scenePaths.Length > 0)
                    {
                        for (int j = 0; j < scenePaths.Length; j++)
                        {
                            string scenePath = scenePaths[j];
                            // A separator is prepended before the file name is stripped, e.g.
                            // "Assets/Scenes/Slot1.unity" becomes "Slot1".
                            if (!scenePath.StartsWith("" + Path.PathSeparator)) scenePath = Path.PathSeparator + scenePath;
                            scenePath = Path.GetFileNameWithoutExtension(scenePath);
                            meta.sceneNames.Add(scenePath);
                        }
                    }
                }
                else
                {
                    GameObject[] objs = assetBundle.LoadAllAssets<GameObject>();
                    if (objs != null && objs.Length > 0)
                    {
                        for (int k = 0; k < objs.Length; k++)
                        {
                            Object obj = objs[k];
                            string newName = obj.name;

                            meta.prefabs.Add(newName);
                        }
                    }
                }

                // Unload(true) also destroys the objects loaded above and releases the file before
                // CopyBundleVersion moves or deletes it.
                if (assetBundle != null)
                    assetBundle.Unload(true);

                // Copy file bundle version with ZIP! compress and rename manifest file
                path2 = Utility.CopyBundleVersion(path, assetBundleName, meta.version, gzipCompress);
            }

            // path2 is reused here for the meta JSON path, path combined with the platform meta
            // file name.
            path2 = Path.Combine(path, outFileName);
            Debug.Log("PATH -> " + path + " outFile: " + outFileName + " file: " + path2);

            using (StreamWriter sw = new StreamWriter(path2, false))
            {
                LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter(sw);
                jsonWriter.PrettyPrint = true;

                // !바로 위의 설정이 되지 않으면 AssetBundle Meta 파일을 읽지 못함!
                LitJson.JsonMapper.ToJson(assetBundleMetaList, jsonWriter);
            }

            // copy to Resources folder
            string targetPath = Path.Combine(ASSET_BUNDLE_META_PATH, outFileName);

            // File.Copy without the overwrite flag throws when the target exists, so the old copy
            // in Resources is deleted first.
            if (File.Exists(targetPath) == true)
                File.Delete(targetPath);


            File.Copy(path2, targetPath);
        }
        #endregion


        /// <summary>
        /// Dictionary keys are ignored and each non-null value becomes one DownloadedMetaItem. A
        /// null dictionary gives an empty string, and so does any exception, for example a null
        /// code failing at ToString().
        /// </summary>
        public static string ToJsonAssetBundleMeta(Dictionary<string, AssetBundleMeta> dic)
        {
            List<AbstractMetaItem> ls = new List<AbstractMetaItem>();

            string json = null;
            try
            {
                if (dic == null) return string.Empty;

                foreach (KeyValuePair<string, AssetBundleMeta> meta in dic)
                {
                    AssetBundleMeta item = meta.Value;
                    if (item == null)
                        continue;

                    DownloadedMetaItem newItem = new DownloadedMetaItem();

                    newItem.name = item.name;
                    newItem.version = item.version;
                    newItem.code = item.code.ToString();
                    newItem.state = (int)item.state;
                    newItem.fileSize = item.fileSize;
                    newItem.downloadTime = item.recentlyUsedTime;
                    newItem.alias = item.alias;
                    newItem.kind = item.kind;
                    newItem.badge = item.badge;
                    newItem.image = item.image;
                    ls.Add(newItem);
                }

                json = LitJson.JsonMapper.ToJson(ls);
            }
            catch
            {
                return string.Empty;
            }

            return json;
        }

        /// <summary>
        /// Returns null for empty input or any exception, and an empty dictionary when the text
        /// does not parse or its root is not an array. Non-object items and items without a name
        /// are skipped. A repeated name makes dic.Add throw, so the whole result becomes null.
        /// </summary>
        public static Dictionary<string, AssetBundleMeta> ParseAssetBundleMeta(string json, long nowTime = 0)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            Dictionary<string, AssetBundleMeta> dic = new Dictionary<string, AssetBundleMeta>();

            try
            {
                LitJson.JsonData jsonData = SytaTo.JsonWrapper.ToJsonData(json);
                if (jsonData == null)
                {
                    Debug.Log("[AssetBundleManager] Meta json parse Failed");
                    return dic;
                }

                if (jsonData.IsArray)
                {
                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        // 아이템의 Value값을 가져온다
                        LitJson.JsonData itemData = jsonData[i];
                        if (itemData.IsObject == false)
                            continue;

                        // 파싱한 데이터를 베이직카탈로그 타입으로 변환해준다
                        string name = string.Empty;
                        double version = 0;
                        string code = string.Empty;
                        int stateVal = 0;
                        bool permanent = false;
                        long fileSize = 0;
                        long orgSize = 0;
                        long downloadTime = 0;

                        string alias = string.Empty;
                        int kind = 0;
                        string badge = string.Empty;
                        string image = string.Empty;

                        name = SytaTo.JsonWrapper.GetString(itemData, "name");
                        version = SytaTo.JsonWrapper.GetDouble(itemData, "version");
                        code = SytaTo.JsonWrapper.GetString(itemData, "code");
                        permanent = SytaTo.JsonWrapper.GetBoolean(itemData, "permanent");
                        stateVal = SytaTo.JsonWrapper.GetInt(itemData, "state");
                        fileSize = SytaTo.JsonWrapper.GetLong(itemData, "fileSize");
                        orgSize = SytaTo.JsonWrapper.GetLong(itemData, "orgSize");
                        downloadTime = SytaTo.JsonWrapper.GetLong(itemData, "downloadTime");

                        LitJson.JsonData sceneNameArray = SytaTo.JsonWrapper.GetArray(itemData, "sceneNames");
                        LitJson.JsonData prefabsArray = SytaTo.JsonWrapper.GetArray(itemData, "prefabs");

                        alias = SytaTo.JsonWrapper.GetString(itemData, "alias");
                        kind = SytaTo.JsonWrapper.GetInt(itemData, "kind");
                        badge = SytaTo.JsonWrapper.GetString(itemData, "badge");
                        image = SytaTo.JsonWrapper.GetString(itemData, "image");


                        // 데이터의 유요성을 확인한다
                        if (string.IsNullOrEmpty(name))
                            continue;


                        // 딕셔너리로 변환해준다
                        AssetBundleMeta newItem = new AssetBundleMeta();
                        newItem.name = name;
                        newItem.version = version;
                        newItem.code = code;
                        // The int is cast back to DownloadState, mirroring the (int) cast in
                        // ToJsonAssetBundleMeta.
                        newItem.state = (DownloadState)stateVal;
                        newItem.permanent = permanent;
                        // Sizes are read as long and cast to the unsigned fields of
                        // AssetBundleMeta.
                        newItem.fileSize = (ulong)fileSize;
                        // downloadTime in the JSON maps back to recentlyUsedTime, the reverse of
                        // ToJsonAssetBundleMeta.
                        newItem.recentlyUsedTime = downloadTime;
                        newItem.orgSize = (ulong)orgSize;

                        newItem.alias = alias;
                        newItem.kind = kind;
                        newItem.badge = badge;
                        newItem.image = image;


                        // The lists are always created, so missing arrays give empty lists rather
                        // than null; entries that are not strings are dropped.
                        List<string> sceneNames = new List<string>();
                        if (sceneNameArray != null && sceneNameArray.Count > 0)
                        {
                            LitJson.JsonData paramItem = null;
                            for (int j = 0; j < sceneNameArray.Count; j++)
                            {
                                paramItem = sceneNameArray[j];
                                if (paramItem.IsString)
                                    sceneNames.Add(paramItem.ToString());
                            }
                        }

                        newItem.sceneNames = sceneNames;


                        List<string> prefabs = new List<string>();
                        if (prefabsArray != null && prefabsArray.Count > 0)
                        {
                            LitJson.JsonData paramItem = null;
                            for (int j = 0; j < prefabsArray.Count; j++)
                            {
                                paramItem = prefabsArray[j];
                                if (paramItem.IsString)
                                    prefabs.Add(paramItem.ToString());
                            }
                        }

                        newItem.prefabs = prefabs;


                        // Name is the dictionary key, so a duplicate name throws here and the
                        // catch below returns null.
                        dic.Add(name, newItem);
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }

            return dic;
        }


        /// <summary>
        /// Returns 0 for an empty name or a missing file, so a result of 0 does not tell a missing
        /// file from an empty one.
        /// </summary>
        public static long GetFileSize(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return 0;

            if (File.Exists(fileName) == false)
                return 0;

            FileInfo fi = new FileInfo(fileName);

            return fi.Length;
        }



        /// <summary>
        /// Empty input returns an empty string rather than the MD5 of empty text. Each byte becomes
        /// two lowercase hex digits, e.g. 10 becomes "0a". Sixteen bytes therefore already give 32
        /// characters, and the final PadLeft adds nothing.
        /// </summary>
        public static string CheckMD5FromString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return string.Empty;

            byte[] hash = null;
            using (var md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.ASCII.GetBytes(str));
            }

            // hash값을 16진수 스트링으로 변환.
            if (hash != null)
            {
                string code = string.Empty;

                // 1바이트씩 16진수로 바꿔서 code 문자열에 추가해주기
                for (int i = 0; i < hash.Length; i++)
                    code += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');

                return code.PadLeft(32, '0');
            }

            return string.Empty;
        }

        // filename 파일의 md5 값을 구한다
        public static string CheckMD5(string filename)
        {
            // Unlike the string version there is no input check or catch, so a missing file makes
            // File.OpenRead throw to the caller.
            byte[] hash = null;
            using (var md5 = MD5.Create())
            {
                // md5 : 128bit.
                using (var stream = File.OpenRead(filename))
                {
                    hash = md5.ComputeHash(stream);
                }
            }

            // hash값을 16진수 스트링으로 변환.
            if (hash != null)
            {
                string code = string.Empty;

                // 1바이트씩 16진수로 바꿔서 code 문자열에 추가해주기
                for (int i = 0; i < hash.Length; i++)
                    code += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');

                return code.PadLeft(32, '0');   // 32자리로 만들기
            }


            return string.Empty;
        }
    }
} // namespace AssetBundles
