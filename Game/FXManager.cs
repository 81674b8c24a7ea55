using UnityEngine;

/// <summary>
/// Marks a scene that plays ground effects: the tap weapon shows its ground hit only when one exists.
/// </summary>
public class FXManager : MonoBehaviour
{
    public static FXManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
