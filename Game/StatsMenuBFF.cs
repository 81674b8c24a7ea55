using UnityEngine;

public class StatsMenuBFF : MonoBehaviour {
	
	/// <summary>
	/// Runs on enable, before onSwitchMiddle, so the bottom banner state is set before the stat
	/// formatters read it.
	/// </summary>
	void OnEnable()
	{
		// need to reset bottom banner ratio before StatsFormater is init
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
	}
	
	/// <summary>
	/// Formatters are initialised only here, after the banner reset made in OnEnable.
	/// </summary>
	void onSwitchMiddle()
	{
		// now we can init all stats formater
		var formaters = GetComponentsInChildren<StatsFormater>();
		foreach(StatsFormater f in formaters)
		{
			f.Init();
		}
		
		var dependantElements = GetComponentsInChildren<InputDependantElement>();
		foreach(InputDependantElement de in dependantElements)
		{
			de.Init();
		}
	}
}
