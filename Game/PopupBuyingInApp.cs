/*
 * Shows the progress of one in-app purchase. ShowPopup takes a ShopInApp, listens for its
 * completion event, and shows a busy message with the close button hidden. InAppPurchaseComplete
 * then picks the result text. On success or cancel it starts the auto-dismiss timer, which
 * UpdateSpecific advances each frame; on failure it shows the button, so the player closes the
 * popup by tap or back action.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Extensions;

public class PopupBuyingInApp : AbstractValbezoPopup
{    
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UIButton _button;
	[SerializeField]
    private GameObject _hideOnResult;
    
	[SerializeField]
	private float _autoDismissTime = 2.0f;
	/// <summary>
	/// Negative means stopped; any value of zero or more counts up in seconds until it passes
	/// _autoDismissTime.
	/// </summary>
	float _timerAutoDismiss = -1.0f;
	
    static string _shopBusyKeyLoc = "Menu_InAppPopup_Busy";
    
    static string _shopSuccessKeyLoc = "Menu_InAppPopup_Success";
    
    static string _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";
	
    static string _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";
	
	public override void UpdateSpecific()
	{
		// With the default 2.0 and frames of 0.5 s, a timer set to 0.01 reads 0.51, 1.01, 1.51,
		// then 2.01, so OnFinish runs on the fourth frame; the reset to -1 keeps it from running
		// again.
		if(_timerAutoDismiss >= 0)
		{
			_timerAutoDismiss += Time.deltaTime;
			if(_timerAutoDismiss > _autoDismissTime)
			{
				_timerAutoDismiss = -1.0f;
                OnFinish();
			}
		}		
	}
	
    public override void ShowPopup(params object[] args)
	{
	    if(args.Length < 1 || !args[0].GetType().IsDerivedFromType<ShopInApp>())
		{
			Debug.LogError("[PopupBuyingInApp] No in app...");
			OnFinish();
			return;
		}
		
		_timerAutoDismiss = -1;
		ShopInApp inApp = (ShopInApp)args[0];
		
		inApp.PurchaseCompleteEvent += InAppPurchaseComplete;
        ChangeText(_shopBusyKeyLoc);
        // Hidden while busy, which makes OnBackActionCalled ignore the back action until a failure
        // result shows the button again.
        _button.gameObject.SetActive(false);
	}

    void InAppPurchaseComplete(ShopInApp inApp, PrivateShopInternalFacade.EPurchaseResult ePurchaseResult)
	{
		// Unsubscribes first, so a later completion event of the same item no longer reaches this
		// popup.
		inApp.PurchaseCompleteEvent -= InAppPurchaseComplete;
		
		switch(ePurchaseResult)
		{
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.SUCCESS:
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.ALREADY_BOUGHT:
            {
                ChangeText(_shopSuccessKeyLoc);
			
                _timerAutoDismiss = 0.01f;
			
                if(_hideOnResult != null) _hideOnResult.SetActive(false);
                break;
            }
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.CANCEL:
            {
                ChangeText(_shopCancelKeyLoc);
			
                _timerAutoDismiss = 0.01f;
			
                if(_hideOnResult != null) _hideOnResult.SetActive(false);
                break;
            }
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.INVALID_ITEM:
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.FAILED:
            {
                ChangeText(_shopErrorKeyLoc);
                try
                {
                    _button.gameObject.SetActive(true);
                }
                catch(System.Exception){}
                
                if(_hideOnResult != null) _hideOnResult.SetActive(false);
                break;
            }
		}
	}
	
    void ChangeText(string text)
	{
		if(_label != null)
        {
            _label.KeyLoc = text;
        }
	}
	
	public override void OnBackActionCalled()
	{
		if(_button.gameObject.activeInHierarchy) OnClick();
		else Debug.Log("[PopupBuyingInApp] attempt to back while buying...");
	}
	
    void OnClick()
    {
        OnFinish();
    }
}
