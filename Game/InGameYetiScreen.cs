/*
 * Shows the pause button while the menu state is IN_GAME and hides it when that state is left.
 * OnPause flips the scene's Paused flag without opening a menu.
 */
using UnityEngine;

public class InGameYetiScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject _pause;

	private void Awake()
	{
		this._pause.SetActive(false);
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
		// The flag is flipped, so a second call resumes the game.
		InGameScene.Paused = !InGameScene.Paused;
	}
}
