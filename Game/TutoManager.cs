using UnityEngine;
using System;
using System.Collections.Generic;
using Valbezo.Game;

/// <summary>
/// A line of the tutorial's narrative banner, given by its localisation key.
/// </summary>
[Serializable]
public class NarrativeTextInfo
{
	public string keyLoc = string.Empty;
}

/// <summary>
/// Base of the mission tutorials. It owns the Unity messages: the tutorials only override
/// ExtraStart, ExtraUpdate and ExtraDestroy. The statics tell the menus which tutorial step comes
/// next, from the saved progress: mission 1 (Map_01), mission 2 (the cover lesson of Map_02a), the
/// map tutorial until Map_02b is won, then, once Map_03a is won, the upgrade tutorial until a rifle
/// upgrade is owned and the map has shown its last step.
/// </summary>
public class TutoManager : MonoBehaviour
{
	[SerializeField] private UILabel _narrativeLabel = null;

	private class PendingWait
	{
		public float timeLeft;
		public Action action;
	}
	private List<PendingWait> _waits = new List<PendingWait>();
	private Action _onPopupClosed;

	private static TutoManager _instance = null;
	public static TutoManager Instance { get { return _instance; } }

	public virtual bool MissionIsATuto { get { return true; } }
	public virtual bool MissionIsNotLoosable { get { return true; } }

	private static readonly string[] RifleUpgrades = { "PowerRifleDamage", "PowerRifleReloadSpeed", "PowerRifleMagazine", "PowerRiflePiercingBullets" };

	public static bool TutoDeactivated
	{
		get { return BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"] == "true"; }
	}

	public static bool ShouldLaunchTutoMission1
	{
		get { return !TutoDeactivated && !IsStored(EEnvDict.USER, "hasFinishTuto1"); }
		set { UserSettings.Instance.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", !value); }
	}

	public static bool ShouldLaunchTutoMission2
	{
		get { return !TutoDeactivated && IsStored(EEnvDict.USER, "hasFinishTuto1") && !IsStored(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover"); }
	}

	public static bool ShouldDisplayTutoMap
	{
		get { return !TutoDeactivated && IsStored(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover") && !IsWon("Map_02b"); }
	}

	public static bool ShouldDisplayTutoUpgrade
	{
		get { return UpgradeTutoIsRunning && !Array.Exists(RifleUpgrades, name => Valbezo.Shop.Instance.GetShopItem(name).IsOwned); }
		set { UserSettings.Instance.SetStoredValue(EEnvDict.USER, "hasFinishTutoUpgrade", !value); }
	}

	/// <summary>
	/// The upgrade is bought: the map shows the last step once, and setting ShouldDisplayTutoUpgrade
	/// to false there ends the tutorial.
	/// </summary>
	public static bool ShouldDisplayTutoDoWhateverYouWant
	{
		get { return UpgradeTutoIsRunning && !ShouldDisplayTutoUpgrade; }
	}

	private static bool UpgradeTutoIsRunning
	{
		get { return !TutoDeactivated && IsWon("Map_03a") && !IsStored(EEnvDict.USER, "hasFinishTutoUpgrade"); }
	}

	private static bool IsStored(EEnvDict env, string key)
	{
		bool value;
		return UserSettings.Instance.GetStoredValue(env, key, out value) && value;
	}

	private static bool IsWon(string map)
	{
		return IsStored(EEnvDict.E_LEVEL_SCORE, map + WaveManager.EMission.E_MISSION_EASY);
	}

	private void Awake()
	{
		_instance = this;
	}

	private void Start()
	{
		ExtraStart();
	}

	private void Update()
	{
		// Waits count game time only, not while paused. Callbacks may add waits (run from the next
		// frame) or call StopWaiting, which also drops the ones still due in this frame.
		if (!InGameScene.Paused)
		{
			foreach (PendingWait wait in _waits.ToArray())
			{
				wait.timeLeft -= Time.deltaTime;
				if (wait.timeLeft <= 0.0f && _waits.Remove(wait))
				{
					wait.action();
				}
			}
		}
		ExtraUpdate();
	}

	private void OnDestroy()
	{
		ExtraDestroy();
		if (_instance == this)
		{
			_instance = null;
		}
	}

	protected virtual void ExtraStart() {}
	protected virtual void ExtraUpdate() {}
	protected virtual void ExtraDestroy() {}

	/// <summary>
	/// Leaves the result screen; by default back to the main menu.
	/// </summary>
	public virtual void ResultScreenAction()
	{
		LoadingSceneManager.StartLoadingLevel("MainMenu");
	}

	protected void Wait(float seconds, Action action)
	{
		_waits.Add(new PendingWait { timeLeft = seconds, action = action });
	}

	protected void StopWaiting()
	{
		_waits.Clear();
	}

	protected void DisplayPopup(AbstractValbezoPopup popup, Action onClosed)
	{
		Debug.Log("[TutoManager] Popup " + popup.name);
		_onPopupClosed = onClosed;
		NotificationsManager.AskForPopup(popup);
	}

	/// <summary>
	/// Called by the tutorial popups when closed: the callback of DisplayPopup runs once.
	/// </summary>
	public void PopupHasDisapeared()
	{
		Action onClosed = _onPopupClosed;
		_onPopupClosed = null;
		if (onClosed != null)
		{
			onClosed();
		}
	}

	protected void DisplayNarrativeText(NarrativeTextInfo info, string fieldName)
	{
		Debug.Log("[TutoManager] Narrative text " + fieldName + ": " + info.keyLoc);
		if (_narrativeLabel != null)
		{
			_narrativeLabel.KeyLoc = info.keyLoc;
			_narrativeLabel.gameObject.SetActive(true);
		}
	}

	protected void HideNarrativeText()
	{
		if (_narrativeLabel != null)
		{
			_narrativeLabel.gameObject.SetActive(false);
		}
	}
}
