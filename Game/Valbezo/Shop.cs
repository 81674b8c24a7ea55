/*
 * Loads a shop catalogue from XML into items, packs, in-apps and promos, held by a lazily created
 * singleton, and keeps it current. Init creates a VersionedFileManager, loads its file content,
 * applies promos, and hooks money and language events. Every public accessor goes through
 * CheckInit, which runs Init once and then asks the manager to refresh. A downloaded file is
 * validated by loading it into a throwaway Shop that is swapped in as Instance; ReInit reloads and
 * raises shopHasBeenReinitialized. LoadShop clears all collections before parsing and carries
 * OwnedCountHasChanged handlers over to same-named entries of the new catalogue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
    public class Shop
    {
        /// <summary>
        /// Raised only at the end of a successful ReInit, after the catalogue and promos are
        /// rebuilt.
        /// </summary>
        public static event Action shopHasBeenReinitialized;

        /// <summary>
        /// Carries the money item's new count. It is raised through RaiseMoneyHasChangedEvent,
        /// which Init and ReInit hook onto the money item.
        /// </summary>
        public event Action<int> moneyHasChangedEvent;

        #region Constructors
        private Shop() { }

        private static Shop   _instance = null;
        public  static Shop Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Shop();

                return _instance;
            }
        }
        #endregion

        #region Data

        public string MoneyName { get { CheckInit(); return _moneyName; } }
        /// <summary>
        /// Reads the value stored in user settings under the money name, not the money item's
        /// OwnedCount; returns 0 when nothing is stored.
        /// </summary>
        public int    CurrentMoney
        {
            get
            {
                CheckInit();
                int retValue = 0;
                if (Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.E_ENV_RUN, MoneyName, out retValue))
                    return retValue;
                else
                    return 0;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Only newMoney is forwarded to listeners.
        /// </summary>
        private void RaiseMoneyHasChangedEvent(ShopEntry moneyItem, int newMoney)
        {
            if (moneyHasChangedEvent != null)
                moneyHasChangedEvent(newMoney);
        }
        #endregion

        #region Methods

        //Acces data method

        public ShopEntry GetShopEntry(string name)
        {
            CheckInit();
            // Goes through Instance rather than this. While IsDownloadedShopOk has a test Shop
            // swapped in, lookups therefore hit the test catalogue.
            if (Instance._shopEntries.ContainsKey(name))
                return Instance._shopEntries[name];
            else
                return null;
        }

        public IShopEntryBuyableWithVirtualMoney GetShopEntryBuyableWithVirtualMoney(string name)
        {
            CheckInit();
            if (Instance._shopEntries.ContainsKey(name))
            {
                ShopEntry shopEntry = Instance._shopEntries[name];
                // Only items and packs pass this check, so an in-app with this name yields null
                // instead of a failed cast.
                if (shopEntry.ShopEntryType == ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_ITEM
                 || shopEntry.ShopEntryType == ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_PACK)
                    return (IShopEntryBuyableWithVirtualMoney)Instance._shopEntries[name];
                else
                    return null;
            }

            return null;
        }

        public ShopItem GetShopItem(string name)
        {
            CheckInit();
            if (Instance._shopEntries.ContainsKey(name))
            {
                ShopEntry shopEntry = Instance._shopEntries[name];
                if (shopEntry.ShopEntryType == ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_ITEM)
                    return (ShopItem)Instance._shopEntries[name];
                else
                    return null;
            }

            return null;
        }

        public ShopPack GetShopPack(string name)
        {
            CheckInit();
            if (Instance._shopEntries.ContainsKey(name))
            {
                ShopEntry shopEntry = Instance._shopEntries[name];
                if (shopEntry.ShopEntryType == ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_PACK)
                    return (ShopPack)Instance._shopEntries[name];
                else
                    return null;
            }

            return null;
        }

        public ShopInApp GetShopInApp(string name)
        {
            CheckInit();
            if (Instance._shopEntries.ContainsKey(name))
            {
                ShopEntry shopEntry = Instance._shopEntries[name];
                if (shopEntry.ShopEntryType == ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_IN_APP)
                    return (ShopInApp)Instance._shopEntries[name];
                else
                    return null;
            }

            return null;
        }

        public IEnumerable<ShopEntry> ShopEntries
        {
            // Returns the live dictionary view, so it reflects later reloads. Enumerating it while
            // LoadShop clears or refills the dictionary throws InvalidOperationException.
            get { CheckInit(); return _shopEntries.Values; }
        }

        public IEnumerable<ShopEntry> GetShopEntriesWithTag(string tag)
        {
            CheckInit();
            // Lazily evaluated: the filter runs when the caller enumerates, against whatever the
            // dictionary holds at that time.
            return _shopEntries.Values.Where(shopEntry => shopEntry.HasTag(tag));
        }
        
        /// <summary>
        /// Clears every promo field on items and packs before reapplying, so a promo that no longer
        /// activates leaves no discount behind. In-apps are not touched.
        /// </summary>
        public void RefreshPromos() 
        {
            CheckInit();
            foreach (ShopItem shopItem in _shopItems)
            {
                shopItem.QuantityPromo = null;
                shopItem.Promo = null;
            }
            foreach (ShopPack shopPack in _shopPacks)
            {
                shopPack.QuantityPromo = null;
                shopPack.Promo = null;
            }

            ApplyCurrentPromos();
        }
        #endregion

        #region Private
        private void ApplyCurrentPromos()
        {
            foreach (var promo in _shopPromos)
            {
                // ActivatePromoIfNecessary decides and applies on its own; its result only
                // controls logging.
                if (promo.ActivatePromoIfNecessary())
                    Debug.Log("[Shop] Applying " + promo);

            }
        }

        /// <summary>
        /// Callers treat a null root as an unparsable file and abort.
        /// </summary>
        private Utils.XMLElement ParseShop(string shopContentAsString)
        {
            Utils.XMLParser parser = new Utils.XMLParser(shopContentAsString);
            return parser.Parse();
        }

        private bool LoadShop(string shopContentAsString)
        {
            // Snapshots each old entry's registeredOnOwnedCount before the collections are
            // cleared, so subscribers survive a reload on the entry with the same name.
            Dictionary<string, Action<ShopItem, int>> delegatesRegisteredOnShopItems = new Dictionary<string, Action<ShopItem, int>>();
            foreach (ShopEntry entry in _shopEntries.Values)
                delegatesRegisteredOnShopItems[entry.Name] = entry.registeredOnOwnedCount;

            _shopEntries.Clear();
            _shopItems.Clear();
            _shopPacks.Clear();
            _shopInApps.Clear();
            _shopPromos.Clear();
            
            bool needToSave = true;

            // Null means load from the versioned file (Init, ReInit). A string is a downloaded
            // candidate being validated.
            if (shopContentAsString == null)
            {
                needToSave = false;
                shopContentAsString = _versionedFileManager.GetVersionedFileContent();
            }

            Utils.XMLElement rootElement = ParseShop(shopContentAsString);

            if (rootElement == null)
            {
                Debug.LogError("[Shop] Unable to parse the xml file!");
                return false;
            }

            // A missing moneyName aborts the load after the collections were already cleared. The
            // shop then stays empty until the next successful load.
            if (!StringAttribute(rootElement, "moneyName", out _moneyName, string.Empty))
            {
                Debug.LogError("[Shop] Unable to fetch the \"moneyName\" attribute in the \"Shop\" element!");
                return false;
            }
            ValbezoBrandBoostAndroidManager.moneyName = _moneyName;

            // Sections are matched by element name at root level. Unknown elements and non-element
            // nodes are ignored, and a repeated section adds to the same collections.
            foreach (Utils.IXMLNode childNode in rootElement.Children)
            {
                if (childNode.type != Valbezo.Utils.XMLNodeType.Element)
                    continue;
                
                if (childNode.value.Equals("Items"))
                {
                    Utils.XMLElement itemsElement = childNode as Utils.XMLElement;
                    ParseItems(itemsElement);
                }
                else if (childNode.value.Equals("InApps"))
                {
                    Utils.XMLElement inAppsElement = childNode as Utils.XMLElement;
                    ParseInApps(inAppsElement);
                }
                else if (childNode.value.Equals("Packs"))
                {
                    Utils.XMLElement packElement = childNode as Utils.XMLElement;
                    ParsePacks(packElement);
                }
                else if (childNode.value.Equals("Promos"))
                {
                    Utils.XMLElement promosElement = childNode as Utils.XMLElement;
                    ParsePromos(promosElement);
                }
            }

            // Additional localization is applied only for the versioned file, never for a
            // candidate being validated, so validation leaves live strings unchanged.
            if (!needToSave)
                LoadAdditionalLocalization(rootElement);

            // Items are the only required section; the other three only warn when empty.
            if (_shopItems.Count == 0)
            {
                Debug.LogError("[Shop] Unable to find \"Items\" element within \"Shop\" element!");
                return false;
            }
            if (_shopInApps.Count == 0)
                Debug.LogWarning("[Shop] Unable to find \"InApps\" element within \"Shop\" element!");
            if (_shopPacks.Count == 0)
                Debug.LogWarning("[Shop] Unable to find \"Packs\" element within \"Shop\" element!");
            if (_shopPromos.Count == 0)
                Debug.LogWarning("[Shop] Unable to find \"Promos\" element within \"Shop\" element!");

            // Runs only once every entry of the file is in _shopEntries, so checks can see entries
            // defined later in the XML.
            foreach (ShopEntry entry in _shopEntries.Values)
                entry.CheckDependenciesIntegrity();

            // Reattaches the saved handlers. A handler whose entry no longer exists is logged and
            // dropped.
            foreach (KeyValuePair<string, Action<ShopItem, int>> pair in delegatesRegisteredOnShopItems)
            {
                ShopEntry entryThatUsedToBeBroadcasting = GetShopEntry(pair.Key);
                if (entryThatUsedToBeBroadcasting != null)
                    entryThatUsedToBeBroadcasting.OwnedCountHasChanged += pair.Value;
                else
                    Debug.LogError("[Shop] A delegate used to be registered on OwnedCountHasChanged of " + pair.Key + " but the entry does not exist anymore!");
            }

            return true;
        }

        /// <summary>
        /// Each Item needs a name or it is skipped. A missing or unparsable price logs an error and
        /// becomes 0. consumable and canBeBoughtAlone become true when absent or unparsable.
        /// </summary>
        private void ParseItems(Utils.XMLElement itemsElement)
        {
            foreach (Utils.IXMLNode itemNode in itemsElement.Children)
            {
                if (itemNode.type != Valbezo.Utils.XMLNodeType.Element ||
                    !itemNode.value.Equals("Item"))
                    continue;

                Utils.XMLElement itemElement;
                // Non-element nodes are already filtered above, so this warning guards against a
                // node whose cast yields null.
                if (!ElementFromNode(itemNode, out itemElement, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast itemNode to XElement.");
                    continue;
                }

                string itemName;
                if (!StringAttribute(itemElement, "name", out itemName, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the name attribute of an item.");
                    continue;
                }

                int price = 0;
                if (!IntegerAttribute(itemElement, "price", out price, 0, true))
                    Debug.LogError("[Shop] Unable to retrieve or parse the price from the item named " + itemName + "... Probably an error. Defaulting to 0.");

                bool consumable     = true;
                if (!BooleanAttribute(itemElement, "consumable", out consumable, true, false))
                    Debug.LogWarning("[Shop] Unable to parse the consumable attribute from the item named " + itemName + ". Defaulting to true.");

                bool canBeBoughtAlone     = true;
                if (!BooleanAttribute(itemElement, "canBeBoughtAlone", out canBeBoughtAlone, true, false))
                    Debug.LogWarning("[Shop] Unable to parse the canBeBoughtAlone attribute from the item named " + itemName + ". Defaulting to true.");
                
                ShopItem newItem = new ShopItem(itemName, consumable, canBeBoughtAlone, price);

                LoadDependencies(itemElement, newItem);

                LoadTags(itemElement, newItem);

                AddToTheShop(newItem);
            }
        }

        /// <summary>
        /// In-apps get no price here. Their contents come from LoadPackItems with inApp true, which
        /// forces reducePriceIfAlreadyBought off.
        /// </summary>
        private void ParseInApps(Utils.XMLElement inAppsElement)
        {
            foreach (Utils.IXMLNode inAppNode in inAppsElement.Children)
            {
                if (inAppNode.type != Valbezo.Utils.XMLNodeType.Element ||
                    !inAppNode.value.Equals("InApp"))
                    continue;


                Utils.XMLElement inAppElement;
                if (!ElementFromNode(inAppNode, out inAppElement, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast inAppNode to XElement.");
                    continue;
                }

                string inAppName;
                if (!StringAttribute(inAppElement, "name", out inAppName, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the name attribute of an InApp.");
                    continue;
                }

                List<ShopItemInfoWithinPack> itemsContained = LoadPackItems(inAppElement, true);

                ShopInApp newInApp = new ShopInApp(inAppName, itemsContained.ToArray());

                LoadDependencies(inAppElement, newInApp);
                
                LoadTags(inAppElement, newInApp);

                AddToTheShop(newInApp);
            }
        }

        /// <summary>
        /// priceRatio falls back to 1.0 when absent or unparsable and is read with the invariant
        /// culture, so "0.8" means 0.8 on any device locale.
        /// </summary>
        private void ParsePacks(Utils.XMLElement packsElement)
        {
            foreach (Utils.IXMLNode packNode in packsElement.Children)
            {
                if (packNode.type != Valbezo.Utils.XMLNodeType.Element ||
                    !packNode.value.Equals("Pack"))
                    continue;

                Utils.XMLElement packElement;
                if (!ElementFromNode(packNode, out packElement, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast packNode to XElement.");
                    continue;
                }

                string packName;
                if (!StringAttribute(packElement, "name", out packName, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the name attribute of a Pack.");
                    continue;
                }

                float priceRatio = 1.0f;
                if (!FloatAttribute(packElement, "priceRatio", out priceRatio, 1.0f, true))
                    Debug.LogError("[Shop] Unable to retrieve the priceRatio from the pack named " + packName + "... Probably an error. Defaulting to 1.");

                List<ShopItemInfoWithinPack> itemsContained = LoadPackItems(packElement, false);

                ShopPack newPack = new ShopPack(packName, priceRatio, itemsContained.ToArray());

                LoadDependencies(packElement, newPack);
                
                LoadTags(packElement, newPack);

                AddToTheShop(newPack);
            }
        }

        /// <summary>
        /// A promo needs type, date and ids attributes. When AbstractPromo.CreatePromo returns
        /// null, the promo is dropped without a log.
        /// </summary>
        private void ParsePromos(Utils.XMLElement promosElement)
        {
            foreach(Utils.IXMLNode promoNode in promosElement.Children)
            {
                if (promoNode.type != Valbezo.Utils.XMLNodeType.Element ||
                    !promoNode.value.Equals("Promo"))
                    continue;

                Utils.XMLElement promoElement;
                if (!ElementFromNode(promoNode, out promoElement, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast promoNode to XElement.");
                    continue;
                }

                string type;
                if (!StringAttribute(promoElement, "type", out type, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the type attribute of a Promo.");
                    continue;
                }

                string date;
                if (!StringAttribute(promoElement, "date", out date, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the date attribute of a Promo.");
                    continue;
                }

                string ids;
                if (!StringAttribute( promoElement, "ids", out ids, string.Empty ))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the ids attribute of a Promo.");
                    continue;
                }

                var promo = AbstractPromo.CreatePromo(type, date, ids);

                if (promo != null)
                    _shopPromos.Add(promo);
            }
        }

        /// <summary>
        /// One Dependency element may hold several attributes, and each one present adds a
        /// dependency. For adds only the attribute's presence counts; its value is ignored.
        /// </summary>
        private void LoadDependencies(Utils.XMLElement shopBuyableWithMoneyElement, ShopEntry shopEntry)
        {
            foreach (Utils.IXMLNode itemChild in shopBuyableWithMoneyElement.Children)
            {
                if (itemChild.type != Utils.XMLNodeType.Element 
                 || !itemChild.value.Equals("Dependency"))
                    continue;

                Utils.XMLElement dependencyElement;
                if (!ElementFromNode(itemChild, out dependencyElement, null))
                {
                    Debug.LogWarning("[Shop] Unexpected NodeType for dependency : " + itemChild.type);
                    continue;
                }

                string attribute;
                // attribute is reused. Each StringAttribute call overwrites it, with an empty
                // string when the attribute is absent.
                if (StringAttribute(dependencyElement, "gameplay", out attribute, string.Empty))
                    shopEntry.AddDependency(Dependency.CreateGameplayDependency(attribute));

                if (StringAttribute(dependencyElement, "item", out attribute, string.Empty))
                    shopEntry.AddDependency(Dependency.CreateItemDependency(attribute));

                if (StringAttribute(dependencyElement, "noItem", out attribute, string.Empty))
                    shopEntry.AddDependency(Dependency.CreateNoItemDependency(attribute));

                if (StringAttribute(dependencyElement, "adds", out attribute, string.Empty))
                    shopEntry.AddDependency(Dependency.CreateAddsDependency());
            }
        }

        /// <summary>
        /// A Tag's value is its first child, and only when that child is text. Empty tags, or tags
        /// whose first child is an element, are logged and skipped.
        /// </summary>
        private void LoadTags(Utils.XMLElement rootElement, ShopEntry shopElement)
        {
            foreach (Utils.IXMLNode childNode in rootElement.Children)
            {
                if (childNode.type != Utils.XMLNodeType.Element
                 || !childNode.value.Equals("Tag"))
                    continue;

                Utils.XMLElement tag;
                if (!ElementFromNode(childNode, out tag, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast tagNode to XElement.");
                    continue;
                }

                string tagValue = null;
                if (tag.Children.Count > 0)
                {
                    Utils.IXMLNode tagContent = tag.Children[0];
                    if (tagContent.type == Utils.XMLNodeType.Text)
                    {
                        tagValue = tagContent.value;
                    }
                }

                if (tagValue != null)
                {
                    shopElement.AddTag(tagValue);
                }
                else
                {
                    Debug.LogError("[Shop] Invalid tag for shop entry: " + shopElement.Name);
                }
            }
        }

        /// <summary>
        /// Defaults depend on inApp: reducePriceIfAlreadyBought defaults to !inApp,
        /// ignoreGameplayDependencies to inApp, number to 1 and takePromoIntoAccount to true.
        /// </summary>
        private List<ShopItemInfoWithinPack> LoadPackItems(Utils.XMLElement packElement, bool inApp)
        {
            List<ShopItemInfoWithinPack> itemsWithinPack = new List<ShopItemInfoWithinPack>();
            
            foreach (Utils.IXMLNode packChild in packElement.Children)
            {
                if (packChild.type != Utils.XMLNodeType.Element
                 || !packChild.value.Equals("Item"))
                    continue;

                Utils.XMLElement itemElement;
                if (!ElementFromNode(packChild, out itemElement, null))
                {
                    Debug.LogWarning("[Shop] Unable to cast itemNode to XElement in Pack or In-app.");
                    continue;
                }

                string itemName;
                if (!StringAttribute(itemElement, "name", out itemName, string.Empty))
                {
                    Debug.LogWarning("[Shop] Unable to retrieve the name attribute of an item in Pack or In-app.");
                    continue;
                }

                int number = 1;
                // returnFalseIfNotFound is true here, so a missing number logs a warning even
                // though it still gets 1.
                if (!IntegerAttribute(itemElement, "number", out number, 1, true))
                    Debug.LogWarning("[Shop] Unable to retrieve the number from the item named " + itemName + " in a Pack or In-app... Probably error. Defaulting to 1.");

                bool reducePriceIfAlreadyBought = true;
                if (!BooleanAttribute(itemElement, "reducePriceIfAlreadyBought", out reducePriceIfAlreadyBought, !inApp, false))
                    Debug.LogWarning("[Shop] Unable to parse the reducePriceIfAlreadyBought attribute from the item named " + itemName + " in Pack or In-App. Defaulting to " + !inApp + ".");
                else if (inApp
                      && reducePriceIfAlreadyBought)
                    Debug.LogWarning("[Shop] attempt to reduce price if already bought in an in-app. This will be ignored.");
                // Forces the flag off for in-apps whatever was parsed. An in-app item with the
                // attribute set to true ends up false, after the warning above.
                reducePriceIfAlreadyBought = reducePriceIfAlreadyBought && !inApp;

                bool takePromoIntoAccount = false;
                // The false initializer is always overwritten; a missing attribute yields true
                // because BooleanAttribute writes the default passed in.
                if (!BooleanAttribute(itemElement, "takePromoIntoAccount", out takePromoIntoAccount, true, false))
                    Debug.LogWarning("[Shop] Unable to parse the takePromoIntoAccount attribute from the item named " + itemName + " in Pack or In-App. Defaulting to true.");

                bool ignoreGameplayDependencies = false;
                if (!BooleanAttribute(itemElement, "ignoreGameplayDependencies", out ignoreGameplayDependencies, inApp, false))
                    Debug.LogWarning("[Shop] Unable to parse the ignoreGameplayDependencies attribute from the item named " + itemName + " in Pack. Defaulting to " + inApp + ".");

                itemsWithinPack.Add(new ShopItemInfoWithinPack(itemName, number, reducePriceIfAlreadyBought, takePromoIntoAccount, ignoreGameplayDependencies));
            }

            return itemsWithinPack;
        }

        /// <summary>
        /// The first entry with a given name wins. Later duplicates are logged and never reach the
        /// typed sets.
        /// </summary>
        private void AddToTheShop(ShopEntry newShopElement)
        {
            if (_shopEntries.ContainsKey(newShopElement.Name))
            {
                Debug.LogError("[Shop] There is already a buyable with the name " + newShopElement.Name + "... Ignoring this one!");
                return;
            }

            _shopEntries.Add(newShopElement.Name, newShopElement);

            // The typed sets mirror _shopEntries by ShopEntryType. RefreshPromos walks them, and
            // the item count decides whether LoadShop succeeds.
            switch (newShopElement.ShopEntryType)
            {
                case ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_ITEM:
                    _shopItems.Add((ShopItem)newShopElement);
                    break;
                case ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_PACK:
                    _shopPacks.Add((ShopPack)newShopElement);
                    break;
                case ShopEntry.EShopEntryType.E_SHOP_ELEMENT_TYPE_IN_APP:
                    _shopInApps.Add((ShopInApp)newShopElement);
                    break;
                default:
                    Debug.LogError("[Shop] Unknown EShopElementType " + newShopElement.ShopEntryType);
                    break;
            }
        }

        /// <summary>
        /// When several AdditionalLocalization elements, or several locale-matching children,
        /// exist, the last one wins because neither loop stops early.
        /// </summary>
        private void LoadAdditionalLocalization(Valbezo.Utils.XMLElement rootElement)
        {
            // find root localization element
            Utils.XMLElement additionalLocalizationDictRootElement = null;
            foreach (Utils.IXMLNode childNode in rootElement.Children)
            {
                if (childNode.value.Equals("AdditionalLocalization"))
                    additionalLocalizationDictRootElement = childNode as Utils.XMLElement;
            }

            if (additionalLocalizationDictRootElement == null)
            {
                Debug.Log("[Shop] no additional localization.");
                return;
            }

            // Only strings for the current language suffix are applied; RefreshAdditionalLanguage
            // reloads them after a language change.
            string localeSuffix = LocManager.GetCurrentLanguageSuffix();

            // find localization entries with current suffix
            Utils.XMLElement additionalLocalizationDictElement = null;
            foreach (Utils.IXMLNode child in additionalLocalizationDictRootElement.Children)
            {
                if (child.value.Equals(localeSuffix))
                    additionalLocalizationDictElement = child as Utils.XMLElement;
            }

            if (additionalLocalizationDictElement == null)
            {
                Debug.Log("[Shop] no additional localization with the locale " + localeSuffix + ".");
                return;
            }
            
            // Each child element's name is the key and its first attribute's value is the text;
            // elements without attributes are skipped.
            foreach (Utils.IXMLNode childNode in additionalLocalizationDictElement.Children)
            {
                if (childNode.type == Utils.XMLNodeType.Element)
                {
                    string locKey = childNode.value;
                    if (childNode.Attributes.Count > 0)
                    {
                        Utils.XMLAttribute attribute = childNode.Attributes[0];
                        LocManager.AddEntry(locKey, attribute.value);
                    }
                }
            }
        }

        /// <summary>
        /// Hooked to LocManager's language-change event. It re-reads the versioned file and
        /// re-applies only the additional strings, leaving the catalogue as it is.
        /// </summary>
        private void RefreshAdditionalLanguage()
        {
            string downloadedContent = _versionedFileManager.GetVersionedFileContent();
            Utils.XMLElement rootElement = ParseShop(downloadedContent);

            if (rootElement == null)
            {
                Debug.LogError("[Shop] Unable to parse the xml file when refreshing the language!");
                return;
            }
            LoadAdditionalLocalization(rootElement);
        }
        #endregion

        #region EzXMLAccess
        /// <summary>
        /// Returns the first attribute whose name matches exactly, case-sensitively, or null when
        /// none does.
        /// </summary>
        private static Utils.XMLAttribute? GetAttributeFromName(Utils.XMLElement elementWithAttribute, string attributeName)
        {
            Utils.XMLAttribute? retValue = null;

            foreach (var attribute in elementWithAttribute.Attributes)
                if (attribute.name == attributeName)
                {
                    retValue = attribute;
                    break;
                }

            return retValue;
        }

        /// <summary>
        /// GetIntegerAttribute
        /// </summary>
        private static bool IntegerAttribute(Utils.XMLElement elementWithAttribute, string attributeName, out int attributeValue, int defaultValue, bool returnFalseIfNotFound)
        {
            // A missing attribute writes the default and returns !returnFalseIfNotFound; a present
            // but unparsable one writes the default and returns false. For example, an absent
            // price with returnFalseIfNotFound true gives 0 and false, so ParseItems logs an
            // error.
            var attribute = GetAttributeFromName(elementWithAttribute, attributeName);

            if (!attribute.HasValue)
            {
                attributeValue = defaultValue;
                return !returnFalseIfNotFound;
            }
            
            if (!Int32.TryParse(attribute.Value.value, out attributeValue))
            {
                attributeValue = defaultValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetFloatAttribute
        /// </summary>
        private static bool FloatAttribute(Utils.XMLElement elementWithAttribute, string attributeName, out float attributeValue, float defaultValue, bool returnFalseIfNotFound)
        {
            var attribute = GetAttributeFromName(elementWithAttribute, attributeName);

            if (!attribute.HasValue)
            {
                attributeValue = defaultValue;
                return !returnFalseIfNotFound;
            }

            // InvariantCulture makes '.' the decimal separator regardless of the device locale.
            if (!float.TryParse(attribute.Value.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out attributeValue))
            {
                attributeValue = defaultValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetBooleanAttribute
        /// </summary>
        private static bool BooleanAttribute(Utils.XMLElement elementWithAttribute, string attributeName, out bool attributeValue, bool defaultValue, bool returnFalseIfNotFound)
        {
            var attribute = GetAttributeFromName(elementWithAttribute, attributeName);

            if (!attribute.HasValue)
            {
                attributeValue = defaultValue;
                return !returnFalseIfNotFound;
            }
            
            // Boolean.TryParse accepts only "true" or "false", ignoring case and surrounding
            // whitespace. A value such as "1" or "yes" falls back to the default and returns
            // false.
            if (!Boolean.TryParse(attribute.Value.value, out attributeValue))
            {
                attributeValue = defaultValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetStringAttribute
        /// </summary>
        private static bool StringAttribute(Utils.XMLElement elementWithAttribute, string attributeName, out string attributeValue, string defaultValue)
        {
            // Unlike the typed readers, absence always returns false here; an empty attribute
            // value still counts as found.
            var attribute = GetAttributeFromName(elementWithAttribute, attributeName);

            if (!attribute.HasValue)
            {
                attributeValue = defaultValue;
                return false;
            }
            else
                attributeValue = attribute.Value.value;

            return true;
        }

        private static bool ElementFromNode(Utils.IXMLNode node, out Utils.XMLElement element, Utils.XMLElement defaultElement)
        {
            // Rejects nodes not typed as elements before the cast is attempted.
            if (node.type != Utils.XMLNodeType.Element)
            {
                element = defaultElement;
                return false;
            }
            else
                element = (Utils.XMLElement)node;

            if (element == null)
            {
                element = defaultElement;
                return false;
            }

            return true;
        }

        #endregion

        public bool Init()
        {
            // Set first so the CheckInit calls reached through LoadShop, GetShopItem and MoneyName
            // do not re-enter Init.
            _hasBeenInitialized = true;

            string applicationType = string.Empty;
            // Only the two accepted configured types are passed on. Any other value, or a missing
            // build config, leaves the type empty.
            if (BuildConfigVariables.Instance != null
             && BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
            {
                string configuredType = BuildConfigVariables.Instance["valbezo.application.type"];
                if (configuredType.Equals("premium") || configuredType.Equals("Dalradex"))
                    applicationType = configuredType;
            }

            // IsDownloadedShopOk and ReInit are handed to the manager as callbacks. The manager
            // must exist before LoadShop(null), which reads its file content.
            _versionedFileManager = new VersionedFileManager(IsDownloadedShopOk,
                                                             ReInit,
                                                             "https://shop-files.example/distantshop/",
                                                             "Shop",
                                                             applicationType);

            bool didLoad = LoadShop(null);
            if (!didLoad)
                return false;

            ApplyCurrentPromos(); //After the load since it must not considerer the money item as an item!

            // Unhooked first, so a second Init (debug console ShopInit) does not raise the events twice.
            GetShopItem(MoneyName).OwnedCountHasChanged -= RaiseMoneyHasChangedEvent;
            GetShopItem(MoneyName).OwnedCountHasChanged += RaiseMoneyHasChangedEvent;

            LocManager.EventLanguageHasChangedForPreloading -= RefreshAdditionalLanguage;
            LocManager.EventLanguageHasChangedForPreloading += RefreshAdditionalLanguage;

            // Init reports success only when the billing facade also initializes, which requires a
            // billing driver, even though the catalogue has already loaded.
            return PrivateShopInternalFacade.Instance.Init();
        }

        /// <summary>
        /// The test Shop is swapped into _instance because the lookup methods read Instance. Its
        /// _hasBeenInitialized is set and it has no _versionedFileManager, so its CheckInit calls
        /// neither run Init nor trigger a refresh. The live instance is put back afterwards.
        /// </summary>
        public bool IsDownloadedShopOk(string downloadedShop)
        {
            //I need to mock the Shop
            Shop mockShop = new Shop();
            Shop liveInstance = _instance;

            mockShop._hasBeenInitialized = true;
            _instance = mockShop;
            bool didLoad = mockShop.LoadShop(downloadedShop);

            _instance = liveInstance;

            return didLoad;
        }
        
        public bool ReInit()
        {
            // Unhooked before LoadShop so the money handler is not among the handlers carried over
            // from the old entries; it is hooked exactly once after the reload.
            GetShopItem(MoneyName).OwnedCountHasChanged -= RaiseMoneyHasChangedEvent;

            LocManager.EventLanguageHasChangedForPreloading -= RefreshAdditionalLanguage;

            // On failure the handlers stay unhooked and shopHasBeenReinitialized is not raised.
            bool didLoad = LoadShop(null);
            if (!didLoad)
                return false;

            ApplyCurrentPromos(); //After the load since it must not considerer the money item as an item!

            GetShopItem(MoneyName).OwnedCountHasChanged += RaiseMoneyHasChangedEvent;
            LocManager.EventLanguageHasChangedForPreloading += RefreshAdditionalLanguage;

            if (shopHasBeenReinitialized != null)
                shopHasBeenReinitialized();

            return true;
        }

        public bool InAppsCanBeRestored
        {
            get
            {
                return PrivateShopInternalFacade.Instance.InAppsCanBeRestored;
            }
        }
        
        /// <summary>
        /// Delegates to the billing facade. Granted results reach RestoreNonConsumable(string)
        /// through the facade's OnPurchaseCompleted.
        /// </summary>
        public void RestoreNonConsumable()
        {
            PrivateShopInternalFacade.Instance.RestoreItems();
        }

        /// <summary>This restores the non-consumable items only (even if it is called on a consumable item).</summary>
        public void RestoreNonConsumable(string inAppName)
        {
            CheckInit();
            ShopInApp inAppToRestore = GetShopInApp(inAppName);

            // A name that is not an in-app, including an item or pack with that name, is rejected
            // here.
            if (inAppToRestore == null)
            {
                Debug.LogError("[Shop] There is no in-app with name " + inAppName + " in the shop.");
                return;
            }

            // Only in-apps made entirely of non-consumables are granted here; others are logged
            // and left ungranted.
            if (!inAppToRestore.IsNonConsumableOnly())
            {
                Debug.LogError("[Shop] The in-App " + inAppName + " is not a non-consumable-only. It cannot be restored!");
                return;
            }

            foreach (var packItem in inAppToRestore.Items)
            {
                // A null Item is logged and skipped, while the remaining items of the in-app are
                // still granted.
                ShopItem item = packItem.Item;
                if (item == null)
                {
                    Debug.LogError("[Shop] The in-App " + inAppName + " contains an unexisting item " + packItem.ItemName + ". It cannot be restored.");
                    continue;
                }
                // Items already owned are left alone, so restoring twice does not change counts;
                // unowned ones are set to exactly 1.
                if (!item.IsOwned)
                    item.SetOwnedCount(1);
            }
            
            Debug.Log("[Shop] Non-Consumable in-app \"" + inAppName + "\" has been restored.");
        }

        private bool _hasBeenInitialized = false;
        /// <summary>
        /// Every public accessor funnels through here. The first call runs the whole Init, and each
        /// call asks the versioned file manager to refresh, a step skipped while the manager is
        /// still null.
        /// </summary>
        private void CheckInit() 
        {
            if (!_hasBeenInitialized)
                Init();

            if (_versionedFileManager != null)
                _versionedFileManager.RefreshFileAndCheckForDownload();
        }
        
        #region Members
        private string _moneyName;
        /// <summary>
        /// Name-keyed index of all entries; the three sets below hold the same objects, split by
        /// type.
        /// </summary>
        private Dictionary<string, ShopEntry>  _shopEntries = new Dictionary<string, ShopEntry>();
        private HashSet<ShopItem> _shopItems = new HashSet<ShopItem>();
        private HashSet<ShopPack> _shopPacks = new HashSet<ShopPack>();
        private HashSet<ShopInApp> _shopInApps = new HashSet<ShopInApp>();
		/// <summary>
		/// Promos are kept apart from entries and applied to them by ApplyCurrentPromos after each
		/// load.
		/// </summary>
		private List<AbstractPromo> _shopPromos = new List<AbstractPromo>();
        private VersionedFileManager _versionedFileManager;
        #endregion
    }
}
