/*
 * Hands out boyfriend gifts: either a fixed reward picked by gift level from a seventeen-entry
 * table, or a weighted random roll whose odds row is chosen by the manliness score. GiveGift
 * applies the reward to player stats, consumables or the wardrobe. When a clothing item cannot be
 * granted it falls back to an alternate type, then shows the gift popup and records an analytics
 * event. The popup's okay click goes through ClickOkayDelegate to PostTimeline, which posts an
 * Open Graph present story and detaches the callback. Start must run first, since it registers the
 * instance and fills both tables.
 */
using UnityEngine;
using System.Collections.Generic;

public class BFGiftGiving : MonoBehaviour
{
	/// <summary>
	/// Ordinal order matters: values 0 to 15 line up with the weight columns of AddPrizeGroup, and
	/// values 6 to 15 are reached by adding 6 to an offset in GetClothingItemFromManliness, so
	/// inserting or reordering members shifts both.
	/// </summary>
	public enum GiftTypes
    {
        SmallEnergyDrink,
        SmallConfidenceDrink,
        NastyGossip,
        BadHairDay,
        FashionTip,       // Not currently being used!
        BoyfriendMotivation,
        ClothingGiftA,
        ClothingGiftB,
        ClothingGiftC,
        ClothingGiftD,
        ClothingGiftE,
        ClothingGiftF,
        ClothingGiftG,
        ClothingGiftH,
        ClothingGiftI,
        ClothingGiftJ,
        ClothingItem,
        MediumEnergyDrink,
        MediumConfidenceDrink,
        Coins,
        Diamonds
    }

    /// <summary>
    /// Each name is an exclusive upper bound, so Manliness50 covers scores below 50. The ordinal
    /// doubles as a row index into giftOdds and as the centre of the clothing window in
    /// GetClothingItemFromManliness.
    /// </summary>
    public enum ManlinessCategory
    {
        Manliness50,
        Manliness75,
        Manliness100,
        Manliness150,
        Manliness200,
        Manliness250,
        Manliness300,
        Manliness350,
        Manliness400,
        Manliness450,
        Manliness500,
        ManlinessOver500,
        Rest
    }

    /// <summary>
    /// Immutable gift entry: how much of a type to grant, plus the type granted instead if a
    /// clothing gift cannot be given.
    /// </summary>
    public class BFGift
    {
        private int mAmount;
        private GiftTypes mGiftType;
        private GiftTypes mAltGiftType;

        public BFGift(int sum, GiftTypes type, GiftTypes alternate) 
        {
            mAmount = sum;
            mGiftType = type;
            mAltGiftType = alternate;
        }

        public int amount 
        {
            get { return mAmount; }
        }
        public GiftTypes giftType 
        {
            get { return mGiftType; }
        }
        public GiftTypes alternateGiftType 
        {
            get { return mAltGiftType; }
        }
    }

    /// <summary>
    /// Forwards the popup's okay click to PostTimeline; GiveGift installs a new one for each popup
    /// it shows.
    /// </summary>
    protected class ClickOkayDelegate : GiftPopUpUI.GiftPopUpCallbacksDelegate
    {
        private BFGiftGiving m_GiftGiving;

        public ClickOkayDelegate(BFGiftGiving _GiftGiving)
        {
            m_GiftGiving = _GiftGiving;
        }
        
        public override void OnClickOkay()
        {
            m_GiftGiving.PostTimeline();
        }
    }

    /// <summary>
    /// Set by the first instance to start and cleared only when that same instance is destroyed;
    /// any later instance is not reachable here.
    /// </summary>
    private static BFGiftGiving mInstance = null;
    public static BFGiftGiving Instance
    {
        get { return mInstance; }
    }

    /// <summary>
    /// Scratch state filled by the switch in GiveGift or by GiveClothingGift and read when the
    /// popup is built, so it describes only the most recent gift.
    /// </summary>
    private GiftPopUpUI.IconType mGiftRewardIcon;
    private Item mClothingItem;

