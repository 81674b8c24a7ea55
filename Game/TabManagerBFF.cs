/*
 * Scene-wide manager of a row of tab buttons. It keeps one current button, marks it, and restores
 * the previous one when another clickable tab is chosen. A button named "Button_Back" is treated
 * apart: it never shows the highlight sprite. After a change of current tab every child badge
 * component is refreshed, and choosing a tab that has a badge component first marks its menu as
 * visited.
 */
using UnityEngine;

public class TabManagerBFF : MonoBehaviour {

	public Color 				_defaultTabColor;
	public Color 				_disableTabColor;
	
	// The Singleton instance
	private static TabManagerBFF  _instance 			= null;
	
	/// <summary>
	/// The button currently marked E_CURRENT; it stays null until a tab is chosen, so the first
	/// selection has nothing to restore.
	/// </summary>
	private TabButtonBFF		_currentButton 			= null;
	
	public static TabManagerBFF Instance
    {
        get
        {
            return _instance;
        }
    }
	/////////////////////////////////////////////////
	// MonoBehaviour
	void Awake()
	{
		// If not the only instance: show a message
		if(_instance != null)
		{
			Debug.LogError("[TabManager] Should be unique!");
			// A second manager destroys the earlier one's whole GameObject, so the manager that
			// ran Awake last becomes Instance.
			Destroy(_instance.gameObject);
		}
		
		_instance = this;
	}
	
	void Start()
	{
		
		// At start, all badges are refreshed and every highlight sprite is hidden, except those
		// under Button_Back.
		TabButtonNewItemsOrPromoBFF[] tabButtonsWithPromoOrNewItems = GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
		foreach(TabButtonNewItemsOrPromoBFF tab in tabButtonsWithPromoOrNewItems)
		{
			tab.Refresh();
		}
		
		TabButtonBFF[] allButtons = GetComponentsInChildren<TabButtonBFF>();
		foreach(TabButtonBFF button in allButtons)
		{
			if(!button.name.Equals("Button_Back"))
			{
				UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
				foreach(UISprite sprite in sprites)
				{
					if(sprite.name == "Sprite_HighLight")
					{
						sprite.enabled = false;
					}
				}
			}
		}
	}
	
	void OnDestroy()
    {
		// Clears the static reference so no destroyed manager is reached through Instance; a newer
		// manager that already took over stays.
		if(_instance == this)
			_instance = null;
	}
	
	/// <summary>
	/// Re-evaluates every child badge, as Start and tab changes do.
	/// </summary>
	void OnStateChanged()
	{
		TabButtonNewItemsOrPromoBFF[] tabButtonsWithPromoOrNewItems = GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
		foreach(TabButtonNewItemsOrPromoBFF tab in tabButtonsWithPromoOrNewItems)
		{
			tab.Refresh();
		}
	}
	// End of MonoBehaviour
	/////////////////////////////////////////////////
	
	public void UpdateMapButtonState(TabButtonBFF item)
	{
		// Marks item as current without restoring the previous current button: its sprites take
		// the disabled color and its collider is turned off, unlike SetCurrentTabButton, which
		// shows the highlight instead of recoloring.
		UISprite[] sprites = item.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in sprites)
		{
			sprite.color = _disableTabColor;
		}
		
