using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Copies of an original component's object, made ahead and reused: a fetched copy is active, a recycled one
/// is inactive under the pool's parent. A given parent is kept across scene loads; a pool without one goes with its scene.
/// </summary>
public class ObjectPool<T> where T : Component {

    private T m_original;
    private Transform m_parent;
    private List<T> m_unused = new List<T>();
    private List<T> m_used = new List<T>();

    public ObjectPool(T original, int count, Transform parent) {
        m_original = original;
        m_parent = parent;
        if (parent != null) Object.DontDestroyOnLoad(parent.gameObject);
        for (int i = 0; i < count; i++) {
            m_unused.Add(CreateObject());
        }
    }

    private T CreateObject() {
        T obj = Object.Instantiate(m_original.gameObject).GetComponent<T>();
        obj.gameObject.SetActive(false);
        obj.transform.parent = m_parent;
        return obj;
    }

    public T FetchObject() {
        return FetchObject(m_parent);
    }

    public T FetchObject(Transform parent) {
        T obj;
        if (m_unused.Count > 0) {
            // Taken from the end so removal is cheap; an empty pool makes a new copy, so a fetch
            // never fails and the pool grows.
            obj = m_unused[m_unused.Count - 1];
            m_unused.RemoveAt(m_unused.Count - 1);
        } else {
            obj = CreateObject();
        }
        m_used.Add(obj);
        obj.transform.parent = parent;
        obj.gameObject.SetActive(true);
        return obj;
    }

    public void RecycleObject(T obj) {
        // An object not fetched from this pool, or already recycled, is ignored, so it never goes
        // into the unused list twice.
        if (!m_used.Remove(obj)) return;
        obj.gameObject.SetActive(false);
        obj.transform.parent = m_parent;
        m_unused.Add(obj);
    }

    public void RecylceAllObjects() {
        // A copy, because RecycleObject removes from m_used while the loop runs.
        foreach (T obj in m_used.ToArray()) {
            RecycleObject(obj);
        }
    }

    public void DestroyObjects() {
        foreach (T obj in m_used) {
            // Copies already destroyed elsewhere are skipped.
            if (obj != null) Object.Destroy(obj.gameObject);
        }
        foreach (T obj in m_unused) {
            if (obj != null) Object.Destroy(obj.gameObject);
        }
        m_used.Clear();
        m_unused.Clear();
    }
}
