/*
 * Starts the game from the main menu, then hides the menu panel, or asks the notifications manager
 * to show the missions popup.
 */
using UnityEngine;

public class MainMenuYetiScreen : MonoBehaviour
{
	[SerializeField]
	private UIPanel _mainMenu;
	[SerializeField]
	private MissionsPanelPopup _missions;

	private void Start()
	{
	}

	public void LaunchGame()
	{
		MenuYeti.Instance.GoToGame();
		// GetComponents only reads sprites on the panel's own object, not on its children.
		UISprite[] sprites = this._mainMenu.GetComponents<UISprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].enabled = false;
		}
		NavigationManager.SetActiveState(this._mainMenu.transform, false);
	}

	public void ShowMissions()
	{
		NotificationsManager.AskForPopup(this._missions);
	}
}
