/*
 * Drives the yeti's legacy Animation. It loops random idle clips, plays prioritized one-off
 * animations, layers an additive hit and freezes clip speeds on pause. Awake registers the
 * instance through a static scene accessor, which Instance reads and OnDestroy releases. Update
 * chooses the next idle clip shortly before the current clip ends, and it runs delayed actions
 * such as hiding the triangle model.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Animation))]
public class YetiAnimator : MonoBehaviour
{
	/// <summary>
	/// Accumulates deltaTime and runs the action once the elapsed time exceeds the set time. Update
	/// returns true then, so RemoveAll drops the entry.
	/// </summary>
	private class DoItAfterTime
	{
		public Action action;
		private float _currentTime;
		public float time = 0.3f;

		public bool Update()
		{
			this._currentTime += Time.deltaTime;
			if (this._currentTime > this.time)
			{
				this.action();
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The order matters: a lower value interrupts a higher one in PlaySpecificAnimation.
	/// </summary>
	public enum EYetiAnimation
	{
		DEFEAT_TO_IDLE,
		DEFEAT,
		TRIANGLE,
		SNEEZE,
		FLAG
	}

	private const float CROSS_FADE_TIME = 0.3f;

	[SerializeField]
	private Animation _animation;
	[SerializeField]
	private Animation _triangleAnimation;
	[SerializeField]
	private List<string> _idleAnimationNames = new List<string>();
	private string _hitAnimationName = "Hit";
	private string _currentAnimationName = string.Empty;
	private bool _playingSpecificAnimation;
	private YetiAnimator.EYetiAnimation _currentSpecificAnimation = YetiAnimator.EYetiAnimation.DEFEAT;
	private bool _playingSameAnim;
	private List<YetiAnimator.DoItAfterTime> _pendingActions = new List<YetiAnimator.DoItAfterTime>();

	/// <summary>
	/// This is null before Awake and after OnDestroy, and Instance returns null in those cases.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

	private void OnDestroy()
	{
		YetiAnimator._accessor.DismissAccessor();
		YetiAnimator._accessor = null;
	}

	public static YetiAnimator Instance
	{
		get
		{
			return (YetiAnimator._accessor == null) ? null : YetiAnimator._accessor.InGameSceneInstance.YetiAnimatorInstance;
		}
	}

	private void Awake()
	{
		YetiAnimator._accessor = InGameScene.GetInGameSceneAccessor();
		YetiAnimator._accessor.InGameSceneInstance.YetiAnimatorInstance = this;
	}

	private void Start()
	{
		InGameScene.PauseEvent += this.OnPause;
		InGameScene.ResumeEvent += this.OnResume;
		InGameScene.StartExitInGameSceneEvent += this.StartExitInGameScene;
		this._triangleAnimation.gameObject.SetActive(false);
		this._animation = base.GetComponent<Animation>();
		// The hit clip is additive, so it layers on top of whatever clip is playing.
		base.animation[this._hitAnimationName].blendMode = AnimationBlendMode.Additive;
		this.PlayRandomIdleAnimation();
	}

	private void Update()
	{
		// Animation keeps running while paused outside the game state, for example in menus.
		if (InGameScene.Paused && MenuYeti.Instance.InGame)
		{
			return;
		}
		this._pendingActions.RemoveAll((YetiAnimator.DoItAfterTime doItAfterTime) => doItAfterTime.Update());
		// A repeated idle pick waits until the clip stops and then restarts it with Play instead
		// of cross-fading into itself.
		if (this._playingSameAnim && !this._animation.IsPlaying(this._currentAnimationName))
		{
			this._playingSameAnim = false;
			this._animation.Play(this._currentAnimationName);
		}
		else if (!this._playingSameAnim && this._animation[this._currentAnimationName].time >= this._animation[this._currentAnimationName].length - CROSS_FADE_TIME)
		{
			// Within CROSS_FADE_TIME of the end of the current clip, a specific animation is
			// finished off, then an idle clip is chosen.
			if (this._playingSpecificAnimation)
			{
				switch (this._currentSpecificAnimation)
				{
				case YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE:
					this._animation.CrossFade("Defeat01_To_Idle", CROSS_FADE_TIME);
					break;
				case YetiAnimator.EYetiAnimation.DEFEAT:
					this._animation.CrossFade("Defeat01_Loop", CROSS_FADE_TIME);
					// Returns early, so the flag stays set and no idle clip is chosen; the yeti
					// stays in defeat until DEFEAT_TO_IDLE is requested.
					return;
				case YetiAnimator.EYetiAnimation.TRIANGLE:
				{
					// Hides the triangle model after the same 0.3 s used for the cross-fade back
					// to idle.
					YetiAnimator.DoItAfterTime hideTriangleAnimation = new YetiAnimator.DoItAfterTime
					{
						action = delegate
						{
							this._triangleAnimation.gameObject.SetActive(false);
						},
						time = CROSS_FADE_TIME
					};
					this._pendingActions.Add(hideTriangleAnimation);
					break;
				}
				}
			}
			this._playingSpecificAnimation = false;
			this.PlayRandomIdleAnimation();
		}
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(2f * Screen.width * 0.1f, 0f, Screen.width * 0.1f, Screen.height * 0.05f), "flag"))
		{
			this.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.FLAG);
		}
		YetiAnimator.EYetiAnimation eAnimation;
		string defeatButtonLabel;
		// While DEFEAT plays, the second button offers DEFEAT_TO_IDLE; otherwise it starts DEFEAT.
		if (this._playingSpecificAnimation && this._currentSpecificAnimation == YetiAnimator.EYetiAnimation.DEFEAT)
		{
			eAnimation = YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE;
			defeatButtonLabel = "To Idle";
		}
		else
		{
			eAnimation = YetiAnimator.EYetiAnimation.DEFEAT;
			defeatButtonLabel = "defeat";
		}
		if (GUI.Button(new Rect(3f * Screen.width * 0.1f, 0f, Screen.width * 0.1f, Screen.height * 0.05f), defeatButtonLabel))
		{
			this.PlaySpecificAnimation(eAnimation);
		}
		if (GUI.Button(new Rect(Screen.width * 0.9f, 0f, Screen.width * 0.1f, Screen.height * 0.05f), "hit"))
		{
			this.PlayAdditionalHitAnimation();
		}
	}

	private void OnPause()
	{
		// Freezing is skipped while the menu is heading back to the main menu; OnResume sets
		// speeds back to 1 in every case.
		if (!MenuYeti.Instance.GoingToMenu)
		{
			foreach (AnimationState animationState in this._animation)
			{
				animationState.speed = 0f;
			}
			if (this._triangleAnimation.gameObject.activeSelf)
			{
				foreach (AnimationState triangleState in this._triangleAnimation)
				{
					triangleState.speed = 0f;
				}
			}
		}
	}

	private void OnResume()
	{
		foreach (AnimationState animationState in this._animation)
		{
			animationState.speed = 1f;
		}
		if (this._triangleAnimation.gameObject.activeSelf)
		{
			foreach (AnimationState triangleState in this._triangleAnimation)
			{
				triangleState.speed = 1f;
			}
		}
	}

	private void StartExitInGameScene()
	{
		InGameScene.PauseEvent -= this.OnPause;
		InGameScene.ResumeEvent -= this.OnResume;
		InGameScene.StartExitInGameSceneEvent -= this.StartExitInGameScene;
	}

	public void PlaySpecificAnimation(YetiAnimator.EYetiAnimation eAnimation)
	{
		// For example, while TRIANGLE (2) plays, a DEFEAT (1) request interrupts it, but a SNEEZE
		// (3) request is ignored.
		if (!this._playingSpecificAnimation || eAnimation < this._currentSpecificAnimation)
		{
			this._playingSpecificAnimation = true;
			this._playingSameAnim = false;
			this._currentSpecificAnimation = eAnimation;
			switch (eAnimation)
			{
			case YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE:
				this._animation.CrossFade("Defeat01_To_Idle", CROSS_FADE_TIME);
				this._currentAnimationName = "Defeat01_To_Idle";
				break;
			case YetiAnimator.EYetiAnimation.DEFEAT:
				this._animation.CrossFade("Defeat01", CROSS_FADE_TIME);
				this._currentAnimationName = "Defeat01";
				break;
			case YetiAnimator.EYetiAnimation.TRIANGLE:
				this._animation.CrossFade("Triangle", CROSS_FADE_TIME);
				this._currentAnimationName = "Triangle";
				this._triangleAnimation.gameObject.SetActive(true);
				this._triangleAnimation.Play();
				CameraController.Instance.PlayCutscene("TriangleCam");
				break;
			case YetiAnimator.EYetiAnimation.SNEEZE:
				this._animation.CrossFade("Sneeze", CROSS_FADE_TIME);
				this._currentAnimationName = "Sneeze";
				CameraController.Instance.PlayCutscene("Sneeze");
				break;
			case YetiAnimator.EYetiAnimation.FLAG:
				this._animation.CrossFade("Flag", CROSS_FADE_TIME);
				this._currentAnimationName = "Flag";
				break;
			}
		}
	}

	private void PlayRandomIdleAnimation()
	{
		// The integer Range excludes the upper bound, so every name can be picked; an empty list
		// makes the lookup throw.
		string idleAnimationName = this._idleAnimationNames[UnityEngine.Random.Range(0, this._idleAnimationNames.Count)];
		if (idleAnimationName == this._currentAnimationName)
		{
			this._playingSameAnim = true;
		}
		else
		{
			this._currentAnimationName = idleAnimationName;
			this._animation.CrossFade(this._currentAnimationName, CROSS_FADE_TIME);
		}
	}

	private void PlayAdditionalHitAnimation()
	{
		// The hit is layered only when no specific animation is playing.
		if (!this._playingSpecificAnimation)
		{
			base.animation[this._hitAnimationName].weight = 1f;
			base.animation[this._hitAnimationName].enabled = true;
		}
	}
}
