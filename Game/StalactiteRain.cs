/*
 * Implements a swipe-triggered weapon: a quick, mostly vertical downward swipe spends one magazine
 * bullet and starts a rain of up to _nbBulletRain projectiles. Each projectile falls from just
 * above the top of the camera view onto a random ground point. Shoot fires the first projectile,
 * and Update fires the rest at timer intervals until the count is reached. Every landing damages a
 * directly hit target or plays a ground effect, and it always spawns a pooled detection sphere
 * that damages the nearest Hittables. _nbActiveBullets tracks projectiles still in play, and the
 * weapon accepts a new swipe only once that count returns to zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StalactiteRain : AbstractWeapon 
{
	/// <summary>
	/// Raised for each launched projectile. It is lowered at once on a direct hit, when the ground
	/// effect finishes, or immediately when no ground effect instance is free.
	/// </summary>
	private int _nbActiveBullets;
	private int _nbBulletsHaveBeenLaunch;
	private bool launching;
	/// <summary>
	/// This field is never assigned, so it stays 0 and landing z values fall between zMin (-48) and
	/// 0.
	/// </summary>
	private float zMax;
	private bool _inputsEnabled;
	private float _durationSlide;


	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();
	[SerializeField]
	protected DamageProperties _damage = new DamageProperties();
	[SerializeField]
	private float _bulletSpeed = 300f;
	[SerializeField]
	private float _explosionDetectionRadius = 1f;
	[SerializeField]
	private int _nbHittableInArea = 1;
	[SerializeField]
	private int _nbBulletRain = 10;
	[SerializeField]
	private Vector3 _positionDisplayNoAmmo = new Vector3(23f, 75f, -30f);
	[SerializeField]
	private float _waitBetweenBullet = 0.05f;
	private float xMin = -32f;
	private float xMax = 32f;
	private float zMin = -48f;
	[SerializeField]
	protected Pool _bulletPool = new Pool();
	[SerializeField]
	private Pool _shotFxPool = new Pool();
	[SerializeField]
	private Pool _groundHitPool = new Pool();
	[SerializeField]
	private Pool _explosionDetectionPool = new Pool();


	/// <summary>
	/// Spaces the projectiles of one rain apart; its duration is set from _waitBetweenBullet in
	/// Start.
	/// </summary>
	private GameplayTimer _timerBetweenBullet = new GameplayTimer();
	private Vector2 _screenPositionOnBegan = new Vector2(0f, 0f);
	private Vector2 _screenPositionOnEnd = new Vector2(0f, 0f);
	[SerializeField]
	private float _ratioGapAuthorisedOnX = 2f;
	[SerializeField]
	private float _minimalLengthOnSlide = 30f;
	[SerializeField]
	private float _durationMaxAuthorisedForSlide = 1f;

	public override AbstractMagazine Magazine
	{
		get
		{
			return this._magazine;
		}
	}

	/// <summary>
	/// Pool init callback that sets the speed once per pooled bullet and then leaves the bullet
	/// inactive until it is requested.
	/// </summary>
	private void InitBullet(GameObject go)
	{
		go.GetComponent<SimpleProjectile>().Speed = this._bulletSpeed;
		Pool.DeactivateBasicFunction(go);
	}

	private void InitExplosion(GameObject go)
	{
		go.GetComponent<SphereCollider>().radius = this._explosionDetectionRadius;
		Pool.DeactivateBasicFunction(go);
	}

	private void Start()
	{
		this._bulletPool.Start(base.gameObject, this.InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		this._groundHitPool.Start(base.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		this._shotFxPool.Start(base.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		this._magazine.Start();
		this._timerBetweenBullet.TimerDuration = this._waitBetweenBullet;
		this._timerBetweenBullet.Init();
		InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
		this._explosionDetectionPool.Start(base.gameObject, this.InitExplosion, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
	}

	private void Update()
	{
		if (InGameScene.Paused)
		{
			return;
		}
		this._magazine.Update();
		this._timerBetweenBullet.Update();
		// Counts only unpaused frames since BeginEvent reset it, so time spent paused does not
		// count toward the swipe limit.
		this._durationSlide += Time.deltaTime;
		// The first projectile comes from Shoot and the rest fire here each time the timer has run
		// out. With the defaults of 10 projectiles and 0.05 s, the other nine follow at roughly
		// 0.05 s intervals.
		if (!this._timerBetweenBullet.inTimer && this.launching && this.CurrentlyRaining())
		{
			this.ShootOneBullet();
		}
		// If the pool returned no bullet, the count stays 0, so the rain ends on the next frame.
		if (this._nbActiveBullets == 0)
		{
			this.launching = false;
		}
	}

	private bool CurrentlyRaining()
	{
		return this._nbBulletsHaveBeenLaunch < this._nbBulletRain;
	}

	private void OnStartExitScene()
	{
		this._magazine.Destroy();
		this.EnableInput(false);
		InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
	}

	private bool BeginEvent()
	{
		this._screenPositionOnBegan = InGameCursor.Instance.ScreenSpacePosition;
		this._durationSlide = 0f;
		return true;
	}

	/// <summary>
	/// The _inputsEnabled flag keeps the handlers from being added twice or removed when they were
	/// never added.
	/// </summary>
	public override void EnableInput(bool enable)
	{
		InGameInputController input = InGameInputController.Instance;
		if (enable && !this._inputsEnabled)
		{
			input.cameraEvents.begin += this.BeginEvent;
			input.cameraEvents.end += this.Shoot;
			this._inputsEnabled = true;
		}
		else if (!enable && this._inputsEnabled)
		{
			input.cameraEvents.begin -= this.BeginEvent;
			input.cameraEvents.end -= this.Shoot;
			this._inputsEnabled = false;
		}
	}

	public override AbstractWeapon.EWeapon Type
	{
		get
		{
			return AbstractWeapon.EWeapon.E_BOMBTRAIL;
		}
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
	}

	private void Explosion(Vector3 position)
	{
		GameObject explosionInstance = this._explosionDetectionPool.GetInstance();
		if (explosionInstance != null)
		{
			TriggersAreaDetection explosionSphere = explosionInstance.GetComponent<TriggersAreaDetection>();
			explosionSphere.transform.position = position;
			explosionSphere.StartTrigger(this.ExplosionDetectionDone, true);
		}
	}

	private void ExplosionDetectionDone(TriggersAreaDetection sender)
	{
		// Hittables are sorted by squared distance to the sphere centre, and only the nearest
		// _nbHittableInArea (default 1) are damaged before the sphere goes back to its pool.
		List<Hittable> hittables = sender.Detect();
		sender.StopTrigger();
		hittables.Sort((Hittable x, Hittable y) => (x.transform.position - sender.transform.position).sqrMagnitude.CompareTo((y.transform.position - sender.transform.position).sqrMagnitude));
		for (int i = 0; i < hittables.Count && i < this._nbHittableInArea; i++)
		{
			hittables[i].Hit(this._damage);
		}
		this._explosionDetectionPool.DisposeInstance(sender.gameObject);
	}

	private Vector3 ChangePositionAtSky(Vector3 end)
	{
		// Keeps the landing point's viewport x and depth, and moves y to 1.1, just past the top
		// edge. The start point therefore lies off-screen above the landing spot.
		Vector3 viewportPoint = CameraController.Instance.camera.WorldToViewportPoint(end);
		viewportPoint.y = 1.1f;
		return CameraController.Instance.camera.ViewportToWorldPoint(viewportPoint);
	}

	private bool CheckSlideVertical()
	{
		this._screenPositionOnEnd = InGameCursor.Instance.ScreenSpacePosition;
		// A positive value means the end y is smaller than the start y. For example, begin
		// (100,300) and end (110,250) give 50 > 30, a ratio of 50/10 = 5 ≥ 2, and the swipe is
		// accepted.
		float verticalTravel = this._screenPositionOnBegan.y - this._screenPositionOnEnd.y;
		if (verticalTravel > this._minimalLengthOnSlide)
		{
			float horizontalTravel = Math.Abs(this._screenPositionOnBegan.x - this._screenPositionOnEnd.x);
			// A perfectly vertical swipe (no horizontal travel) has an infinite ratio.
			float ratio = float.PositiveInfinity;
			if (horizontalTravel != 0f)
			{
				ratio = verticalTravel / horizontalTravel;
			}
			if (ratio >= this._ratioGapAuthorisedOnX)
			{
				return true;
			}
		}
		return false;
	}

	private bool TimeForSlideNotTooLong()
	{
		return this._durationSlide <= this._durationMaxAuthorisedForSlide;
	}

	public void Shoot()
	{
		// One magazine bullet pays for the whole rain, and swipes are ignored while a rain is
		// still in play. When CanShoot is false but the magazine is not Empty, nothing happens.
		if (!this.launching && this.CheckSlideVertical() && this.TimeForSlideNotTooLong())
		{
			if (this._magazine.CanShoot())
			{
				this._magazine.UseABullet();
				this.launching = true;
				this._nbActiveBullets = 0;
				this._nbBulletsHaveBeenLaunch = 0;
				this.ShootOneBullet();
			}
			else if (this._magazine.magazineProperties.Empty)
			{
				this.DisplayNoAmmoFeedback(this._positionDisplayNoAmmo);
			}
		}
	}

	private void ShootOneBullet()
	{
		this._timerBetweenBullet.StartTimer();
		float z = UnityEngine.Random.Range(this.zMin, this.zMax);
		// For example, z = -20 gives the landing point (x, 26, -20): y is -z + 6, and x is random
		// within ±32.
		Vector3 end = new Vector3(UnityEngine.Random.Range(this.xMin, this.xMax), -z + 6f, z);
		Vector3 start = this.ChangePositionAtSky(end);
		this.ActuallyShoot(start, end);
	}

	private void ActuallyShoot(Vector3 start, Vector3 end)
	{
		GameObject shotFx = this._shotFxPool.GetInstance();
		if (shotFx != null)
		{
			shotFx.transform.position = start;
			shotFx.GetComponent<SimpleFx>().StartFx(delegate(GameObject fx)
			{
				this._shotFxPool.DisposeInstance(fx);
			});
		}
		// The local copy is the one captured by the disposal delegate below.
		Pool bulletPool = this._bulletPool;
		GameObject bulletInstance = bulletPool.GetInstance();
		if (bulletInstance != null)
		{
			SimpleProjectile bullet = bulletInstance.GetComponent<SimpleProjectile>();
			bullet.SetSource(start);
			bullet.SetTarget(end);
			this._nbActiveBullets++;
			this._nbBulletsHaveBeenLaunch++;
			bullet.StartFx(delegate(GameObject projectile)
			{
				bulletPool.DisposeInstance(projectile);
			}, this.BulletHasHit);
		}
	}

	protected void BulletHasHit(GameObject sender)
	{
		// A direct hit damages the target and ends the bullet at once. A ground landing ends it
		// only when the ground effect finishes. Both cases spawn an explosion, so a direct hit can
		// also deal area damage to the nearest Hittable.
		Transform transformTarget = sender.GetComponent<SimpleProjectile>().TransformTarget;
		if (transformTarget != null)
		{
			transformTarget.GetComponent<Hittable>().Hit(this._damage);
			this.BulletHasEnded();
		}
		else
		{
			this.GroundFXHandling(sender.transform.position);
		}
		this.Explosion(sender.transform.position);
	}

	private void BulletHasEnded()
	{
		this._nbActiveBullets--;
	}

	private void GroundFXHandling(Vector3 position)
	{
		GameObject groundHitInstance = this._groundHitPool.GetInstance();
		if (groundHitInstance != null)
		{
			SimpleFx fx = groundHitInstance.GetComponent<SimpleFx>();
			fx.transform.position = position;
			fx.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
			fx.StartFx(delegate(GameObject _fx)
			{
				this._groundHitPool.DisposeInstance(_fx);
				this.BulletHasEnded();
			});
		}
		else
		{
			// With no ground effect instance the count is lowered right away, so launching can
			// still clear.
			this._nbActiveBullets--;
		}
	}

	private void DisplayNoAmmoFeedback(Vector3 position)
	{
		// Plays the shared no-ammo effect at a fixed world position; the effect disposes of itself
		// when finished.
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
