using UnityEngine;

/// <summary>
/// Shows the pause button only while in game state.
/// </summary>
public class InGameYetiScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject _pause;

	private void Awake()
	{
		this._pause.SetActive(false);
		MenuYeti.switchingStateEvent += new System.Action<MenuYeti.EState, MenuYeti.EState>(this.ChangeStatePause);
		InGameScene.StartExitInGameSceneEvent += new InGameScene.func(this.OnStartExitScene);
	}

	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(this.OnStartExitScene);
		MenuYeti.switchingStateEvent -= new System.Action<MenuYeti.EState, MenuYeti.EState>(this.ChangeStatePause);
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
		// Toggles the pause flag; calling twice unpauses.
		InGameScene.Paused = !InGameScene.Paused;
	}
}
