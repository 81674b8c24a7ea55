/*
 * Moves every direct child of this object sideways by half the width of the HUD viewport: to the
 * right when the HUD is on the left, and to the left otherwise. Nothing moves until Init is
 * called, and each call shifts the children again.
 */
using UnityEngine;

/// <summary>
/// Shifts the anchored children by half the width of the HUD viewport
/// </summary>
public class AnchorCenterViewport : MonoBehaviour
{
    [SerializeField] private HUDInGameBFFControl    _bffControls;

    public void Init()
    {
        if(_bffControls != null)
        {
            float       direction = _bffControls.HUDLeft ? 0.5f : -0.5f;
            Rect        viewPort = _bffControls.HUDRect;
            float       offset = direction * viewPort.width;
            Transform   childTransform;
            Vector3     localPosition;

            foreach(Transform child in this.transform)
            {
                childTransform = child.transform;

                localPosition = childTransform.localPosition;
                localPosition.x += offset;
                childTransform.localPosition = localPosition;
            }
        }
    }
}
