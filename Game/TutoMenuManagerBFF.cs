using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that opens one group of tutorial panels at a time, chosen by ETuto.
/// </summary>
public class TutoMenuManagerBFF : MonoBehaviour {

	public enum ETuto
	{
		E_MAP,
		E_BRIEF,
		E_MAP_TO_WEAPON,
		E_WEAPON_TO_UPGRADE,
		E_UPGRADE,
		E_BACK_TO_MAP,
	}
	
	[SerializeField] private List<UIPanel>	_panelTutoMap = new List<UIPanel>();
	[SerializeField] private List<UIPanel>	_panelTutoBrief = new List<UIPanel>();
	[SerializeField] private List<UIPanel>	_panelTutoMapToWeapon = new List<UIPanel>();
	[SerializeField] private List<UIPanel>	_panelTutoWeapon = new List<UIPanel>();
	[SerializeField] private List<UIPanel>	_panelTutoUpgrade = new List<UIPanel>();
	[SerializeField] private List<UIPanel>	_panelTutoBackToMapFromUpgrade = new List<UIPanel>();
	
	private List<UIPanel>	_currentPanel;
	
	private List<UIPanel> GetPannel(ETuto eTuto)
	{
		switch (eTuto)
		{
			// MAP
			case ETuto.E_MAP:
				return _panelTutoMap;
			
			// BRIEFING
			case ETuto.E_BRIEF:
				return _panelTutoBrief;
			
			// Before opening menu Loadout 
			case ETuto.E_MAP_TO_WEAPON:
				return _panelTutoMapToWeapon;
			
			// Before opening menu Upgrade
			case ETuto.E_WEAPON_TO_UPGRADE:
				return _panelTutoWeapon;
			
			// Menu Upgrade
			case ETuto.E_UPGRADE:
				return _panelTutoUpgrade;
				
			// Going back to map from Loadout
			case ETuto.E_BACK_TO_MAP:
				return _panelTutoBackToMapFromUpgrade;

			default:
				return null;
		}
	}
	
	// The Singleton instance
	private static TutoMenuManagerBFF _instance = null;
	
	public static TutoMenuManagerBFF Instance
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
			Debug.LogError("[TutoMenuManager] Should be unique!");
			Destroy(_instance.gameObject);
		}
		
		_instance = this;		
    }
	
	void Start()
	{
		// Takes over the singleton if Awake did not register this instance.
		if(_instance == null || _instance != this)
		{
			Debug.LogError("[TutoMenuManager] Has not been Awaken! And is null? " + (_instance == null));
			if(_instance != null)
				Destroy(_instance.gameObject);
			_instance = this;
		}
	}

	void OnDestroy()
    {
		if(_instance == this)
			_instance = null;
	}
	// End of MonoBehaviour
	/////////////////////////////////////////////////
	
	public bool IsDisplayingTuto
	{
		get
		{
			// True while a tutorial group is open; DisplayTuto and HideTuto clear it.
			return _currentPanel != null;
		}
	}
	
	public void Activate()
	{
		gameObject.SetActive(true);
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
	}
	
	public void DisplayTuto(ETuto eTuto)
	{
		// Closes whatever group is open before opening the requested one.
		if (_currentPanel != null)
		{
			// close all current tuto (only one bu maybe several will be open at same time 
			// so it's easier to have a generic code that will close and open all typed tutorial).
			foreach(UIPanel curPanel in _currentPanel)
			{
				NavigationManager.SetActiveState(curPanel.transform, false);	
			}
		}
		
		_currentPanel = null;
		
		if (GetPannel(eTuto) != null)
		{
			_currentPanel = GetPannel(eTuto);
			
			foreach(UIPanel curPanel in _currentPanel)
			{
				NavigationManager.SetActiveState(curPanel.transform, true);	
			}	
		}
		else
		{
			Debug.LogError("[TutoMenuManager] null tuto Panel for " + eTuto);
		}
	}
	
	public void HideTuto(ETuto eTuto)
	{
		// Compares list references, so only the group that is actually open gets hidden.
		if (_currentPanel == GetPannel(eTuto))
		{
			_currentPanel = null;
			
			foreach(UIPanel curPanel in GetPannel(eTuto))
			{
				// Close the tuto
				NavigationManager.SetActiveState(curPanel.transform, false);	
			}
		}
	}
}
