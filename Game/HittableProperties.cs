/// <summary>
/// A hittable's hit points and armour; the armour indexes the rows of
/// StaticGameData.damageRatioPerArmorDamageType.
/// </summary>
[System.Serializable]
public class HittableProperties
{
    public enum EArmorType
    {
        E_NONE,
        E_LIGHT,
        E_HEAVY
    }

    public int maxHitPoint = 100;

    [UnityEngine.HideInInspector]
    public int hitPoint;

    public EArmorType armorType = EArmorType.E_NONE;

    public float HitPointRatio { get { return (float)hitPoint / maxHitPoint; } }

    public void ResetHitPoint()
    {
        hitPoint = maxHitPoint;
    }
}
