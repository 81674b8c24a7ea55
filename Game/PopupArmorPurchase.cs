/*
 * A popup for buying armor repair that pauses the game while it is open. ShowPopup records whether
 * the game was already paused and picks the tutorial or regular shop entry. In tutorial mode it
 * disables OK and subscribes CheckShieldHp, which enables OK and unsubscribes once the bunker
 * shield is full. OnClickOK closes the popup, resumes only if the popup did the pausing, and
 * notifies the static fakeBrief panel when leaving the tutorial.
 */
using UnityEngine;

using Valbezo;
using Valbezo.Game;


public class PopupArmorPurchase : AbstractValbezoPopup
{
	/// <summary>
	/// Keeps OnClickOK from resuming a game that the player had already paused.
	/// </summary>
	private	bool					_wasPausedBeforeShowPopup;
	
	[SerializeField]
	private UIButton	_buttonOk;

    [SerializeField]
    private GameObject _tutoObject; 
    [SerializeField]
    private GameObject _inAppObject;

    public static BriefPanelBFF fakeBrief = null;//huge shit that should be used for brief panel only but is use for armor. But it works so let's be shitty !

    private bool _isInTuto = false;
    
	private void OnClickOK()
	{
		OnFinish();
		if(InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
			InGameScene.Resume();

        if(TutoManager.Instance!=null)
           TutoManager.Instance.PopupHasDisapeared();

        if (_isInTuto && fakeBrief != null)
	    {
	        fakeBrief.HasExitedArmorPurchase();
	        // Cleared so the brief panel is notified only once.
	        fakeBrief = null;
	    }

	}




    public override void UpdateSpecific()
    {
		ArmorRepairSerializedPriceEntry priceEntry = GetComponentInChildren<ArmorRepairSerializedPriceEntry>();
		if(priceEntry!=null)
			priceEntry.Refresh();

        // When the tutorial item's dependencies are not met, the regular in-app view is shown
        // instead.
        if (!Valbezo.Shop.Instance.GetShopItem("ArmorRepairTuto").DependenciesAreSatisfied)
        {
            _tutoObject.SetActive(false);
            _inAppObject.SetActive(true);
        }

    }
    
	public override void ShowPopup(object[] args)
	{
		
		_wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused; //pas terriblement propre, mais au moins paramétrable... :/

		if(InGameScene.IsInGame)
			InGameScene.Pause();
		
		if(_buttonOk!=null)
			_buttonOk.isEnabled = true;

        _isInTuto = false;

        if (_tutoObject != null)
        {
            // Tutorial mode needs args[0] to be the string "tuto"; any other first argument, or an
            // empty args array, takes the regular path.
            if (args.Length > 0 && (args[0] as string).Equals("tuto"))
            {
                GetComponentInChildren<ArmorRepairSerializedPriceEntry>().ShopEntryName = "ArmorRepairTuto";

                _tutoObject.SetActive(true);
                _inAppObject.SetActive(false);


                _buttonOk.isEnabled = false;
                Bunker.Instance.HitPointHasChanged += CheckShieldHp;

                _isInTuto = true;
            }
            else
            {
                GetComponentInChildren<ArmorRepairSerializedPriceEntry>().ShopEntryName = "ArmorRepair";
                _tutoObject.SetActive(false);
                _inAppObject.SetActive(true);

                _buttonOk.isEnabled = true;
            }
        }
	}

    private void CheckShieldHp(Bunker b)
    {
        // Fires on every hit-point change; OK unlocks only when the shield equals its maximum
        // exactly.
        if (b.shieldPointProperties.hitPoint == b.shieldPointProperties.maxHitPoint)
        {
            _buttonOk.isEnabled = true;
            Bunker.Instance.HitPointHasChanged -= CheckShieldHp;
        }
    }

    public override void OnBackActionCalled()
    {
        // Back closes the popup under the same rule as the OK button: always outside the tutorial,
        // and only at full shield inside it.
        if(!_isInTuto || Bunker.Instance.shieldPointProperties.hitPoint == Bunker.Instance.shieldPointProperties.maxHitPoint)
            OnClickOK();
    }
}
