using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kinds of pooled object; the value indexes ObjectPool.objectPrefabs.
/// </summary>
public enum Type
{
    board
}

/// <summary>
/// Keeps ready copies of each prefab so balls are reused, not created, during play. Pooled objects
/// stay active with their renderers off, so they are never seen.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;
    public GameObject[] objectPrefabs;
    /// <summary>
    /// At most 13 balls are out at once: a full ring, or twelve and the centre ball. 16 leaves room.
    /// </summary>
    public int amountToBuffer = 16;

    List<GameObject>[] pooledObjects;

    void Awake()
    {
        instance = this;
    }

    public void Initialize()
    {
        pooledObjects = new List<GameObject>[objectPrefabs.Length];

        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            pooledObjects[i] = new List<GameObject>();

            for (int n = 0; n < amountToBuffer; n++)
            {
                PoolObjectType(NewObject(i), (Type)i);
            }
        }
    }

    GameObject NewObject(int index)
    {
        var go = Instantiate(objectPrefabs[index], Vector3.zero, Quaternion.identity);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Hands out a pooled object; when none is left, a new one is made unless onlyPooled is set.
    /// </summary>
    public GameObject GetObjectForTypeInt(Type type, bool onlyPooled)
    {
        var pool = pooledObjects[(int)type];

        if (pool.Count > 0)
        {
            var go = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            return go;
        }

        return onlyPooled ? null : NewObject((int)type);
    }

    public void PoolObjectType(GameObject obj, Type type)
    {
        obj.transform.SetParent(transform);
        pooledObjects[(int)type].Add(obj);
    }
}
