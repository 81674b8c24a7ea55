/*
 * Implements an area weapon that fires after the yeti's triangle animation. An on-screen button
 * plays that animation and zeroes the super-power speed ratio; after _waitBeforeBegin seconds of
 * unpaused time, Update calls Shoot. Shoot spends a magazine bullet, resets the wave to its start
 * radius and starts continuous detection. Each frame the wave's scale and collider radius grow
 * while a shader coefficient fades, and the wave stops once its radius passes _maximumRadius.
 */
using UnityEngine;
using System;

public class Triangle : AbstractWeapon
{
	/// <summary>
	/// Grows only while _waitingEndOfAnimation is set; Update calls Shoot once it reaches
	/// _waitBeforeBegin.
	/// </summary>
	private float _durationAnimation;
	private bool _waitingEndOfAnimation;
	private bool launching;


	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();
	[SerializeField]
	protected DamageProperties _damage = new DamageProperties();
	[SerializeField]
	private float _maximumRadius = 30f;
	[SerializeField]
	private float _radiusDetectionIncrease = 0.4f;
	[SerializeField]
	private float _radiusDetectionBegin = 3f;
	[SerializeField]
	private GameObject _wavePrefab;
	private GameObject _wave;
	[SerializeField]
	private float _percentCharacterHit = 90f;
	[SerializeField]
	private float _waitBeforeBegin = 4.3f;
	[SerializeField]
	private Vector3 _positionDisplayNoAmmo = new Vector3(23f, 75f, -30f);
	[SerializeField]
	private Vector3 _startPositionOfWave = new Vector3(17f, 36f, -67f);
	[SerializeField]
	private GameObject _triangleAnimationPrefab;
	private GameObject _triangleAnimation;
	private GameObject _sphere;
	private ContinuousTriggerAreaDetection _detector;

	public override AbstractMagazine Magazine
	{
		get
		{
			return this._magazine;
		}
	}

	private void InitWave()
	{
		this._triangleAnimation = (UnityEngine.Object.Instantiate(this._triangleAnimationPrefab) as GameObject);
		this._triangleAnimation.transform.parent = base.transform;
		this._triangleAnimation.transform.position = this._startPositionOfWave;
		this._wave = (UnityEngine.Object.Instantiate(this._wavePrefab) as GameObject);
		this._wave.transform.parent = base.transform;
		this._wave.transform.position = this._startPositionOfWave;
		// The detector is taken from any child of this object, which includes the instances
		// parented just above.
		this._detector = base.GetComponentInChildren<ContinuousTriggerAreaDetection>();
		this._detector.GetComponent<SphereCollider>().radius = this._radiusDetectionBegin;
		// The scale is a diameter, so it is twice the radius: the default start radius of 3 gives
		// a scale of 6.
		this._wave.transform.localScale = new Vector3(this._radiusDetectionBegin * 2f, this._radiusDetectionBegin * 2f, this._radiusDetectionBegin * 2f);
		this._sphere = this._wave.GetComponent<TriangleSoundWave>().GetSphere();
		this._sphere.renderer.material.SetFloat("_Coefficient", 1f);
		this._wave.SetActive(false);
	}

	private void Awake()
	{
		this.InitWave();
		this._magazine.Start();
		InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
	}

	private void Update()
	{
		if (InGameScene.Paused)
		{
			return;
		}
		this._magazine.Update();
		if (this._waitingEndOfAnimation)
		{
			this._durationAnimation += Time.deltaTime;
		}
		// Shoot resets this duration only when it launches a wave or finds the magazine Empty.
		if (this._durationAnimation >= this._waitBeforeBegin)
		{
			this.Shoot();
		}
		if (this.launching)
		{
			this.IncreaseWave();
		}
		// The scale is a diameter, so the default maximum radius of 30 stops the wave once the
		// scale passes 60.
		if (this._wave.transform.localScale.x > this._maximumRadius * 2f)
		{
			this.WaveHasKilled();
		}
	}

