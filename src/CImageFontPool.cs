using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of template objects (ImageFont's glyphs, CObjectPool's symbols). The templates
/// and the copies put back wait, inactive, under an inactive holder object (instance).
/// </summary>
public class CImageFontPool
{
    public GameObject instance;

    private readonly Dictionary<GameObject, int> _startupCounts = new Dictionary<GameObject, int>();
    private readonly Dictionary<GameObject, List<GameObject>> _pooled = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> _spawned = new Dictionary<GameObject, GameObject>();

    public CImageFontPool()
    {
        instance = new GameObject("_Pool_");
        instance.SetActive(false);
    }

    /// <summary>
    /// Puts the holder under parent, so it goes away with it.
    /// </summary>
    public void setParent(GameObject parent)
    {
        instance.transform.SetParent(parent.transform, false);
    }

    /// <summary>
    /// Registers a template with the number of copies CreateStartupPools makes ahead (the larger
    /// count wins when a template is added twice).
    /// </summary>
    public void AddPoolItem(GameObject prefab, int count)
    {
        int old;
        if (!_startupCounts.TryGetValue(prefab, out old) || old < count)
        {
            _startupCounts[prefab] = count;
        }
    }

    public void CreateStartupPools()
    {
        foreach (KeyValuePair<GameObject, int> item in _startupCounts)
        {
            List<GameObject> list = PoolOf(item.Key);
            while (list.Count < item.Value)
            {
                GameObject obj = GameObject.Instantiate(item.Key);
                obj.transform.SetParent(instance.transform, false);
                obj.SetActive(false);
                list.Add(obj);
            }
        }
    }

    public void CreateStartupPoolsImage()
    {
        CreateStartupPools();
    }

    public GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, null, Vector3.zero);
    }

    public GameObject Spawn(GameObject prefab, Transform parent)
    {
        return Spawn(prefab, parent, Vector3.zero);
    }

    /// <summary>
    /// A waiting copy of prefab (or a new one), active, under parent at the local position.
    /// </summary>
    public GameObject Spawn(GameObject prefab, Transform parent, Vector3 localPosition)
    {
        List<GameObject> list = PoolOf(prefab);
        GameObject obj = null;
        while (obj == null && list.Count > 0)
        {
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        if (obj == null)
        {
            obj = GameObject.Instantiate(prefab);
        }
        _spawned[obj] = prefab;
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = localPosition;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Puts a spawned copy back to wait under the holder; an object the pool did not make is
    /// destroyed.
    /// </summary>
    public void Unspawn(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (!_spawned.TryGetValue(obj, out prefab) || instance == null)
        {
            _spawned.Remove(obj);
            GameObject.Destroy(obj);
            return;
        }
        _spawned.Remove(obj);
        obj.SetActive(false);
        obj.transform.SetParent(instance.transform, false);
        PoolOf(prefab).Add(obj);
    }

    private List<GameObject> PoolOf(GameObject prefab)
    {
        List<GameObject> list;
        if (!_pooled.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            _pooled[prefab] = list;
        }
        return list;
    }
}
