/*
 * Tests the game shop over its bundled Shop.xml or over a smaller file written to the data folder:
 * loading and checking a shop, buying items and packs with coins, promos, dependencies,
 * consumables, in-app purchases and the saved counts. Owned counts are read back from the
 * E_ENV_RUN settings dictionary, keyed by item name, so a test can confirm that a change was saved
 * as well as applied. Each test starts a new game, so money starts at 0 and nothing is owned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class ShopTests : GameTestBase
{
    /// <summary>
    /// Always reads Shop.Instance, so after ReInit or a restart the helpers see the current shop.
    /// </summary>
    static Shop S { get { return Shop.Instance; } }
    static ShopItem Item(string name) { return S.GetShopItem(name); }
    /// <summary>
    /// Reads an item's saved count from the E_ENV_RUN dictionary, ignoring whether the key exists.
    /// </summary>
    static int Saved(string key) { int v; UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_RUN, key, out v); return v; }

    /// <summary>
    /// Writes Shop.xml into the data folder and reloads, so the shop then comes from this text
    /// instead of the bundled file; ReInit must report success.
    /// </summary>
    static void LoadShopFile(string xml)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Shop.xml"), xml);
        Assert.True(S.ReInit());
    }

    [Fact]
    public void LoadsTheBundledShopAndRefusesAMalformedOne()
    {
        // The bundled shop names its money Coins and holds all these items, including the
        // power-ups and damage upgrades for each weapon.
        Assert.Equal("Coins", S.MoneyName);
        string[] weapons = { "XM8", "Rifle", "Mortar", "Shotgun", "MachineGun", "Flamethrower", "Napalm", "BombTrail" };
        var names = new List<string> { "Coins", "NoAdvertisementItem", "CoinDoublerItem", "ArmorAutoRepairItem", "ArmorRepair", "ArmorRepairTuto",
            "BigLottery", "RescueTeam", "AirSupportSupplies", "AirSupportFieldRepair", "AirSupportAmmoRecovery", "AirSupportAreaBombing",
            "AirSupportIncendiaryBombing", "PowerShotgunPiercingBullets", "PowerRiflePiercingBullets" };
        names.AddRange(weapons.Select(w => "Power" + w).Concat(weapons.Select(w => "Power" + w + "Damage")));
        Assert.All(names, n => Assert.NotNull(Item(n)));
        Assert.NotNull(S.GetShopPack("AllAirSupportX5PromoLevelUp"));
        // Packs and items are looked up separately: a pack's name is not found as an item.
        Assert.Null(S.GetShopItem("AllAirSupportX5PromoLevelUp"));
        Assert.Equal("250", S.GetShopInApp("coins_medium").GetTagValue("FreeMoney"));
        // Both an item and a pack carry the tag; they are sorted by name because the order of the
        // returned entries is not fixed.
        Assert.Equal(new[] { "AirSupportFieldRepair", "AllAirSupportX5PromoLevelUp" }, S.GetShopEntriesWithTag("IsAPotentialLevelUpItem").Select(e => e.Name).OrderBy(n => n));

        // Truncated XML, a shop without moneyName and a shop without Items are all refused.
        Assert.False(S.IsDownloadedShopOk("<Shop moneyName=\"Coins\"><Items>"));
        Assert.False(S.IsDownloadedShopOk("<Shop><Items><Item name=\"Coins\" price=\"0\"/></Items></Shop>"));
        Assert.False(S.IsDownloadedShopOk("<Shop moneyName=\"Coins\"><InApps/></Shop>"));
        Assert.True(S.IsDownloadedShopOk("<Shop moneyName=\"Coins\"><Items><Item name=\"Coins\" price=\"0\"/></Items></Shop>"));
        Assert.NotNull(Item("PowerRifle")); // the test load left the shop alone
    }

    [Fact]
    public void BuyingAnItemWithCoins()
    {
        ShopItem money = Item("Coins"), rifle = Item("PowerRifle");
        money.Give(1000);
        var raised = new List<int>();
        int moneyEvent = -1;
        rifle.OwnedCountHasChanged += (item, count) => raised.Add(count);
        S.moneyHasChangedEvent += m => moneyEvent = m;

        // The rifle costs 500: 1000 coins leave 500, the money event reports 500, the count 1 is
        // saved, and the count event fires once.
        Assert.True(rifle.Buy());
        Assert.Equal(500, S.CurrentMoney);
        Assert.Equal(500, moneyEvent);
        Assert.True(rifle.IsOwned);
        Assert.Equal(1, Saved("PowerRifle"));
        Assert.Equal(new[] { 1 }, raised);

        Assert.False(rifle.Buy());                   // a non-consumable already owned
        Assert.False(Item("PowerMortar").Buy());     // 800 > 500
        Assert.False(Item("PowerMortar").PlayerHasEnoughMoney());
        money.Give(5000);
        Assert.False(Item("PowerShotgun").Buy());    // locked until player level 2
        Assert.False(Item("PowerMortarDamage").Buy()); // needs the mortar
        // No failed purchase took money: 500 plus 5000 given is 5500.
        Assert.Equal(5500, S.CurrentMoney);

        // SpendMoney takes coins only when the balance covers them: 5500 − 500 = 5000, and 6000 is
        // refused without any change.
        Assert.True(PrivateShopInternalFacade.Instance.SpendMoney(500));
        Assert.Equal(5000, money.OwnedCount);
        Assert.False(PrivateShopInternalFacade.Instance.SpendMoney(6000));
        Assert.Equal(5000, money.OwnedCount);
    }

    [Fact]
    public void BuyingAPackGivesItsItemsForItsPrice()
    {
        ShopPack pack = S.GetShopPack("AllAirSupportX5PromoLevelUp");
        Assert.Equal(5000, pack.Price); // (150+200+200+300+400) x 5 x 0.8
        Item("Coins").Give(5999);
        Assert.True(pack.Buy());
        // 5999 − 5000 leaves 999.
        Assert.Equal(999, S.CurrentMoney);
        Assert.All(pack.Items, i => Assert.Equal(5, i.Item.OwnedCount)); // level-locked ones too: the pack ignores gameplay dependencies
        // The pack cannot be bought again; the 999 left is below its 5000 price.
        Assert.False(pack.Buy());

        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under a culture that writes decimals with a comma, the reload must still read the price
        // ratio as 0.8.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // a device with a decimal comma
        try { Assert.True(S.ReInit()); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(5000, S.GetShopPack("AllAirSupportX5PromoLevelUp").Price); // the shop's ratio 0.8 is still read as 0.8
    }

    [Fact]
    public void PromosLowerThePriceAndAreReappliedOnRefresh()
    {
        // today gives promos that are running now; past gives promos that have already ended.
        string today = DateTime.Now.ToString("yyyy-MM-dd"), past = "2001-01-01/2001-01-31";
        LoadShopFile("<Shop moneyName=\"Coins\"><Items><Item name=\"Coins\" price=\"0\" canBeBoughtAlone=\"false\"/>" +
            "<Item name=\"A\" price=\"200\"/><Item name=\"B\" price=\"100\"/><Item name=\"C\" price=\"100\"/></Items>" +
            "<Packs><Pack name=\"P\" priceRatio=\"1\"><Item name=\"A\"/><Item name=\"B\"/></Pack></Packs><Promos>" +
            "<Promo type=\"Percentage:50\" date=\"" + today + "/" + today + "\" ids=\"A\"/>" +
            "<Promo type=\"Quantity:3\" date=\"" + today + "/2099-01-01\" ids=\"B\"/>" +
            "<Promo type=\"Percentage:10\" date=\"" + past + "\" ids=\"C\"/>" +
            "<Promo type=\"Cheap\" date=\"" + past + "\" ids=\"C\"/></Promos></Shop>");

        // A's 50% promo is running: 200 becomes 100.
        Assert.Equal(100, Item("A").Price);
        // Pack P has ratio 1 over A at 100 and B at 100, giving 200.
        Assert.Equal(200, S.GetShopPack("P").Price); // A's promo counts in the pack
        Assert.False(Item("C").HasPromo);
        Item("Coins").Give(100);
        // B's Quantity:3 promo gives 3 for the price of one: 100 coins buy 3.
        Assert.True(Item("B").Buy());
        Assert.Equal(3, Item("B").OwnedCount);

        // The promo is removed by hand and C gets one that is not in the file, so the refresh
        // below must rebuild both.
        Item("A").Promo = null;
        new PercentagePricePromo(75).SetPromo(Item("C"));
        Assert.Equal(75, Item("C").Price);
        // Refreshing reapplies what the file says for today: A's running promo makes it 100 again,
        // and C's ended promos leave it at 100.
        S.RefreshPromos();
        Assert.Equal(100, Item("A").Price);
        Assert.Equal(100, Item("C").Price);
    }

    /// <summary>
    /// Checks gameplay dependencies read from the shop file, dependencies added in code, and the
    /// in-app purchase that depends on ads being on.
    /// </summary>
    [Fact]
    public void DependenciesDecideWhetherAnEntryIsAvailable()
    {
        ShopItem shotgun = Item("PowerShotgun");
        var level = (GameplayDependency)shotgun.Dependencies.Single();
        Assert.Equal("playerLevelIndex", level.SaveKey);
        Assert.Equal(GameplayDependency.EOperation.E_OPERATION_INT_GREATER_OR_EQUAL, level.Operation);
        Assert.Equal(2, level.IntCompareValue);
        // The shotgun needs playerLevelIndex >= 2; with no level stored, it is unavailable.
        Assert.False(shotgun.DependenciesAreSatisfied);
        UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerLevelIndex", 2);
        Assert.True(shotgun.DependenciesAreSatisfied);
        // ">" is strict: at level 2, "playerLevelIndex>2" is not satisfied.
        Assert.False(Dependency.CreateGameplayDependency("playerLevelIndex>2").IsDependencySatisfied());

        Assert.False(Item("PowerRifleDamage").DependenciesAreSatisfied);
        var test = new ShopItem("T", true, true, 0);
        test.AddDependency(Dependency.CreateNoItemDependency("PowerRifle"));
        test.AddDependency(Dependency.CreateGameplayDependency("level is 3")); // malformed: left out
        Assert.Single(test.Dependencies);
        Assert.True(test.DependenciesAreSatisfied);
        Item("PowerRifle").SetOwnedCount(1);
        Assert.True(Item("PowerRifleDamage").DependenciesAreSatisfied);
        // A no-item dependency holds only while that item is not owned, so owning the rifle
        // unlocks its damage upgrade and blocks T.
        Assert.False(test.DependenciesAreSatisfied);

        ShopInApp noAds = S.GetShopInApp("no_advertisement");
        Assert.True(noAds.DependenciesAreSatisfied);
        Ads.DisableAds();
        // Once ads are disabled, the no-advertisement purchase is no longer offered.
        Assert.False(noAds.DependenciesAreSatisfied);
        // A fresh SaveData clears the disabled flag in the settings, so the new Ads instance reads
        // ads as on.
        UserSettings.Instance.SaveDataObject = new SaveData();
        new Ads(); // reads the cleared setting: ads on again for the other tests
    }

    [Fact]
    public void ConsumablesAreGivenUsedAndSet()
    {
        ShopItem repair = Item("ArmorRepair"), doubler = Item("CoinDoublerItem");
        // With none owned, there is nothing to use, and giving a negative amount is refused.
        Assert.False(repair.UseConsumable());
        Assert.False(repair.Give(-1));
        Assert.True(repair.Give(2, false));
        Assert.True(repair.UseConsumable());
        Assert.Equal(1, Saved("ArmorRepair"));
        Assert.True(repair.UseConsumable());
        // Two given, two used; the third use fails at 0.
        Assert.False(repair.UseConsumable());
        repair.SetOwnedCount(4);
        Assert.Equal(4, Saved("ArmorRepair"));

        doubler.SetOwnedCount(3);
        // A non-consumable's count is capped at 1, and using it is refused.
        Assert.Equal(1, doubler.OwnedCount);
        Assert.False(doubler.UseConsumable());
        Assert.True(doubler.NonConsumableAndOwned);
    }

    /// <summary>
    /// Sends in-app purchases through the billing plug-in, whose answer arrives one frame later,
    /// and checks coins, the purchase event and restores.
    /// </summary>
    [Fact]
    public void InAppPurchasesGoThroughTheStore()
    {
        new GameObject("ValbezoBillingHubAndroidManager").AddComponent<ValbezoBillingHubAndroidManager>(); // the store's receiver, as BillingHubShop makes it
        ShopInApp coins = S.GetShopInApp("coins_medium");
        var results = new List<PrivateShopInternalFacade.EPurchaseResult>();
        coins.PurchaseCompleteEvent += (inApp, result) => results.Add(result);

        Assert.True(coins.Buy()); // the store takes the request
        EngineHost.Step();        // and answers a frame later: unpaid
        // With no answer set, the purchase comes back CANCEL and no coins are given.
        Assert.Equal(new[] { PrivateShopInternalFacade.EPurchaseResult.CANCEL }, results);
        Assert.Equal(0, S.CurrentMoney);

        // After the reload, results must gain only one entry, so the handler on the old entry must
        // not be called.
        S.ReInit(); // the entries of the earlier load must not answer too
        S.GetShopInApp("coins_medium").PurchaseCompleteEvent += (inApp, result) => results.Add(result);
        com.valbezo.billinghub.BillingHubPlugin.NextAnswer = PrivateShopInternalFacade.EPurchaseResult.SUCCESS;
        Assert.True(S.GetShopInApp("coins_medium").Buy());
        EngineHost.Step();
        // SUCCESS gives coins_medium's coins: 2750.
        Assert.Equal(2750, S.CurrentMoney);
        Assert.Equal(new[] { PrivateShopInternalFacade.EPurchaseResult.CANCEL, PrivateShopInternalFacade.EPurchaseResult.SUCCESS }, results);

        // A completion nobody asked for, marked ALREADY_BOUGHT, counts as a restore: the item is
        // owned and no money moves.
        PrivateShopInternalFacade.Instance.OnPurchaseCompleted("no_advertisement", (int)PrivateShopInternalFacade.EPurchaseResult.ALREADY_BOUGHT); // unasked: a restore
        Assert.True(Item("NoAdvertisementItem").IsOwned);
        Assert.Equal(2750, S.CurrentMoney);
    }

    /// <summary>
    /// A purchase saves the settings, so money and counts come back after a restart without any
    /// explicit Synchronize.
    /// </summary>
    [Fact]
    public void OwnedCountsSurviveARestart()
    {
        Item("Coins").Give(300);
        Assert.True(Item("ArmorRepair").Buy()); // a purchase saves the settings file

        Restart();
        // 300 − 100 for the repair leaves 200.
        Assert.Equal(200, S.CurrentMoney);
        Assert.Equal(1, Item("ArmorRepair").OwnedCount);
    }
}
