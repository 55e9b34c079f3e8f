// Stand-in for the TrashMan object pool asset: clones of a prefab are reused instead of being
// made and destroyed again.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out clones of prefabs and takes them back for reuse.
/// </summary>
public static class TrashMan
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> prefabOfClone = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// An active clone of the prefab at the given place, reused from the pool when one is there.
    /// </summary>
    public static GameObject spawn(GameObject prefab, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
    {
        GameObject clone = null;
        if (pools.TryGetValue(prefab, out Stack<GameObject> pool))
        {
            while (clone == null && pool.Count > 0)
            {
                clone = pool.Pop();
            }
        }
        if (clone == null)
        {
            clone = Object.Instantiate(prefab);
            prefabOfClone[clone] = prefab;
        }
        clone.transform.position = position;
        // A zero rotation (new Quaternion()) stands for no rotation.
        clone.transform.rotation = rotation.x == 0f && rotation.y == 0f && rotation.z == 0f && rotation.w == 0f ? Quaternion.identity : rotation;
        clone.SetActive(true);
        return clone;
    }

    /// <summary>
    /// Takes a clone back into its pool, inactive and without a parent; other objects are destroyed.
    /// </summary>
    public static void despawn(GameObject go)
    {
        if (!prefabOfClone.TryGetValue(go, out GameObject prefab))
        {
            Object.Destroy(go);
            return;
        }
        // Clones it holds go back to their own pools, so a clone handed out again holds none.
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
        {
            if (child != go.transform && prefabOfClone.ContainsKey(child.gameObject))
            {
                despawn(child.gameObject);
            }
        }
        go.SetActive(false);
        go.transform.SetParent(null);
        if (!pools.TryGetValue(prefab, out Stack<GameObject> pool))
        {
            pools[prefab] = pool = new Stack<GameObject>();
        }
        if (!pool.Contains(go))
        {
            pool.Push(go);
        }
    }
}
