/*
 * Scripts the cover tutorial. When the wave scene is ready it places an invulnerable trooper at a
 * set position, shooting from the nearest shoot zone. After a delay it spotlights the trooper and
 * the cover feedbacks of its shoot zone and moves the camera there. Each step then starts the next
 * through a Wait, camera or popup callback: the cover popup, the narrative text, removal of the
 * highlight, and finally a stored completion flag, an analytics event and the launch of the next
 * wave or tutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo.Game;

public class TutoCover : TutoManager
{
	private Character				_theCharacter								= null;

	[SerializeField] private PopupTutoBFF		_popupTutoCover				= null;
	[SerializeField] private Vector3			_characterPosition			= new Vector3 (76, 0.3f, -14.5f);
	[SerializeField] private Vector3			_moveToRelativeToCharacter	= new Vector3 (0, 0, 0);
	[SerializeField] private float				_timeBeforeCoverPopup		= 5.0f;
	[SerializeField] private NarrativeTextInfo		_narrativeTextCover		= new NarrativeTextInfo();
	
	[SerializeField] private float _highlightedZoneSize							= 20.0f;
	[SerializeField] private float _timeBeforeRemovingHighlight					= 3.0f;
	[SerializeField] private float _timeBeforeLaunchingFirstWave				= 3.0f;
	
	public override bool MissionIsNotLoosable									{ get { return false; } }
	public override bool MissionIsATuto											{ get { return false; } }

	protected override	void ExtraStart ()
	{
		WaveManager.SceneIsReadyEvent += this.SceneIsReady;
		// This is the SceneDownlight that later steps fetch from the camera and switch on and off.
		CameraController.Instance.gameObject.AddComponent<SceneDownlight>();
	}
	
	private void SceneIsReady ()
	{
		WaveManager.SceneIsReadyEvent -= this.SceneIsReady;
		
		_theCharacter = WaveManager.Instance.GetACharacter (Character.ECharacterType.E_CHAR_TYPE_TROOPER).GetComponent<Character>();
		_theCharacter.transform.position = _characterPosition;
		_theCharacter.controller.GetController<CharacterControllerShooting> ().InitForTuto(CoverFeedback.FindClosestShootZone (_characterPosition));
		_theCharacter.controller.SetNextController<CharacterControllerShooting> ();
		// The trooper takes no damage until the cover popup appears in DisplayCoverPopup.
		_theCharacter.takesDamage = false;
		
		Wait (_timeBeforeCoverPopup, this.MoveToCharacter);
	}
	
	private void MoveToCharacter ()
	{
		CameraController.Instance.GetComponent<SceneDownlight>().Enable = true;

		SceneDownlight downlight = CameraController.Instance.GetComponent<SceneDownlight>();
		downlight.AddHighlighted(_theCharacter.gameObject);
		
		SceneDownlight.Pastille pastille = downlight.AddPastille();
		// The pastille follows the trooper's world matrix scaled uniformly; with the default size
		// of 20 it is 20 times the trooper's scale, centred on its origin.
		pastille.transform = _theCharacter.transform.localToWorldMatrix * Matrix4x4.Scale(_highlightedZoneSize * Vector3.one);
		
		ShootZone szCharacter = _theCharacter.shootProperties.shootZoneDestination as ShootZone;
		foreach(CoverFeedback coverFeedback in szCharacter.CoverFeedbacks)
		{
			downlight.AddHighlighted(coverFeedback.gameObject);
			// Each cover feedback is highlighted, while its outline object is put on the ignored
			// list.
			downlight.AddIgnored(coverFeedback.LocalOutlineObject);
		}
		CameraController.Instance.MoveTo(_characterPosition + _moveToRelativeToCharacter, 0.5f, DisplayCoverPopup);
	}
	
	private void DisplayCoverPopup ()
	{
		DisplayPopup (_popupTutoCover, DisplayNarrativeCover);
		_theCharacter.takesDamage = true;
	}
	
	private void DisplayNarrativeCover ()
	{
		DisplayNarrativeText (_narrativeTextCover, "_narrativeTextCover");

		Wait (_timeBeforeRemovingHighlight, RemoveHighlight);
	}
	
	private void RemoveHighlight()
	{
		CameraController.Instance.GetComponent<SceneDownlight>().Enable = false;

		Wait(_timeBeforeLaunchingFirstWave, FinishTuto);
	}
	
	private void FinishTuto()
	{
		// The completion flag is set first, and Synchronize is called after the analytics event,
		// before the next wave or tutorial is launched.
		UserSettings.Instance.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true);
		Valbezo.Analytics.instance.LogEvent ("tutorialCoverComplete", new Dictionary<string, string>());
		UserSettings.Instance.Synchronize ();
		
		TutoInstantiator.Instance.LaunchWaveOrNextTuto (true);
	}
}
