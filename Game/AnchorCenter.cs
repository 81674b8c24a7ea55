using UnityEngine;

/// <summary>
/// Visual indicator in the editor to know how and where a panel is anchored
/// </summary>
public class AnchorCenter : MonoBehaviour
{
    public UIAnchor Anchor
    {
        // Looked up on every access; null if no UIAnchor sits on the same object.
        get { return GetComponent<UIAnchor>(); }
    }
}
