using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pools of inactive copies of a prefab: CreatePool makes them, Spawn takes one (or makes one
/// more), Recycle puts it back. An object not from a pool is destroyed by Recycle.
/// </summary>
public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();

    /// <summary>The prefab's pool, without copies destroyed since.</summary>
    private static List<GameObject> Pool(GameObject key)
    {
        List<GameObject> list;
        if (!pooled.TryGetValue(key, out list))
        {
            list = new List<GameObject>();
            pooled[key] = list;
        }
        list.RemoveAll(x => !x);
        return list;
    }

    public static void CreatePool<T>(this T prefab, int initialSize) where T : Component
    {
        GameObject key = prefab.gameObject;
        List<GameObject> list = Pool(key);
        while (list.Count < initialSize)
        {
            GameObject obj = Object.Instantiate(key);
            obj.SetActive(false);
            list.Add(obj);
        }
    }

    /// <summary>A pooled copy under parent, with the prefab's local position, rotation and scale.</summary>
    public static T Spawn<T>(this T prefab, Transform parent) where T : Component
    {
        GameObject key = prefab.gameObject;
        List<GameObject> list = Pool(key);

        GameObject obj;
        if (list.Count > 0)
        {
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        else
        {
            obj = Object.Instantiate(key);
        }

        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = key.transform.localPosition;
        obj.transform.localRotation = key.transform.localRotation;
        obj.transform.localScale = key.transform.localScale;
        spawned[obj] = key;
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject key;
        List<GameObject> list;
        if (spawned.TryGetValue(obj, out key) && pooled.TryGetValue(key, out list))
        {
            spawned.Remove(obj);
            obj.SetActive(false);
            list.Add(obj);
        }
        else
        {
            spawned.Remove(obj);
            Object.Destroy(obj);
        }
    }

    /// <summary>Puts back every spawned copy of the prefab.</summary>
    public static void RecycleAll<T>(this T prefab) where T : Component
    {
        GameObject key = prefab.gameObject;
        foreach (GameObject obj in spawned.Where(x => ReferenceEquals(x.Value, key)).Select(x => x.Key).ToList())
        {
            if (obj) obj.Recycle();
            else spawned.Remove(obj);
        }
    }

    /// <summary>Destroys the pooled (inactive) copies of the prefabs with that name and drops their pools.</summary>
    public static void RemovePooledByName(string prefabName)
    {
        foreach (GameObject key in pooled.Keys.Where(x => x.name == prefabName).ToList())
        {
            foreach (GameObject obj in pooled[key])
            {
                if (obj) Object.Destroy(obj);
            }
            pooled.Remove(key);
        }
    }
}
