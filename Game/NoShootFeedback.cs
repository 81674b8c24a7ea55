using UnityEngine;

/// <summary>
/// The scene's pool of "no ammo" effects that the weapons show when their magazine is empty; each
/// instance carries a SimpleFx and an AutoDisposablePooledObject.
/// </summary>
public class NoShootFeedback : MonoBehaviour
{
    [SerializeField]
    private Pool _noAmmoPool = new Pool();

    public static NoShootFeedback Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        _noAmmoPool.Start(gameObject, InitNoAmmo, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void InitNoAmmo(GameObject go)
    {
        go.GetComponent<AutoDisposablePooledObject>().pool = _noAmmoPool;
        Pool.DeactivateBasicFunction(go);
    }

    public GameObject GetNoAmmoInstance()
    {
        return _noAmmoPool.GetInstance();
    }
}
