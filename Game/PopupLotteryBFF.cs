/*
 * Shows a daily gift popup and grants the gift. ShowPopup reads the gift type from its arguments,
 * plus the drop type for air-support gifts, and hides every reward sprite. It then does one of
 * three things: grants an air-support item at once, grants a random dollar amount at once, or
 * shows a closed small or big lottery. For a lottery the button reads Open. The first click rolls
 * a gift from that lottery's weights in DetermineGift, grants it through GiveLotteryGift and
 * relabels the button Ok, and the next click closes the popup. _dailyGift and _isALottery carry
 * this state from ShowPopup to the clicks.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public class PopupLotteryBFF : AbstractValbezoPopup
{  
    /// <summary>
    /// Lottery outcomes. DetermineGift casts the index of the winning weight to this enum, so the
    /// order of the weights from LotteryProbablity must match the order here.
    /// </summary>
    private enum LotteryGift
    {
        E_AIRSUPPORT_SUPPLIES,
        E_AIRSUPPORT_FIELDREPAIR,
        E_AIRSUPPORT_AMMO,
        E_AIRSUPPORT_AREABOMBING,
        E_AIRSUPPORT_INCENDIARYBOMBING,
        E_DOLLARS,
        E_WARGOODIE
    };

    /// <summary>
    /// Per-outcome weights for each lottery, one entry per LotteryGift value in enum order.
    /// DetermineGift expects them to total 100.
    /// </summary>
    public LotteryProbablity smallLotteryProbability;
    public LotteryProbablity bigLotteryProbability;

    public UILabel     description;
    public UILabel     title;
    public UILabel     buttonLabel;
    public UISprite    dollars;
    public UISprite    airSupportSuppliesSprite;
    public UISprite    airSupportAmmoSprite;
    public UISprite    airSupportExplosiveSprite;
    public UISprite    airSupportBurningSprite;
    public UISprite    airSupportHealthSprite;    
    public UISprite    bigLottery;
    public UISprite    smallLottery;
    public UISprite    warGoodie;

    /// <summary>
    /// Gift chosen in ShowPopup. OnOpenClick reads it to pick which lottery's weights to roll.
    /// </summary>
    private DailyGiftItemBFF.DailyGiftBFF      _dailyGift;
    private AirSupportManager.EDropType        _airSupportGift;
    private string                              _dailyGiftName;
    /// <summary>
    /// True from ShowPopup until the lottery is opened. While it is true, the button opens the
    /// lottery; afterwards the button closes the popup.
    /// </summary>
    private bool                                _isALottery;

    /// <summary>
    /// Popups for earned war goodies, indexed by collection index in WarGoodyHasBeenEarned, so it
    /// needs one entry per collection that can be reported.
    /// </summary>
    [SerializeField] private AbstractValbezoPopup[]   _warGoodiesPopup = new AbstractValbezoPopup[0];

    public string DailyGiftName {get {return _dailyGiftName;} set{_dailyGiftName = value;}}

    public override void ShowPopup(object[] args )
    {
        // Popups are at the top of the popups stack, the bonus will show behind if any popup.
        this.transform.localPosition -= new Vector3(0,0, 5);
        // Every reward sprite is hidden first so that only the one enabled for the chosen gift is
        // visible. This also clears sprites left visible by an earlier showing.
        dollars.enabled = false;
        airSupportSuppliesSprite.enabled = false;
        airSupportAmmoSprite.enabled = false;
        airSupportExplosiveSprite.enabled = false;
        airSupportBurningSprite.enabled = false;
        airSupportHealthSprite.enabled = false;
        smallLottery.enabled = false;
        bigLottery.enabled = false;
        warGoodie.enabled = false;

        // Both arguments must be boxed ints. Any other value gives a null int?, and the explicit
        // cast then throws. args[1] is read even when the gift is not air support.
        int dailyGiftType = (int)(args[0] as int?);
        int airSupportType = (int)(args[1] as int?);

        _dailyGift = (DailyGiftItemBFF.DailyGiftBFF) dailyGiftType;
        _airSupportGift = (AirSupportManager.EDropType) airSupportType;

        // Only the two lotteries wait for the button before granting anything; every other gift is
        // granted below, during ShowPopup.
        if ( _dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY || _dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_BIG_LOTTERY )
        {
            buttonLabel.KeyLoc = "Menu_Open";
            _isALottery = true;
        }
        else
        {
            buttonLabel.KeyLoc = "Menu_Ok";
            _isALottery = false;
        }

        switch (_dailyGift) 
        {
            // Air-support gifts grant one unit of the matching shop item immediately. Drop types
            // not listed here set no text and grant nothing.
            case DailyGiftItemBFF.DailyGiftBFF.E_AIR_SUPPORT :
                {
                    switch (_airSupportGift)
                    {
                        case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL  :
                        {
                            description.KeyLoc = StaticGameData.airSupportSupplies + "_Desc";   
                            title.KeyLoc = StaticGameData.airSupportSupplies + "_Title";
                            airSupportSuppliesSprite.enabled = true;
                            Shop.Instance.GetShopItem(StaticGameData.airSupportSupplies).Give(1, false);
                            break;
                        }
                        case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH  :
                        {
                            description.KeyLoc = StaticGameData.airSupportFieldRepair + "_Desc";   
                            title.KeyLoc = StaticGameData.airSupportFieldRepair + "_Title";
                            airSupportHealthSprite.enabled = true;
                            Shop.Instance.GetShopItem(StaticGameData.airSupportFieldRepair).Give(1, false);
                            break;
                        }
                        case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO    :
                        {
                            description.KeyLoc = StaticGameData.airSupportAmmoRecovery + "_Desc";   
                            title.KeyLoc = StaticGameData.airSupportAmmoRecovery + "_Title";
                            airSupportAmmoSprite.enabled = true;
                            Shop.Instance.GetShopItem(StaticGameData.airSupportAmmoRecovery).Give(1, false);
                            break;
                        }
                        case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE   :
                        {
                            description.KeyLoc = StaticGameData.airSupportAreaBombing + "_Desc";  
                            title.KeyLoc = StaticGameData.airSupportAreaBombing + "_Title";
                            airSupportExplosiveSprite.enabled = true;
                            Shop.Instance.GetShopItem(StaticGameData.airSupportAreaBombing).Give(1, false);
                            break;
                        }
                        case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM      :
                        { 
                            description.KeyLoc = StaticGameData.airSupportIncendiaryBombing + "_Desc";  
                            title.KeyLoc = StaticGameData.airSupportIncendiaryBombing + "_Title";
                            airSupportBurningSprite.enabled = true;
                            Shop.Instance.GetShopItem(StaticGameData.airSupportIncendiaryBombing).Give(1, false);
                            break;
                        }
                    }
                    
                    break;
                }
            case DailyGiftItemBFF.DailyGiftBFF.E_DOLLARS :
                {      
                    title.KeyLoc        = StaticGameData.dollars+"Name"; 
                    dollars.enabled     = true;

                    // rawValue lies in 1..formulaDiceForLotteryDollarReward because the int Range
                    // upper bound is exclusive. The amount is the constant plus rawValue times the
                    // step; for example, dice 4, constant 100 and step 50 give 150, 200, 250 or
                    // 300.
                    int rawValue = UnityEngine.Random.Range(0, StaticGameData.formulaDiceForLotteryDollarReward) + 1;
                    int quantity = ( StaticGameData.formulaConstantForLotteryDollarReward + rawValue * StaticGameData.formulaStepForLotteryDollarReward );
                    Valbezo.Shop.Instance.GetShopItem( Valbezo.Shop.Instance.MoneyName).Give( quantity, false);

                    // The key is cleared and the text set directly, because the text carries the
                    // rolled amount substituted into the @Number@ placeholder of Gift_Coins.
                    description.KeyLoc  = string.Empty;
                    description.text    = LocManager.GetLocalisation("Gift_Coins").Replace("@Number@",quantity.ToString());
                    
                    break;
                }
            // Lotteries only show their closed sprite and text here; nothing is granted until
            // OnOpenClick.
            case DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY :
                {
                    
                    description.KeyLoc   = StaticGameData.smallLottery + "Desc"; 
                    title.KeyLoc         = StaticGameData.smallLottery + "Name";
                    smallLottery.enabled = true;
                    break;
                }
            case DailyGiftItemBFF.DailyGiftBFF.E_BIG_LOTTERY :
                {
                    
                    description.KeyLoc   = StaticGameData.bigLottery + "Desc"; 
                    title.KeyLoc         = StaticGameData.bigLottery + "Name";
                    bigLottery.enabled   = true;
                    break;
                }
        }

    }
    
    /// <summary>
    /// Grants the rolled lottery gift and shows its sprite and description; the title keeps the
    /// lottery name set in ShowPopup. With no Shop instance it returns before granting anything or
    /// saving settings.
    /// </summary>
    private void GiveLotteryGift( LotteryGift lotteryGift )
    {
        if(Shop.Instance == null)
            return;

        switch (lotteryGift) 
        {
            case LotteryGift.E_AIRSUPPORT_AMMO:
                {  
                    description.KeyLoc = StaticGameData.airSupportAmmoRecovery + "_Desc";                   
                    airSupportAmmoSprite.enabled = true;
                    Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportAmmoRecovery).Give(1, false);
                   break;
                }
            case LotteryGift.E_AIRSUPPORT_AREABOMBING:
                {  
                    description.KeyLoc = StaticGameData.airSupportAreaBombing + "_Desc";           
                    airSupportExplosiveSprite.enabled = true;
                    Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportAreaBombing).Give(1, false);
                   break;
                }
            case LotteryGift.E_AIRSUPPORT_FIELDREPAIR:
                {  
                    description.KeyLoc = StaticGameData.airSupportFieldRepair + "_Desc";                   
                    airSupportHealthSprite.enabled = true;
                    Shop.Instance.GetShopItem(StaticGameData.airSupportFieldRepair).Give(1, false);
                    break;
                }
            case LotteryGift.E_AIRSUPPORT_INCENDIARYBOMBING:
                {  
                    description.KeyLoc = StaticGameData.airSupportIncendiaryBombing + "_Desc";    
                    airSupportBurningSprite.enabled = true;
                    Shop.Instance.GetShopItem(StaticGameData.airSupportIncendiaryBombing).Give(1, false);
                   break;
                }
            case LotteryGift.E_AIRSUPPORT_SUPPLIES:
                { 
                    description.KeyLoc = StaticGameData.airSupportSupplies + "_Desc"; 
                    airSupportSuppliesSprite.enabled = true;
                    Shop.Instance.GetShopItem(StaticGameData.airSupportSupplies).Give(1, false);
                   break;
                }
            case LotteryGift.E_DOLLARS:
                {
                    dollars.enabled = true;
                    // Same dollar formula as in ShowPopup, so both paths give amounts in the same
                    // range.
                    int rawValue = UnityEngine.Random.Range(0, StaticGameData.formulaDiceForLotteryDollarReward) + 1;
                    int quantity = ( StaticGameData.formulaConstantForLotteryDollarReward + rawValue * StaticGameData.formulaStepForLotteryDollarReward );
                    description.KeyLoc = string.Empty;
                    description.text = LocManager.GetLocalisation("Gift_Coins").Replace("@Number@",quantity.ToString());
                    Valbezo.Shop.Instance.GetShopItem( Shop.Instance.MoneyName).Give( quantity, false);

                    break;
                }
            case LotteryGift.E_WARGOODIE :
                {
                    description.KeyLoc = StaticGameData.warGoodie + "Desc";
                    warGoodie.enabled = true;
                    // The handler is attached only around GiveAWarGoody. It therefore catches the
                    // earned event only if that call raises it synchronously, and never reacts to
                    // war goodies earned elsewhere.
                    WarGoodiesManager.WarGoodyHasBeenEarned += WarGoodyHasBeenEarned;
                    WarGoodiesManager.Instance.GiveAWarGoody();
                    WarGoodiesManager.WarGoodyHasBeenEarned -= WarGoodyHasBeenEarned;
                    break;
                }
        }

        // Saves user settings after any lottery gift has been granted.
        Valbezo.Game.UserSettings.Instance.Synchronize();
    }

    /// <summary>
    /// Queues the war goodie popup for the earned collection under this popup's parent;
    /// collectionIndex must be a valid index into _warGoodiesPopup. The arguments pass both indices
    /// and the callback name OnWarGoodyPopupOkClick.
    /// </summary>
    private void WarGoodyHasBeenEarned( int collectionIndex, int warGoodyIndex )
    {
        string[] popupArgs = new string[4]{ collectionIndex.ToString(),warGoodyIndex.ToString(), null, "OnWarGoodyPopupOkClick"};
        NotificationsManager.AskForPopup(_warGoodiesPopup[collectionIndex],transform.parent, popupArgs);
    }

    /// <summary>
    /// Weighted draw: it rolls in [0, sum) and walks the running total until the roll falls below
    /// it, then returns that index as a LotteryGift. For example, weights 10,10,10,10,10,40,10 give
    /// a sum of 100. A roll of 35 passes totals 10, 20 and 30 and stops at 40 with index 3,
    /// E_AIRSUPPORT_AREABOMBING.
    /// </summary>
    private LotteryGift DetermineGift( LotteryProbablity lotteryProbability)
    {
        List<int> probabilities = lotteryProbability.GetPropabilities();
        int sum = 0;
        for( int i = 0; i < probabilities.Count; ++i)
        {
            sum += probabilities[i];
        }
        // A total other than 100 is only logged; the draw still runs over the actual total.
        if (sum != 100)
        {
            Debug.Log("[LotteryGift] Sum should 100.");
        }
        // Once every war goodie has been collected, its weight is taken off the roll range. With
        // the war goodie weight last, as in the enum, the roll can then no longer reach it.
        if (WarGoodiesManager.Instance.AllWarGoodiesHaveBeenCollected)
        {
            sum -= lotteryProbability.wargoodie;
        }

        // We use the Unity one, no need to generate an other random.
        int randomNumber = UnityEngine.Random.Range(0, sum);
        int sumProbabilities = 0;
        for(int i = 0; i < probabilities.Count; ++i)
        {
            sumProbabilities += probabilities[i];
            if(randomNumber < sumProbabilities)
            {
                return (LotteryGift)i;
            }
        }
        return (LotteryGift)probabilities[probabilities.Count-1];
    }

    /// <summary>
    /// The first press on a lottery hides its closed sprite, rolls and grants the gift, then
    /// switches to the Ok state. Any later press, or any press for a non-lottery gift, closes the
    /// popup.
    /// </summary>
    private void OnOpenClick()
    {        
        if ( _isALottery)
        {
            if (_dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY)
            {
                smallLottery.enabled = false;
                GiveLotteryGift(DetermineGift(smallLotteryProbability));
            }
            else
            {
                bigLottery.enabled = false;
                GiveLotteryGift(DetermineGift(bigLotteryProbability));  
            }
            _isALottery = false;
            buttonLabel.KeyLoc ="Menu_Ok";
        }
        else
        {
            OnFinish();
        }
    }

    /// <summary>
    /// Back behaves like the button, so pressing back on an unopened lottery opens it instead of
    /// closing the popup.
    /// </summary>
    public override void OnBackActionCalled()
    {
        this.OnOpenClick();
    }
}//-- class
