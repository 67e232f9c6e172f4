/*
 * Keeps a growing list of instances of one PoolableObject prefab. Start pre-creates
 * startingPoolCount of them. FetchInstance hands out the first idle one and creates a new one only
 * when none is idle. Instances are never removed, so the pool's size is its peak concurrent use.
 * Awake must run before any spawn, because SpawnInstance parents instances to the container it
 * creates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public PoolableObject prefab;
    public int startingPoolCount;
    protected List<PoolableObject> objectPool;

    Transform objectContainer;

    void Awake()
    {
        objectPool = new List<PoolableObject>();
        objectContainer = new GameObject("[Object Pool] " + prefab.name).transform;
    }

    void Start()
    {
        for (int i = 0; i < startingPoolCount; i++)
        {
            SpawnInstance();
        }
    }

    PoolableObject SpawnInstance()
    {
        PoolableObject poolableObject = Instantiate(prefab);

        poolableObject.name = "[Pooled] " + prefab.name;

        if (poolableObject.parentToPool)
        {
            poolableObject.transform.SetParent(objectContainer);
        }

        // If the instance was parented, this places it at the container's origin; otherwise it
        // goes to the world origin.
        poolableObject.transform.localPosition = Vector3.zero;
        poolableObject.transform.localRotation = Quaternion.identity;

        if (poolableObject.resetScale)
        {
            poolableObject.transform.localScale = Vector3.one;
        }

        objectPool.Add(poolableObject);

        // OnSpawn marks the new instance idle and hides it, so it counts as free until
        // FetchInstance claims it.
        poolableObject.OnSpawn();

        return poolableObject;
    }

    public PoolableObject FetchInstance()
    {
        // Takes the first idle instance in list order; isActive is the only sign of use that is
        // checked.
        PoolableObject poolableObject = objectPool.Find(o => o.isActive == false);

        if (poolableObject == null)
        {
            poolableObject = SpawnInstance();
        }

        poolableObject.OnFetch();

        return poolableObject;
    }
}
