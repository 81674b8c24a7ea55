/*
 * Shows the in-game pause button only while the menu state is IN_GAME, and swaps it with the pause
 * menu panel when pausing or resuming. Both state subscriptions are taken in Awake and dropped
 * when the scene starts exiting.
 */
using UnityEngine;

public class InGamePauseYetiScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject _pause;
	[SerializeField]
	private UIPanel _menuPause;

	private void Awake()
	{
		this._pause.SetActive(false);
		NavigationManager.SetActiveState(this._menuPause.transform, false);
		MenuYeti.switchingStateEvent += this.ChangeStatePause;
		InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
	}

	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
		MenuYeti.switchingStateEvent -= this.ChangeStatePause;
	}

	private void ChangeStatePause(MenuYeti.EState begin, MenuYeti.EState end)
	{
		// Entering IN_GAME shows the button and leaving it hides the button; any other transition
		// leaves the button as it is.
		if (end == MenuYeti.EState.IN_GAME)
		{
			this._pause.SetActive(true);
		}
		else if (begin == MenuYeti.EState.IN_GAME)
		{
			this._pause.SetActive(false);
		}
	}

	public void OnPause()
	{
		// Paused is flipped, not set, so each OnPause must be matched by one OnResume to get back
		// to the unpaused state.
		InGameScene.Paused = !InGameScene.Paused;
		this._pause.SetActive(false);
		NavigationManager.SetActiveState(this._menuPause.transform, true);
	}

	public void OnResume()
	{
		InGameScene.Paused = !InGameScene.Paused;
		this._pause.SetActive(true);
		NavigationManager.SetActiveState(this._menuPause.transform, false);
	}
}
