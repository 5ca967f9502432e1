/*
 * Base for pooled MonoBehaviours: Create stores the owning pool and deactivates the object, and
 * Dispose hands it back through PushObject, so Create must run first.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    protected ObjectPool<PoolableObject> pPool;

    public virtual void Create(ObjectPool<PoolableObject> pool)
    {
        pPool = pool;
        gameObject.SetActive(false);
    }

    public virtual void Dispose()
    {
        pPool.PushObject(this);
    }

    public virtual void _OnEnableContents() { }
    public virtual void _OnDisableContents() { }	
}
