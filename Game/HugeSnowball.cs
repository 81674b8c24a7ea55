/*
 * Drives a long-press weapon that charges one reusable snowball projectile and rolls it down a
 * slope. Input events arrive as begin, move, finishLoading, then end or cancel. Begin checks ammo
 * and starts the projectile growing. FinishLoading marks it charged. End either cancels an
 * unfinished charge or spends a bullet and starts the roll. _loading and _rolling carry the state
 * between these events. The projectile reports back through HugeSnowballHasDescendedTheSlope when
 * the roll ends and through HitHittable for each target it touches, while Update ticks the
 * magazine.
 */
using UnityEngine;
using System;

public class HugeSnowball : WeaponParabolicExplosive
{
    [SerializeField]
    private HugeSnowballProjectile _hugeSnowballProjectilePrefab;
    
    /// <summary>
    /// Created once in Start and reused for every shot; it is hidden whenever no charge or roll is
    /// under way.
    /// </summary>
    private HugeSnowballProjectile _localHugeSnowballProjectile;
    
    /// <summary>
    /// Guards EnableInput so the handlers are never added twice, and never removed when they were
    /// not added.
    /// </summary>
    private bool _inputsEnabled;
    
    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();
    
    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();
    
    public override AbstractMagazine Magazine { get { return _magazine; } }
    
    [SerializeField]
    private float _longpressLoadingDelay = 1f;
    
    /// <summary>
    /// True from InputBegin until FinishLoading or a cancel; a release while it is true cancels
    /// instead of shooting.
    /// </summary>
    private bool _loading = false;
    
    /// <summary>
    /// True from a fired shot until the projectile reports the end of its roll; it blocks new
    /// charges meanwhile.
    /// </summary>
    private bool _rolling = false;
    
    #region init & monobehaviour
    
    private void Start()
    {
        _localHugeSnowballProjectile = Instantiate(_hugeSnowballProjectilePrefab) as HugeSnowballProjectile;
        _localHugeSnowballProjectile.transform.parent = transform;
        _localHugeSnowballProjectile.gameObject.SetActive(false);

        _magazine.Start();
    }
    
    protected float LongpressLoadingDelay
    {
        set
        {
            _longpressLoadingDelay = value;
        }
    }
    
    private void Update()
    {
        _magazine.Update();
    }
    
    #endregion
    
    public override void EnableInput(bool enable)
    {
        InGameInputController input = InGameInputController.Instance;
        if (enable && !_inputsEnabled)
        {
            input.weaponSimpleLongPressEvents.begin += InputBegin;
            input.weaponSimpleLongPressEvents.finishLoading += FinishLoading;
            input.weaponSimpleLongPressEvents.move += InputMove;
            input.weaponSimpleLongPressEvents.end += InputShoot;
            input.weaponSimpleLongPressEvents.cancel += InputCancel;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled)
        {
            input.weaponSimpleLongPressEvents.begin -= InputBegin;
            input.weaponSimpleLongPressEvents.finishLoading -= FinishLoading;
            input.weaponSimpleLongPressEvents.move -= InputMove;
            input.weaponSimpleLongPressEvents.end -= InputShoot;
            input.weaponSimpleLongPressEvents.cancel -= InputCancel;
            _inputsEnabled = false;
        }
    }
    
    /// <summary>
    /// Returns the charge time for the long press, or -1 to refuse it. The no-ammo effect is shown
    /// only when the magazine refuses, not when a roll is still in progress.
    /// </summary>
    private float InputBegin()
    {
        if (!_magazine.CanShoot() || _rolling)
        {
            if (!_rolling)
                DisplayNoAmmoFeedback(InGameCursor.Instance.PositionOnClosestGround);
            return -1f;
        }
        
        Vector3 aimPosition = InGameCursor.Instance.PositionOnClosestGround;
        _localHugeSnowballProjectile.gameObject.SetActive(true);
        _localHugeSnowballProjectile.BeginLoading(_longpressLoadingDelay);
        _loading = true;
        Move(aimPosition);
        return _longpressLoadingDelay;
    }
    
    private void InputMove()
    {
        if (_magazine.CanShoot())
            Move(InGameCursor.Instance.PositionOnClosestGround);
    }
    
    private void InputCancel()
    {
        _loading = false;
        _localHugeSnowballProjectile.FinishLoading();
        _localHugeSnowballProjectile.gameObject.SetActive(false);
        RaiseLongPressCanceled();
    }
    
    private void FinishLoading()
    {
        _loading = false;
        _localHugeSnowballProjectile.FinishLoading();
        Move(InGameCursor.Instance.PositionOnClosestGround);
        RaiseLongPressLoaded();
    }
    
    private void InputShoot()
    {
        if (_loading)
        {
            InputCancel();
        }
        else
        {
            // If no bullet can be spent, the shot stops here without raising the shoot event.
            if (!_magazine.UseABullet())
                return;
            _rolling = true;
            RaiseLongPressShoot(true);
            _localHugeSnowballProjectile.RollOnSlope(HugeSnowballHasDescendedTheSlope, HitHittable);
        }
    }
    
    private void HitHittable(Hittable character)
    {
        character.Hit(_damage);
    }
    
    private void HugeSnowballHasDescendedTheSlope()
    {
        _localHugeSnowballProjectile.gameObject.SetActive(false);
        _rolling = false;
        RaiseLongPressHit();
    }
    
    /// <summary>
    /// Only the cursor's x is kept and height and depth are fixed, so aiming at (12, 0, 5) places
    /// the projectile at (12, 53, -46).
    /// </summary>
    private void Move(Vector3 aimPosition)
    {
        float zPos = -46f;
        float yPos = 53f;
        Vector3 newPos = new Vector3(aimPosition.x, yPos, zPos);
        _localHugeSnowballProjectile.transform.position = newPos;
    }
    
    private void DisplayNoAmmoFeedback(Vector3 position)
    {
        GameObject noAmmoInstance = NoShootFeedback.Instance.GetNoAmmoInstance();
        if (noAmmoInstance != null)
        {
            noAmmoInstance.transform.position = position;
            // The effect hands itself back to its pool when it finishes.
            noAmmoInstance.GetComponent<SimpleFx>().StartFx(delegate(GameObject fx)
            {
                fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }
    }
    
    #region AbstractWeapon implementation
    
    public override EWeapon Type
    {
        get
        {
            return EWeapon.E_MORTAR;
        }
    }
    
    public override void Upgrade (EUpgradeType eUpgrade)
    {
    }

    #endregion
}
