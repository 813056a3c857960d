using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 对象缓存池: keeps instances of the prefabs listed in pooledPrefabs. GetObject gives an inactive
/// instance (null for a prefab not listed); PoolObject takes back an instance it gave.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
    public static GameObjectPool current;

    public List<GameObject> pooledPrefabs = new List<GameObject>();

    private Dictionary<GameObject, List<GameObject>> freeObjects = new Dictionary<GameObject, List<GameObject>>();
    private Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

    void Awake()
    {
        current = this;
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    public GameObject GetObject(GameObject prefab)
    {
        if (prefab == null || !pooledPrefabs.Contains(prefab))
        {
            return null;
        }
        List<GameObject> free;
        if (!freeObjects.TryGetValue(prefab, out free))
        {
            free = new List<GameObject>();
            freeObjects[prefab] = free;
        }
        while (free.Count > 0)
        {
            GameObject go = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            // An instance destroyed while out of the pool is forgotten.
            if (go != null)
            {
                return go;
            }
        }
        GameObject ins = Instantiate(prefab);
        ins.SetActive(false);
        // Every instance keeps the prefab's name, so copies of one prefab can be told apart by name.
        ins.name = prefab.name;
        ins.transform.SetParent(transform, false);
        prefabOfInstance[ins] = prefab;
        return ins;
    }

    public bool PoolObject(GameObject go)
    {
        GameObject prefab;
        if (go == null || !prefabOfInstance.TryGetValue(go, out prefab))
        {
            return false;
        }
        go.SetActive(false);
        go.transform.SetParent(transform, false);
        List<GameObject> free = freeObjects[prefab];
        if (!free.Contains(go))
        {
            free.Add(go);
        }
        return true;
    }
}
