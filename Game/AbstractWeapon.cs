/*
 * Describes every weapon type and keeps track of the weapons that are enabled in the scene. A
 * fixed table, indexed by the EWeapon value, holds each weapon's shop item name and upgrade item
 * names. Static queries use it to turn a shop name into a weapon, a weapon into its input gesture,
 * and a weapon into owned or not owned. A weapon joins the registry in OnEnable and leaves it in
 * OnDisable. GetInstance, GetInstanceByType and EnableInputs only ever see the weapons enabled
 * right now.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base of every weapon: its identity, magazine and input hooks, the static weapon table (shop item
/// names) and the registry of the weapons live in the scene.
/// </summary>
public abstract class AbstractWeapon : MonoBehaviour
{
    #region enums & table

    /// <summary>
    /// The int value is saved and indexes weaponInfoByWeaponType: E_XM8 is entry 0, E_SIMPLERIFLE 2
    /// and E_MORTAR 3.
    /// </summary>
    public enum EWeapon
    {
        /// <summary>
        /// The order of these members must match the order of weaponInfoByWeaponType, because a
        /// value is cast to int to index it. Reordering the members also changes what saved ints
        /// mean.
        /// </summary>
        E_XM8,
        E_NONE,
        E_SIMPLERIFLE,
        E_MORTAR,
        E_SHOTGUN,
        E_MACHINEGUN,
        E_FLAMETHROWER,
        E_NAPALM,
        E_BOMBTRAIL
    }

    /// <summary>
    /// This is the input gesture that fires a weapon; GetWeaponTypeByWeapon assigns each weapon to
    /// one gesture, and E_NONE is the empty slot.
    /// </summary>
    public enum EWeaponType
    {
        E_NONE,
        E_TAP,
        E_LONGPRESS,
        E_DOUBLEFINGERSLIDE,
        E_DOUBLELONGPRESS
    }

    /// <summary>
    /// The table stores four upgrades per weapon: Damage, ReloadSpeed, Magazine, and a fourth that
    /// Power picks from the last three kinds.
    /// </summary>
    public enum EUpgradeType
    {
        E_DAMAGE,
        E_RELOAD_SPEED,
        E_MAGAZINE,
        E_PIERCING_BULLETS,
        E_BLAST_RADIUS,
        E_AUTO_FIRE
    }

    /// <summary>
    /// A weapon's shop item name and its four upgrade items, in the armory's order.
    /// </summary>
    public class WeaponInfo : IEnumerable<WeaponInfo>
    {
        public readonly string name;
        private readonly WeaponInfo[] _upgrades;

        /// <summary>
        /// Each upgrade becomes a WeaponInfo with no upgrades of its own; with no upgrades given,
        /// the array is empty.
        /// </summary>
        public WeaponInfo(string name, params string[] upgrades)
        {
            this.name = name;
            _upgrades = upgrades.Select(upgrade => new WeaponInfo(upgrade)).ToArray();
        }

        /// <summary>
        /// For the table entries the valid indexes are 0 to 3; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public WeaponInfo this[int index] { get { return _upgrades[index]; } }

        public IEnumerator<WeaponInfo> GetEnumerator() { return ((IEnumerable<WeaponInfo>)_upgrades).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// For example, Power("Mortar", "BlastRadius") gives "PowerMortar" with the upgrades
    /// "PowerMortarDamage", "PowerMortarReloadSpeed", "PowerMortarMagazine" and
    /// "PowerMortarBlastRadius".
    /// </summary>
    private static WeaponInfo Power(string weapon, string fourthUpgrade)
    {
        string name = "Power" + weapon;
        return new WeaponInfo(name, name + "Damage", name + "ReloadSpeed", name + "Magazine", name + fourthUpgrade);
    }

    /// <summary>
    /// Indexed by (int)EWeapon; the names are the shop's weapon and upgrade items (Resources/Shop.xml).
    /// </summary>
    public static readonly WeaponInfo[] weaponInfoByWeaponType = new WeaponInfo[]
    {
        Power("XM8", "PiercingBullets"),
        new WeaponInfo("E_NONE", "E_NONE", "E_NONE", "E_NONE", "E_NONE"),
        Power("Rifle", "PiercingBullets"),
        Power("Mortar", "BlastRadius"),
        Power("Shotgun", "PiercingBullets"),
        Power("MachineGun", "AutoFire"),
        Power("Flamethrower", "AutoFire"),
        Power("Napalm", "BlastRadius"),
        Power("BombTrail", "BlastRadius")
    };

    #endregion

    #region abstract members

    public abstract void EnableInput(bool enable);

    public abstract AbstractMagazine Magazine { get; }

    public abstract EWeapon Type { get; }

    public abstract void Upgrade(EUpgradeType eUpgrade);

    #endregion

    #region registry

    // The weapons declare their own Awake or Start, so the registry uses OnEnable and OnDisable.
    private static readonly List<AbstractWeapon> _instances = new List<AbstractWeapon>();

    /// <summary>
    /// The Contains check keeps a weapon that is disabled and enabled again from being listed
    /// twice.
    /// </summary>
    protected void OnEnable()
    {
        if (!_instances.Contains(this))
            _instances.Add(this);
    }

    protected void OnDisable()
    {
        _instances.Remove(this);
    }

    public static AbstractWeapon GetInstance(EWeapon eWeapon)
    {
        // Returns null when no enabled weapon has that type, and the earliest registered one when
        // several do.
        return _instances.FirstOrDefault(weapon => weapon.Type == eWeapon);
    }

    public static AbstractWeapon GetInstanceByType(EWeaponType eWeaponType)
    {
        return _instances.FirstOrDefault(weapon => GetWeaponTypeByWeapon(weapon.Type) == eWeaponType);
    }

    public static void EnableInputs(bool enable)
    {
        // The loop runs over a copy, so an EnableInput that enables or disables weapons cannot
        // break the enumeration of _instances.
        foreach (AbstractWeapon weapon in _instances.ToArray())
            weapon.EnableInput(enable);
    }

    #endregion

    #region static queries

    public static EWeapon GetWeaponByName(string name)
    {
        // An unknown name gives FindIndex -1, which maps to E_NONE. The table's own "E_NONE" name
        // sits at index 1 and maps to E_NONE as well.
        int index = System.Array.FindIndex(weaponInfoByWeaponType, info => info.name == name);
        return index < 0 ? EWeapon.E_NONE : (EWeapon)index;
    }

    public static EWeaponType GetWeaponTypeByWeapon(EWeapon eWeapon)
    {
        switch (eWeapon)
        {
        case EWeapon.E_XM8:
        case EWeapon.E_SIMPLERIFLE:
        case EWeapon.E_SHOTGUN:
            return EWeaponType.E_TAP;
        case EWeapon.E_MORTAR:
            return EWeaponType.E_LONGPRESS;
        case EWeapon.E_NAPALM:
        case EWeapon.E_BOMBTRAIL:
            return EWeaponType.E_DOUBLEFINGERSLIDE;
        case EWeapon.E_MACHINEGUN:
        case EWeapon.E_FLAMETHROWER:
            return EWeaponType.E_DOUBLELONGPRESS;
        default:
            return EWeaponType.E_NONE;
        }
    }

    public static IEnumerable<EWeapon> GetNonNullWeapons()
    {
        // Enum.GetValues returns the members in value order, so this yields every weapon from
        // E_XM8 to E_BOMBTRAIL, skipping E_NONE.
        return System.Enum.GetValues(typeof(EWeapon)).Cast<EWeapon>().Where(eWeapon => eWeapon != EWeapon.E_NONE);
    }

    public static IEnumerable<EWeapon> GetWeaponsByType(EWeaponType eWeaponType)
    {
        return GetNonNullWeapons().Where(eWeapon => GetWeaponTypeByWeapon(eWeapon) == eWeaponType);
    }

    public static bool IsWeaponOwned(EWeapon eWeapon)
    {
        // Shop.Instance must exist. A name the shop does not know gives a null item, and the
        // weapon counts as not owned.
        Valbezo.ShopItem item = Valbezo.Shop.Instance.GetShopItem(weaponInfoByWeaponType[(int)eWeapon].name);
        return item != null && item.IsOwned;
    }

    #endregion
}
