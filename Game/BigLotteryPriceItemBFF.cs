/*
 * Overrides the price entry's extra buy-button step so a click spends all owned BigLottery units
 * and opens the serialized lottery popup under the parent once per unit.
 */
using Valbezo;
using UnityEngine;

public class BigLotteryPriceItemBFF : SerializedPriceEntry
{
    [SerializeField]
    private AbstractValbezoPopup popupLottery;

    protected override void ExtraBuyButtonClick()
    {
        var shopItem = Shop.Instance.GetShopItem("BigLottery");
        // Each owned BigLottery unit is consumed and opens one lottery popup.
        while (shopItem.UseConsumable())
        {
            // The popup parameters are the big-lottery gift kind as an int, followed by 0.
            object[] param = { (int)DailyGiftItemBFF.DailyGiftBFF.E_BIG_LOTTERY, 0 };
            NotificationsManager.AskForPopup(popupLottery, transform.parent.transform, param);
        }
    }
}
