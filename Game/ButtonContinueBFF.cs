using UnityEngine;

/// <summary>
/// The weapon screen's Continue button, shown when the player comes back from a mission: it goes
/// on to the map. It sits beside a TabButtonBFF, which the upgrade tutorial disables.
/// </summary>
public class ButtonContinueBFF : MonoBehaviour
{
    public UIPanel mapPanel;

    void OnClick()
    {
        NavigationManager.LaunchSwitchStatic(null, mapPanel);
    }
}
