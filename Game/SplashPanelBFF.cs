/*
 * Lets its panel be seen only on the first enable of the run, since the flag is static; on later
 * enables it hides itself, activates the configured panel and sends that panel onSwitchFinished.
 */
using UnityEngine;

public class SplashPanelBFF : MonoBehaviour {
	
	public UIPanel	_GoDirectlyToThatPanel;
	
	private static bool	_bSplashScreenDisplayed = false;
		
	public void OnEnable()
	{
		// Display the Splash Screen only for Launch
		if (!_bSplashScreenDisplayed)
		{
			_bSplashScreenDisplayed = true;
		}
		else if (_GoDirectlyToThatPanel)
		{
			NavigationManager.SetActiveState(transform, false);
			NavigationManager.SetActiveState(_GoDirectlyToThatPanel.transform, true);
			_GoDirectlyToThatPanel.SendMessage("onSwitchFinished");
		}
	}
}
