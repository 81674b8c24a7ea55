/*
 * Drives the armory, air-support, daily-gift, lottery, coins-popup, promo and ad flows through
 * scenes loaded by EngineHost. It presses the UI with SendMessage or UICamera.Notify, then checks
 * coins, owned counts, saved settings and log lines. Load must run before any lookup, because it
 * sets _root and _anchor, which T, OpenTab and every popup request rely on. Popups are asked for
 * through NotificationsManager at _anchor and read back with Shown<T>. Statics that outlive a
 * scene are reset in the constructor and again in Dispose, so a test that sets them does not carry
 * them into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// Armory, air support, daily gifts and lotteries, promos, coin purchases and rewarded videos (issue 6),
/// each on the Player's scene holding the job's screens and popups: MainMenu, or a map for the in-mission ones.
/// </summary>
public class ArmoryAndGiftsTests : GameTestBase
{
    /// <summary>
    /// Both stay null until Load runs, so a test that calls T before Load or OpenTab fails with a
    /// NullReferenceException. Every popup request in these tests uses _anchor as its parent.
    /// </summary>
    Transform _root, _anchor;

    /// <summary>
    /// xUnit builds a fresh instance for each test, so this reset runs before every test, as well
    /// as after it in Dispose.
    /// </summary>
    public ArmoryAndGiftsTests() { ForgetUIStatics(); }

    public override void Dispose()
    {
        ForgetUIStatics();
        base.Dispose();
    }

    /// <summary>
    /// Callback target for PopupLevelUpPromo. The popup is handed this object and method names, and
    /// each private handler here, reached by name through messaging, appends its own name. The
    /// promo test uses that list to check which callbacks fired and in what order.
    /// </summary>
    public class Recorder : MonoBehaviour
    {
        public readonly List<string> received = new List<string>();
        void OnArmory() { received.Add("OnArmory"); }
        void OnOk() { received.Add("OnOk"); }
    }

    // The offers and the return from a mission live in statics, which a new process would not have.
    static void ForgetUIStatics()
    {
        MainMenuScreenBFF.fromMissions = false;
        BrandBoostAndroid.Offer = null;
    }

    // ---- The Player's scenes ----

    /// <summary>A scene of the Player (MainMenu or a map), loaded as the game loads it, and its first frames.</summary>
    void Load(string scene)
    {
        // Two frames run before any lookup, so the tests see the scene after its first updates
        // rather than straight after loading.
        EngineHost.LoadScene(scene);
        EngineHost.RunFrames(2);
        // A scene without a UIRoot object makes this line throw.
        _root = GameObject.Find("UIRoot").transform;
        _anchor = T("CameraMainHUD/AnchorCenter");
    }

    /// <summary>
    /// Paths are relative to UIRoot and separated by slashes. A missing part gives null, which then
    /// fails at the caller's first member access.
    /// </summary>
    Transform T(string path) { return _root.Find(path); }

    /// <summary>MainMenu, switched to a screen by its tab (Button_Weapons, Button_AirSupport).</summary>
    void OpenTab(string tab)
    {
        Load("MainMenu");
        // The tab is clicked the way the UI camera would deliver it. The switch then takes frames,
        // so RunUntil waits with a bound of 100, and the test fails if NavigationManager is still
        // switching at that bound.
        UICamera.Notify(T("NavigationBar/" + tab).gameObject, "OnClick", null);
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        EngineHost.Step();
    }

    /// <summary>
    /// Reads a field of any visibility by reflection. A wrong name makes GetField return null, so
    /// this throws a NullReferenceException; a wrong T throws an InvalidCastException.
    /// </summary>
    static T Field<T>(object target, string name) { return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target); }
    static ShopItem Item(string name) { return Shop.Instance.GetShopItem(name); }
    static int Money { get { return Shop.Instance.CurrentMoney; } }
    static UILabel Label(Transform t, string path) { return t.Find(path).GetComponent<UILabel>(); }
    /// <summary>
    /// Takes the last instance FindObjectsOfType returns, or null when there is none. The tests use
    /// it for the popup just shown and to check that a popup has closed.
    /// </summary>
    static T Shown<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().LastOrDefault(); }

    // ---- Jobs ----

    [Fact]
    public void WeaponCard_LockedShowsItsRankBuyingOwnsAndAutoEquipsTooFewCoinsOpenTheCoinsPopup()
    {
        // Starting with 600 coins, the rifle at 500 leaves 100. That is too few for the mortar at
        // 800, so that click must open the coins popup and change nothing.
        Item("Coins").Give(600, false);
        OpenTab("Button_Weapons");
        Transform napalm = T("Armory/Weapon_E_NAPALM"), rifle = T("Armory/Weapon_E_SIMPLERIFLE");

        Assert.Equal("Level_Lieutenant", Label(napalm, "Locked/Label_Rank").KeyLoc); // playerLevelIndex >= 3
        Assert.Equal("3", Label(napalm, "Locked/Label_RemainingRankNumber").text);
        // A card still locked by rank hides its action button.
        Assert.False(napalm.Find("Button_Action").gameObject.activeSelf);

        Assert.Equal("Menu_Buy", Label(rifle, "Button_Action/Label_Action").KeyLoc);
        Assert.Equal("500", Label(rifle, "Price/Label_Price").text);
        // On a buy card, the click pays for the item and marks it owned. The asserts after it
        // expect the item to be equipped and the button to turn into Upgrade.
        rifle.SendMessage("ActionButtonClick");
        Assert.Equal(100, Money);
        Assert.True(Item("PowerRifle").IsOwned);
        Assert.Equal(AbstractWeapon.EWeapon.E_SIMPLERIFLE, MissionVariables.GetCurrentEquippedWeapon(AbstractWeapon.EWeaponType.E_TAP)); // the tap slot was empty
        Assert.Equal("Menu_Upgrade", Label(rifle, "Button_Action/Label_Action").KeyLoc);

        T("Armory/Weapon_E_MORTAR").SendMessage("ActionButtonClick"); // 800 coins
        Assert.NotNull(Shown<PopupDollar>());
        Assert.False(Item("PowerMortar").IsOwned);
        Assert.Equal(100, Money);
    }

    /// <summary>
    /// Owning the rifle with two of its upgrades lights two of the four stars. The 1000 coins less
    /// the 600 magazine leave the 400 checked at the end.
    /// </summary>
    [Fact]
    public void WeaponCard_EquipSavesAndRefreshesEveryCardStarsShowUpgradesAndUpgradeOpensItsScreen()
    {
        foreach (string owned in new[] { "PowerMachineGun", "PowerFlamethrower", "PowerRifle", "PowerRifleDamage", "PowerRifleReloadSpeed" })
            Item(owned).SetOwnedCount(1);
        Item("Coins").Give(1000, false);
        OpenTab("Button_Weapons");
        Transform rifle = T("Armory/Weapon_E_SIMPLERIFLE"), machineGun = T("Armory/Weapon_E_MACHINEGUN"), flamethrower = T("Armory/Weapon_E_FLAMETHROWER");

        // The machine gun comes first among the owned double-long-press weapons.
        Assert.Equal("Menu_Upgrade", Label(machineGun, "Button_Action/Label_Action").KeyLoc);
        Assert.Equal("Menu_Equip", Label(flamethrower, "Button_Action/Label_Action").KeyLoc);
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(1, 4).Select(i => rifle.Find("Stars/Sprite_Weapon" + i).GetComponent<UISprite>().enabled));

        // Equipping writes the weapon to the Progress settings and refreshes every card, so the
        // previously equipped machine gun goes back to showing Equip.
        flamethrower.SendMessage("ActionButtonClick");
        int saved;
        Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Progress, "EquippedDoubleLongPressWeapon", out saved));
        Assert.Equal(AbstractWeapon.EWeapon.E_FLAMETHROWER, (AbstractWeapon.EWeapon)saved);
        Assert.Equal("Menu_Upgrade", Label(flamethrower, "Button_Action/Label_Action").KeyLoc);
        Assert.Equal("Menu_Equip", Label(machineGun, "Button_Action/Label_Action").KeyLoc);

        // On the rifle, which is owned and equipped, the action is Upgrade. That switches screens,
        // so the test waits for NavigationManager before reading the screen.
        rifle.SendMessage("ActionButtonClick");
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        UpgradeScreenBFF upgrade = T("Upgrade").GetComponent<UpgradeScreenBFF>();
        Assert.Same(upgrade.GetComponent<UIPanel>(), NavigationManager.CurrentScreen);
        SerializedPriceEntry[] rows = upgrade.GetComponentsInChildren<SerializedPriceEntry>();
        // The upgrade rows come in this order, so rows[2] is the magazine at 600.
        Assert.Equal(new[] { "PowerRifleDamage", "PowerRifleReloadSpeed", "PowerRifleMagazine", "PowerRiflePiercingBullets" }, rows.Select(r => r.ShopEntryName));
        Assert.Equal("600", Label(rows[2].transform, "Label_Price").text);
        rows[2].SendMessage("OnBuyButtonClick");
        Assert.True(Item("PowerRifleMagazine").IsOwned);
        Assert.Equal(400, Money);
    }

    /// <summary>
    /// Replaces the card's current component with the older WeaponItem. The test checks that the
    /// action button stays off while the upgrade tutorial flag is set, and comes back after the
    /// flag is cleared and the card refreshed.
    /// </summary>
    [Fact]
    public void WeaponCard_TheOlderCardsButtonTurnsBackOnWhenTheUpgradeTutorialEnds()
    {
        UserSettings.Instance.SetStoredValue(EEnvDict.E_LEVEL_SCORE, "Map_03a" + WaveManager.EMission.E_MISSION_EASY, true);
        TutoManager.ShouldDisplayTutoUpgrade = true;
        OpenTab("Button_Weapons");
        Transform card = T("Armory/Weapon_E_MACHINEGUN"); // its children as the older card looks them up
        // Destroying the newer card component leaves WeaponItem alone to drive these children. The
        // loop then turns every child on, as in a card not yet set up.
        UnityEngine.Object.Destroy(card.GetComponent<WeaponItemBFF>());
        foreach (Transform child in card.GetComponentsInChildren<Transform>(true))
            child.gameObject.SetActive(true); // as in a card not yet initialised
        card.Find("Stars").gameObject.AddComponent<WeaponItemStarButton>();
        card.Find("Locked").gameObject.AddComponent<WeaponItemLocked>();
        WeaponItem item = card.gameObject.AddComponent<WeaponItem>();
        // eWeapon is private, so reflection sets which weapon this card is for before the card's
        // first update.
        typeof(WeaponItem).GetField("eWeapon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, AbstractWeapon.EWeapon.E_MACHINEGUN);
        GameObject events = new GameObject("WeaponScreenEvents");
        events.SetActive(false);
        item.weaponScreenEvents = events.AddComponent<WeaponScreenEvents>();
        item.hiddingPanel = card.Find("HiddingPanel").GetComponent<UIPanel>();
        // One step lets the added components run their first update while the tutorial flag is
        // still set.
        EngineHost.Step();
        UIButton button = card.Find("Button_Action").GetComponent<UIButton>();
        Assert.False(button.isEnabled); // only the rifle's during the tutorial

        TutoManager.ShouldDisplayTutoUpgrade = false;
        // The card is refreshed by hand after the flag changes, and its button must then be
        // enabled.
        item.InitOrRefresh();
        Assert.True(button.isEnabled);
    }

    /// <summary>
    /// Two buys at 200 each take 1000 coins down to 600 and give two field repairs. In the mission,
    /// a call uses one repair, and a second call during a strike uses none. Buy and Call pays 150
    /// and leaves none owned.
    /// </summary>
    [Fact]
    public void AirSupport_BuyAddsOneInAMissionCallUsesOneAndLaunchesAndBuyAndCallDoesBoth()
    {
        UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerLevelIndex", 1);
        Item("Coins").Give(1000, false);
        OpenTab("Button_AirSupport");
        Transform repair = T("AirSupport/" + StaticGameData.airSupportFieldRepair);
        Func<Transform, string> action = entry => Label(entry, "Button_Action/Label_ActionText").KeyLoc;
        Assert.Equal("Menu_Buy", action(repair));
        repair.SendMessage("ActionButtonClick");
        repair.SendMessage("ActionButtonClick");
        Assert.Equal(2, Item(StaticGameData.airSupportFieldRepair).OwnedCount);
        Assert.Equal(600, Money);

        Load("Map_02b");
        // Once the mission is running, the same entries offer Call, or Buy and Call when none is
        // owned, instead of Buy.
        UICamera.Notify(T("MainMenuYetiScreen/Button_Launch").gameObject, "OnClick", null); // the mission starts
        GameObject air = T("AirSupport").gameObject;
        Transform supplies = air.transform.Find(StaticGameData.airSupportSupplies);
        repair = air.transform.Find(StaticGameData.airSupportFieldRepair);
        AirSupportManager strikes = UnityEngine.Object.FindObjectOfType<AirSupportManager>();
        // Opens the panel the way a screen switch would: it is made active through
        // NavigationManager, then sent the mid-switch message.
        Action open = () => { NavigationManager.SetActiveState(air.transform, true); air.SendMessage("onSwitchMiddle"); };
        open();
        Assert.Equal("Menu_Call", action(repair));
        Assert.Equal("Menu_BuyAndCall", action(supplies));
        repair.SendMessage("ActionButtonClick");
        Assert.Equal(1, Item(StaticGameData.airSupportFieldRepair).OwnedCount);
        Assert.True(strikes.LaunchedOrWaiting);
        Assert.True(Logged("E_DROP_TYPE_CRATE_HEALTH launched"));
        Assert.False(air.activeSelf); // the call closes the panel
        open();
        repair.SendMessage("ActionButtonClick"); // a strike is on its way: none is used
        Assert.Equal(1, Item(StaticGameData.airSupportFieldRepair).OwnedCount);

        // Waits, with a bound of 100, until the strike is no longer launched or waiting, before
        // the next call.
        Assert.True(EngineHost.RunUntil(() => !strikes.LaunchedOrWaiting, 100));
        open();
        supplies.SendMessage("ActionButtonClick");
        // 600 less 150 gives 450. The supplies are bought and used at once, so their owned count
        // stays 0.
        Assert.Equal(450, Money);
        Assert.Equal(0, Item(StaticGameData.airSupportSupplies).OwnedCount);
        Assert.True(Logged("E_DROP_TYPE_CRATE_NORMAL launched"));
    }

    /// <summary>
    /// Each day's draw is forced by giving one category all the weight. Day 1 is therefore always
    /// the ammo air support, and every other day is coins.
    /// </summary>
    [Fact]
    public void DailyGift_OneGiftADayIsDrawnByItsWeightsSavedAndCollectedOnce()
    {
        Load("MainMenu");
        DailyGiftBFF daily = Field<DailyGiftBFF>(T("Map").GetComponent<MapMenuScreenBFF>(), "dailyGift");
        foreach (DailyGiftItemBFF day in daily.GetComponentsInChildren<DailyGiftItemBFF>(true))
        {
            // Day 1 an air support (ammo), the others coins.
            day.dailyGiftPercentage = day.name == "Day_1" ? new DailyGiftProbability { airSupport = 100 } : new DailyGiftProbability { dollars = 100 };
            day.airSupportPercentage = new AirSupportDailyGiftProbablity { ammoRecovery = 100 };
        }
        // Reads an int from the E_ME_ONLY settings and fails the test if that key was never saved.
        Func<string, int> stored = key => { int v; Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, key, out v)); return v; };

        Assert.False(daily.AlreadyCameThatDay());
        // Asking for the popup draws and saves the whole row: day 1's kind and its air support,
        // day 2's kind, and -1 to mark day 1 as not yet given.
        NotificationsManager.AskForPopup(daily, _anchor); // as the map does on the first visit of a day
        Assert.Equal((int)DailyGiftItem.DailyGiftBFF.E_AIR_SUPPORT, stored("DailyGiftDay1"));
        Assert.Equal((int)AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO, stored("DailyGiftDay1AirSupport"));
        Assert.Equal((int)DailyGiftItem.DailyGiftBFF.E_DOLLARS, stored("DailyGiftDay2"));
        Assert.Equal(-1, stored("DailyGiftDay1Given"));
        Assert.Equal(StaticGameData.airSupportAmmoRecovery, Shown<DailyGiftBFF>().transform.Find("Day_1").GetComponent<DailyGiftItem>().giftName.KeyLoc);

        // Collecting sets day 1's mark to 1, grants the item and marks the day as visited. The
        // lottery popup that follows is closed with its Open button.
        Shown<DailyGiftBFF>().SendMessage("OnCollectClick");
        Assert.Equal(1, stored("DailyGiftDay1Given"));
        Assert.Equal(1, Item(StaticGameData.airSupportAmmoRecovery).OwnedCount); // the reveal grants it
        Assert.True(daily.AlreadyCameThatDay());
        Shown<PopupLotteryBFF>().SendMessage("OnOpenClick");
        EngineHost.Step();
        Assert.False(NotificationsManager.DisplayingPopup);

        // Asked again on the same day, collecting grants nothing: there is still one item and no
        // coins.
        NotificationsManager.AskForPopup(daily, _anchor);
        Shown<DailyGiftBFF>().SendMessage("OnCollectClick");
        EngineHost.Step();
        Assert.False(NotificationsManager.DisplayingPopup);
        Assert.Equal(1, Item(StaticGameData.airSupportAmmoRecovery).OwnedCount);
        Assert.Equal(0, Money);

        // The next day the next slot's gift is given.
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, "DailyGiftLastDay", stored("DailyGiftLastDay") - 1);
        // With the stored last day moved back by one, the next slot, day 2, is given. The coins
        // land between 75 and 300, and the amount appears in the lottery popup's text.
        NotificationsManager.AskForPopup(daily, _anchor);
        Shown<DailyGiftBFF>().SendMessage("OnCollectClick");
        Assert.Equal(1, stored("DailyGiftDay2Given"));
        Assert.InRange(Money, 75, 300);
        Assert.Contains(Money.ToString(), Shown<PopupLotteryBFF>().description.text);
        Shown<PopupLotteryBFF>().SendMessage("OnOpenClick");
        EngineHost.Step();

        // A missed day starts the row again with new gifts.
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, "DailyGiftLastDay", stored("DailyGiftLastDay") - 2);
        // Moving the last day back by two makes a day look skipped. The row then restarts at index
        // 0, with day 1 marked as not given.
        NotificationsManager.AskForPopup(daily, _anchor);
        Assert.Equal(-1, stored("DailyGiftDay1Given"));
        Assert.Equal(0, stored("DailyGiftDayIndex"));
    }

    /// <summary>
    /// The forced weights make the small lottery always give coins and the big one always a war
    /// goodie, until every goodie has been collected.
    /// </summary>
    [Fact]
    public void Lottery_OpenGivesTheDrawnPrizeTheBigLotteryEntryOpensOnePerTicketAndTheFreeGiftGivesOne()
    {
        Item("Coins").Give(600, false);
        Item("BigLottery").Give(1, false);
        OpenTab("Button_AirSupport");
        // The popup is the ticket entry's private popupLottery, read by reflection.
        BigLotteryPriceItemBFF ticket = T("AirSupport/BigLottery").GetComponent<BigLotteryPriceItemBFF>();
        PopupLotteryBFF lottery = Field<PopupLotteryBFF>(ticket, "popupLottery");
        lottery.smallLotteryProbability = new LotteryProbablity { dollar = 100 };
        lottery.bigLotteryProbability = new LotteryProbablity { wargoodie = 100 };
        // No scene of the Player holds this popup.
        PopupFreeAirSupportGiftBFF free = EngineHost.BuildPrefab("PopupFreeAirSupportGift", go => { go.AddComponent<UIPanel>(); go.AddComponent<PopupFreeAirSupportGiftBFF>(); }).GetComponent<PopupFreeAirSupportGiftBFF>();

        // The arguments are a title, a description and a drop type name. Asking for the popup is
        // enough to grant one incendiary bombing.
        NotificationsManager.AskForPopup(free, _anchor, new object[] { "Title", "Desc", "E_DROP_TYPE_BOMBS_NAPALM" });
        Assert.Equal(1, Item(StaticGameData.airSupportIncendiaryBombing).OwnedCount);
        Shown<PopupFreeAirSupportGiftBFF>().SendMessage("OnClickOK");
        EngineHost.Step();

        // A small lottery (a daily gift): Open draws coins by the formula, Ok closes.
        NotificationsManager.AskForPopup(lottery, _anchor, new object[] { 0, 0 });
        PopupLotteryBFF shown = Shown<PopupLotteryBFF>();
        Assert.Equal("Menu_Open", shown.buttonLabel.KeyLoc);
        shown.SendMessage("OnOpenClick");
        int won = Money - 600;
        Assert.InRange(won, 75, 300);
        // The winnings must be 50 plus a multiple of 25; for example, 125 passes because 125 - 50
        // = 75 and 75 % 25 = 0.
        Assert.Equal(0, (won - 50) % 25);
        Assert.Contains(won.ToString(), shown.description.text);
        Assert.Equal("Menu_Ok", shown.buttonLabel.KeyLoc);
        shown.SendMessage("OnOpenClick");
        EngineHost.Step();
        Assert.False(NotificationsManager.DisplayingPopup);

        // A bought ticket and the owned one: two big lotteries.
        int coins = Money;
        // Buying takes 500 coins and opens the bought ticket and the owned one, so the owned
        // ticket count drops to 0.
        ticket.SendMessage("OnBuyButtonClick");
        Assert.Equal(coins - 500, Money);
        Assert.Equal(0, Item("BigLottery").OwnedCount);
        PopupLotteryBFF first = Shown<PopupLotteryBFF>();
        first.SendMessage("OnOpenClick");
        // The first opening earns exactly one goody.
        Assert.Single(EngineHost.Log, l => l.Contains("[WarGoodies] Earned goody"));

        // Once every war goodie is collected the draw leaves it out.
        for (int c = 0; c < WarGoodiesManager.goodiesByCollection.Length; c++)
            for (int g = 0; g < WarGoodiesManager.goodiesByCollection[c]; g++)
                UserSettings.Instance.SetStoredValue(EEnvDict.Progress, "WarGoody_" + c + "_" + g, true);
        // With every goody marked collected in Progress, the weight of 99 for goodies is left out,
        // so the weight of 1 for supplies always wins.
        lottery.bigLotteryProbability = new LotteryProbablity { supplies = 1, wargoodie = 99 };
        // This click closes the first lottery and brings up the second, which is a different
        // instance.
        first.SendMessage("OnOpenClick");
        EngineHost.Step();
        PopupLotteryBFF second = Shown<PopupLotteryBFF>();
        Assert.NotNull(second);
        Assert.NotSame(first, second);
        // Opening the second lottery grants supplies and earns no new goody.
        second.SendMessage("OnOpenClick");
        Assert.Equal(1, Item(StaticGameData.airSupportSupplies).OwnedCount);
        Assert.Single(EngineHost.Log, l => l.Contains("[WarGoodies] Earned goody"));
        second.SendMessage("OnOpenClick"); // the earned goody's popup, behind them, shows the goody's text
        EngineHost.Step();
        Assert.Equal(LocManager.GetLocalisation("WarGoodieDesc"), Label(Shown<PopupConfirm>().transform, "Label_Desc").text);
    }

    /// <summary>
    /// The medium pack shows 2500 plus 250 free. A paid purchase adds both, taking the balance from
    /// 0 to 2750.
    /// </summary>
    [Fact]
    public void CoinsPopup_PacksShowAmountAndBonus_TheStoresUnpaidAnswerClosesTheBuyingPopupAndAPaidOneAddsTheCoins()
    {
        Load("MainMenu");
        CoinsPopupManager.DisplayCoinsPopup(); // the top banner's cash button
        PopupDollar coins = Shown<PopupDollar>();
        Transform medium = coins.transform.Find("InApps/Pack_coins_medium");
        Assert.Equal("2500", Label(medium, "Label_Amount").text);
        Assert.Equal("+250", Label(medium, "Label_FreeAmount").text);
        Assert.False(Label(coins.transform, "InApps/Pack_coins_small/Label_Free").gameObject.activeSelf);

        medium.SendMessage("ActionClick");
        PopupBuyingInApp buying = Shown<PopupBuyingInApp>();
        Assert.NotNull(buying); // in front of the coins popup, listening before the store answers
        Assert.Equal("Menu_InAppPopup_Busy", Label(buying.transform, "Label_Status").KeyLoc);
        EngineHost.Step(); // the store answers a frame later: unpaid
        Assert.Equal("Menu_InAppPopup_Cancel", Label(buying.transform, "Label_Status").KeyLoc);
        // A little over two seconds later, the buying popup has closed and the coins popup is back
        // at a local z of -50.
        EngineHost.RunSeconds(2.1f);
        Assert.Null(Shown<PopupBuyingInApp>());
        Assert.Equal(new Vector3(0, 0, -50), coins.transform.localPosition);
        Assert.Equal(0, Money);

        // The billing plugin's next answer becomes SUCCESS, so the same click now pays.
        com.valbezo.billinghub.BillingHubPlugin.NextAnswer = PrivateShopInternalFacade.EPurchaseResult.SUCCESS;
        medium.SendMessage("ActionClick");
        EngineHost.Step();
        Assert.Equal(2750, Money);
    }

    [Fact]
    public void CoinsPopup_WithoutAStoreAPackSaysThereIsNoShop()
    {
        // With the billing build setting turned off there is no store. A pack click then shows a
        // floating error text and no buying popup.
        UseBuildConfig("com.valbezo.billinghub", "false");
        Load("MainMenu");
        CoinsPopupManager.DisplayCoinsPopup();
        Shown<PopupDollar>().transform.Find("InApps/Pack_coins_small").SendMessage("ActionClick");
        Assert.Null(Shown<PopupBuyingInApp>());
        Assert.Equal(LocManager.GetLocalisation("Menu_InAppPopup_ErrorNoShop"), Shown<SkippableFloatingText>().GetComponentInChildren<UILabel>().text);
        Assert.Equal(0, Money);
    }

    /// <summary>
    /// The pack's own promo sets its price to 4500. While the level-up popup is shown the price is
    /// 2500, and closing the popup puts 4500 back.
    /// </summary>
    [Fact]
    public void LevelUpPromo_DiscountsATaggedEntryWhileShownAndRestoresItsPromoRetryOffersWithoutDiscount()
    {
        Load("Map_02b");
        PopupLevelUpPromo promo = Field<PopupLevelUpPromo>(T("ResultPanel").GetComponent<ResultPanelBFF>(), "_levelUpPromo");
        Recorder target = new GameObject("Recorder").AddComponent<Recorder>();
        ShopPack pack = Shop.Instance.GetShopPack("AllAirSupportX5PromoLevelUp");
        new PercentagePricePromo(90).SetPromo(pack);
        Assert.Equal(4500, pack.Price);

        // Level up with no coins: the pack (field repair is left out on level up) at half price.
        NotificationsManager.AskForPopup(promo, _anchor, new object[] { target.gameObject, "OnArmory", true, "OnOk" });
        // The arguments are the callback target, the armory method name, whether this is a level
        // up, and the ok method name.
        Transform shown = Shown<PopupLevelUpPromo>().transform;
        Assert.Equal("AllAirSupportX5PromoLevelUp_Title", Label(shown, "PromoItem/Label_Title").KeyLoc);
        Assert.Equal(2500, pack.Price);
        Assert.Equal("2500", Label(shown, "PromoItem/Price/Label_Price").text);
        // Ok sends only the ok method name to the target.
        shown.SendMessage("OnClickOk");
        Assert.Equal(new[] { "OnOk" }, target.received);
        Assert.Equal(4500, pack.Price); // its own promo is back
        EngineHost.Step();

        // Retry: field repair, at its price; Armory sends the armory method.
        NotificationsManager.AskForPopup(promo, _anchor, new object[] { target.gameObject, "OnArmory", false, "OnOk" });
        shown = Shown<PopupLevelUpPromo>().transform;
        Assert.Equal("AirSupportFieldRepair_Desc", Label(shown, "PromoItem/Label_Desc").KeyLoc);
        Assert.Equal("200", Label(shown, "PromoItem/Price/Label_Price").text);
        Assert.DoesNotContain(shown.GetComponentsInChildren<UILabel>(), l => l.text == "0/0"); // no page count
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("NOT FOUND")); // both entries' texts
        shown.SendMessage("OnClickArmory");
        Assert.Equal(new[] { "OnOk", "OnArmory" }, target.received);
    }

    /// <summary>
    /// Ad provider that always has a video and caches it at once. It counts each showing, reports
    /// 120 coins when checked, and adds up what it is told to spend.
    /// </summary>
    class RewardedVideo : IAdsOfferProvider
    {
        public int shown, spent;
        public bool IsOfferAvailable() { return true; }
        public void CacheOffer(Action<bool> completionAction) { if (completionAction != null) completionAction(true); }
        public ERewardedAdsType GetFeatures() { return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO; }
        public void ShowOfferwall(Action<bool> completionAction) { ShowOffer(completionAction); }
        public void ShowOffer(Action<bool> completionAction) { shown++; completionAction(true); }
        public void CheckOfferwallCoins(Action<OfferData> completionAction) { completionAction(new OfferData(120, string.Empty, this, "video")); }
        public void SpendCoins(string context, int amount) { spent += amount; }
    }

    [Fact]
    public void WatchVideo_TheFirstTimeShowsItsTutorialThenTheAdsCoinsAreGivenCountedAndSaved()
    {
        Load("MainMenu");
        RewardedVideo video = new RewardedVideo();
        // This is the Ads instance's private provider list, edited in place so a video can be
        // offered or withdrawn between steps.
        List<IAdsOfferProvider> providers = (List<IAdsOfferProvider>)typeof(Ads).GetField("_offerProviders", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ads.Instance);
        providers.Add(video); // a video to be had: the coins popup keeps its free-coins button
        CoinsPopupManager.DisplayCoinsPopup();
        providers.Remove(video); // then none for the first watch
        GameObject button = Shown<PopupDollar>().transform.Find("Button_FreeCoins").gameObject;
        // Unlike the daily-gift reader, this one does not assert that the key exists.
        Func<string, int> stored = key => { int v; UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, key, out v); return v; };

        // The first click shows the free-coins tutorial, and its OK is pressed while no provider
        // is listed.
        button.SendMessage("OnWatchVideoClick");
        PopupTutoBFF tuto = Shown<PopupTutoBFF>();
        Assert.NotNull(tuto);
        tuto.SendMessage("OnClickOK"); // no ad: no coins, and no error
        Assert.False(Logged("We were not checking rewarded coins"));
        bool seen;
        Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, "HasAlreadyWatchFreeCoinsTuto", out seen) && seen);
        Assert.Equal(0, Money);
        EngineHost.Step();

        providers.Add(video);
        // With the tutorial already seen and a video listed, the click goes straight to the ad.
        button.SendMessage("OnWatchVideoClick");
        Assert.Null(Shown<PopupTutoBFF>());
        Assert.Equal(1, video.shown);
        Assert.Equal(120, Money);
        Assert.Equal(1, stored("totalNumberOfFreeTransactions"));
        Assert.Equal(120, stored("totalNumberOfCoinsEarnedInFreeTransactions"));
        Assert.Contains("120", Shown<SkippableFloatingText>().GetComponentInChildren<UILabel>().text);
        Assert.Equal(120, video.spent); // spent once saved
        // After Restart, the 120 coins are still there.
        Restart();
        Assert.Equal(120, Money);
    }

    /// <summary>
    /// Interstitial provider that always reports itself cached, ignores cache requests, and counts
    /// each showing before reporting success.
    /// </summary>
    class Interstitial : IAdsInterstialProvider
    {
        public int shown;
        public void CacheInterstitial(string sLocation, Action<bool> completionAction) { }
        public bool IsInterstitialCached(string sLocation) { return true; }
        public void ShowInterstitial(string sLocation, Action<bool> completionAction) { shown++; completionAction(true); }
    }

    /// <summary>
    /// Runs four returns from a mission. While the tutorials are unfinished nothing happens. Once
    /// they are finished, the first return gives the brand boost offer's 300 coins with no ad. The
    /// next shows an interstitial and keeps the offer waiting. The one after shows no ad and gives
    /// the waiting armor repair.
    /// </summary>
    [Fact]
    public void AfterAMission_InterstitialEverySecondMissionOnceTheTutorialIsDoneAndTheBrandBoostOfferOtherwise()
    {
        OpenTab("Button_Weapons");
        WeaponPanelBFF armory = T("Armory").GetComponent<WeaponPanelBFF>();
        Interstitial ads = new Interstitial();
        ((List<IAdsInterstialProvider>)typeof(Ads).GetField("_interstitialProviders", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ads.Instance)).Add(ads);
        // Mimics coming back from a mission: the static flag is set, then the armory is sent the
        // switch messages, middle before start-exit.
        Action backFromMission = () =>
        {
            MainMenuScreenBFF.fromMissions = true;
            armory.SendMessage("onSwitchMiddle");
            armory.SendMessage("onSwitchStartExit");
        };

        BrandBoostAndroid.Offer = "BrandBoost_FreeCoins300";
        backFromMission(); // tutorials not done
        Assert.Equal(0, ads.shown);
        Assert.Equal(0, Money);

        // Both tutorial flags must be finished before an ad or an offer appears.
        UserSettings.Instance.SetStoredValue(EEnvDict.USER, "hasFinishTuto3", true);
        TutoManager.ShouldDisplayTutoUpgrade = false; // the upgrade tutorial's end, as TutoManager writes it
        bool read;
        Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL_USER, "hasFinishTutoUpgrade", out read) && read); // as ResultPanelBFF reads it
        backFromMission();
        Assert.Equal(0, ads.shown);
        Assert.Equal(300, Money);
        Assert.Null(BrandBoostAndroid.Offer);

        BrandBoostAndroid.Offer = "BrandBoost_ArmorRepair";
        backFromMission();
        Assert.Equal(1, ads.shown);
        Assert.NotNull(BrandBoostAndroid.Offer); // not on top of an interstitial
        backFromMission();
        Assert.Equal(1, ads.shown);
        Assert.Equal(1, Item("ArmorRepair").OwnedCount);
    }

    /// <summary>
    /// The bunker is hit for its full hit points and falls. From 1000 coins, the rescue team then
    /// costs 250 and the armor repair 100, and each is bought and used at once.
    /// </summary>
    [Fact]
    public void ArmorRepairAndRescueTeam_BuyingUsesTheConsumablesAndRepairsOrContinues_WithoutCoinsTheCoinsPopupOpens()
    {
        Item("ArmorRepairTuto").Give(1, false);
        Load("Map_02b");
        Bunker bunker = GameObject.Find("Bunker").GetComponent<Bunker>();
        SerializedPriceEntry armor = T("HUD/Button_ArmorRepair").GetComponent<SerializedPriceEntry>();
        GameObject rescue = T("HUD/RescueTeam").gameObject;

        bunker.Hit(new DamageProperties { Damage = bunker.shieldPointProperties.hitPoint });
        Assert.True(rescue.activeSelf); // offered once the bunker has fallen
        rescue.SendMessage("OnTryToBuyRescueTeam");
        Shown<PopupDollar>().OnBackActionCalled(); // without coins: the coins popup, closed
        Item("Coins").Give(1000, false);
        rescue.SendMessage("OnTryToBuyRescueTeam");
        Assert.Equal(750, Money);
        Assert.Equal(0, Item("RescueTeam").OwnedCount);
        Assert.False(rescue.activeSelf);
        Assert.True(bunker.IsAlive);
        Assert.True(Logged("[WaveManager] Rescue team: the mission continues"));

        // After a partial hit, armor repair restores full hit points and uses up both the bought
        // repair and the tutorial one.
        bunker.Hit(new DamageProperties { Damage = 60 });
        armor.SendMessage("OnBuyButtonClick");
        Assert.Equal(650, Money);
        Assert.Equal(0, Item("ArmorRepair").OwnedCount);
        Assert.Equal(0, Item("ArmorRepairTuto").OwnedCount);
        Assert.Equal(bunker.shieldPointProperties.maxHitPoint, bunker.shieldPointProperties.hitPoint);
    }
}
