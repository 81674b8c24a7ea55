/*
 * Holds a tab's state for TabManagerBFF and, on click, asks the manager to make this tab current;
 * the click does nothing when no manager exists.
 */
using UnityEngine;

public class TabButtonBFF : MonoBehaviour {

	public enum EButtonState
	{
		E_CURRENT,
		E_CLICKABLE,
		E_DISABLED
	}
	
	private EButtonState _state = EButtonState.E_CLICKABLE;
	
	public EButtonState State
	{
		get { return _state; }
		set { _state = value; }
	}
	
	public void OnClick()
	{
		if(TabManagerBFF.Instance != null)
		{
			TabManagerBFF.Instance.SetCurrentTabButton(this);
		}
	}
}
