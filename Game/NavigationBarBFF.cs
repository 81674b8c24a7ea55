/*
 * Holds an inspector-assigned anchor for the centre of a navigation bar.
 */
using UnityEngine;

public class NavigationBarBFF : MonoBehaviour
{
    public UIAnchor centerAnchor;
    private TabButtonBFF _backButton;
}
