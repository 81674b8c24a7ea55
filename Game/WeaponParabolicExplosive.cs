using System;

/// <summary>
/// The long-press weapon (E_MORTAR): its load, shot, cancel and hit events, which the first mission's
/// tutorial follows. HugeSnowball is this game's one.
/// </summary>
public abstract class WeaponParabolicExplosive : AbstractWeapon
{
    public Action longPressLoaded;
    /// <summary>True when the release fired a shot, false when it came too early.</summary>
    public Action<bool> longPressShoot;
    public Action longPressCanceled;
    public Action longPressHit;

    protected void RaiseLongPressLoaded() { if (longPressLoaded != null) longPressLoaded(); }
    protected void RaiseLongPressShoot(bool shot) { if (longPressShoot != null) longPressShoot(shot); }
    protected void RaiseLongPressCanceled() { if (longPressCanceled != null) longPressCanceled(); }
    protected void RaiseLongPressHit() { if (longPressHit != null) longPressHit(); }
}
