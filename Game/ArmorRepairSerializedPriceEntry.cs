/*
 * When bought, spends every owned unit of the two armour-repair consumables, making one shield
 * repair per unit, then refreshes the price entry.
 */
using Valbezo;

public class ArmorRepairSerializedPriceEntry : SerializedPriceEntry
{
    protected override void ExtraBuyButtonClick()
    {
        while (Shop.Instance.GetShopItem("ArmorRepair").UseConsumable())
        {
            ShieldManager.Instance.Repair();
        }
        while (Shop.Instance.GetShopItem("ArmorRepairTuto").UseConsumable())
        {
            ShieldManager.Instance.Repair();
        }
        Refresh();
    }
}