    /// <summary>
    /// One row per manliness category, appended in order by SetupManlinessGiftOdds; each row holds
    /// sixteen weights, one per GiftTypes value 0 to 15.
    /// </summary>
    private List<List<int>> giftOdds = new List<List<int>>();
    /// <summary>
    /// Indexed by gift level minus one in GiveGiftBasedOnLevel.
    /// </summary>
    private List<BFGift> bfGifts = new List<BFGift>();

    private string mGiftItemDescriptionText = string.Empty;

   /// <summary>
   /// Both tables are appended to rather than replaced, so they are built once per component.
   /// </summary>
   void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }

        SetUpGiftList();
        SetupManlinessGiftOdds();
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>
    /// Order defines the level mapping: level 1 is 50 coins and level 17 is a clothing item that
    /// falls back to a bad hair day. For clothing entries the alternate is what gets granted if the
    /// chosen garment is already owned or undefined.
    /// </summary>
    private void SetUpGiftList()
    {
        // Create new gift objects here

        BFGift newGift = new BFGift(50, GiftTypes.Coins, GiftTypes.Coins);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.SmallConfidenceDrink, GiftTypes.SmallConfidenceDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(100, GiftTypes.Coins, GiftTypes.Coins);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.SmallEnergyDrink, GiftTypes.SmallEnergyDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.ClothingItem, GiftTypes.MediumConfidenceDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(200, GiftTypes.Coins, GiftTypes.Coins);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.Diamonds, GiftTypes.Diamonds);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.MediumConfidenceDrink, GiftTypes.MediumConfidenceDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.MediumEnergyDrink, GiftTypes.MediumEnergyDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.BadHairDay, GiftTypes.BadHairDay);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.ClothingItem, GiftTypes.MediumConfidenceDrink);
        bfGifts.Add(newGift);

        newGift = new BFGift(500, GiftTypes.Coins, GiftTypes.Coins);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.NastyGossip, GiftTypes.NastyGossip);
        bfGifts.Add(newGift);

        newGift = new BFGift(2, GiftTypes.Diamonds, GiftTypes.Diamonds);
        bfGifts.Add(newGift);

        newGift = new BFGift(1000, GiftTypes.Coins, GiftTypes.Coins);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.BoyfriendMotivation, GiftTypes.BoyfriendMotivation);
        bfGifts.Add(newGift);

        newGift = new BFGift(1, GiftTypes.ClothingItem, GiftTypes.BadHairDay);
        bfGifts.Add(newGift);        
    }

    /// <summary>
    /// Rolls 0 to 99 and walks the odds row, adding weights until the roll falls below the running
    /// total; that column index is the GiftTypes value granted, with amount 1 and a medium
    /// confidence drink as clothing fallback. Categories past the last row reuse it, so scores of
    /// 250 and up share row 6. Example: row 0 with a roll of 65 passes totals 30 and 60 and stops
    /// at 70, giving NastyGossip. A zero weight never matches because the total does not grow.
    /// </summary>
    public void GiveRandomGift(int manlinessScore)
    {
        int random = Random.Range(0, 100);
        ManlinessCategory category = GetManlinessCategory(manlinessScore);
        int rollPosition = 0;
        int oddsIndex = Mathf.Min((int)category, giftOdds.Count - 1);
        
        for (int i = 0; i < giftOdds[oddsIndex].Count; i++)
        {
            rollPosition += giftOdds[oddsIndex][i];
            if (random < rollPosition && System.Enum.IsDefined(typeof(GiftTypes), i))
            {
                GiveGift((GiftTypes)i, 1, GiftTypes.MediumConfidenceDrink);
                break;
            }
        }
    }

    /// <summary>
    /// giftLevel is 1-based; a level outside 1 to 17 indexes past the table and throws. Example:
    /// level 5 is a clothing item with a medium confidence drink as fallback.
    /// </summary>
    public void GiveGiftBasedOnLevel(int giftLevel)
    {
        int amount = 0;
        GiftTypes type = GiftTypes.SmallConfidenceDrink;
        GiftTypes alt = GiftTypes.MediumConfidenceDrink;

        if (bfGifts != null)
        {
            amount = bfGifts[giftLevel - 1].amount;
            type = bfGifts[giftLevel - 1].giftType;
            alt = bfGifts[giftLevel - 1].alternateGiftType;
        }

        GiveGift(type, amount, alt);
    }

    /// <summary>
    /// Runs from the popup's okay button. The gift count sets the story size: up to 2 gifts is
    /// Small, 3 or 4 is Middle, more is Big, so a count of 3 posts Middle. The callback is detached
    /// once the story is posted.
    /// </summary>
    protected void PostTimeline()
    {
        //post timeline here
        if (BFManager.Instance.boyfriendInstance == null)
        {
            return;
        }
        string bfName = LocalizationText.GetText(BFManager.Instance.boyfriendInstance.GetComponent<NPCClick>().GetBFData().name, true);
        int num = BFManager.Instance.GetNumGiftsGiven();
        string bfType = (num <= 2) ? "Small" : (num <= 4) ? "Middle" : "Big";
        OpengraphManager.PostTimeline(OpengraphManager.Types.Present, new string[]{bfName, bfType});

        if ((GiftPopUpUI.Instance != null) && (GiftPopUpUI.Instance.CallbacksDelegate != null))
        {
            GiftPopUpUI.Instance.CallbacksDelegate = null;
        }
    }

    /// <summary>
    /// Returns with nothing granted if the boyfriend manager, player stats or consumable database
    /// is missing. A clothing type that cannot be granted recurses with the alternate and returns,
    /// so only the innermost call shows the popup; because the alternate is passed as its own
    /// alternate, it is expected to be a non-clothing type.
    /// </summary>
    private void GiveGift(GiftTypes giftType, int amount, GiftTypes alternate)
    {
        // -1 means no tutorial reward event applies; these values steer which analytics branch
        // runs at the end.
        int tutorialRewardEventType = -1;
        int tutorialRewardEventAmount = -1;

        BFManager boyfriendManager = BFManager.Instance;
        if (boyfriendManager == null)
        {
            return;
        }

        PlayerStats player = PlayerStats.Instance;
        ConsumableDatabase consumables = ConsumableDatabase.Instance;
        if(player == null || consumables == null)
        { // Shouldn't typically happen, but this can fail when quitting the app
            return;
        }

        // Cleared first so a garment from an earlier gift is not reported for this one; only a
        // successful GiveClothingGift sets it again.
        mClothingItem = null;
        switch (giftType)
        {
            case GiftTypes.Coins:
                mGiftRewardIcon = (GiftPopUpUI.IconType.Coin);
                // The popup text and the analytics both use the value AddCoins returns, not the
                // requested amount.
                tutorialRewardEventAmount = player.AddCoins(amount);
                mGiftItemDescriptionText = tutorialRewardEventAmount.ToString() + " " + LocalizationText.GetText("PREMIUMSTORE_ITEM_COINS");
                break;
            case GiftTypes.Diamonds:
                mGiftRewardIcon = (GiftPopUpUI.IconType.Diamond);
                mGiftItemDescriptionText = amount.ToString() + " " + LocalizationText.GetText("PREMIUMSTORE_ITEM_DIAMONDS");
                player.AddDiamonds(amount);
                break;
            case GiftTypes.SmallEnergyDrink:
                tutorialRewardEventType = 0;
                mGiftRewardIcon = (GiftPopUpUI.IconType.EnergyDrinkSmall);
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_ENERGYDRINK_SMALL");
                consumables.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, amount);
                break;
            case GiftTypes.MediumEnergyDrink:
                tutorialRewardEventType = 1;
                mGiftRewardIcon = (GiftPopUpUI.IconType.EnergyDrinkMedium);
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_ENERGYDRINK_MEDIUM");
                consumables.AddConsumable(ConsumableDatabase.ConsumableID.MediumEnergy, amount);
                break;
            case GiftTypes.SmallConfidenceDrink:
                tutorialRewardEventType = 3;
                mGiftRewardIcon = GiftPopUpUI.IconType.ConfidenceDrinkSmall;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_CONFIDENCEDRINK_SMALL");
                consumables.AddConsumable(ConsumableDatabase.ConsumableID.SmallConfidence, amount);
                break;
            case GiftTypes.MediumConfidenceDrink:
                tutorialRewardEventType = 4;
                mGiftRewardIcon = GiftPopUpUI.IconType.ConfidenceDrinkMedium;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_CONFIDENCEDRINK_MEDIUM");
                consumables.AddConsumable(ConsumableDatabase.ConsumableID.MediumConfidence, amount);
                break;
            case GiftTypes.NastyGossip:
                tutorialRewardEventType = 10;
                mGiftRewardIcon = GiftPopUpUI.IconType.NastyGossip;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_NASTYGOSSIP");
                player.AddNastyGossip(amount);
                break;
            case GiftTypes.BadHairDay:
                tutorialRewardEventType = 9;
                mGiftRewardIcon = GiftPopUpUI.IconType.BadHairDay;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_BADHAIRDAY");
                player.AddBadHairDay(amount);
                break;
            // Handled exactly like BadHairDay.
            case GiftTypes.FashionTip:
                tutorialRewardEventType = 9;
                mGiftRewardIcon = GiftPopUpUI.IconType.BadHairDay;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_BADHAIRDAY");
                player.AddBadHairDay(amount);
                break;
            case GiftTypes.BoyfriendMotivation:
                tutorialRewardEventType = 11;
                mGiftRewardIcon = GiftPopUpUI.IconType.BoyfriendMotivation;
                mGiftItemDescriptionText = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_BOYFRIENDMOTIVATION");
                player.AddMotivation(amount);
                break;
            case GiftTypes.ClothingItem:
            {
                if (BFManager.Instance)
                {
                    // Resolves to one of ClothingGiftA to ClothingGiftI near the boyfriend's
                    // manliness and re-enters with amount 1; the early return leaves the popup to
                    // that inner call.
                    GiveGift(GetClothingItemFromManliness(BFManager.Instance.GetManliness()), 1, alternate);
                    return;
                }
                break;
            }
            case GiftTypes.ClothingGiftA:
                // On failure the alternate is granted with the same amount in a nested call, and
                // this call returns so the popup is not shown twice.
                if (!GiveClothingGift(boyfriendManager.clothingGiftA)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftB:
                if (!GiveClothingGift(boyfriendManager.clothingGiftB)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftC:
                if (!GiveClothingGift(boyfriendManager.clothingGiftC)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftD:
                if (!GiveClothingGift(boyfriendManager.clothingGiftD)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftE:
                if (!GiveClothingGift(boyfriendManager.clothingGiftE)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftF:
                if (!GiveClothingGift(boyfriendManager.clothingGiftF)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftG:
                if (!GiveClothingGift(boyfriendManager.clothingGiftG)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftH:
                if (!GiveClothingGift(boyfriendManager.clothingGiftH)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftI:
                if (!GiveClothingGift(boyfriendManager.clothingGiftI)) { GiveGift(alternate, amount, alternate); return; }
                break;
            case GiftTypes.ClothingGiftJ:
                if (!GiveClothingGift(boyfriendManager.clothingGiftJ)) { GiveGift(alternate, amount, alternate); return; }
                break;
        }

        // On clothing rewards, retrieve the correct item
        int tutorialRewardEventItem = -1;
        if (mClothingItem != null)
        {
            tutorialRewardEventItem = mClothingItem.itemID;
        }
        
        if (GiftPopUpUI.Instance)
        {
            // Installed before DisplayGift so the okay click on this popup reaches PostTimeline.
            GiftPopUpUI.Instance.CallbacksDelegate = new ClickOkayDelegate(this);
            string name = string.Format(LocalizationText.GetText("GIFT_FROMBOYFRIEND"), boyfriendManager.GetName());
            GiftPopUpUI.Instance.DisplayGift(LocalizationText.GetText("GIFT_TITLE"), name, mGiftRewardIcon, tutorialRewardEventItem, mGiftItemDescriptionText);
            // At most one analytics event is sent, checked in this order: a granted garment, then
            // coins or diamonds with their amounts, then any other type carrying a reward event
            // code.
            if (tutorialRewardEventItem != -1)
            {
                Database database = Database.Instance;
                if (database)
                {
                    Item clothingItem = database.GetItem(tutorialRewardEventItem);
                    int index = BFManager.Instance.GetNumGiftsGiven();
                    FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", new object[] { 4, clothingItem.bi_tracking_ID, 12, index, 0, 0, 0});
                }
            }
            else if (giftType == GiftTypes.Coins || giftType == GiftTypes.Diamonds)
            {
                int index = BFManager.Instance.GetNumGiftsGiven();
                FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", new object[] { 4, 0, 12, index, ((giftType == GiftTypes.Diamonds) ? amount : 0), ((giftType == GiftTypes.Coins) ? tutorialRewardEventAmount : 0), 0});
            }
            else if (tutorialRewardEventType != -1)
            {
                int index = BFManager.Instance.GetNumGiftsGiven();
                FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", new object[] { 4, 0, tutorialRewardEventType, index, 0, 0, 0});
            }
        }
    }

    /// <summary>
    /// Returns false and grants nothing when the id is 0, the player already owns the item, or the
    /// database has no such item; on success it unlocks the item and points the popup state at it.
    /// </summary>
    private bool GiveClothingGift(int itemID)
    {
        if (itemID == 0)
        {
            Debug.LogWarning("clothing id not defined");
            return false;
        }

        PlayerClothes player = PlayerClothes.Instance;
        Database db = Database.Instance;
        if (player != null && db != null)
        {
            if (player.HasUnlocked(itemID))
            {
                return false;
            }
            mClothingItem = db.GetItem(itemID);
            if (mClothingItem == null)
            {
                return false;
            }
            // No icon: the popup gets the item id instead, taken from mClothingItem in GiveGift.
            mGiftRewardIcon = GiftPopUpUI.IconType.None;
            mGiftItemDescriptionText = mClothingItem.name;
            player.Unlock(itemID);
        }
        return true;
    }

    /// <summary>
    /// Picks a random offset from three categories below to three above the current one, clamped to
    /// 0 and 9, then adds 6 to land on a clothing gift type. The upper bound is exclusive, so
    /// results run from ClothingGiftA to ClothingGiftI. Example: manliness 120 is category 3,
    /// window 0 to 6, offsets 0 to 5, giving ClothingGiftA to ClothingGiftF; manliness 600 is
    /// category 11, window 8 to 9, always ClothingGiftI.
    /// </summary>
    private GiftTypes GetClothingItemFromManliness(int manliness)
    {
        int choicesOfLowerOrEqualManliness = 6;
        int choicesOfHigherManliness = 9;
        int manlinessCategory = (int) GetManlinessCategory(manliness);
        int min = manlinessCategory - 3; // 3 classes down
        if (min < 0)
        {
            min = 0; // clamp to 0
        }
        int max = manlinessCategory + 3; // 3 classes up
        if (max > choicesOfHigherManliness)
        {
            max = choicesOfHigherManliness; // clamp to 9
        }
        int randOfChoices = Random.Range(min, max);
        randOfChoices += choicesOfLowerOrEqualManliness; // add current choices

        return (GiftTypes) randOfChoices;
    }

    // The following values are subject to change based on game design tuning
    private void SetupManlinessGiftOdds()
    {
        // Rows run from Manliness50 upward, shifting weight from drinks and poses toward later
        // clothing gifts. Each row sums to 100 so every roll in GiveRandomGift lands on a gift; a
        // row summing to less would let high rolls grant nothing.
        AddPrizeGroup(30, 30, 10, 10, 0, 0, 10, 10, 0, 0, 0, 0, 0, 0, 0, 0);
        AddPrizeGroup(18, 18, 6, 6, 0, 6, 19, 15, 8, 4, 0, 0, 0, 0, 0, 0);
        AddPrizeGroup(5, 5, 0, 0, 0, 6, 24, 20, 16, 12, 8, 4, 0, 0, 0, 0);
        AddPrizeGroup(0, 0, 0, 0, 0, 6, 29, 20, 10, 10, 10, 10, 5, 0, 0, 0);
        AddPrizeGroup(0, 0, 0, 0, 0, 6, 24, 20, 10, 10, 10, 10, 5, 5, 0, 0);
        AddPrizeGroup(0, 0, 0, 0, 0, 6, 19, 20, 10, 10, 10, 10, 5, 5, 5, 0);
        AddPrizeGroup(0, 0, 0, 0, 0, 6, 14, 20, 10, 10, 10, 10, 5, 5, 5, 5);
    }

    /// <summary>
    /// Parameter order must match GiftTypes 0 to 15, since GiveRandomGift casts the column index
    /// straight to GiftTypes.
    /// </summary>
    private void AddPrizeGroup(int smallEnergyDrink, int smallConfidenceDrink,
        int nastyGossip, int badHairDay, int fashionTip, int boyfriendMotivation,
        int clothingGiftA, int clothingGiftB, int clothingGiftC, int clothingGiftD,
        int clothingGiftE, int clothingGiftF, int clothingGiftG, int clothingGiftH,
        int clothingGiftI, int clothingGiftJ)
    {
        List<int> prizeGroup = new List<int>();

        prizeGroup.Add(smallEnergyDrink);
        prizeGroup.Add(smallConfidenceDrink);
        prizeGroup.Add(nastyGossip);
        prizeGroup.Add(badHairDay);
        prizeGroup.Add(fashionTip);
        prizeGroup.Add(boyfriendMotivation);
        prizeGroup.Add(clothingGiftA);
        prizeGroup.Add(clothingGiftB);
        prizeGroup.Add(clothingGiftC);
        prizeGroup.Add(clothingGiftD);
        prizeGroup.Add(clothingGiftE);
        prizeGroup.Add(clothingGiftF);
        prizeGroup.Add(clothingGiftG);
        prizeGroup.Add(clothingGiftH);
        prizeGroup.Add(clothingGiftI);
        prizeGroup.Add(clothingGiftJ);

        giftOdds.Add(prizeGroup);
    }

    /// <summary>
    /// Example: 49 gives Manliness50, 50 gives Manliness75, and 500 or more gives ManlinessOver500.
    /// </summary>
    public ManlinessCategory GetManlinessCategory(int manliness)
    {
        if (manliness < 50)
            return ManlinessCategory.Manliness50;
        else if (manliness < 75)
            return ManlinessCategory.Manliness75;
        else if (manliness < 100)
            return ManlinessCategory.Manliness100;
        else if (manliness < 150)
            return ManlinessCategory.Manliness150;
        else if (manliness < 200)
            return ManlinessCategory.Manliness200;
        else if (manliness < 250)
            return ManlinessCategory.Manliness250;
        else if (manliness < 300)
            return ManlinessCategory.Manliness300;
        else if (manliness < 350)
            return ManlinessCategory.Manliness350;
        else if (manliness < 400)
            return ManlinessCategory.Manliness400;
        else if (manliness < 450)
            return ManlinessCategory.Manliness450;
        else if (manliness < 500)
            return ManlinessCategory.Manliness500;
        else if (manliness >= 500)
            return ManlinessCategory.ManlinessOver500;

        return ManlinessCategory.Rest;
    }
}
