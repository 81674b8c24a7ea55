/*
 * Keeps a fixed set of prefab copies and hands them out, so objects are reused rather than created
 * during play. Pool is a plain serialized class, so Unity does not call its Start; the owner must
 * call Start before the first GetInstance. Copies move between the available and used lists. The
 * optional callbacks run when a copy is created, handed out and given back; ActivateBasicFunction
 * and DeactivateBasicFunction suit the last two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed number of instances of a prefab, made at Start under a parent; GetInstance returns null
/// when all of them are in use.
/// </summary>
[Serializable]
public class Pool
{
    public delegate void Initializer(GameObject go);

    [SerializeField]
    private GameObject _prefab;

    [SerializeField]
    private int _size = 10;

    private List<GameObject> _available = new List<GameObject>();
    private List<GameObject> _used = new List<GameObject>();
    private Initializer _onGet;
    private Initializer _onDispose;

    public static void ActivateBasicFunction(GameObject go)
    {
        go.SetActive(true);
    }

    public static void DeactivateBasicFunction(GameObject go)
    {
        go.SetActive(false);
    }

    public void Start(GameObject parent, Initializer onCreate, Initializer onGet, Initializer onDispose)
    {
        _onGet = onGet;
        _onDispose = onDispose;
        // The callbacks are stored before this check, so with no prefab the pool stays empty and
        // every GetInstance returns null.
        if (_prefab == null)
            return;
        for (int i = 0; i < _size; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(_prefab) as GameObject;
            go.transform.parent = parent.transform;
            if (onCreate != null)
                onCreate(go);
            _available.Add(go);
        }
    }

    public GameObject GetInstance()
    {
        if (_available.Count == 0)
            return null;
        // Copies are taken from the end of the list, so the one given back most recently is handed
        // out first.
        GameObject go = _available[_available.Count - 1];
        _available.RemoveAt(_available.Count - 1);
        _used.Add(go);
        if (_onGet != null)
            _onGet(go);
        return go;
    }

    public void DisposeInstance(GameObject go)
    {
        // An object that is not in use is ignored, so disposing a copy twice does not list it
        // twice as available.
        if (!_used.Remove(go))
            return;
        _available.Add(go);
        if (_onDispose != null)
            _onDispose(go);
    }

    /// <summary>
    /// Gives back every instance in use for which condition is true.
    /// </summary>
    public void DisposeAll(Func<GameObject, bool> condition)
    {
        // Copies are taken over a snapshot, since DisposeInstance removes entries from _used
        // during the loop.
        foreach (GameObject go in _used.ToArray())
        {
            if (condition(go))
                DisposeInstance(go);
        }
    }

    public void ApplyOnAll(Initializer function)
    {
        // The function runs on every copy, available first and then used. Snapshots let it get or
        // dispose copies without breaking the loops.
        foreach (GameObject go in _available.ToArray())
            function(go);
        foreach (GameObject go in _used.ToArray())
            function(go);
    }
}
