using UnityEngine;

/// <summary>
/// A pooled object that gives itself back to the pool it came from.
/// </summary>
public class AutoDisposablePooledObject : MonoBehaviour
{
    [HideInInspector]
    public Pool pool;

    public void AutoDispose()
    {
        pool.DisposeInstance(gameObject);
    }
}
