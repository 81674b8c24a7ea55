/// <summary>
/// What a shot is made of; indexes the columns of StaticGameData.damageRatioPerArmorDamageType.
/// </summary>
public enum AmmoType
{
    E_NORMAL,
    E_PIERCING,
    E_EXPLOSIVE
}
