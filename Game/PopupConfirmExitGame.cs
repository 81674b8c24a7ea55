/*
 * Asks whether to leave the game: yes quits the application, while no or the back action closes
 * the popup and sends the no-method message to a target found by name.
 */
using UnityEngine;

public class PopupConfirmExitGame : AbstractValbezoPopup 
{
	public UILabel titleLabel;
	public UILabel descLabel;
	public GameObject _target;
	public string _targetYesFunctionName;
	public string _targetNoFunctionName;

	void OnClickNo()
	{
		OnFinish();
		
		_target.gameObject.SendMessage(_targetNoFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnClickYes()
	{
		Debug.Log("[Menu] we quit");
		
		Application.Quit();
	}
	
	public override void ShowPopup(params object[] args)
	{
		if(args == null)
			return;
		
		// Exactly four arguments are accepted: title key, description key, target object name,
		// then the method name sent on no.
		if(args.Length != 4)
		{
			Debug.Log("I need a title, a desc key loc, a target name and a no function target name.");
			return;
		}
		
		titleLabel.KeyLoc = args[0] as string;
		descLabel.KeyLoc = args[1] as string;
		_target = GameObject.Find(args[2] as string);		
		_targetNoFunctionName = args[3] as string;
	}
	
	public override void OnBackActionCalled()
	{
		OnClickNo();
	}
}
