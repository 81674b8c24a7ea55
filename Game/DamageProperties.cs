using UnityEngine;

/// <summary>
/// A weapon's damage per hit and ammo type, given to Hittable.Hit.
/// </summary>
[System.Serializable]
public class DamageProperties
{
    [SerializeField]
    private int _damage = 10;

    public AmmoType ammoType = AmmoType.E_NORMAL;

    public int Damage { get { return _damage; } set { _damage = value; } }
}
