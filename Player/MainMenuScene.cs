// The MainMenu scene: the menu screens under one NGUI root, the top banner, the tab bar and the
// social bar, the popups' prefabs and their manager. The screens are siblings under
// UIRoot, since a switch activates a screen's whole subtree; the splash and the two bars are
// active at load.
// Click paths read "UIRoot/<Screen>/<Button>" (popups: "UIRoot/<Popup>(Clone)/<Button>" or
// "UIRoot/CameraMainHUD/AnchorCenter/<Popup>(Clone)/<Button>").
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The armory's cards: the weapons a mission creates (the six yeti weapons; XM8 and shotgun have none).
	static readonly AbstractWeapon.EWeapon[] Weapons =
	{
		AbstractWeapon.EWeapon.E_SIMPLERIFLE,
		AbstractWeapon.EWeapon.E_MACHINEGUN, AbstractWeapon.EWeapon.E_MORTAR, AbstractWeapon.EWeapon.E_NAPALM,
		AbstractWeapon.EWeapon.E_FLAMETHROWER, AbstractWeapon.EWeapon.E_BOMBTRAIL,
	};

	// The air supports in EDropType order, with their shop names.
	static readonly string[] AirSupports =
	{
		StaticGameData.airSupportSupplies, StaticGameData.airSupportFieldRepair, StaticGameData.airSupportAmmoRecovery,
		StaticGameData.airSupportAreaBombing, StaticGameData.airSupportIncendiaryBombing,
	};

	/// <summary>
	/// Builds every menu object of the scene in one pass, in an order that matters. The popups come
	/// first because several screens take the same instance. Every screen panel is then created
	/// before any screen component is wired, since the screens point at one another: the main menu
	/// at the armory and the map, the map at the briefing and the main menu. Initializer runs only
	/// once all of that exists.
	/// </summary>
	static void BuildMainMenu()
	{
		// This one confirm popup goes both to the main menu, for the Google sign-up, and to the
		// Facebook screen; the message popup goes only to the map.
		PopupConfirm confirm = ConfirmPopup("PopupConfirm", true);
		PopupConfirm message = ConfirmPopup("PopupMessage", false);
		// A single lottery popup, holding the war goody popup, serves both the map's daily gift
		// and the air support's big lottery ticket.
		PopupLotteryBFF lottery = LotteryPopup(WarGoodyPopup());
		// The coins popup, the top banner's offer button and the air support's video button all
		// share this one tutorial instance.
		PopupTutoBFF freeCoinsTuto = TutoPopup("PopupTutoFreeCoins");

		// What the screens use as they wake is made first: the coins popups' manager, then the bars,
		// then the screens.
		CoinsPopups(freeCoinsTuto);

		// The camera's name must match the two Find calls below: Transform.Find returns null for
		// an unknown name, and reading gameObject from null would throw.
		GameObject root = UIRootWithCamera(null, "CameraMainHUD");
		// This anchor becomes the navigation's reference for popups and is also handed to the main
		// menu.
		AnchorCenter anchor = Widget<AnchorCenter>(root.transform.Find("CameraMainHUD").gameObject, "AnchorCenter");
		Music(root.transform.Find("CameraMainHUD").gameObject, "Music_Menu");

		// Both bars are made before the screens because the screens' components are given them
		// below.
		UIPanel topBanner = Panel(root, "TopBanner", true);
		UIPanel navigationBar = Panel(root, "NavigationBar", true);
		// Made as a plain child rather than a panel and switched off at once; the main menu and
		// the map hold its SocialBarBFF.
		GameObject socialBarObject = Child(root, "SocialBar");
		socialBarObject.SetActive(false);
		// Built before the map and the armory, whose components keep it as _tutoMenuManager.
		TutoMenuManagerBFF tuto = TutoMenu(root);
		UIPanel splash = Panel(root, "Splash", true);
		UIPanel mainMenu = Panel(root, "MainMenu");
		UIPanel map = Panel(root, "Map");
		UIPanel briefing = Panel(root, "Briefing");
		UIPanel armory = Panel(root, "Armory");
		UIPanel upgrade = Panel(root, "Upgrade");
		UIPanel airSupport = Panel(root, "AirSupport");
		UIPanel profile = Panel(root, "Profile");
		UIPanel stats = Panel(root, "Stats");
		UIPanel leaderboards = Panel(root, "Leaderboards");
		UIPanel achievements = Panel(root, "Achievements");
		UIPanel options = Panel(root, "Options");
		UIPanel about = Panel(root, "About");
		UIPanel credits = Panel(root, "Credits");
		UIPanel facebook = Panel(root, "Facebook");

		// GetComponent returns null when the root carries no NavigationManager, and the next line
		// would then throw.
		NavigationManager navigation = root.GetComponent<NavigationManager>();
		navigation.popupConfirm = ExitPopup();
		navigation.refAnchorForPopup = anchor.gameObject;
		// The field is named by a string the compiler does not check, so this must follow any
		// rename of _topBanner or _botBanner in NavigationManager.
		Set(navigation, "_topBanner", topBanner);
		Set(navigation, "_botBanner", navigationBar);

		// The splash's own component and its start button both lead to the main menu; the button's
		// Nav takes the splash as its source.
		splash.gameObject.AddComponent<SplashPanelBFF>()._GoDirectlyToThatPanel = mainMenu;
		Nav(splash.gameObject, "Button_Start", splash, mainMenu);

		// Only the Back tab's UINavigation comes back; the main menu and the map both keep it as
		// backNavigation.
		UINavigation back = NavigationBar(navigationBar, mainMenu, armory, airSupport, profile, options);
		SocialBarBFF socialBar = SocialBar(socialBarObject, mainMenu, options, facebook);
		// These names must match the ones SocialBar gives its Nav buttons; otherwise Find returns
		// null and GetComponent throws.
		UINavigation optionNavigation = socialBarObject.transform.Find("Button_Options").GetComponent<UINavigation>();
		UINavigation facebookNavigation = socialBarObject.transform.Find("Button_Facebook").GetComponent<UINavigation>();
		// Called after NavigationBar and SocialBar, with the same free-coins tutorial the air
		// support screen gets.
		TopBanner(topBanner, freeCoinsTuto);

		// Main menu (the title screen)
		GameObject m = mainMenu.gameObject;
		// The Play button calls GoToMapOrGame on this object, whose component also gets the armory
		// as nextPanel and the map as mapPanel.
		MainMenuScreenBFF menu = m.AddComponent<MainMenuScreenBFF>();
		Button(m, "Button_Play", m, "GoToMapOrGame");
		Set(menu, "nextPanel", armory);
		Set(menu, "mapPanel", map);
		Set(menu, "achievementsPanel", achievements);
		Set(menu, "leaderboardsPanel", leaderboards);
		// The Xbox panel sits inside the main menu, but its buttons send to m, so OnXboxClick and
		// OnXboxLoginClick are looked for on the main menu's object rather than on the panel.
		UIPanel xbox = Panel(m, "XboxPanel");
		Button(xbox.gameObject, "Button_Xbox", m, "OnXboxClick");
		Button(xbox.gameObject, "Button_XboxLogin", m, "OnXboxLoginClick");
		Set(menu, "windowsXboxPanel", xbox);
		Set(menu, "backNavigation", back);
		Set(menu, "optionNavigation", optionNavigation);
		Set(menu, "facebookNavigation", facebookNavigation);
		Set(menu, "socialBar", socialBar);
		// There are two achievement and two leaderboard buttons: this pair on the main menu itself
		// and the pair in GameCenter_Box below, both calling the same two handlers.
		Set(menu, "achievementsBtn", LabeledButton(m, "Button_Achievements", m, "OnGoToAchievements"));
		Set(menu, "leaderboardsBtn", LabeledButton(m, "Button_Leaderboards", m, "OnGoToLeaderboards"));
		GameObject googlePlus = Child(m, "GooglePlus");
		Button(Child(googlePlus, "Login_Box"), "Button_Login", m, "onGoogleLoginClick");
		GameObject gameCenterBox = Child(googlePlus, "GameCenter_Box");
		// GetComponentInChildren with true also searches inactive children, so the label is found
		// even when the box starts switched off.
		Set(menu, "panelGooglePlusAchievementsLabel", LabeledButton(gameCenterBox, "Button_Achievements", m, "OnGoToAchievements").GetComponentInChildren<UILabel>(true));
		Set(menu, "panelGooglePlusLeaderboradsLabel", LabeledButton(gameCenterBox, "Button_Leaderboards", m, "OnGoToLeaderboards").GetComponentInChildren<UILabel>(true));
		Set(menu, "panelGooglePlus", googlePlus);
		Set(menu, "panelGoogleRegisterPopup", confirm);
		Set(menu, "anchorCenter", anchor);
		// Each of these three labeled buttons is kept in its own field of the menu and calls its
		// own handler on the main menu object.
		Set(menu, "_unlockAllMissions", LabeledButton(m, "Button_UnlockAllMissions", m, "OnUnlockAllMissionsClick"));
		Set(menu, "_unlockAllWeapons", LabeledButton(m, "Button_UnlockAllWeapons", m, "OnUnlockAllWeaponsClick"));
		Set(menu, "_enableTuto", LabeledButton(m, "Button_EnableTuto", m, "OnEnableTutoClick"));

		// Map: the map prefab (tiles named after the missions) is instantiated under it in Awake
		GameObject mp = map.gameObject;
		// The map is wired to the briefing, the main menu, the shared bars and tutorial, and is
		// given both map prefabs built at the end.
		MapMenuScreenBFF mapScreen = mp.AddComponent<MapMenuScreenBFF>();
		// The start and survival recaps differ only in their button name and handler; both
		// handlers are called on the map object, since MissionRecap sends its button to the
		// screen.
		Set(mapScreen, "StartPanel", MissionRecap(mp, "StartPanel", "Button_Start", "onStartGame"));
		Set(mapScreen, "SurvivalPanel", MissionRecap(mp, "SurvivalPanel", "Button_StartEndless", "OnStartEndless"));
		// Its button calls OnEndlessNotYetAvailable on the map object, the same receiver as the
		// recap buttons.
		UIPanel notYetAvailable = Panel(mp, "NotYetAvailableSurvivalPanel", true);
		Button(notYetAvailable.gameObject, "Button_Endless", mp, "OnEndlessNotYetAvailable");
		Set(mapScreen, "NotYetAvailableSurvivalPanel", notYetAvailable);
		Set(mapScreen, "MainMenuPanel", mainMenu);
		Set(mapScreen, "_simpleTextPopupPrefab", message);
		Set(mapScreen, "briefingScreen", briefing);
		// The daily gift popup is built around the shared lottery popup.
		Set(mapScreen, "dailyGift", DailyGiftPopup(lottery));
		Set(mapScreen, "backNavigation", back);
		Set(mapScreen, "optionNavigation", optionNavigation);
		Set(mapScreen, "facebookNavigation", facebookNavigation);
		Set(mapScreen, "socialBar", socialBar);
		Set(mapScreen, "_tutoMenuManager", tuto);
		// Each call builds its own prefab under its own name, with the tiles laid out by
		// MapPrefab.
		Set(mapScreen, "_europeMap", MapPrefab("EuropeMap"));
		Set(mapScreen, "_russianMap", MapPrefab("RussianMap"));

		// Briefing (also the start-mission panel: top banner on, bottom off)
		GameObject br = briefing.gameObject;
		// Two components share the briefing object; the Easy and Elite buttons are sent to that
		// object, not to a particular component.
		BriefPanelBFF brief = br.AddComponent<BriefPanelBFF>();
		br.AddComponent<StartMenuScreenBFF>();
		Set(brief, "_missionTitle", Widget<UILabel>(br, "Label_MissionTitle"));
		Button(br, "Button_Easy", br, "OnStartEasyClick");
		// Only the Elite button gets a UIButton and is kept in a field; the Easy one is a bare
		// button object.
		Set(brief, "_eliteButton", Button(br, "Button_Elite", br, "OnStartEliteClick").AddComponent<UIButton>());
		Set(brief, "_armorPurchasePopup", ArmorPurchasePopup());
		Back(briefing);
		// The bunker behind the menus, whose armor the armor tutorial repairs, and its armor service.
		new GameObject("Bunker").AddComponent<Bunker>().hitPointProperties = new HittableProperties { maxHitPoint = 100 };
		// Another object with no parent, so it sits at the scene root like the bunker.
		new GameObject("ShieldManager").AddComponent<ShieldManager>();

		// The remaining screens are wired by their own builders, each given the panels it links
		// to.
		Armory(armory, upgrade, map, tuto);
		AirSupport(airSupport, lottery, freeCoinsTuto);
		Profile(profile, stats, leaderboards, achievements);
		Options(options, about, credits, facebook, confirm);

		// Runs last, once every component and field above is in place.
		Initializer();
	}

	// The coins popup, the shop's floating texts and the buying popup, which CoinsPopupManager shows.
	static void CoinsPopups(AbstractValbezoPopup freeCoinsTuto)
	{
		// The manager lives on its own root object, outside UIRoot, with its three prefabs set by
		// field name.
		CoinsPopupManager coins = new GameObject("CoinsPopupManager").AddComponent<CoinsPopupManager>();
		Set(coins, "_coinsPopup", CoinsPopup(freeCoinsTuto));
		Set(coins, "_floatingTextPrefab", FloatingText());
		Set(coins, "_buyingPopup", BuyingPopup());
	}

	// The tab bar: Back (the map, then where the screens point it), Weapons, AirSupport, Cup (profile), Option.
	static UINavigation NavigationBar(UIPanel bar, UIPanel mainMenu, UIPanel armory, UIPanel airSupport, UIPanel profile, UIPanel options)
	{
		// NavigationBarBFF and TabManagerBFF share the bar object; tabs are white normally and
		// gray when disabled.
		GameObject go = bar.gameObject;
		go.AddComponent<NavigationBarBFF>();
		TabManagerBFF tabs = go.AddComponent<TabManagerBFF>();
		tabs._defaultTabColor = Color.white;
		tabs._disableTabColor = Color.gray;
		// The Weapons tab's badge names are each weapon's name read from weaponInfoByWeaponType at
		// the enum's int value, so that table must be ordered like EWeapon; E_MORTAR, for example,
		// reads the entry at index (int)E_MORTAR.
		string[] weaponItems = new string[Weapons.Length];
		for (int i = 0; i < Weapons.Length; i++)
			weaponItems[i] = AbstractWeapon.weaponInfoByWeaponType[(int)Weapons[i]].name;
		// Back, Cup and Option pass a null menu and so get no new-item or promo badge; only
		// Weapons and AirSupport do.
		UINavigation back = Tab(go, "Button_Back", mainMenu, null);
		back._isExitButton = true;
		Tab(go, "Button_Weapons", armory, "Armory", weaponItems);
		Tab(go, "Button_AirSupport", airSupport, "AirSupport", AirSupports);
		Tab(go, "Button_Cup", profile, null);
		Tab(go, "Button_Option", options, null);
		return back;
	}

	/// <summary>
	/// Builds one tab from a Nav button with no source panel; a call that passes no items gets an
	/// empty shopItems array, which is ignored when menu is null.
	/// </summary>
	static UINavigation Tab(GameObject bar, string name, UIPanel destination, string menu, params string[] shopItems)
	{
		GameObject tab = Nav(bar, name, null, destination);
		tab.AddComponent<TabButtonBFF>();
		Widget<UISprite>(tab, "Sprite_Icon");
		Widget<UISprite>(tab, "Sprite_HighLight");
		if (menu != null)
		{
			TabButtonNewItemsOrPromoBFF badges = tab.AddComponent<TabButtonNewItemsOrPromoBFF>();
			Set(badges, "_menu", menu);
			// The names are copied into a new list, so the array passed in is not shared with the
			// badge component.
			Set(badges, "_shopItems", new List<string>(shopItems));
			Set(badges, "_displayedSpriteNewItem", Widget<UISprite>(tab, "Sprite_NewItem"));
			Set(badges, "_displayedSpritePromo", Widget<UISprite>(tab, "Sprite_Promo"));
		}
		// Relies on Nav having put a UINavigation on the tab; GetComponent returns null otherwise.
		return tab.GetComponent<UINavigation>();
	}

	// Options and Facebook are opened from here; the screens set these buttons' source to themselves.
	static SocialBarBFF SocialBar(GameObject bar, UIPanel source, UIPanel options, UIPanel facebook)
	{
		// Both Nav buttons take source, here the main menu, as their from-panel; the other four
		// are plain buttons sending to the bar itself, where SocialBarBFF sits.
		SocialBarBFF social = bar.AddComponent<SocialBarBFF>();
		Set(social, "optionsButton", Nav(bar, "Button_Options", source, options).GetComponent<UIButton>());
		Set(social, "facebookButton", Nav(bar, "Button_Facebook", source, facebook).GetComponent<UIButton>());
		Set(social, "gmgButton", Button(bar, "Button_GetMoreGames", bar, "OnGetMoreGameClick").AddComponent<UIButton>());
		Set(social, "pocketChangeButton", Button(bar, "Button_PocketChange", bar, "OnPocketChangeClick").AddComponent<UIButton>());
		Set(social, "googleShareButton", Button(bar, "Button_GoogleShare", bar, "OnGoogleShareClick").AddComponent<UIButton>());
		Set(social, "playPhoneButton", Button(bar, "Button_PlayPhone", bar, "OnPlayPhoneClick").AddComponent<UIButton>());
		// A fixed 60-unit gap handed to SocialBarBFF.
		Set(social, "spaceBetweenButtons", 60f);
		return social;
	}

	static void TopBanner(UIPanel panel, AbstractValbezoPopup freeCoinsTuto)
	{
		// The money label is looked for under the cash button, not the banner, because the button
		// is passed to TopBannerWithXp as moneyParent.
		GameObject tb = panel.gameObject;
		TopBannerScreenEvents banner = TopBannerWithXp(tb, Button(tb, "Button_Cash", tb, "CashClick"));
		GameObject promo = Child(tb, "Button_Promo");
		// NGUI reaches a widget through its collider, so the promo button gets a BoxCollider
		// before its UIButton; no click handler is given here.
		promo.AddComponent<BoxCollider>();
		Set(banner, "_promoButton", promo.AddComponent<UIButton>());
		// The offer-wall variant of the free-coins button; the banner keeps its UIButton.
		banner.offerButton = FreeCoinsButton(tb, "Button_Offer", freeCoinsTuto, true).AddComponent<UIButton>();
	}

	// The top banner's money, grade, profile and XP display, and its ads strip.
	static TopBannerScreenEvents TopBannerWithXp(GameObject tb, GameObject moneyParent)
	{
		// Public fields are set directly, private ones by name through Set.
		TopBannerScreenEvents banner = tb.AddComponent<TopBannerScreenEvents>();
		banner._LabelMoney = Widget<UILabel>(moneyParent, "Label_Money");
		banner.labelGrade = Widget<UILabel>(tb, "Label_Grade");
		Set(banner, "_gradeSprite", Widget<UISprite>(tb, "Sprite_Grade"));
		Set(banner, "_profileName", Widget<UILabel>(tb, "Label_ProfileName"));
		UIFilledSprite xpBar = Widget<UIFilledSprite>(tb, "Sprite_XpBar");
		// FillTween sits on the XP bar, and the TextCounter on the stats label is pointed at that
		// same label.
		xpBar.gameObject.AddComponent<FillTween>();
		Set(banner, "_xpBar", xpBar);
		UILabel xpStats = Widget<UILabel>(tb, "Label_XpStats");
		Set(xpStats.gameObject.AddComponent<TextCounter>(), "_counterLabel", xpStats);
		Set(banner, "_xpStats", xpStats);
		Set(banner, "_xpLevelThreshold", Widget<UILabel>(tb, "Label_XpThreshold"));
		UILabel xpWon = Widget<UILabel>(tb, "Label_XpWon");
		// The tween is added switched off so it does not play as soon as the banner loads.
		xpWon.gameObject.AddComponent<TweenScale>().enabled = false;
		Set(banner, "_xpWon", xpWon);
		// The ads strip is built as a prefab carrying its TopBannerAdsBFF.
		Set(banner, "_bannerAds", EngineHost.BuildPrefab("BannerAds", go => go.AddComponent<TopBannerAdsBFF>()));
		return banner;
	}

	// The tutorial overlays of the menus, one inactive panel per ETuto, under one anchor: Activate
	// turns on the manager's direct children, and DisplayTuto shows one panel.
	static TutoMenuManagerBFF TutoMenu(GameObject root)
	{
		GameObject go = Child(root, "TutoMenu");
		TutoMenuManagerBFF tuto = go.AddComponent<TutoMenuManagerBFF>();
		GameObject anchor = Child(go, "Anchor");
		// Each field name also names its panel, less its leading underscore: "_panelTutoMap" gives
		// a panel named "panelTutoMap"; each field gets a list of just that panel.
		foreach (string field in new[] { "_panelTutoMap", "_panelTutoBrief", "_panelTutoMapToWeapon", "_panelTutoWeapon", "_panelTutoUpgrade", "_panelTutoBackToMapFromUpgrade" })
		{
			UIPanel panel = Panel(anchor, field.Substring(1));
			Widget<UILabel>(panel.gameObject, "Label_Hint");
			Set(tuto, field, new List<UIPanel> { panel });
		}
		return tuto;
	}

	// The map's recap panel of the selected mission, with its start button.
	static UIPanel MissionRecap(GameObject screen, string name, string button, string function)
	{
		// The medal sprites are looked up under MedalsRecap; the start button sends function to
		// screen, not to this panel.
		UIPanel panel = Panel(screen, name, true);
		Widget<UILabel>(panel.gameObject, "Label_StartMission");
		GameObject medals = Child(panel.gameObject, "MedalsRecap");
		foreach (string sprite in new[] { "Sprite_ServiceCross", "Sprite_ServiceStar", "Sprite_SoldierMedal", "SlicedSprite_ForeGround", "SlicedSprite_BackGround" })
			Widget<UISprite>(medals, sprite);
		Button(panel.gameObject, button, screen, function);
		return panel;
	}

	// A map: a draggable panel holding the background, the arrow and one tile per mission but the
	// last (the survival map, started from the survival panel). A tile shows one child per state.
	static UIPanel MapPrefab(string name)
	{
		// The tile loop stops one short of mapInfos.Length, so the last map gets no tile; with a
		// single map there are none.
		return Prefab<UIPanel>(name, go =>
		{
			go.AddComponent<UIPanel>();
			GameObject drag = Child(go, "Drag");
			drag.AddComponent<UIDraggablePanel>();
			Widget<UITiledSprite>(drag, "TiledSprite_MapBg");
			Widget<ArrowInvasionBFF>(drag, "Arrow");
			// Enum.GetNames returns the names sorted by their values, so stateObjects[s] is the
			// sprite of the state ranking s-th, e.g. "Sprite_" plus the lowest state's name at
			// index 0.
			string[] states = System.Enum.GetNames(typeof(UIMapTileBFF.EMapTileState));
			for (int i = 0; i < StaticGameData.mapInfos.Length - 1; i++)
			{
				GameObject tile = Child(drag, StaticGameData.mapInfos[i].mapName);
				// Tiles are spread 300 units apart along x in mapInfos order: the third tile (i =
				// 2) sits at x = 600.
				tile.transform.localPosition = new Vector3(300f * i, 0f, 0f);
				tile.AddComponent<BoxCollider>();
				UIMapTileBFF mapTile = tile.AddComponent<UIMapTileBFF>();
				// The tile's LevelName is the map name it was created under.
				mapTile.LevelName = tile.name;
				GameObject[] stateObjects = new GameObject[states.Length];
				for (int s = 0; s < states.Length; s++)
					stateObjects[s] = Widget<UISprite>(tile, "Sprite_" + states[s]).gameObject;
				Set(mapTile, "_stateObjects", stateObjects);
			}
		});
	}

	// The armor repair popup: its tutorial and in-app views, the repair's price and buy button, and OK.
	static PopupArmorPurchase ArmorPurchasePopup()
	{
		return Prefab<PopupArmorPurchase>("PopupArmorPurchase", go =>
		{
			go.AddComponent<UIPanel>();
			PopupArmorPurchase popup = go.AddComponent<PopupArmorPurchase>();
			Set(popup, "_tutoObject", Widget<UILabel>(go, "Label_Tuto").gameObject);
			Set(popup, "_inAppObject", Widget<UILabel>(go, "Label_InApp").gameObject);
			// Sells the "ArmorRepair" entry with its own buy button.
			PriceEntry<ArmorRepairSerializedPriceEntry>(go, "Price", "ArmorRepair", true);
			Set(popup, "_buttonOk", Button(go, "Button_Ok", go, "OnClickOK").AddComponent<UIButton>());
		});
	}

	// The loadout (one card per weapon) and the upgrade screen a card opens; in a mission (no map to
	// continue to, no menu tutorial) only the equipped weapons' cards show.
	static void Armory(UIPanel armory, UIPanel upgrade, UIPanel map, TutoMenuManagerBFF tuto)
	{
		GameObject ar = armory.gameObject;
		// The upgrade screen's component is made here and stored on the weapon panel, so each card
		// can copy it from panel.upgradePanel when the cards are built.
		WeaponPanelBFF weapons = ar.AddComponent<WeaponPanelBFF>();
		weapons.upgradePanel = upgrade.gameObject.AddComponent<UpgradeScreenBFF>();
		weapons.activeColor = Color.white;
		weapons.inactiveColor = Color.gray;
		// Chained assignment: all four text colours are white.
		weapons.equipTextColor = weapons.buyTextColor = weapons.upgradeTextColor = weapons.fullTextColor = Color.white;
		Set(weapons, "_tutoMenuManager", tuto);
		Set(weapons, "_brandBoostSprite", Widget<UISprite>(ar, "Sprite_BrandBoost"));
		// One card per entry of Weapons, in that order.
		foreach (AbstractWeapon.EWeapon weapon in Weapons)
			WeaponCard(armory, weapons, weapon);
		weapons.backButton = Back(armory).GetComponent<UIButton>();
		// Made by hand rather than through Nav: a collider to take clicks, a TabButtonBFF, and a
		// ButtonContinueBFF pointing at the map.
		GameObject continueButton = Child(ar, "Button_Continue");
		continueButton.AddComponent<BoxCollider>();
		continueButton.AddComponent<TabButtonBFF>();
		weapons.buttonContinue = continueButton.AddComponent<ButtonContinueBFF>();
		weapons.buttonContinue.mapPanel = map;

		// Four price entries named Upgrade_1 to Upgrade_4, with an empty shop entry name and a buy
		// button each.
		for (int i = 1; i <= 4; i++)
			PriceEntry<SerializedPriceEntry>(upgrade.gameObject, "Upgrade_" + i, string.Empty, true);
		Back(upgrade);
	}

	// A weapon card: its children are found by name.
	static void WeaponCard(UIPanel armory, WeaponPanelBFF panel, AbstractWeapon.EWeapon weapon)
	{
		// The card's name is "Weapon_" plus the enum name, e.g. "Weapon_E_MORTAR".
		GameObject card = Child(armory.gameObject, "Weapon_" + weapon);
		WeaponItemBFF item = card.AddComponent<WeaponItemBFF>();
		// Must run after Armory has set panel.upgradePanel, which the card copies on the next
		// line.
		item.weaponScreenEvents = panel;
		item.upgradePanel = panel.upgradePanel;
		item.parentPanel = armory;
		Set(item, "eWeapon", weapon);
		Widget<UILabel>(card, "Label_BoxTitle");
		Widget<UISprite>(card, "Sprite_Weapon");
		Widget<UISprite>(card, "SlicedSprite_BoxBG");
		Widget<UISprite>(card, "Sprite_Checked");
		GameObject action = Button(card, "Button_Action", card, "ActionButtonClick");
		action.AddComponent<UIButton>();
		Widget<UISprite>(action, "BgButton_BoxTitle");
		Widget<UILabel>(action, "Label_Action");
		GameObject stars = Child(card, "Stars");
		stars.AddComponent<WeaponItemStarButtonBFF>();
		// Four pairs of star sprites, Sprite_Weapon1 with Sprite_EmptyStar1 up to the fourth.
		for (int i = 1; i <= 4; i++)
		{
			Widget<UISprite>(stars, "Sprite_Weapon" + i);
			Widget<UISprite>(stars, "Sprite_EmptyStar" + i);
		}
		Locked(card);
		// The card's price has no buy button; the card's Button_Action sends ActionButtonClick to
		// the card.
		PriceEntry<SerializedPriceEntry>(card, "Price", string.Empty, false);
		item.hiddingPanel = Panel(card, "HiddingPanel");
	}

	// The rank a locked weapon or air support waits for.
	static void Locked(GameObject parent)
	{
		// Used both for the weapon cards and for the air support entries.
		GameObject locked = Child(parent, "Locked");
		locked.AddComponent<WeaponItemLockedBFF>();
		Widget<UILabel>(locked, "Label_Rank");
		Widget<UILabel>(locked, "Label_RemainingRankNumber");
	}

	// A shop entry's price, with its own buy button when it sells by itself.
	static T PriceEntry<T>(GameObject parent, string name, string shopEntry, bool buyButton) where T : SerializedPriceEntry
	{
		// Returns the added component so callers can set more fields, as AirSupport does for the
		// big lottery's popup.
		GameObject go = Child(parent, name);
		T price = go.AddComponent<T>();
		Set(price, "_shopEntryName", shopEntry);
		Set(price, "_priceLabel", Widget<UILabel>(go, "Label_Price"));
		// The buy button sends OnBuyButtonClick to the price's own object, where the T component
		// sits.
		if (buyButton)
			Button(go, "Button_Buy", go, "OnBuyButtonClick");
		return price;
	}

	// The air support entries in EDropType order (the action button is each entry's first button).
	static AirSupportPanelBFF AirSupportEntries(GameObject air)
	{
		AirSupportPanelBFF panel = air.AddComponent<AirSupportPanelBFF>();
		for (int i = 0; i < AirSupports.Length; i++)
		{
			GameObject entry = Child(air, AirSupports[i]);
			AirSupportItemBFF item = entry.AddComponent<AirSupportItemBFF>();
			// The entry's type is its index cast to EDropType, so AirSupports must keep that
			// enum's order; i = 3 pairs airSupportAreaBombing with the drop type of value 3.
			item.airSupportType = (AirSupportManager.EDropType)i;
			item.airSupportName = AirSupports[i];
			GameObject action = Button(entry, "Button_Action", entry, "ActionButtonClick");
			action.AddComponent<UIButton>();
			Widget<UILabel>(action, "Label_ActionText");
			Widget<UISprite>(entry, "Sprite_Crate");
			Set(item, "_labelNormalPrice", Widget<UILabel>(entry, "Label_NormalPrice"));
			Set(item, "_spriteDollar", Widget<UISprite>(entry, "Sprite_Dollar"));
			// Here the shop entry name is the air support's own name, unlike the weapon cards'
			// empty one.
			PriceEntry<SerializedPriceEntry>(entry, "Price", AirSupports[i], false);
			Locked(entry);
		}
		return panel;
	}

	// The air supports (the action button is each entry's first button), the big lottery ticket and
	// the rewarded video.
	static void AirSupport(UIPanel airSupport, AbstractValbezoPopup lottery, AbstractValbezoPopup freeCoinsTuto)
	{
		GameObject air = airSupport.gameObject;
		AirSupportPanelBFF panel = AirSupportEntries(air);
		// The big lottery ticket sells with its own buy button and is given the shared lottery
		// popup.
		Set(PriceEntry<BigLotteryPriceItemBFF>(air, "BigLottery", "BigLottery", true), "popupLottery", lottery);
		UIPanel video = Panel(air, "WatchVideo", true);
		// The free-video variant, passing false for the offer wall.
		FreeCoinsButton(video.gameObject, "Button_WatchVideo", freeCoinsTuto, false);
		Set(panel, "_watchVideoPanel", video);
		// Back returns an object carrying a UIButton, kept as the panel's backButton.
		panel.backButton = Back(airSupport).GetComponent<UIButton>();
	}

	// A rewarded-video button (offer wall or free video); the first click shows its tutorial. A free
	// video button hides itself when no video is to be had; the top banner shows and hides its offer wall one.
	static GameObject FreeCoinsButton(GameObject parent, string name, AbstractValbezoPopup tuto, bool offerWall)
	{
		// The button is made with no receiver object, and WatchVideo is added to it afterwards.
		GameObject go = Button(parent, name, null, "OnWatchVideoClick");
		WatchVideo video = go.AddComponent<WatchVideo>();
		Set(video, "_offerWall", offerWall);
		Set(video, "_tutoFree", tuto);
		// The offer wall button leaves _toBeSetInactiveIfNoFreeCoins unset through
		// EngineHost.LeaveUnset; a video button is given itself.
		if (offerWall) EngineHost.LeaveUnset(video, "_toBeSetInactiveIfNoFreeCoins");
		else Set(video, "_toBeSetInactiveIfNoFreeCoins", go);
		return go;
	}

	// The profile hub (Cup tab) and the stats, leaderboards and achievements screens it opens.
	static void Profile(UIPanel profile, UIPanel stats, UIPanel leaderboards, UIPanel achievements)
	{
		GameObject pr = profile.gameObject;
		ProfileScreenBFF hub = pr.AddComponent<ProfileScreenBFF>();
		// The stats screen is reached through Nav from the profile, and the hub keeps that button.
		Set(hub, "_statsButton", Nav(pr, "Button_Stats", profile, stats));
		// Four buttons listed for Android; the keys on the next line follow the same order, one
		// per button.
		Set(hub, "_deactivateOnAndroid", new List<GameObject>
		{
			LabeledButton(pr, "Button_Achievements", pr, "OnOpenAchievements"),
			LabeledButton(pr, "Button_LeaderboardCampaign", pr, "OnOpenLeaderboardCampaign"),
			LabeledButton(pr, "Button_LeaderboardElite", pr, "OnOpenLeaderboardElite"),
			LabeledButton(pr, "Button_LeaderboardSurvival", pr, "OnOpenLeaderboardSurvival"),
		});
		Set(hub, "_deactivateOnAndroidKeyLoc", new List<string> { "ProfileMenu_Achievements", "ProfileMenu_EasyLeaderboard", "ProfileMenu_HardLeaderboard", "ProfileMenu_EndlessLeaderboard" });
		// Sent to no receiver object; SharePromotionBFF is added to it.
		Button(pr, "Button_SharePromotion", null, "OnShareClick").AddComponent<SharePromotionBFF>();

		GameObject st = stats.gameObject;
		st.AddComponent<StatsMenuBFF>();
		TotalStatsBFF totals = st.AddComponent<TotalStatsBFF>();
		Set(totals, "_totalTimePlayed", Widget<UILabel>(st, "Label_TotalTimePlayed"));
		Set(totals, "_totalScore", Widget<UILabel>(st, "Label_TotalScore"));
		Set(totals, "_totalSoldiersKilled", Widget<UILabel>(st, "Label_TotalSoldiersKilled"));
		// Each StatsFormater stores the save entry name and a format string, here one of E_INT,
		// E_MONEY and E_TIME.
		StatsLabel(st, "Label_FreeTransactions", "totalNumberOfFreeTransactions", "E_INT");
		StatsLabel(st, "Label_FreeCoins", "totalNumberOfCoinsEarnedInFreeTransactions", "E_MONEY");
		StatsLabel(st, "Label_Score", "TotalScore", "E_INT");
		StatsLabel(st, "Label_Kills", "TotalEnemiesKilled", "E_INT");
		StatsLabel(st, "Label_TimePlayed", "TotalTimePlayed", "E_TIME");
		Back(stats);

		GameObject lb = leaderboards.gameObject;
		LeaderboardsScreen board = lb.AddComponent<LeaderboardsScreen>();
		GameObject sliding = Child(lb, "SlidingPanel");
		sliding.AddComponent<UIDraggablePanel>();
		// The leaderboard keeps the draggable sliding panel and the grid inside it.
		Set(board, "_SlidingPanel", sliding);
		Set(board, "_UIGrid", Widget<UIGrid>(sliding, "Grid"));
		Set(board, "_Title", Widget<UILabel>(lb, "Label_Title"));
		// The row prefab holds the gamer, rank and score labels.
		Set(board, "_LeaderboardsMenuPrefab", EngineHost.BuildPrefab("LeaderboardItem", go =>
		{
			foreach (string label in new[] { "Label_Gamer", "Label_Rank", "Label_Score" })
				Widget<UILabel>(go, label);
		}));
		Button(lb, "Button_Campaign", lb, "OnOpenLeaderboardCampaign");
		Button(lb, "Button_Elite", lb, "OnOpenLeaderboardElite");
		Button(lb, "Button_Survival", lb, "OnOpenLeaderboardSurvival");
		Back(leaderboards);
		// Handed to the hub only once fully built.
		Set(hub, "_leaderboardsScreen", board);

		// 4 rows of 3 cells, achievement i * 3 + j
		GameObject ac = achievements.gameObject;
		AchievementsScreenBFF grid = ac.AddComponent<AchievementsScreenBFF>();
		GameObject cells = Child(ac, "Grid");
		for (int i = 1; i <= 4; i++)
		{
			GameObject row = Child(cells, "Row_" + i);
			for (int j = 1; j <= 3; j++)
			{
				// Each cell gets an unlocked sprite and a sliced locked sprite.
				GameObject cell = Child(row, "Cell_" + j);
				Widget<UISprite>(cell, "Sprite_AchievementUnlocked");
				Widget<UISprite>(cell, "SlicedSprite_AchievementLocked");
			}
		}
		// The UIGrid is added to the cell holder only after all twelve cells exist.
		Set(grid, "_UIGrid", cells.AddComponent<UIGrid>());
		Back(achievements);
		Set(hub, "_achievementsScreen", grid);
	}

	static void StatsLabel(GameObject screen, string name, string saveEntry, string format)
	{
		// The formatter sits on the label it fills.
		StatsFormater formater = Widget<UILabel>(screen, name).gameObject.AddComponent<StatsFormater>();
		Set(formater, "_saveEntry", saveEntry);
		Set(formater, "_format", format);
	}

	// Options (Option tab or social bar), with about and credits behind it; Facebook (social bar).
	static void Options(UIPanel options, UIPanel about, UIPanel credits, UIPanel facebook, AbstractValbezoPopup confirm)
	{
		GameObject op = options.gameObject;
		OptionsScreenEvents screen = op.AddComponent<OptionsScreenEvents>();
		// Music and sound pass 0 steps; quality passes the number of ConfigList values, e.g. three
		// values give three steps.
		Set(screen, "MusicSlide", Slider(op, "Slider_Music", "OnSliderMusicChange", 0));
		Set(screen, "SoundSlide", Slider(op, "Slider_Sound", "OnSliderSoundChange", 0));
		Set(screen, "_QualitySlide", Slider(op, "Slider_Quality", "OnSliderQualityChange", System.Enum.GetValues(typeof(Valbezo.ConfigList)).Length));
		Set(screen, "disabledColor", Color.gray);
		// Each name gives both the button and its handler: "MusicOff" makes Button_MusicOff
		// calling OnMusicOffClick on the options object.
		foreach (string button in new[] { "MusicOff", "MusicPlus", "MusicMinus", "SoundOff", "SoundPlus", "SoundMinus", "QualityPlus", "QualityMinus" })
			Button(op, "Button_" + button, op, "On" + button + "Click");
		Set(screen, "_QualityText", Widget<UILabel>(op, "Label_Quality"));
		// Each of these three fields keeps only the label inside its button, found even while
		// inactive.
		Set(screen, "HUDOrientControlText", LabeledButton(op, "Button_HudControl", op, "onClickHudControl").GetComponentInChildren<UILabel>(true));
		Set(screen, "_androidNotificationLabel", LabeledButton(op, "Button_Notification", op, "OnNotificationClick").GetComponentInChildren<UILabel>(true));
		Set(screen, "_supportAndAboutButtonLabel", LabeledButton(op, "Button_Support", op, "OnSupportGARTAROClick").GetComponentInChildren<UILabel>(true));
		Set(screen, "_aboutMenu", about);
		// About is reached through Nav from options; the screen also keeps the about panel as
		// _aboutMenu.
		Nav(op, "Button_About", options, about);
		Back(options);

		GameObject ab = about.gameObject;
		ab.AddComponent<AboutMenu>();
		Button(ab, "Button_Eula", ab, "OnEulaClick");
		Button(ab, "Button_PrivacyPolicy", ab, "OnPrivacyPolicyClick");
		Button(ab, "Button_Tos", ab, "OnTosClick");
		Button(ab, "Button_Support", ab, "OnSupportGARTAROClick");
		Nav(ab, "Button_Credits", about, credits);
		Back(about);

		GameObject cr = credits.gameObject;
		// The credits component is given the Roll panel inside it.
		Set(cr.AddComponent<CreditsMenu>(), "_creditsPanel", Widget<UIPanel>(cr, "Roll"));
		Back(credits);

		GameObject fb = facebook.gameObject;
		FacebookMenu menu = fb.AddComponent<FacebookMenu>();
		// The same confirm popup the main menu uses for the Google sign-up.
		menu.popupConfirm = confirm;
		Set(menu, "_connectButton", LabeledButton(fb, "Button_Connect", fb, "OnConnectClick").AddComponent<UIButton>());
		Set(menu, "_likeDescription", Widget<UILabel>(fb, "Label_LikeDescription"));
		// For each page the names are built from it: Button_Like<page> calls On<page>LikeClick,
		// and its sprite, amount label and coins sprite go to _<page>Like, _<page>LikeAmount and
		// _<page>LikeAmountCoins.
		foreach (string page in new[] { "HOG", "GARTARO", "Valbezo" })
		{
			GameObject like = Button(fb, "Button_Like" + page, fb, "On" + page + "LikeClick");
			Set(menu, "_" + page + "Like", Widget<UISprite>(like, "Sprite_Like"));
			Set(menu, "_" + page + "LikeAmount", Widget<UILabel>(like, "Label_Amount"));
			Set(menu, "_" + page + "LikeAmountCoins", Widget<UISprite>(like, "Sprite_Coins"));
		}
		Back(facebook);
	}

	static UISlider Slider(GameObject screen, string name, string function, int steps)
	{
		// The slider sends functionName to eventReceiver, here the screen object; the step count
		// is passed through as given.
		UISlider slider = Widget<UISlider>(screen, name);
		slider.eventReceiver = screen;
		slider.functionName = function;
		slider.numberOfSteps = steps;
		return slider;
	}
}
