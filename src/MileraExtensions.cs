using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers used across the game: a fresh random seed, vector copies with one component
/// changed, and pooling of prefab copies (Spawn / Recycle).
/// </summary>
public static class MileraExtensions
{
    // Seeds come from their own generator, never from UnityEngine.Random, whose state is seeded
    // by the deal itself (the same seed would then give the same "new" seed).
    static System.Random seedSource = new System.Random(Guid.NewGuid().GetHashCode());

    // Recycled copies per prefab, and the prefab each spawned copy came from.
    static Dictionary<Component, List<Component>> pool = new Dictionary<Component, List<Component>>();
    static Dictionary<Component, Component> prefabOf = new Dictionary<Component, Component>();

    /// <summary>
    /// A fresh positive seed on every call.
    /// </summary>
    public static int getRandomSeed()
    {
        return seedSource.Next(1, int.MaxValue);
    }

    public static Vector3 MoveXTo(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 MoveYTo(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 MoveZTo(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector2 NewY(this Vector2 v, float y)
    {
        v.y = y;
        return v;
    }

    /// <summary>
    /// A copy of the prefab under parent, at the prefab's own local position. A recycled copy of
    /// the same prefab is reused when there is one.
    /// </summary>
    public static T Spawn<T>(this T prefab, Transform parent) where T : Component
    {
        return Spawn(prefab, parent, prefab.transform.localPosition);
    }

    public static T Spawn<T>(this T prefab, Transform parent, Vector3 localPosition) where T : Component
    {
        T obj;
        List<Component> free;

        if (pool.TryGetValue(prefab, out free) && free.Count > 0)
        {
            obj = (T)free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            obj.transform.SetParent(parent, false);
        }
        else
        {
            obj = UnityEngine.Object.Instantiate(prefab, parent);
            prefabOf[obj] = prefab;
        }

        obj.transform.localPosition = localPosition;
        obj.transform.localRotation = prefab.transform.localRotation;
        obj.transform.localScale = prefab.transform.localScale;
        obj.gameObject.SetActive(true);

        return obj;
    }

    /// <summary>
    /// Deactivates the copy and keeps it for the next Spawn of its prefab. It is parented where
    /// the prefab lives, so it leaves the hierarchy it was used in.
    /// </summary>
    public static void Recycle<T>(this T obj) where T : Component
    {
        obj.gameObject.SetActive(false);

        Component prefab = prefabOf[obj];

        if (prefab.transform.parent != null)
            obj.transform.SetParent(prefab.transform.parent, false);

        List<Component> free;

        if (!pool.TryGetValue(prefab, out free))
        {
            free = new List<Component>();
            pool[prefab] = free;
        }

        free.Add(obj);
    }
}