		item.collider.enabled = false;
		_currentButton = item;
		item.State = TabButtonBFF.EButtonState.E_CURRENT;
	}
	
	public void SetCurrentTabButton(string buttonName)
	{
		TabButtonBFF[] allButtons = GetComponentsInChildren<TabButtonBFF>();
		
		foreach(TabButtonBFF button in allButtons)
		{
			// The name must match exactly; only the first child with that name is used, and an
			// unknown name does nothing.
			if(button.name.Equals(buttonName))
			{
				SetCurrentTabButton(button);
				break;
			}
		}
	}
	
	public void SetCurrentTabButton(TabButtonBFF tabbutton)
	{
		// Only clickable buttons can become current, so clicking the current tab again, or a
		// disabled tab, is ignored.
		if(tabbutton == null || tabbutton.State != TabButtonBFF.EButtonState.E_CLICKABLE)
		{
			return;
		}
		
		// The previous current button gets back the default color, a hidden highlight, an enabled
		// collider and the clickable state.
		if(_currentButton != null)
		{
			UISprite[] sprites = _currentButton.GetComponentsInChildren<UISprite>();
			
			foreach(UISprite sprite in sprites)
			{
				sprite.color = _defaultTabColor;
				if(sprite.name == "Sprite_HighLight")
				{
					sprite.enabled = false;
				}
			}
			
			_currentButton.collider.enabled = true;
			_currentButton.State = TabButtonBFF.EButtonState.E_CLICKABLE;
		}
		
		// Button_Back takes the default color and keeps its collider, although its E_CURRENT state
		// still makes later clicks on it ignored; other tabs show their highlight and lose their
		// collider.
		if(tabbutton.name.Equals("Button_Back"))
		{
			UISprite[] sprites = tabbutton.GetComponentsInChildren<UISprite>();
			
			foreach(UISprite sprite in sprites)
			{
				sprite.color = _defaultTabColor;
			}
		}
		else
		{
			UISprite[] sprites = tabbutton.GetComponentsInChildren<UISprite>();
			
			foreach(UISprite sprite in sprites)
			{
				if(sprite.name == "Sprite_HighLight")
				{
					sprite.enabled = true;
				}
			}
			
			tabbutton.collider.enabled = false;
		}
		
		_currentButton = tabbutton;
		_currentButton.State = TabButtonBFF.EButtonState.E_CURRENT;
		
		TabButtonNewItemsOrPromoBFF tabButtonWithPromoOrNewItems = tabbutton.GetComponent<TabButtonNewItemsOrPromoBFF>();
		if(tabButtonWithPromoOrNewItems != null)
		{
			// Runs before the refresh below, so the chosen tab's new-item badge is cleared in the
			// same call.
			tabButtonWithPromoOrNewItems.VisitMenu();	
		}
		
		TabButtonNewItemsOrPromoBFF[] tabButtonsWithPromoOrNewItems = GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
		foreach(TabButtonNewItemsOrPromoBFF tab in tabButtonsWithPromoOrNewItems)
		{
			tab.Refresh();
		}
	}
	
	public void DisableTabButton(TabButtonBFF tabbutton)
	{
		// The current tab cannot be disabled; any other button is greyed, loses its collider and
		// becomes E_DISABLED, which SetCurrentTabButton then rejects.
		if(tabbutton != null && tabbutton.State != TabButtonBFF.EButtonState.E_CURRENT)
		{
			UISprite[] sprites = tabbutton.GetComponentsInChildren<UISprite>();
			
			foreach(UISprite sprite in sprites)
			{
				sprite.color = _disableTabColor;
			}
			
			tabbutton.collider.enabled = false;
			tabbutton.State = TabButtonBFF.EButtonState.E_DISABLED;
		}
	}
	
	public void DisableTabButtonByName(string buttonName)
	{
		TabButtonBFF[] allButtons = GetComponentsInChildren<TabButtonBFF>();
		
		foreach(TabButtonBFF button in allButtons)
		{
			if(button.name.Equals(buttonName))
			{
				DisableTabButton(button);
				break;
			}
		}
	}
	
	/// <summary>
	/// Resets the row for the map: Button_Back becomes the current button, greyed and unclickable,
	/// while every other tab returns to the default color, a hidden highlight and the clickable
	/// state.
	/// </summary>
	public void EnableAllButtonsOnMap()
	{
		TabButtonBFF[] allButtons = GetComponentsInChildren<TabButtonBFF>();
		
		foreach(TabButtonBFF button in allButtons)
		{
			if(button.name.Equals("Button_Back"))
			{
				UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
			
				foreach(UISprite sprite in sprites)
				{
					sprite.color = _disableTabColor;
				}
				
				button.collider.enabled = false;
				_currentButton = button;
				button.State = TabButtonBFF.EButtonState.E_CURRENT;
			}
			else
			{
				UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
			
				foreach(UISprite sprite in sprites)
				{
					sprite.color = _defaultTabColor;
					if(sprite.name == "Sprite_HighLight")
					{
						sprite.enabled = false;
					}
				}
				
				button.collider.enabled = true;
				button.State = TabButtonBFF.EButtonState.E_CLICKABLE;
			}
		}
		
		TabButtonNewItemsOrPromoBFF[] tabButtonsWithPromoOrNewItems = GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
		foreach(TabButtonNewItemsOrPromoBFF tab in tabButtonsWithPromoOrNewItems)
		{
			tab.Refresh();
		}
	}
}
