/*
 * Serializable group of UI widget references for one weapon's ammo count, slot, active state and
 * loading bar.
 */
using UnityEngine;

[System.Serializable]
public class WeaponHUD
{
	public UILabel AmmoCount;
	public UISprite AmmoSprite;
	public UISprite SlotSprite;
	public UISprite WeaponActive;
	public UISprite WeaponInactive;
	public UIFilledSprite WeaponLoadingBar;
	public UISprite WeaponLoadingBarBackground;	
}
