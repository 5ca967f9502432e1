// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest. The art
// is not here: a bundle is any file that exists (named after the file), and an asset loaded from
// it is a blank placeholder of the asked type, named after the asset.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        bool unloaded;

        // Unity keeps a bundle's scenes apart from its assets; the stand-in bundles hold assets.
        public bool isStreamedSceneAssetBundle
        {
            get { return false; }
        }

        // Null when the file does not exist, as Unity's loader gives for a missing bundle.
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (unloaded || string.IsNullOrEmpty(name) || type == null)
            {
                return null;
            }
            return StandIn.Engine.LoadPlaceholderAsset(Path.GetFileNameWithoutExtension(name), type);
        }

        // The assets are not listed anywhere here, so a bundle reports none.
        public T[] LoadAllAssets<T>() where T : Object
        {
            return new T[0];
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
            SetDone();
        }

        public AssetBundle assetBundle { get; private set; }
    }
}
