using UnityEngine;

/// <summary>
/// Asks a yes or no question; yes sends a message to a target found by name.
/// </summary>
public class PopupConfirm : AbstractValbezoPopup 
{
	public UILabel titleLabel;
	public UILabel descLabel;
	public UIButtonMessage yesButton;
	public GameObject _target;
	public string _targetFunctionName;

	void OnClickNo()
	{
		OnFinish();
	}
	
	void OnClickYes()
	{
		// The popup finishes before the message is sent, so the receiver runs after it has closed;
		// a message asked with a title and a text alone has no target.
		OnFinish();
		if(_target != null)
			_target.gameObject.SendMessage(_targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	public override void ShowPopup(params object[] args)
	{
		if(args == null)
			return;
		
		// Expects: title key, description key, then a target GameObject name and a method name, or
		// nothing more for a message that only closes.
		if(args.Length != 4 && args.Length != 2)
		{
			Debug.Log("I need a title, a desc key loc, a target name, and a function target name.");
			return;
		}
		
		if(titleLabel != null)
			titleLabel.KeyLoc = args[0] as string;
		
		if(descLabel != null)
			descLabel.KeyLoc = args[1] as string;

		if(args.Length == 2)
			return;

		// GameObject.Find only finds active objects and returns null when none matches.
		_target = GameObject.Find(args[2] as string);
		_targetFunctionName = args[3] as string;
	}
	
	public override void OnBackActionCalled()
	{
		OnClickNo();
	}
}
