/*
 * A popup that grants one free air support item and shows its icon while keeping the game paused.
 * ShowPopup hides all five icons, then expects a title key, a description key and a drop type
 * name. The name is compared with each drop type's enum text, and a match enables that icon and
 * gives one unit of the matching shop item. UpdateSpecific pauses again on every update until OK
 * or back sets _bClosePopupCalled, and OnClickOK then resumes the game and finishes.
 */
using UnityEngine;

using Valbezo;

public class PopupFreeAirSupportGiftBFF : AbstractValbezoPopup
{
	[SerializeField]
	private UILabel			titleLabel;
	[SerializeField]
    private UILabel			descLabel;
	[SerializeField]
	private UISprite		airSupportExplosive;
	[SerializeField]
	private UISprite		airSupportBurn;
	[SerializeField]
	private UISprite		airSupportAmmo;
	[SerializeField]
	private UISprite		airSupportHealth;
	[SerializeField]
	private UISprite		airSupportSupplies;
	
	/// <summary>
	/// While false, UpdateSpecific keeps the game paused.
	/// </summary>
	private	bool			_bClosePopupCalled;
	
	private void OnClickOK()
	{
		_bClosePopupCalled = true;
		InGameScene.Resume();
		OnFinish();
	}
	
	public override void ShowPopup(object[] args)
	{
		_bClosePopupCalled = false;
		
		airSupportExplosive.enabled = false;
		airSupportBurn.enabled = false;
		airSupportAmmo.enabled = false;
		airSupportHealth.enabled = false;
		airSupportSupplies.enabled = false;

		// Null args leave the popup showing no icon and grant nothing.
		if(args == null)
			return;

		// Any count other than three grants nothing and only logs.
		if(args.Length!=3)
		{
			Debug.Log("I need a title, a desc key loc, and a airsupport type.");
		}
		else
		{
            titleLabel.KeyLoc = args[0] as string;
			descLabel.KeyLoc = args[1] as string;
			
			string supportType = args[2] as string;
			
			// Without a shop nothing is granted, but the labels were already set.
			if(Valbezo.Shop.Instance == null)
			{
				Debug.Log("No shop, can't give free airsupport.");
				return;
			}
			
			if(supportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE.ToString()))
			{
				airSupportExplosive.enabled = true;
				Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportAreaBombing).Give(1, false);
			}
			
			if(supportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM.ToString()))
			{
				airSupportBurn.enabled = true;
				Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportIncendiaryBombing).Give(1, false);
			}
			
			if(supportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO.ToString()))
			{
				airSupportAmmo.enabled = true;
				Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportAmmoRecovery).Give(1, false);
			}
			
			if(supportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH.ToString()))
			{
				airSupportHealth.enabled = true;
				Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportFieldRepair).Give(1, false);
			}
			
			if(supportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL.ToString()))
			{
				airSupportSupplies.enabled = true;
				Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportSupplies).Give(1, false);
			}
		}	
	}
	
	public override void UpdateSpecific()
	{
		// Pausing every update holds the pause even if something else resumes the game while the
		// popup is open.
		if(_bClosePopupCalled==false)
			InGameScene.Pause();
	}
	
	public override void OnBackActionCalled()
	{
		OnClickOK();
	}
}
