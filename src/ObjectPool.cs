using System.Collections.Generic;

/// <summary>
/// Keeps the PoolableObjects given back to it (PoolableObject.Dispose) for later use.
/// </summary>
public class ObjectPool<T> where T : PoolableObject
{
    private readonly Stack<T> _objects = new Stack<T>();

    public void PushObject(T obj)
    {
        obj._OnDisableContents();
        obj.gameObject.SetActive(false);
        _objects.Push(obj);
    }
}
