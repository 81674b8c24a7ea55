/*
 * Shooting is driven by the tap event that EnableInput subscribes: Shoot reads the cursor to pick
 * a target and an end point, and TryToShoot spends a bullet and calls ActuallyShoot, which fires a
 * pooled projectile from above the screen. When the projectile reports a hit, BulletHasHit damages
 * its transform target or plays ground fx, then starts a pooled detection sphere whose callback
 * damages the nearest targets and returns the sphere to its pool. Every visual and detection
 * object comes from a pool, so Start must have run before the first tap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Tap weapon: a snowball drops from just above the top of the screen onto the tapped point and
/// then damages up to _nbHittable targets nearest to the impact.
/// </summary>
public class Snowball : AbstractWeapon
{
    #region enums
    /// <summary>
    /// Only E_NONE and E_NO_AMMO are ever raised by the code here.
    /// </summary>
    public enum ENoShootCause
    {
        E_NONE,
        E_NO_AMMO,
        E_OUT_OF_RANGE,
        E_NO_VISIBILITY
    }
    #endregion

    [SerializeField]
    private Pool _explosionDetectionPool = new Pool();

    /// <summary>
    /// Applied to each explosion sphere's collider by InitExplosion.
    /// </summary>
    [SerializeField]
    private float _explosionDetectionRadius = 1f;

    [SerializeField]
    private float _explosionDetectionIncrease = 5f;

    [SerializeField]
    private float _damageIncrease = 5f;

    /// <summary>
    /// Damage for the same target can stack: a direct hit plus a slot in the explosion.
    /// </summary>
    [SerializeField]
    private int _nbHittable = 1;

    [SerializeField]
    int _level = 0;

    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();

    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();

    /// <summary>
    /// Copied onto each bullet by InitBullet.
    /// </summary>
    [SerializeField]
    private float _bulletSpeed = 300f;

    [SerializeField]
    protected Pool _bulletPool = new Pool();

    [SerializeField]
    private Pool _tapFeedbackPool = new Pool();

    [SerializeField]
    private Pool _groundHitPool = new Pool();

    [SerializeField]
    private Pool _shotFxPool = new Pool();

    /// <summary>
    /// Overwritten on every shot; BulletHasHit works on the sender's own SnowballElement instead.
    /// </summary>
    SnowballElement snowballElement;

    public override AbstractMagazine Magazine { get { return _magazine; } }

    #region init & monobehaviour

    /// <summary>
    /// Passed to the bullet pool in the position where the other pools pass the plain deactivate
    /// function, so bullets get their speed and still start inactive.
    /// </summary>
    private void InitBullet(GameObject go)
    {
        go.GetComponent<SimpleProjectile>().Speed = _bulletSpeed;
        Pool.DeactivateBasicFunction(go);
    }

    private void InitExplosion(GameObject go)
    {
        go.GetComponent<SphereCollider>().radius = _explosionDetectionRadius;
        Pool.DeactivateBasicFunction(go);
    }

    /// <summary>
    /// The explosion pool gets InitExplosion in that same position, so every detection sphere
    /// carries _explosionDetectionRadius.
    /// </summary>
    void Start()
    {
        _bulletPool.Start(gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _tapFeedbackPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _groundHitPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _shotFxPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        _magazine.Start();
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _explosionDetectionPool.Start(gameObject, InitExplosion, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    /// <summary>
    /// The magazine is updated only while the game is not paused, so its timing stops during a
    /// pause.
    /// </summary>
    private void Update()
    {
        if (InGameScene.Paused)
            return;
        _magazine.Update();
    }

    #endregion

    /// <summary>
    /// The handler removes itself so that a later scene exit does not call it again.
    /// </summary>
    private void OnStartExitScene()
    {
        _magazine.Destroy();
        EnableInput(false);
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
    }

    /// <summary>
    /// If the pool has no free instance, the impact causes no area damage.
    /// </summary>
    private void Explosion(Vector3 position)
    {
        GameObject explosionInstance = _explosionDetectionPool.GetInstance();
        if (explosionInstance != null)
        {
            TriggersAreaDetection explosionSphere = explosionInstance.GetComponent<TriggersAreaDetection>();
            explosionSphere.transform.position = position;
            // The sphere later calls ExplosionDetectionDone with itself as sender.
            explosionSphere.StartTrigger(ExplosionDetectionDone, true);
        }
    }

    /// <summary>
    /// Detection is read before the trigger stops, and the sphere goes back to the pool only after
    /// all hits are applied.
    /// </summary>
    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        List<Hittable> hittables = sender.Detect();
        sender.StopTrigger();
        // With _nbHittable at 1 and targets 2 and 5 units away, the squared distances 4 and 25
        // sort the nearer one first, so only it is hit.
        hittables.Sort(delegate(Hittable x, Hittable y)
        {
            // Targets are ordered by squared distance to the explosion centre, nearest first.
            return ((x.transform.position - sender.transform.position).sqrMagnitude).CompareTo((y.transform.position - sender.transform.position).sqrMagnitude);
        });
        // Caps the number of hits at _nbHittable; with 0 or fewer, nothing is hit by the
        // explosion.
        for (int i = 0; i < hittables.Count && i < _nbHittable; i++)
        {
            hittables[i].Hit(_damage);
        }
        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }

    #region AbstractWeapon implementation

    public override EWeapon Type
    {
        get
        {
            return EWeapon.E_SIMPLERIFLE;
        }
    }
    
    public override void Upgrade (EUpgradeType eUpgrade)
    {

    }
    #endregion

    /// <summary>
    /// Called after each tap that fires (E_NONE) or that finds the magazine empty (E_NO_AMMO).
    /// </summary>
    public Action<ENoShootCause> tapShoot;

    private bool _inputsEnabled;

    /// <summary>
    /// The _inputsEnabled flag stops Shoot from being subscribed twice or removed when it was never
    /// added.
    /// </summary>
    public override void EnableInput(bool enable)
    {
        InGameInputController inGameInputController = InGameInputController.Instance;
        if (enable && !_inputsEnabled)
        {
            inGameInputController.weaponTapEvents.tap += Shoot;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled)
        {
            inGameInputController.weaponTapEvents.tap -= Shoot;
            _inputsEnabled = false;
        }
    }

    /// <summary>
    /// A target is set only when the cursor is on a hittable; the hittable-ground flag is passed
    /// along to choose how the projectile aims.
    /// </summary>
    public void Shoot()
    {
        InGameCursor inGameCursor = InGameCursor.Instance;
        Hittable target = null;
        Vector3 end;
        if (inGameCursor.IsOnHittable)
        {
            target = inGameCursor.ClosestHittable;
            // On hittable ground the ground point is aimed at; otherwise the target's own position
            // is used.
            end = inGameCursor.IsOnHittableGround ? inGameCursor.PositionOnClosestGround : target.transform.position;
        }
        else
        {
            // When the tap is on neither a target nor the ground, the world origin is used as the
            // end point.
            end = inGameCursor.IsOnGround ? inGameCursor.PositionOnClosestGround : Vector3.zero;
        }
        TryToShoot(target, end, inGameCursor.IsOnHittableGround);
    }

    /// <summary>
    /// Only the viewport y is replaced; x and the camera depth in z are kept, so the start point
    /// sits straight above the end point on screen.
    /// </summary>
    private Vector3 getSnowballSky(Vector3 end)
    {
        Vector3 viewportPoint = CameraController.Instance.camera.WorldToViewportPoint(end);
        // A viewport y of 1.1 is just above the top edge of the screen, so the snowball comes in
        // from out of view above the target's column.
        viewportPoint.y = 1.1f;
        return CameraController.Instance.camera.ViewportToWorldPoint(viewportPoint);
    }

    /// <summary>
    /// When CanShoot is false but the magazine is not empty, nothing is shown and tapShoot is not
    /// called.
    /// </summary>
    private void TryToShoot(Hittable hittable, Vector3 end, bool isOnHittableGround)
    {
        if (_magazine.CanShoot())
        {
            Vector3 start = getSnowballSky(end);
            // Tap feedback shows only when a shot is actually fired.
            DisplayTapFeedback(end);
            // The bullet is used before the projectile is taken from its pool.
            _magazine.UseABullet();
            ActuallyShoot(start, end, hittable, isOnHittableGround);
            if (tapShoot != null)
                tapShoot(ENoShootCause.E_NONE);
        }
        else if (_magazine.magazineProperties.Empty)
        {
            DisplayNoAmmoFeedback(end);
            if (tapShoot != null)
                tapShoot(ENoShootCause.E_NO_AMMO);
        }
    }

    private void ActuallyShoot(Vector3 start, Vector3 end, Hittable hittable, bool isOnHittableGround)
    {
        // The shot fx plays at the sky start point and returns to its pool when it finishes.
        GameObject shotFx = _shotFxPool.GetInstance();
        if (shotFx != null)
        {
            shotFx.transform.position = start;
            shotFx.GetComponent<SimpleFx>().StartFx(delegate(GameObject fx)
            {
                _shotFxPool.DisposeInstance(fx);
            });
        }

        // The local copy is the pool that the disposal delegate below captures.
        Pool bulletPool = _bulletPool;

        GameObject projectileInstance = bulletPool.GetInstance();
        if (projectileInstance != null)
        {
            SimpleProjectile projectile = projectileInstance.GetComponent<SimpleProjectile>();
            projectile.SetSource(start);
            // Three aiming cases: follow the target with the ground point, follow the target
            // alone, or fly to a fixed point.
            if (hittable != null)
            {
                if (isOnHittableGround)
                {
                    // On hittable ground the projectile follows the target's transform but also
                    // carries the ground end point.
                    projectile.SetTarget(hittable.transform, end);
                }
                else
                {
                    projectile.SetTarget(hittable.transform);
                }
            }
            else
            {
                projectile.SetTarget(end);
            }

            snowballElement = projectile.GetComponent<SnowballElement>();

            // Set to true while flying and set back to false by BulletHasHit.
            snowballElement.SetSnowballState(true);
                
            // The first delegate returns the projectile to the bullet pool; BulletHasHit runs on
            // impact.
            projectile.StartFx(delegate(GameObject _projectile)
                               {
                bulletPool.DisposeInstance(_projectile);
            }, BulletHasHit);
        }
    }

    /// <summary>
    /// A direct target hit damages the target it was aimed at, and the explosion that follows can
    /// hit it again along with nearby targets.
    /// </summary>
    protected void BulletHasHit(GameObject sender)
    {
        // The state is reset on the projectile that hit, which may differ from the one last stored
        // in snowballElement.
        sender.GetComponent<SnowballElement>().SetSnowballState(false);
        Transform transformTarget = sender.GetComponent<SimpleProjectile>().TransformTarget;
        if (transformTarget != null)
        {
            // This assumes the target transform carries a Hittable component.
            transformTarget.GetComponent<Hittable>().Hit(_damage);
        }
        else
        {
            // Ground fx is played only when the projectile had no target transform.
            GroundFXHandling(sender.transform.position);
        }

        // The explosion is centred on where the projectile is at impact, for target and ground
        // hits alike.
        Explosion(sender.transform.position);
    }

    private void GroundFXHandling(Vector3 position)
    {
        // Without an FXManager instance the ground hit plays no fx.
        if (FXManager.Instance != null)
        {
            GameObject groundHitInstance = _groundHitPool.GetInstance();
            if (groundHitInstance != null)
            {
                SimpleFx fx = groundHitInstance.GetComponent<SimpleFx>();
                fx.transform.position = position;
                fx.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
                fx.StartFx(delegate(GameObject _fx)
                {
                    _groundHitPool.DisposeInstance(_fx);
                });
            }
        }
    }

    /// <summary>
    /// No-ammo fx come from the shared NoShootFeedback source and dispose of themselves through
    /// AutoDisposablePooledObject rather than a pool in this class.
    /// </summary>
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

    /// <summary>
    /// Placed at the shot's end point and returned to _tapFeedbackPool when the fx completes.
    /// </summary>
    private void DisplayTapFeedback(Vector3 pos)
    {
        GameObject tapFeedbackInstance = _tapFeedbackPool.GetInstance();
        if (tapFeedbackInstance != null)
        {
            tapFeedbackInstance.transform.position = pos;
            tapFeedbackInstance.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            SimpleFx fx = tapFeedbackInstance.GetComponent<SimpleFx>();
            fx.StartFx(delegate(GameObject _fx)
            {
                _tapFeedbackPool.DisposeInstance(_fx);
            });
        }
    }
}
