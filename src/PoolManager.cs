using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs: GetObject hands out an inactive instance of the prefab, or a new
/// one, active; Release deactivates it for the next GetObject.
/// </summary>
public class PoolManager : MonoBehaviour
{
    private static PoolManager sInstance;
    public static PoolManager Get
    {
        get { return sInstance; }
    }

    Dictionary<GameObject, List<GameObject>> mFree = new Dictionary<GameObject, List<GameObject>>();
    Dictionary<GameObject, GameObject> mPrefabOf = new Dictionary<GameObject, GameObject>();

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    public GameObject GetObject(GameObject prefab)
    {
        return GetObject(prefab, prefab.transform.position, prefab.transform.rotation, string.Empty);
    }

    /// <summary>
    /// An instance at the position; with a name, the instance takes it.
    /// </summary>
    public GameObject GetObject(GameObject prefab, Vector3 position, Quaternion rotation, string name)
    {
        List<GameObject> free;
        if (!mFree.TryGetValue(prefab, out free))
        {
            free = new List<GameObject>();
            mFree[prefab] = free;
        }

        // Instances destroyed with their scene are gone from the pool.
        free.RemoveAll(go => go == null);

        GameObject instance;
        if (free.Count > 0)
        {
            instance = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            instance.transform.SetParent(null);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.SetActive(true);
        }
        else
        {
            instance = Instantiate(prefab, position, rotation);
            instance.name = prefab.name;
            mPrefabOf[instance] = prefab;
        }

        if (!string.IsNullOrEmpty(name))
        {
            instance.name = name;
        }
        return instance;
    }

    /// <summary>
    /// Deactivates an instance for reuse; an object that no pool made is destroyed.
    /// </summary>
    public void Release(GameObject instance)
    {
        if (instance == null)
        {
            return;
        }

        GameObject prefab;
        if (!mPrefabOf.TryGetValue(instance, out prefab))
        {
            Destroy(instance);
            return;
        }

        List<GameObject> free = mFree[prefab];
        if (!free.Contains(instance))
        {
            instance.SetActive(false);
            instance.transform.SetParent(transform);
            free.Add(instance);
        }
    }

    public void ReleaseDelayed(GameObject instance, float delay)
    {
        StartCoroutine(ReleaseLater(instance, delay));
    }

    IEnumerator ReleaseLater(GameObject instance, float delay)
    {
        yield return new WaitForSeconds(delay);
        Release(instance);
    }
}
