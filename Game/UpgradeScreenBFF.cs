using UnityEngine;

/// <summary>
/// The upgrade screen a weapon card opens: one row per upgrade of the weapon (weaponInfo[0..3]),
/// in child order, each bought through its SerializedPriceEntry.
/// </summary>
public class UpgradeScreenBFF : MonoBehaviour
{
    public void Init(AbstractWeapon.EWeapon eWeapon)
    {
        AbstractWeapon.WeaponInfo weaponInfo = AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon];
        Debug.Log("[UpgradeScreen] Upgrades of " + weaponInfo.name);

        SerializedPriceEntry[] upgrades = GetComponentsInChildren<SerializedPriceEntry>(true);
        for (int i = 0; i < upgrades.Length && i < 4; i++)
        {
            upgrades[i].ShopEntryName = weaponInfo[i].name;
        }
    }
}
