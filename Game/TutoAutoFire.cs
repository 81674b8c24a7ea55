/*
 * Runs an auto-fire tutorial step. On start it raises the static AutoFire flag; once the wave
 * scene is ready it gives the machine gun and the flamethrower the auto-fire upgrade, shows a
 * popup after a delay, and then hands control to TutoInstantiator. The flag is lowered when the
 * scene starts exiting or, if that has not happened, when this object is destroyed.
 */
using UnityEngine;
using Valbezo.Game;

public class TutoAutoFire : TutoManager 
{
	[SerializeField] float						_timeBeforePopupTutoAutoFire	= 5.0f;
	[SerializeField] private AbstractValbezoPopup _popupTutoAutoFire				= null;
	
	[SerializeField] private Vector3 _cameraMoveTo								= Vector3.zero;
	
	//This variable should not have been defined but game is too crappy and too late to change design
	private static bool _autoFire												= false;
	public static bool AutoFire													{ get { return _autoFire; } }
	private Valbezo.ShopItem upgradeMachinGun;
	private Valbezo.ShopItem upgradeFlame;
	/// <summary>
	/// True while OnStartExitScene is subscribed; ExtraDestroy checks it so the cleanup runs only
	/// if the exit event has not already done it.
	/// </summary>
	private bool _autoFireRegisteredOnExitScene;
	public override bool MissionIsNotLoosable									{ get { return false; } }
	public override bool MissionIsATuto											{ get { return false; } }
	
	protected override void ExtraDestroy ()
	{
		if (_autoFireRegisteredOnExitScene)
		{
			OnStartExitScene();
		}
	}
	
	protected override void ExtraStart()
	{
		_autoFire = true;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_autoFireRegisteredOnExitScene = true;
		// If the scene is already ready, the upgrade step runs at once instead of subscribing to
		// the ready event.
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
		{
			SceneIsStarted ();
		}
		else
		{
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}
	
	private void SceneIsReady ()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
		
		SceneIsStarted ();
	}
	
	private void SceneIsStarted()
	{
		AbstractWeapon machineGun = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MACHINEGUN);
		// Each weapon gets the upgrade only if an instance of it exists.
		if (machineGun != null)
		{
			machineGun.Upgrade(AbstractWeapon.EUpgradeType.E_AUTO_FIRE);
		}
		
		AbstractWeapon flamethrower = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FLAMETHROWER);
		if (flamethrower != null)
		{
			flamethrower.Upgrade(AbstractWeapon.EUpgradeType.E_AUTO_FIRE);
		}
		
		Wait (_timeBeforePopupTutoAutoFire, DisplayAutoFirePopup);
	}
	
	private void DisplayAutoFirePopup()
	{
		DisplayPopup (_popupTutoAutoFire, PopupDisplayed);
	}
	
	private void PopupDisplayed()
	{
		TutoInstantiator.Instance.LaunchWaveOrNextTuto(true);
	}
	
	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_autoFireRegisteredOnExitScene = false;
		_autoFire = false;
	}
}
