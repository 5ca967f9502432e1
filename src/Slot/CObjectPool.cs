using UnityEngine;

namespace SytaTo.Slot
{
    /// <summary>
    /// The slot machines' shared pool of symbol objects (CSlot fills it, the reels spawn and
    /// unspawn symbols). The work is CImageFontPool's; a new pool is started when the old one's
    /// holder went away with its scene.
    /// </summary>
    public static class CObjectPool
    {
        private static CImageFontPool _pool;

        private static CImageFontPool Pool
        {
            get
            {
                if (_pool == null || _pool.instance == null)
                {
                    _pool = new CImageFontPool();
                }
                return _pool;
            }
        }

        public static void AddPoolItem(GameObject prefab, int count)
        {
            Pool.AddPoolItem(prefab, count);
        }

        public static void CreateStartupPools()
        {
            Pool.CreateStartupPools();
        }

        public static GameObject Spawn(GameObject prefab)
        {
            return Pool.Spawn(prefab);
        }

        public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 localPosition)
        {
            return Pool.Spawn(prefab, parent, localPosition);
        }

        public static void Unspawn(GameObject obj)
        {
            Pool.Unspawn(obj);
        }

        /// <summary>
        /// The sprite a symbol prefab shows (its SpriteRenderer's), or null.
        /// </summary>
        public static Sprite getSprite(GameObject prefab)
        {
            if (prefab == null)
            {
                return null;
            }
            SpriteRenderer renderer = prefab.GetComponent<SpriteRenderer>();
            return renderer != null ? renderer.sprite : null;
        }
    }
}
