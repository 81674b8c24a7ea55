/*
 * Coin shop popup. On show it logs an entry event and shows either the in-app purchase content or
 * the alternative content, depending on the build configuration; it also initialises each
 * DollarPurchaseItem child and pauses an in-game scene. OnExit logs whether a purchase was
 * flagged, closes, and resumes play only if the game was not already paused before the popup
 * opened.
 */
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public class PopupDollar : AbstractValbezoPopup {

	private bool _wasPausedBeforeShowPopup;
	private bool _purchaseHasBeenMade;
	
	[SerializeField]
	private GameObject _inAppGameObject;	
	[SerializeField]
	private GameObject _noInAppGameObject;
	
	public override void ShowPopup(params object[] args)
    {
		_purchaseHasBeenMade = false;
		
		Valbezo.Analytics.instance.LogEvent("coinsPopupEnters", new Dictionary<string,string>());
		
		bool isInAppAvailable = true;
		// In-app content is shown unless the build config variable exists and equals "premium";
		// with no such variable it stays available.
		if(BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
		{
			isInAppAvailable = !BuildConfigVariables.Instance["valbezo.application.type"].Equals("premium");
		}
		
		if(_inAppGameObject != null)
		{
			_inAppGameObject.SetActive(isInAppAvailable);
		}
		
		if(_noInAppGameObject != null)
		{
			_noInAppGameObject.SetActive(!isInAppAvailable);
		}
		
		if(isInAppAvailable)
		{
			foreach(DollarPurchaseItem dpi in GetComponentsInChildren<DollarPurchaseItem>())
			{
				dpi.Init(this);
			}
		}

		// Recorded before pausing, so OnExit leaves an already paused game paused.
		_wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
		
		if(InGameScene.IsInGame)
		{
			InGameScene.Pause();
		}
    }

    void OnExit()
    {
		if(_purchaseHasBeenMade)
		{
			Valbezo.Analytics.instance.LogEvent("coinsPopupLeaveWithPurchase",new Dictionary<string,string>());
		}
		else
		{
			Valbezo.Analytics.instance.LogEvent("coinsPopupLeaveWithoutPurchase",new Dictionary<string,string>());		
		}
		_purchaseHasBeenMade = false;
		
		OnFinish();
		if(InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
		{
			InGameScene.Resume();
		}
    }

	public override void OnBackActionCalled()
    {
		OnExit();
    }
	
	/// <summary>
	/// Sets the flag that OnExit reads to choose which leave event to log; ShowPopup and OnExit
	/// both reset it.
	/// </summary>
	public void OnPurchaseHasBeenMadeWithinMenu()
	{
		_purchaseHasBeenMade = true;
	}
}
