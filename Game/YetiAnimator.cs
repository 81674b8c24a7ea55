using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Animation))]
public class YetiAnimator : MonoBehaviour
{
	/// <summary>
	/// Runs action once after time seconds; Update returns true when done so the caller can drop
	/// it.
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
	/// Order matters: a lower value may interrupt a higher one in PlaySpecificAnimation.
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

	private static InGameScene.InGameSceneAccessor _accessor = null;

	private void OnDestroy()
	{
		// Releases the shared scene accessor; Instance returns null afterwards.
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
		InGameScene.PauseEvent += new InGameScene.func(this.OnPause);
		InGameScene.ResumeEvent += new InGameScene.func(this.OnResume);
		InGameScene.StartExitInGameSceneEvent += new InGameScene.func(this.StartExitInGameScene);
		this._triangleAnimation.gameObject.SetActive(false);
		this._animation = base.GetComponent<Animation>();
		base.animation[this._hitAnimationName].blendMode = AnimationBlendMode.Additive;
		this.PlayRandomIdleAnimation();
	}

	private void Update()
	{
		if (InGameScene.Paused && MenuYeti.Instance.InGame)
		{
			return;
		}
		// Pending actions tick here and are removed as soon as they have run.
		this._pendingActions.RemoveAll((YetiAnimator.DoItAfterTime doItAfterTime) => doItAfterTime.Update());
		// When the random idle pick equals the current clip, it is replayed after it fully ends
		// rather than crossfaded into itself.
		if (this._playingSameAnim && !this._animation.IsPlaying(this._currentAnimationName))
		{
			this._playingSameAnim = false;
			this._animation.Play(this._currentAnimationName);
		}
		else if (!this._playingSameAnim && this._animation[this._currentAnimationName].time >= this._animation[this._currentAnimationName].length - 0.3f)
		{
			if (this._playingSpecificAnimation)
			{
				switch (this._currentSpecificAnimation)
				{
				case YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE:
					this._animation.CrossFade("Defeat01_To_Idle", 0.3f);
					break;
				case YetiAnimator.EYetiAnimation.DEFEAT:
					this._animation.CrossFade("Defeat01_Loop", 0.3f);
					// Returning keeps the specific state, so defeat loops until something lower
					// replaces it.
					return;
				case YetiAnimator.EYetiAnimation.TRIANGLE:
				{
					// The prop animation is hidden 0.3 s after the crossfade starts, once it has
					// faded out.
					YetiAnimator.DoItAfterTime item = new YetiAnimator.DoItAfterTime
					{
						action = delegate
						{
							this._triangleAnimation.gameObject.SetActive(false);
						},
						time = 0.3f
					};
					this._pendingActions.Add(item);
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
		if (GUI.Button(new Rect(2f * (float)Screen.width * 0.1f, 0f, (float)Screen.width * 0.1f, (float)Screen.height * 0.05f), "flag"))
		{
			this.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.FLAG);
		}
		YetiAnimator.EYetiAnimation eAnimation;
		string text;
		if (this._playingSpecificAnimation && this._currentSpecificAnimation == YetiAnimator.EYetiAnimation.DEFEAT)
		{
			eAnimation = YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE;
			text = "To Idle";
		}
		else
		{
			eAnimation = YetiAnimator.EYetiAnimation.DEFEAT;
			text = "defeat";
		}
		if (GUI.Button(new Rect(3f * (float)Screen.width * 0.1f, 0f, (float)Screen.width * 0.1f, (float)Screen.height * 0.05f), text))
		{
			this.PlaySpecificAnimation(eAnimation);
		}
		if (GUI.Button(new Rect((float)Screen.width * 0.9f, 0f, (float)Screen.width * 0.1f, (float)Screen.height * 0.05f), "hit"))
		{
			this.PlayAdditionalHitAnimation();
		}
	}

	private void OnPause()
	{
		// Animations keep running when pausing to go to the menu.
		if (!MenuYeti.Instance.GoingToMenu)
		{
			foreach (AnimationState animationState in this._animation)
			{
				animationState.speed = 0f;
			}
			if (this._triangleAnimation.gameObject.activeSelf)
			{
				foreach (AnimationState animationState2 in this._triangleAnimation)
				{
					animationState2.speed = 0f;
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
			foreach (AnimationState animationState2 in this._triangleAnimation)
			{
				animationState2.speed = 1f;
			}
		}
	}

	private void StartExitInGameScene()
	{
		InGameScene.PauseEvent -= new InGameScene.func(this.OnPause);
		InGameScene.ResumeEvent -= new InGameScene.func(this.OnResume);
		InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(this.StartExitInGameScene);
	}

	public void PlaySpecificAnimation(YetiAnimator.EYetiAnimation eAnimation)
	{
		// A new specific animation is accepted only if nothing specific plays or it has higher
		// priority (lower enum value).
		if (!this._playingSpecificAnimation || eAnimation < this._currentSpecificAnimation)
		{
			this._playingSpecificAnimation = true;
			this._playingSameAnim = false;
			this._currentSpecificAnimation = eAnimation;
			switch (eAnimation)
			{
			case YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE:
				this._animation.CrossFade("Defeat01_To_Idle", 0.3f);
				this._currentAnimationName = "Defeat01_To_Idle";
				break;
			case YetiAnimator.EYetiAnimation.DEFEAT:
				this._animation.CrossFade("Defeat01", 0.3f);
				this._currentAnimationName = "Defeat01";
				break;
			case YetiAnimator.EYetiAnimation.TRIANGLE:
				this._animation.CrossFade("Triangle", 0.3f);
				this._currentAnimationName = "Triangle";
				this._triangleAnimation.gameObject.SetActive(true);
				this._triangleAnimation.Play();
				CameraController.Instance.PlayCutscene("TriangleCam");
				break;
			case YetiAnimator.EYetiAnimation.SNEEZE:
				this._animation.CrossFade("Sneeze", 0.3f);
				this._currentAnimationName = "Sneeze";
				CameraController.Instance.PlayCutscene("Sneeze");
				break;
			case YetiAnimator.EYetiAnimation.FLAG:
				this._animation.CrossFade("Flag", 0.3f);
				this._currentAnimationName = "Flag";
				break;
			}
		}
	}

	private void PlayRandomIdleAnimation()
	{
		// Requires at least one idle name; an empty list throws.
		string text = this._idleAnimationNames[UnityEngine.Random.Range(0, this._idleAnimationNames.Count)];
		if (text == this._currentAnimationName)
		{
			this._playingSameAnim = true;
		}
		else
		{
			this._currentAnimationName = text;
			this._animation.CrossFade(this._currentAnimationName, 0.3f);
		}
	}

	private void PlayAdditionalHitAnimation()
	{
		if (!this._playingSpecificAnimation)
		{
			// Hit is additive, so it layers over the current clip and is skipped during specific
			// animations.
			base.animation[this._hitAnimationName].weight = 1f;
			base.animation[this._hitAnimationName].enabled = true;
		}
	}
}
