/*
 * Tracks the weapon equipped in each of four weapon-type slots, saves each choice under a Progress
 * key and raises equipmentHasChanged from every setter. Awake registers the instance. Start marks
 * it initialised, restores each slot from saved data or else the first owned weapon, and then
 * subscribes to shop owned-count changes so that a newly owned weapon fills an empty slot. The
 * static getters read the instance fields once Start has run and read the saved value before that,
 * so callers can query slots before the component exists.
 */
using System;
using Valbezo;
using UnityEngine;

public class MissionVariables : MonoBehaviour
{
	/// <summary>
	/// equipmentHasChanged event is triggered when a weapon is plugged in a HUD
	/// The first parameter is the weapon type of the hud that received the change
	/// The second parameter is the new weapong that is now plugged in this weapon type fir.
	/// </summary>
	public static event Action<AbstractWeapon.EWeaponType, AbstractWeapon.EWeapon> equipmentHasChanged;

	/// <summary>
	/// A second instance logs an error in Awake but still replaces this reference.
	/// </summary>
	private static MissionVariables _instance;

	public static MissionVariables Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Until this is true, the static getters read saved data instead of the four slot fields.
	/// </summary>
	private bool _init = false;
	public bool Init
	{
		get { return _init; }
	}
	private  void Awake()
	{
		if (_instance != null)
		{
			Debug.LogError("MissionVariables should be unique.");
		}
		
		_instance = this;
	}

