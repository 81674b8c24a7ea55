using UnityEngine;

/// <summary>
/// Navigation button: a click switches from _Source to _Destination with _TransitionType; a null
/// destination goes back through the history. The back key clicks the enabled exit button.
/// </summary>
public class UINavigation : MonoBehaviour
{
	public UIPanel _Source;
	public UIPanel _Destination;
	public ETransitionType _TransitionType = ETransitionType.None;
	public bool _isExitButton = false;

	void OnClick()
	{
		NavigationManager.Instance.LaunchSwitch(_Source, _Destination, _TransitionType);
	}
}
