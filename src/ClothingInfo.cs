/*
 * Loads a pipe-separated table of clothing stats into a dictionary keyed by the integer in each
 * row's first column, then copies a row's fields onto an Item on request, including prices
 * adjusted by offline pricing data and promotions. The text comes from the DLC downloader, with a
 * bundled base file placed in front for the clothes stats, or from bundled resources; a later row
 * with the same id replaces an earlier one. Three static id lists track time-limited items.
 * ReadDateTimeItemsFile fills them from a saved file, UpdateItemProperties reads them and adds ids
 * whose sale window is open, and CheckIfNewDateTimeItemsLoaded compares the result with the saved
 * set, rewrites the file and flags new items.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used to store the stats that are used to control a given clothing item
/// </summary>
public class ClothingInfo
{
    /// <summary>
    /// Values stored into Item.rarity by UpdateItemProperties. The rarity column's text picks one,
    /// and any text not matched exactly, including an empty field, falls back to RARITY_COMMON.
    /// </summary>
    public enum RarityLevel
    {
        RARITY_COMMON = 8,
        RARITY_UNCOMMON = 6,
        RARITY_RARE = 5,
        RARITY_UNIQUE = 4
    }
    
    /// <summary>
    /// Ids read from the saved file's first line. An item with the start/end date flag is shown in
    /// the shop only if its e-commerce id is here, or if its pricing entry allows it.
    /// </summary>
    public static List<int> m_DateTimeItemListAll = new List<int>();
    /// <summary>
    /// E-commerce ids whose pricing window contains the server time, appended by each
    /// UpdateItemProperties call that finds the window open; only ReadDateTimeItemsFile clears it.
    /// </summary>
    public static List<int> m_DateTimeItemListIncoming = new List<int>();
    /// <summary>
    /// Ids from the saved file's second line, or those CheckIfNewDateTimeItemsLoaded found missing
    /// from the old saved set; an item whose e-commerce id is listed here gets the new ribbon.
    /// </summary>
    public static List<int> m_DateTimeItemListOfNewItems = new List<int>();
    
    private static ClothingInfo m_instance;
    
    /// <summary>
    /// Created lazily on first access, so the first read of Instance also triggers the stats file
    /// load in the constructor.
    /// </summary>
    public static ClothingInfo Instance

    {
        get {
            if (m_instance == null)
            {
                m_instance = new ClothingInfo();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Maps item id to the raw fields of its stats row, indexed by DataField; filled by
    /// LoadDataFile and AddEntry.
    /// </summary>
    private Dictionary<int, string[]> m_itemDatabase;

    /// <summary>
    /// Column order of one stats row: each value is the index into the split row, so FIELD_ID is
    /// column 0 and FIELD_ECOMM_ID column 20. Inserting or reordering values shifts every lookup.
    /// </summary>
    private enum DataField
    {
        FIELD_ID,
        FIELD_NAME,
        FIELD_LEVEL,
        FIELD_COIN_COST,
        FIELD_DIAMOND_COST,
        FIELD_PREMIUM_DIAMOND_COST,
        FIELD_CASUAL_RANK,
        FIELD_PARTY_RANK,
        FIELD_FORMAL_RANK,
        FIELD_CASUAL_STYLE,
        FIELD_PARTY_STYE,
        FIELD_FORMAL_STYLE,
        FIELD_MAX_STYLE_AT_LEVEL,
        FIELD_RARITY,
        FIELD_COLOR_1,
        FIELD_COLOR_2,
        FIELD_COLOR_3,
        FIELD_SHOP_UNLOCK_LEVEL,
        FIELD_BITRACKING_ID,
        FIELD_IS_NEW,
        FIELD_ECOMM_ID
    }

    public ClothingInfo()
    {
        LoadDataFile("StatsClothes");
    }

    /// <summary>
    /// LoadDataFile assigns a fresh dictionary, so this Clear only empties the old one; rows added
    /// through AddEntry are gone after a reload.
    /// </summary>
    public void ReloadClothData()
    {
        m_itemDatabase.Clear();
        LoadDataFile("StatsClothes");
    }

    /// <summary>
    /// Returns a data file's raw text. With DLC off it reads the bundled resource. Otherwise it
    /// asks for the compiled DLC text, loads the main DLC and retries once if that is empty, and
    /// falls back to bundled resources if it is still empty; for StatsClothes the bundled file read
    /// is the _MainDLC one.
    /// </summary>
    public static string LoadTextDataFile(string fileName)
    {
        string fileContent = string.Empty;

        if (DLCDownloader.NoDLCMode)
        {
            TextAsset CSVReport = Resources.Load("DataFiles/" + fileName) as TextAsset;

            fileContent = CSVReport.text;
        }
        else
        {
            fileContent = DLCDownloader.GetCompiledDLCTextAsSingleBlock(fileName);
            if (string.IsNullOrEmpty(fileContent))
            {
                DLCDownloader.LoadMainDataDLC();
                fileContent = DLCDownloader.GetCompiledDLCTextAsSingleBlock(fileName);
            }

            if (fileContent.Length > 0)
            {
                // For Clothing Stats we'll need to append the 'base' file
                if (fileName == "StatsClothes")
                {
                    TextAsset ResourceCSVReport = Resources.Load ("DataFiles/" + fileName + "_MainDLC") as TextAsset;
                    // Base rows go before DLC rows because LoadDataFile keeps the last row for
                    // each id, so a DLC row with the same id replaces the base row.
                    fileContent = ResourceCSVReport.text + fileContent;			// Must load original data first!
                }
            }
            else
            {
                // Load from the resource folder
                TextAsset CSVReport = null;
                if (fileName == "StatsClothes")
                {
                    CSVReport = Resources.Load("DataFiles/" + fileName + "_MainDLC") as TextAsset;
                }
                else
                {
                    CSVReport = Resources.Load("DataFiles/" + fileName) as TextAsset;
                }

                fileContent = CSVReport.text;
            }
        }

        return fileContent;
    }

    /// <summary>
    /// Splits on newline and keeps only lines containing '|'. A row is skipped when its first field
    /// contains NULL or does not parse as an integer; TryParse accepts surrounding spaces, so ' 12'
    /// gives id 12. A '\r' from CRLF endings stays on the row's last field.
    /// </summary>
    private void LoadDataFile(string fileName)
    {
        List<string> lines = null;

        string fileContent = LoadTextDataFile(fileName);
        lines = new List<string>(fileContent.Split('\n'));

        m_itemDatabase = new Dictionary<int, string[]>();

        // For each line extract the fields into a set
        // then add it to the database dictionary but with the key being
        // a value netiehr coin opr dimaonds cost
        for (int i = 0; i < lines.Count; ++i)
        {
            if (lines[i] == null) continue;
            if (!lines[i].Contains("|")) continue;
            string[] split = lines[i].Split('|');
            if (split == null) continue;

            if (split[(int)DataField.FIELD_ID].Contains("NULL"))
            {
                continue;
            }

            int id = 0;
            if (!Int32.TryParse(split[(int)DataField.FIELD_ID], out id)) continue;

            // Indexer assignment rather than Add, so a repeated id replaces the earlier row
            // instead of throwing.
            m_itemDatabase[id] = split;			
        }
    }
        
    /// <summary>
    /// Stores one stats row the same way LoadDataFile does. When the compiled DLC stats text is
    /// non-empty and does not contain the entry as a substring, the entry is ignored. Nothing is
    /// stored if the dictionary has not been built yet.
    /// </summary>
    public void AddEntry(string entry)
    {
        // Skip if entry is already part of update DLC stat file
        string dlcStatFileText = DLCDownloader.GetCompiledDLCTextAsSingleBlock("StatsClothes");
        if (!string.IsNullOrEmpty(dlcStatFileText) && !dlcStatFileText.Contains(entry))
        {
            return;
        }

        if (m_itemDatabase != null)
        {
            int id = 0;
            string[] split = entry.Split('|');

            if (split == null) return;
            if (split[(int)DataField.FIELD_ID].Contains("NULL")) return;
            if (!Int32.TryParse(split[(int)DataField.FIELD_ID], out id)) return;

            m_itemDatabase[id] = split;
        }
    }

    /// <summary>
    /// Copies the row for item.itemID onto the item; an item with no row is left unchanged. Only
    /// the shop unlock level and e-commerce id columns are checked against the row length, and
    /// prices and shop visibility are set only for rows of at least 21 fields.
    /// </summary>
    public void UpdateItemProperties(Item item)
    {
        string[] stats = null;
        if (!m_itemDatabase.TryGetValue(item.itemID, out stats)) { return; }

        item.customPrice = true;

        int levelUnlock = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_LEVEL], out levelUnlock);
        // A missing or non-numeric level parses to 0, which sets both the unlock level and the
        // item level to 0.
        item.unlockLevel = item.itemLevel = levelUnlock;

        if (!stats[(int)DataField.FIELD_NAME].Contains("NULL"))
        {
            item.key = stats[(int)DataField.FIELD_NAME].Trim();
        }

        int allStyles = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_MAX_STYLE_AT_LEVEL], out allStyles);

        // Rank Casual
        int rank = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_CASUAL_RANK], out rank);
        // Rank 1 gives quality 4 and rank 4 gives quality 1. Rank 0, which is also what an
        // unparsable field yields, gives quality 0 and a style value of 0; any other rank gives
        // the row's max style at level.
        item.qualityCasual = (Item.Quality)((rank == 0) ? 0 : (5 - rank));
        item.casual = rank == 0 ? 0 : allStyles;
       
        // Rank Nightlife
        rank = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_PARTY_RANK], out rank);
        item.qualityNightlife = (Item.Quality)((rank == 0) ? 0 : (5 - rank));
        item.nightlife =  rank == 0 ? 0 : allStyles;
        
        // Rank Formal
        rank = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_FORMAL_RANK], out rank);
        item.qualityFormal = (Item.Quality)((rank == 0) ? 0 : (5 - rank));
        item.formal =  rank == 0 ? 0 : allStyles;
                
        // Casual Style
        int casualStyles = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_CASUAL_STYLE], out casualStyles);
        item.effectiveCasual = casualStyles;

        // Nightlife Style
        int nightLifeStyles = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_PARTY_STYE], out nightLifeStyles);
        item.effectiveNightlife = nightLifeStyles;

        // Formal Style
        int formalStyles = 0;
        Int32.TryParse(stats[(int)DataField.FIELD_FORMAL_STYLE], out formalStyles);
        item.effectiveFormal = formalStyles;
     
        // rarity level
        string rarityLevel = stats[(int)DataField.FIELD_RARITY];
        // Exact, case-sensitive match, so 'rare' or 'Rare ' falls to the default and is stored as
        // common.
        switch (rarityLevel)
        {
            case "Uncommon":
                item.rarity = (int)RarityLevel.RARITY_UNCOMMON;
                break;
            case "Rare":
                item.rarity = (int)RarityLevel.RARITY_RARE;
                break;
            case "Unique":
                item.rarity = (int)RarityLevel.RARITY_UNIQUE;
                break;
            default:
                item.rarity = (int)RarityLevel.RARITY_COMMON;
                break;
        }

        // Extract the color data
        float r = 0f;
        float g = 0f;
        float b = 0f;

        // A colour column holds 'r,g,b' on a 0–255 scale, so '255,128,0' becomes (1, about 0.502,
        // 0). A value containing -1 anywhere, or NULL, leaves the item's existing colour.
        if (!stats[(int)DataField.FIELD_COLOR_1].Contains("-1") && !stats[(int)DataField.FIELD_COLOR_1].Contains("NULL"))
        {
            string[] color = stats[(int)DataField.FIELD_COLOR_1].Split(',');
            float.TryParse(color[0], out r);
            float.TryParse(color[1], out g);
            float.TryParse(color[2], out b);
            item.color0 = new Color(r / 255f, g / 255f, b / 255f);
        }

        if (!stats[(int)DataField.FIELD_COLOR_2].Contains("-1") && !stats[(int)DataField.FIELD_COLOR_2].Contains("NULL"))
        {
            string[] color = stats[(int)DataField.FIELD_COLOR_2].Split(',');
            float.TryParse(color[0], out r);
            float.TryParse(color[1], out g);
            float.TryParse(color[2], out b);
            item.color1 = new Color(r / 255f, g / 255f, b / 255f);
        }

        if (!stats[(int)DataField.FIELD_COLOR_3].Contains("-1") && !stats[(int)DataField.FIELD_COLOR_3].Contains("NULL"))
        {
            string[] color = stats[(int)DataField.FIELD_COLOR_3].Split(',');
            float.TryParse(color[0], out r);
            float.TryParse(color[1], out g);
            float.TryParse(color[2], out b);
            item.color2 = new Color(r / 255f, g / 255f, b / 255f);
        }

        // Shop Unlock Level Setup
        if (stats.Length > (int)DataField.FIELD_SHOP_UNLOCK_LEVEL)
        {
            int shopUnlockLv = 0;
            Int32.TryParse(stats[(int)DataField.FIELD_SHOP_UNLOCK_LEVEL], out shopUnlockLv);
            item.shopUnlockLevel = shopUnlockLv;
        }

        // BiTracking Id Setup
        if (!stats[(int)DataField.FIELD_BITRACKING_ID].Contains("-1") && !stats[(int)DataField.FIELD_BITRACKING_ID].Contains("NULL"))
        {
            // Reached only when the field has neither -1 nor NULL. An unparsable value stores 0,
            // not -1, because TryParse writes 0 on failure.
            int biTrackingId = -1;
            Int32.TryParse(stats[(int)DataField.FIELD_BITRACKING_ID], out biTrackingId);
            item.bi_tracking_ID = biTrackingId;
        }

        // ECommerce Id Setup
        if (stats.Length > (int)DataField.FIELD_ECOMM_ID && !stats[(int)DataField.FIELD_ECOMM_ID].Contains("-1") && !stats[(int)DataField.FIELD_ECOMM_ID].Contains("NULL"))
        {
            // As with the tracking id, a failed parse stores 0.
            int eCommerceId = -1;
            Int32.TryParse(stats[(int)DataField.FIELD_ECOMM_ID], out eCommerceId);
            item.e_commerce_ID = eCommerceId;
        }

        // Cost Setup
        int coinCost = -1;
        int diamondCost = -1;
        int previousCoinCost = -1;
        int previousDiamondCost = -1;

        bool showItem = true;
        // Date-limited items start hidden. They are shown if the saved file listed them, or if the
        // pricing block below finds an entry for them.
        if (item.m_IsEnableStartEndDateTimeFiche)
        {
            showItem = false;
            if (m_DateTimeItemListAll.Count != 0 && m_DateTimeItemListAll.Contains(item.e_commerce_ID))
            {
                showItem = true;
            }
        }

        // Applies to every item, flagged or not, as long as its e-commerce id is in the new-items
        // list.
        if (m_DateTimeItemListOfNewItems.Count != 0 && m_DateTimeItemListOfNewItems.Contains(item.e_commerce_ID))
        {
            item.m_IsEnableNewRibbon = true;
        }

        // Coin and diamond costs are each read twice so the previous prices start equal to the
        // row's prices; pricing data and promotions then lower the current ones.
        if (stats.Length > (int)DataField.FIELD_ECOMM_ID) // Gear
        {
            Int32.TryParse(stats[(int)DataField.FIELD_COIN_COST], out coinCost);
            Int32.TryParse(stats[(int)DataField.FIELD_COIN_COST], out previousCoinCost);
            Int32.TryParse(stats[(int)DataField.FIELD_DIAMOND_COST], out diamondCost);
            Int32.TryParse(stats[(int)DataField.FIELD_DIAMOND_COST], out previousDiamondCost);

            // With a positive diamond cost in the row, prices from pricing data and promotions are
            // floored at 1 instead of 0, for coins as well as diamonds.
            bool isPremiumMin0 = diamondCost > 0;
            
            // A pricing entry overrides one currency, chosen by its currency type, and also
            // replaces that currency's previous price. An entry with start, end and server times
            // shows the item only when server time falls strictly between start and end, and then
            // records its id as incoming. An entry missing any of these times always shows the
            // item.
            if (OfflinePricingManager.Instance.IsDataLoaded && OfflinePricingManager.Instance.OfflineInfo.m_items != null && !stats[(int)DataField.FIELD_ECOMM_ID].Contains("NULL") && OfflinePricingManager.Instance.OfflineInfo.m_items.ContainsKey(stats[(int)DataField.FIELD_ECOMM_ID].Trim()))
            {
                OfflinePricingXMLParser.OfflineItemInfo itemInfo = OfflinePricingManager.Instance.OfflineInfo.m_items[stats[(int)DataField.FIELD_ECOMM_ID].Trim()];
                if (itemInfo.m_currencyType == OfflinePricingXMLParser.OfflineCurrencyType.Coin)
                {
                    coinCost = (int)Mathf.Max(isPremiumMin0 ? 1 : 0, itemInfo.m_priceValue);
                    previousCoinCost = itemInfo.m_previousPriceValue;
                }
                else
                {
                    diamondCost = (int)Mathf.Max(isPremiumMin0 ? 1 : 0, itemInfo.m_priceValue);
                    previousDiamondCost = itemInfo.m_previousPriceValue;
                }
                
                if (itemInfo.m_StartTime != null && itemInfo.m_EndTime != null && OfflinePricingXMLParser.m_ServerTime != null)
                {
                    DateTime startTime   = DateTime.Parse(itemInfo.m_StartTime);
                    DateTime endTime     = DateTime.Parse(itemInfo.m_EndTime);
                    DateTime serverTime  = DateTime.Parse(OfflinePricingXMLParser.m_ServerTime);

                    if (DateTime.Compare(startTime, serverTime) < 0 && DateTime.Compare(serverTime, endTime) < 0)
                    {
                        showItem = true;
                        m_DateTimeItemListIncoming.Add(item.e_commerce_ID);
                    }
                }
                else
                {
                    showItem = true;
                }
            }

            // Apply the promotions of the pricing file
            if (OfflinePricingManager.Instance.IsDataLoaded && OfflinePricingManager.Instance.OfflineInfo.m_promos != null)
            {
                Dictionary<string, OfflinePricingXMLParser.OfflinePromoInfo> promos = OfflinePricingManager.Instance.OfflineInfo.m_promos;
                foreach (KeyValuePair<string, OfflinePricingXMLParser.OfflinePromoInfo> promo in promos)
                {
                    if (promo.Value == null) continue;

                    // Each promotion is computed from the previous price, not from the already
                    // reduced cost, and Min keeps the lowest result, so promotions don't stack.
                    // Previous coin price 200 with rebates of 25 and 10 gives 150 and 180, which
                    // leaves 150.
                    int diamondCostBeforePromo = diamondCost;
                    OfflinePricingXMLParser.OfflinePromoInfo promoInfo = promo.Value;
                    foreach (string promoItem in promoInfo.m_items)
                    {
                        // The e-commerce id is lowercased before the substring test, so a
                        // promotion item string can only match if it is lower case, except the
                        // literal ALL, which matches every item. The break limits each promotion
                        // to one application.
                        if (stats[(int)DataField.FIELD_ECOMM_ID].ToLower().Contains(promoItem) || promoItem == "ALL")
                        {
                            coinCost = Mathf.Min(coinCost, (int)Mathf.Max(isPremiumMin0 ? 1f : 0f, previousCoinCost - previousCoinCost * (promoInfo.m_rebate / 100f)));
                            diamondCost = Mathf.Min(diamondCost, (int)Mathf.Max(isPremiumMin0 ? 1f : 0f, previousDiamondCost - previousDiamondCost * (promoInfo.m_rebate / 100f)));
                            // With a positive diamond cost, a 100 percent rebate still leaves a
                            // price of 1 because of the floor: previous 10 gives 0, raised to 1.
                            // isCompletePromo is set either way.
                            if (promoInfo.m_rebate == 100)
                            {
                                item.isCompletePromo = true;
                            }
                            break;
                        }
                    }

                    // Only a change in diamond cost publishes the description, so the last
                    // promotion that lowers the diamond cost is the one shown.
                    if (diamondCostBeforePromo != diamondCost)
                    {
                        GridOfClothes.currentPromoString = promoInfo.m_description;
                    }
                }
            }

            if (coinCost != -1) item.cost = coinCost;
            if (diamondCost != -1) item.diamonds = diamondCost;
            if (previousCoinCost != -1) item.previousCost = previousCoinCost;
            if (previousDiamondCost != -1) item.previousDiamondCost = previousDiamondCost;
            // The only place visibility is written, so rows under 21 fields keep whatever value
            // the item already had.
            item.m_IsItemNeedShowInShop = showItem;
        }
    }

    /// <summary>
    /// Lists shown items whose row marks them new. An IS_NEW field containing TRUE qualifies.
    /// Otherwise it must be 'min,max' with the level inside the inclusive range, so '3,7' covers
    /// levels 3 through 7. NULL, other formats and items without a row are skipped.
    /// </summary>
    public List<GridOfClothes.ItemEntry> GetWhatsNewList(int level)
    {
        var whatNewList = new List<GridOfClothes.ItemEntry>();

        foreach (Item item in Database.Instance.items)
        {
            string[] stats = null;
            if (!m_itemDatabase.TryGetValue(item.itemID, out stats)) continue;

            if (!item.m_IsItemNeedShowInShop)
            {
                continue;
            }

            if (!stats[(int)DataField.FIELD_IS_NEW].Contains("NULL"))
            {
                if (stats[(int)DataField.FIELD_IS_NEW].Contains("TRUE") && item.m_IsItemNeedShowInShop)
                {
                    GridOfClothes.ItemEntry entry = new GridOfClothes.ItemEntry();
                    entry.item = item;
                    whatNewList.Add(entry);
                }
                else
                {
                    string[] range = stats[(int)DataField.FIELD_IS_NEW].Split(',');
                    if (range.Length != 2) continue;

                    int minRange = 0;
                    int maxRange = 0;
                    if (!Int32.TryParse(range[0], out minRange) || !Int32.TryParse(range[1], out maxRange))
                        continue;

                    if (level >= minRange && level <= maxRange)
                    {
                        GridOfClothes.ItemEntry entry = new GridOfClothes.ItemEntry();
                        entry.item = item;
                        whatNewList.Add(entry);
                    }
                }
            }   
        }

        return whatNewList;
    }
    
    /// <summary>
    /// Lists items marked for the shop that report a diamond sale; this list does not check whether
    /// the item has a stats row.
    /// </summary>
    public List<GridOfClothes.ItemEntry> GetOnSaleItems()
    {
        var onSaleList = new List<GridOfClothes.ItemEntry>();

        foreach (Item item in Database.Instance.items)
        {
            if (!item.m_IsItemNeedShowInShop)
            {
                continue;
            }
            
            if (item.IsOnSale(UIItem.Price.Diamonds))
            {
                GridOfClothes.ItemEntry entry = new GridOfClothes.ItemEntry();
                entry.item = item;
                onSaleList.Add(entry);
            }
        }

        return onSaleList;
    }

    public bool DoWeHaveItemInDatabase(Item item)
    {
        return m_itemDatabase.ContainsKey(item.itemID);
    }

    public bool DoWeHaveItemInDatabase(int itemId)
    {
        return m_itemDatabase.ContainsKey(itemId);
    }

    /// <summary>
    /// Reads the saved file. Its first line lists all known time-limited ids and its second line
    /// the new ones, each as pipe-separated integers with a trailing '|'; the empty last piece is
    /// skipped. All three lists, incoming included, are cleared first, so a missing file leaves
    /// them empty. Int32.Parse throws on any non-numeric piece.
    /// </summary>
    public static void ReadDateTimeItemsFile()
    {
        // Same path that CheckIfNewDateTimeItemsLoaded writes; the two must stay identical.
        var path = Application.persistentDataPath + "/DataTimeItems.dti";
        
        m_DateTimeItemListAll.Clear();
        m_DateTimeItemListOfNewItems.Clear();
        m_DateTimeItemListIncoming.Clear();
        
        if (File.Exists(path))
        {
            var reader = File.ReadAllText(path);
            var lines = reader.Split('\n');
            var allItems = lines[0].Split('|');
            var newItems = lines[1].Split('|');

            foreach (var item in allItems)
            {
                if (item != String.Empty)
                {
                    m_DateTimeItemListAll.Add(Int32.Parse(item));
                }
            }

            foreach (var item in newItems)
            {
                if (item != String.Empty)
                {
                    m_DateTimeItemListOfNewItems.Add(Int32.Parse(item));
                }
            }
        }
    }

    /// <summary>
    /// Compares the incoming ids gathered by UpdateItemProperties with the saved set. They count as
    /// unchanged only when both lists have the same count and every incoming id is already saved.
    /// Otherwise the file is rewritten with the incoming ids on line one and the ids missing from
    /// the old set on line two. Saved {5, 9} and incoming {5, 9, 12} give '5|9|12|' and '12|'.
    /// </summary>
    public static void CheckIfNewDateTimeItemsLoaded()
    {
        // With no incoming ids nothing is written, even if the saved file lists ids.
        if (m_DateTimeItemListIncoming.Count != 0)
        {
            var path = Application.persistentDataPath + "/DataTimeItems.dti";
            var isNewItemsLoaded = false;

            if (m_DateTimeItemListAll.Count != 0)
            {
                if (m_DateTimeItemListIncoming.Count == m_DateTimeItemListAll.Count)
                {
                    foreach (var item in m_DateTimeItemListIncoming)
                    {
                        if (!m_DateTimeItemListAll.Contains(item))
                    {
                        isNewItemsLoaded = true;
                        break;
                    }
                }
                }
                else
                {
                    isNewItemsLoaded = true;
                }
            }
            else
            {
                isNewItemsLoaded = true;
            }

            if (isNewItemsLoaded)
            {
                var streamWriter = new StreamWriter(path);

                foreach (var item in m_DateTimeItemListIncoming)
                {
                    streamWriter.Write(item.ToString() + '|');
                }

                streamWriter.Write('\n');

                // The new-items list is rebuilt to match line two. m_DateTimeItemListAll is not
                // updated here; it changes only on the next ReadDateTimeItemsFile.
                m_DateTimeItemListOfNewItems.Clear();

                foreach (var item in m_DateTimeItemListIncoming)
                {
                    if (!m_DateTimeItemListAll.Contains(item))
                    {
                        streamWriter.Write(item.ToString() + '|');
                        m_DateTimeItemListOfNewItems.Add(item);
                    }
                }

                streamWriter.Flush();
                streamWriter.Close();

                if (Database.Instance)
                {
                    Database.Instance.UpdateDateTimeNewItems();
                }

                // Stored in the profile as the string form of true; the popup is skipped while the
                // Customization level is loaded.
                Profile.Instance.Set("ShopHasNewItems", true.ToString());

                if (LoadingScreen.currentLevel != "Customization")
                {
                    NewItemsInShopPopUp.ShowPopUp
                    (
                        LocalizationText.GetText("UPDATE_3_TIME_LIMITED_TITLE"),
                        LocalizationText.GetText("UPDATE_3_TIME_LIMITED_DESC")
                    );
                }
            }
        }
    }
}