	void Start()
	{
		// Set before the four assignments below, so SetEquippedWeaponByType writes the slot fields
		// as well as the save. Otherwise the fields would stay E_NONE while the getters already
		// read them.
		_init = true;

		// Each assignment goes through a static setter, so the restored value is saved again and
		// equipmentHasChanged fires for each slot.
		EquippedDoubleFingerSlideWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, "EquippedDoubleFingerSlideWeapon");
		EquippedDoubleLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, "EquippedDoubleLongPressWeapon");
		EquippedLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_LONGPRESS, "EquippedLongPressWeapon");
		EquippedTapWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_TAP, "EquippedTapWeapon");
		
		// Every weapon entry except E_NONE is expected to have a shop item with the same name.
		foreach(AbstractWeapon.WeaponInfo weaponInfo in AbstractWeapon.weaponInfoByWeaponType)
		{
			ShopItem shopItem = Shop.Instance.GetShopItem(weaponInfo.name);
			if(shopItem != null)
			{
				shopItem.OwnedCountHasChanged += WeaponOwnedCountHasChanged;
			}
			else if(weaponInfo.name != "E_NONE") 
			{
				Debug.LogError("[MissionVariables] Unable to find a shop item for the non-E_NONE weapon \"" + weaponInfo.name + "\"!!!");
			}
		}
	}
	
	void OnDestroy()
	{
	}

	private void WeaponOwnedCountHasChanged(ShopEntry weaponItem, int newOwnedCount)
	{
		Debug.Log("[MissionVariables] WeaponOwnedCountHasChanged " + weaponItem.Name);
		AbstractWeapon.EWeapon eWeapon = AbstractWeapon.GetWeaponByName(weaponItem.Name);
		AbstractWeapon.EWeaponType eWeaponType = AbstractWeapon.GetWeaponTypeByWeapon(eWeapon);

		// Fills only an empty slot. Gaining a first long-press weapon while that slot holds E_NONE
		// equips it, and an occupied slot is left unchanged.
		if(newOwnedCount > 0 && 
		   eWeapon != AbstractWeapon.EWeapon.E_NONE && 
		   GetCurrentEquippedWeapon(eWeaponType) == AbstractWeapon.EWeapon.E_NONE)
		{
			SetCurrentEquippedWeapon(eWeaponType, eWeapon);
		}
	}
	
	private  AbstractWeapon.EWeapon InitEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, string saveEntryName)
	{
		int iEquippedWeapon = (int)AbstractWeapon.EWeapon.E_NONE;
		// iEquippedWeapon starts as E_NONE as an int and is replaced when a stored value exists.
		bool bEquippedWeaponFound = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Progress, saveEntryName, out iEquippedWeapon);
		//There is a saved value. We need to check if it's a valid one.
		if(bEquippedWeaponFound && 
		   iEquippedWeapon != (int)AbstractWeapon.EWeapon.E_NONE && 
		   AbstractWeapon.GetWeaponTypeByWeapon((AbstractWeapon.EWeapon)iEquippedWeapon) == eWeaponType)
		{
			Debug.Log("[MissionVariables] equiped " +((AbstractWeapon.EWeapon)iEquippedWeapon) + " as " + eWeaponType);
			return (AbstractWeapon.EWeapon)iEquippedWeapon;
		}

		// There is no previously saved value or it's a wrong value
		// We take the first owned weapon
		foreach(AbstractWeapon.EWeapon currentWeapon in AbstractWeapon.GetWeaponsByType(eWeaponType))
		{
			if(AbstractWeapon.IsWeaponOwned(currentWeapon))
			{
				Debug.Log("[MissionVariables] equiped " +currentWeapon + " as " + eWeaponType);
				return currentWeapon;
			}
		}
		
		// if no weapon are available we return E_NONE
		Debug.Log("[MissionVariables] " +eWeaponType + " not equipped!");
		return AbstractWeapon.EWeapon.E_NONE;
	}

	private static string _weaponTapSaveEntryKey = "EquippedTapWeapon";
	private static string _weaponLongPressSaveEntryKey = "EquippedLongPressWeapon";
	private static string _weaponDoubleFingerSlideSaveEntryKey = "EquippedDoubleFingerSlideWeapon";
	private static string _weaponDoubleLongPressSaveEntryKey = "EquippedDoubleLongPressWeapon";

	/// <summary>
	/// Maps each of the four slot types to its save key, matching the keys that Start passes to
	/// InitEquippedWeapon.
	/// </summary>
	private static string SaveEntryKeyForWeaponType(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:	
			return _weaponTapSaveEntryKey;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:	
			return _weaponLongPressSaveEntryKey;
		case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:	
			return _weaponDoubleFingerSlideSaveEntryKey;
		case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:	
			return _weaponDoubleLongPressSaveEntryKey;
		default :
			return string.Empty;
		}

	}

	private AbstractWeapon.EWeapon _eWeaponTap = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponLongPress = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponDoubleFingerSlide = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponDoubleLongPress = AbstractWeapon.EWeapon.E_NONE;

	/// <summary>
	/// The setter ignores types outside the four slots, and the getter returns E_NONE for them.
	/// </summary>
	private AbstractWeapon.EWeapon this[AbstractWeapon.EWeaponType eWeaponType]{
		set
		{
			switch(eWeaponType)
			{
			case AbstractWeapon.EWeaponType.E_TAP:	
				_eWeaponTap = value;
				break;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:	
				_eWeaponLongPress = value;
				break;
			case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:	
				_eWeaponDoubleFingerSlide = value;
				break;
			case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:	
				_eWeaponDoubleLongPress = value;
				break;
			}
		}
		get
		{			
			switch(eWeaponType)
			{
			case AbstractWeapon.EWeaponType.E_TAP:	
				return _eWeaponTap;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:	
				return _eWeaponLongPress;
			case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:	
				return _eWeaponDoubleFingerSlide;
			case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:	
				return _eWeaponDoubleLongPress;
			default :
				return AbstractWeapon.EWeapon.E_NONE;
			}
		}
	}

	private static AbstractWeapon.EWeapon GetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType)
	{
		if(_instance != null && _instance._init)
		{
			// Reads the in-memory slot through the private indexer once the instance has started.
			return _instance[eWeaponType];
		}
		else
		{
			int iEquippedWeapon;
			if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Progress, SaveEntryKeyForWeaponType(eWeaponType), out iEquippedWeapon))
			{
				// The saved int is cast back to EWeapon without the type check that
				// InitEquippedWeapon applies.
				return (AbstractWeapon.EWeapon) iEquippedWeapon;
			}
			return AbstractWeapon.EWeapon.E_NONE;
		}
	}

	private static bool IsWeaponEquippableForType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		if(eWeaponType == AbstractWeapon.EWeaponType.E_NONE){
			Debug.LogError("[MissionVariables] You are trying to assign a E_NONE weapon type.");
			return false;
		}
		// E_NONE passes for any real slot type, which lets a caller empty a slot; a weapon of
		// another type is rejected.
		if(eWeapon != AbstractWeapon.EWeapon.E_NONE && AbstractWeapon.GetWeaponTypeByWeapon(eWeapon) != eWeaponType)
		{
			Debug.LogError("[MissionVariables] You are trying to assign " + eWeapon + " to the weapon type " + eWeaponType);
			return false;
		}

		return true;
	}

	private static void SetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		if(IsWeaponEquippableForType(eWeaponType, eWeapon))
		{
			// Without a started instance, only the save is written, and the getters read it back
			// through GetEquippedWeaponByType.
			if(_instance != null && _instance._init)
			{
				_instance[eWeaponType] = eWeapon;
			}
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Progress, SaveEntryKeyForWeaponType(eWeaponType), (int)eWeapon);			
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedDoubleFingerSlideWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE); }
		set { 
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value);
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value);
			}
		}
	}	

	public static AbstractWeapon.EWeapon EquippedDoubleLongPressWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS); }
		set {
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value); 
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value);
			}
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedLongPressWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS); }
		set {
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS, value); 
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_LONGPRESS, value);
			}
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedTapWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP); }
		set {
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP, value);
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_TAP, value);
			}
		}
	}
	
	/// <summary>
	/// Goes through the public properties, so the event fires; a type outside the four slots only
	/// logs.
	/// </summary>
	public static void SetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		Debug.Log("[MissionVariables] eqquiping " + eWeapon + " as " + eWeaponType);
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:
			EquippedTapWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:
			EquippedLongPressWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
			EquippedDoubleLongPressWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
			EquippedDoubleFingerSlideWeapon = eWeapon;
			break;
		}
	}
	
	public static AbstractWeapon.EWeapon GetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:
			return EquippedTapWeapon;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:
			return EquippedLongPressWeapon;
		case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
			return EquippedDoubleLongPressWeapon;
		case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
			return EquippedDoubleFingerSlideWeapon;
		default :
			return AbstractWeapon.EWeapon.E_NONE;
		}
	}
	
	
	/// <summary>
	/// Set at runtime and hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public WaveManager.EMission nextMission;
	
	[HideInInspector]
	public string nextMap = "Map_01";
}