	private void OnStartExitScene()
	{
		this._magazine.Destroy();
		this.EnableInput(false);
		InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
	}

	public override void EnableInput(bool enable)
	{
	}

	public override AbstractWeapon.EWeapon Type
	{
		get
		{
			return AbstractWeapon.EWeapon.E_NAPALM;
		}
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
	}

	private void KillerWave()
	{
		this._detector.StartDetection(this.HitHittable);
	}

	private void HitHittable(Hittable character)
	{
		// The integer Range returns 1 to 99, so with 90 the values 1 to 89 hit, which is 89 of the
		// 99 outcomes.
		if (UnityEngine.Random.Range(1, 100) < this._percentCharacterHit)
		{
			character.Hit(this._damage);
		}
	}

	private void OnGUI()
	{
		// Pressing the button starts the triangle animation and the countdown, and sets the speed
		// ratio to 0 until Shoot sets it back to 1.
		if (GUI.Button(new Rect(0f, 0f, Screen.width * 0.1f, Screen.height * 0.05f), "triangle"))
		{
			this._waitingEndOfAnimation = true;
			YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.TRIANGLE);
			SpeedProperties.SpeedRatioFromSuperPowerAnimation = 0f;
		}
	}

	public void Shoot()
	{
		// The speed ratio is restored whether or not a wave actually launches.
		SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1f;
		if (!this.launching)
		{
			if (this._magazine.CanShoot())
			{
				this._magazine.UseABullet();
				this._durationAnimation = 0f;
				// Collider, scale and fade are reset so each launch starts from the begin radius.
				this._detector.GetComponent<SphereCollider>().radius = this._radiusDetectionBegin;
				this._wave.transform.localScale = new Vector3(this._radiusDetectionBegin * 2f, this._radiusDetectionBegin * 2f, this._radiusDetectionBegin * 2f);
				this._sphere.renderer.material.SetFloat("_Coefficient", 1f);
				this.launching = true;
				this._waitingEndOfAnimation = false;
				this.LaunchWave();
			}
			else if (this._magazine.magazineProperties.Empty)
			{
				this._durationAnimation = 0f;
				this._waitingEndOfAnimation = false;
				this.DisplayNoAmmoFeedback(this._positionDisplayNoAmmo);
			}
		}
	}

	private void LaunchWave()
	{
		this._triangleAnimation.GetComponent<SimpleFx>().StartFx();
		this._wave.SetActive(true);
		this.KillerWave();
	}

	private void WaveHasKilled()
	{
		this._wave.gameObject.SetActive(false);
		this._detector.StopDetection();
		this.launching = false;
	}

	private void IncreaseWave()
	{
		float radiusIncrease = this._radiusDetectionIncrease * Time.deltaTime;
		this._wave.transform.localScale += Vector3.one * radiusIncrease * 2f;
		this._detector.GetComponent<SphereCollider>().radius += radiusIncrease;
		float coefficient = this._sphere.renderer.material.GetFloat("_Coefficient");
		// The step is radiusIncrease/(max - begin). With the defaults, each frame removes
		// radiusIncrease/27, so the coefficient reaches about 0 as the radius goes from 3 to 30.
		// At 0.4 per second that takes about 67.5 s.
		this._sphere.renderer.material.SetFloat("_Coefficient", coefficient - 1f / ((this._maximumRadius - this._radiusDetectionBegin) / radiusIncrease));
	}

	private void DisplayNoAmmoFeedback(Vector3 position)
	{
		GameObject noAmmoInstance = NoShootFeedback.Instance.GetNoAmmoInstance();
		if (noAmmoInstance != null)
		{
			noAmmoInstance.transform.position = position;
			noAmmoInstance.GetComponent<SimpleFx>().StartFx(delegate(GameObject fx)
			{
				fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
			});
		}
	}
}
