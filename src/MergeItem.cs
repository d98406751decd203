/*
 * Shows one merge offer that pairs a gem with a base, and turns a chosen pair from the shared
 * static stock into a style buff on the player's clothing. The owner gives each item its pair
 * through SetMergeData before Start runs. Start then picks texture rects and boost labels and
 * calls UpdateMergeInfo to show counts and lock states. A merge click opens a confirmation popup
 * while a buff is active, or goes straight to DoMerge otherwise. DoMerge spends one gem and one
 * base, writes buff values onto Clothing, and leaves buffGemType and buffValue in static fields
 * for MergeListingsController to display.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Merging/MergeItem")]
public class MergeItem: MonoBehaviour
{
    /// <summary>
    /// Values double as indexes into numberOfGems, so they must stay 0 to 5 with no gaps to match
    /// that array's length of 6.
    /// </summary>
    public enum TypesOfGems
    {
        Orange = 0,
        Green = 1,
        Red = 2,
        Purple = 3,
        Teal= 4,
        Blue = 5,
    }

    /// <summary>
    /// Values double as indexes into numberOfBases, so they must stay 0 to 4 with no gaps to match
    /// that array's length of 5.
    /// </summary>
    public enum TypesOfBases
    {
        RingStat5 = 0,
        RingStat10 = 1,
        RingStat15 = 2,
        RingStat20 = 3,
        RingStat40 = 4,
    }

    /// <summary>
    /// Pair passed in through SetMergeData: one gem kind and one base kind per listing.
    /// </summary>
    public class MergeData
    {
        public TypesOfGems gemType;
        public TypesOfBases baseType;
    }

    public GameObject overlay;

    public SpriteText txtNumberOfGems;
    public SpriteText txtNumberOfBases;
    public SpriteText txtStyleBoost1;
    public SpriteText txtStyleBoost2;
    public UISprite iconGem;
    public UISprite iconBase;
    public UISprite iconMergedBase;
    public UISprite iconMergedGem;
    public UISprite iconStyle1;
    public UISprite iconStyle2;
    public GameObject lockedRoot;
    public GameObject unlockedRoot;
    public UIRageColor backgroundRageColorLocked;
    public UIRageColor backgroundRageColorUnlocked;

    public string positiveString;
    public string negativeString;

    public GameObject lockedGem;
    public GameObject lockedBase;
    public GameObject lockedMerge;
    /// <summary>
    /// Null until SetMergeData runs, and Start, DoMerge and UpdateMergeInfo all dereference it.
    /// </summary>
    private MergeData mItemData;
    /// <summary>
    /// Stock counts shared by every MergeItem and indexed by (int)TypesOfGems; DoMerge decrements
    /// them and UpdateMergeInfo displays them.
    /// </summary>
    public static int[] numberOfGems = new int[6]; 
    /// <summary>
    /// Stock counts shared by every MergeItem and indexed by (int)TypesOfBases, with the same use
    /// as numberOfGems.
    /// </summary>
    public static int[] numberOfBases = new int[5];
    /// <summary>
    /// Copied into Clothing.buffedBattlesLeft on each successful merge; it is 3 unless changed
    /// elsewhere.
    /// </summary>
    public static int numberOfBattles = 3;
    /// <summary>
    /// The item whose overlay ShowOverlay last turned on; HideOverlay on any item sets it back to
    /// null.
    /// </summary>
    private static MergeItem selected = null;
    /// <summary>
    /// Static and never reset here, so after the first valid base it stays non-zero; DoMerge only
    /// merges when it has just set it from a base in stock.
    /// </summary>
    public static int buffValue;
    /// <summary>
    /// Gem of the latest successful merge; MergeListingsController.RefreshStats switches on it to
    /// choose which style slots to draw.
    /// </summary>
    public static TypesOfGems buffGemType;
    private Clothing clothes;
    /// <summary>
    /// Set in Start only for Purple, Teal and Blue, the gems that buff two styles; it gates
    /// txtStyleBoost2 and iconStyle2.
    /// </summary>
    private bool boostsTwoStyles = false;
    /// <summary>
    /// Needs mItemData set beforehand. The rects passed to SetMergeIcons are regions of each
    /// sprite's texture. The iconGem rects repeat the ones GetRectForGem returns, and the
    /// iconStyle1 rects repeat those in MergeListingsController.RefreshStats, so a change to one
    /// set must be made in the others.
    /// </summary>
    private void Start()
    {
        HideOverlay();
        switch (mItemData.gemType)
        {
            case TypesOfGems.Orange:
                SetMergeIcons(iconGem, 336, 2, 66, 66);
                SetMergeIcons(iconStyle1, 2, 2, 65, 67);
                SetMergeIcons(iconMergedGem, 337, 165, 18, 18);
                break;
            case TypesOfGems.Green:                
                SetMergeIcons(iconGem, 337, 98, 62, 66);
                SetMergeIcons(iconStyle1, 158, 203, 43, 51);
                SetMergeIcons(iconMergedGem, 337, 184, 18, 18);
                break;
            case TypesOfGems.Red:
                SetMergeIcons(iconGem, 270, 69, 66, 66);
                SetMergeIcons(iconStyle1, 2, 204, 62, 50);
                SetMergeIcons(iconMergedGem, 375, 69, 18, 18);
                break;
            case TypesOfGems.Purple:
                SetMergeIcons(iconGem, 203, 69, 66, 66);
                SetMergeIcons(iconStyle1, 158, 203, 43, 51);
                SetMergeIcons(iconStyle2, 2, 204, 62, 50);
                SetMergeIcons(iconMergedGem, 356, 69, 18, 18);
                boostsTwoStyles = true;
                break;
            case TypesOfGems.Teal:
                SetMergeIcons(iconGem, 69, 136, 66, 66);
                SetMergeIcons(iconStyle1, 2, 2, 65, 67);
                SetMergeIcons(iconStyle2, 158, 203, 43, 51);
                SetMergeIcons(iconMergedGem, 337, 69, 18, 18);
                boostsTwoStyles = true;
                break;
            case TypesOfGems.Blue:
                SetMergeIcons(iconGem, 2, 70, 66, 66);
                SetMergeIcons(iconStyle1, 2, 2, 65, 67);
                SetMergeIcons(iconStyle2, 2, 204, 62, 50);
                SetMergeIcons(iconMergedGem, 356, 165, 18, 18);
                boostsTwoStyles = true;
                break;
        }

        // Base kind sets both base icons and the boost number shown; that number equals
        // GetPowerForBase and the buffValue DoMerge applies. For example, RingStat15 shows 15.
        switch (mItemData.baseType)
        {
            case TypesOfBases.RingStat5:
                SetMergeIcons(iconBase, 65, 204, 92, 47);
                SetMergeIcons(iconMergedBase, 65, 204, 92, 47);
                txtStyleBoost1.Text = "5";
                if (boostsTwoStyles)
                    txtStyleBoost2.Text = "5";
                break;
            case TypesOfBases.RingStat10:
                SetMergeIcons(iconBase, 202, 203, 92, 47);
                SetMergeIcons(iconMergedBase, 202, 203, 92, 47);
                txtStyleBoost1.Text = "10";
                if (boostsTwoStyles)
                    txtStyleBoost2.Text = "10";
                break;
            case TypesOfBases.RingStat15:
                SetMergeIcons(iconBase, 403, 2, 92, 47);
                SetMergeIcons(iconMergedBase, 403, 2, 92, 47);
                txtStyleBoost1.Text = "15";
                if (boostsTwoStyles)
                    txtStyleBoost2.Text = "15";
                break;
            case TypesOfBases.RingStat20:
                SetMergeIcons(iconBase, 295, 203, 92, 47);
                SetMergeIcons(iconMergedBase, 295, 203, 92, 47);
                txtStyleBoost1.Text = "20";
                if (boostsTwoStyles)
                    txtStyleBoost2.Text = "20";
                break;
            case TypesOfBases.RingStat40:
                SetMergeIcons(iconBase, 403, 50, 92, 47);
                SetMergeIcons(iconMergedBase, 403, 50, 92, 47);
                txtStyleBoost1.Text = "40";
                if (boostsTwoStyles)
                    txtStyleBoost2.Text = "40";
                break;
        }

        // The second style icon is hidden for single-style gems, and in that case txtStyleBoost2
        // keeps whatever text it already had.
        iconStyle2.enabled = boostsTwoStyles;

        // Cached here and used later by DoMerge, so a merge writes to the clothing instance
        // fetched at Start.
        clothes = PlayerClothes.Instance.clothing;

        UpdateMergeInfo();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Casts the enum straight to an array index, so a value outside 0 to 5 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int GetNumberOfGems(TypesOfGems gem)
    {
        return numberOfGems[(int)gem];
    }

    public static int GetNumberOfBases(TypesOfBases bas)
    {
        return numberOfBases[(int)bas];
    }

    /// <summary>
    /// The localization keys are numbered in a different order from the enum; for example, Red is
    /// enum value 2 but uses GEM1. An undefined value returns an empty string.
    /// </summary>
    public static string GetNameForGem(TypesOfGems gId)
    {
        switch (gId)
        {
            case TypesOfGems.Red:
            return LocalizationText.GetText("EVO_UPDATE1_GEM1");
            case TypesOfGems.Blue:
            return LocalizationText.GetText("EVO_UPDATE1_GEM2");
            case TypesOfGems.Green:
            return LocalizationText.GetText("EVO_UPDATE1_GEM3");
            case TypesOfGems.Teal:
            return LocalizationText.GetText("EVO_UPDATE1_GEM4");
            case TypesOfGems.Purple:
            return LocalizationText.GetText("EVO_UPDATE1_GEM5");
            case TypesOfGems.Orange:
            return LocalizationText.GetText("EVO_UPDATE1_GEM6");
            default:
            return string.Empty;
        }
    }

    public static string GetNameForBase(TypesOfBases bId)
    {
        switch (bId)
        {
            case TypesOfBases.RingStat5:
            return LocalizationText.GetText("EVO_UPDATE1_RING1");
            case TypesOfBases.RingStat10:
            return LocalizationText.GetText("EVO_UPDATE1_RING2");
            case TypesOfBases.RingStat15:
            return LocalizationText.GetText("EVO_UPDATE1_RING3");
            case TypesOfBases.RingStat20:
            return LocalizationText.GetText("EVO_UPDATE1_RING4");
            case TypesOfBases.RingStat40:
            return LocalizationText.GetText("EVO_UPDATE1_RING5");
            default:
            return string.Empty;
        }
    }

    /// <summary>
    /// These rects match the ones Start sets on iconBase and iconMergedBase. An undefined value
    /// yields a zero-size rect.
    /// </summary>
    public static Rect GetRectForBase(TypesOfBases bId)
    {
        switch (bId)
        {

            case TypesOfBases.RingStat5:
            return new Rect(65, 204, 92, 47);
            case TypesOfBases.RingStat10:
            return new Rect(202, 203, 92, 47);
            case TypesOfBases.RingStat15:
            return new Rect(403, 2, 92, 47);
            case TypesOfBases.RingStat20:
            return new Rect(295, 203, 92, 47);
            case TypesOfBases.RingStat40:
            return new Rect(403, 50, 92, 47);
            default:
            return new Rect(0, 0, 0, 0);
        }
    }

    public static Rect GetRectForGem(TypesOfGems bId)
    {
        switch (bId)
        {
            case TypesOfGems.Red:
            return new Rect(270, 69, 66, 66);
            case TypesOfGems.Blue:
            return new Rect(2, 70, 66, 66);
            case TypesOfGems.Green:
            return new Rect(337, 98, 62, 66);
            case TypesOfGems.Teal:
            return new Rect(69, 136, 66, 66);
            case TypesOfGems.Purple:
            return new Rect(203, 69, 66, 66);
            case TypesOfGems.Orange:
            return new Rect(336, 2, 66, 66);
            default:
            return new Rect(0, 0, 0, 0);
        }
    }
    /// <summary>
    /// Returns the first style each gem buffs, the same style whose field DoMerge sets. For
    /// example, Teal gives Casual here and Nightlife from GetSecondStyleForGem.
    /// </summary>
    public static Clothing.StyleType GetFirstStyleForGem(TypesOfGems gId)
    {
        switch (gId)
        {
            case TypesOfGems.Red:
            return Clothing.StyleType.Formal;
            case TypesOfGems.Blue:
            return Clothing.StyleType.Casual;
            case TypesOfGems.Green:
            return Clothing.StyleType.Nightlife;
            case TypesOfGems.Teal:
            return Clothing.StyleType.Casual;
            case TypesOfGems.Purple:
            return Clothing.StyleType.Nightlife;
            case TypesOfGems.Orange:
            return Clothing.StyleType.Casual;
            default:
            return Clothing.StyleType.None;
        }
    }

    /// <summary>
    /// Only the three two-style gems return a style here; every other value returns None.
    /// </summary>
    public static Clothing.StyleType GetSecondStyleForGem(TypesOfGems gId)
    {
        switch (gId)
        {
            case TypesOfGems.Blue:
            return Clothing.StyleType.Formal;
            case TypesOfGems.Teal:
            return Clothing.StyleType.Nightlife;
            case TypesOfGems.Purple:
            return Clothing.StyleType.Formal;
            default:
            return Clothing.StyleType.None;
        }
    }

    /// <summary>
    /// Returns the same numbers DoMerge stores in buffValue for each base, and 0 for an undefined
    /// value.
    /// </summary>
    public static int GetPowerForBase(TypesOfBases bId)
    {
        switch (bId)
        {

            case TypesOfBases.RingStat5:
            return 5;
            case TypesOfBases.RingStat10:
            return 10;
            case TypesOfBases.RingStat15:
            return 15;
            case TypesOfBases.RingStat20:
            return 20;
            case TypesOfBases.RingStat40:
            return 40;
            default:
            return 0;
        }
    }

    /// <summary>
    /// Must be called before Start, because Start reads the data at once.
    /// </summary>
    public void SetMergeData(MergeData data)
    {
        mItemData = data;
    }

    /// <summary>
    /// Writes the four fields of the sprite's textureRect one by one: x and y give the corner in
    /// the texture, and w and h give the size.
    /// </summary>
    private void SetMergeIcons(UISprite sprite, int x, int y, int w, int h)
    {
        sprite.textureRect.x = x;
        sprite.textureRect.y = y;
        sprite.textureRect.width = w;
        sprite.textureRect.height = h;


    }

    /// <summary>
    /// While a buff is active, a merge would overwrite it, so ShowWarning opens a two-button popup
    /// naming ConfirmBuffOverride, which then runs DoMerge; with no active buff the merge happens
    /// at once.
    /// </summary>
    private void OnClickDoMerge()
    {
        if (Clothing.isBuffActive)
        {
            ShowWarning();
            return;
        }

        DoMerge();
    }

    /// <summary>
    /// Spends one base and one gem of this item's kinds, but only when both counts are above zero.
    /// The base kind sets buffValue and the tracking offset; the gem kind picks which Clothing buff
    /// fields receive that value and which sparkles play. The counts drop before UpdateRecipes and
    /// RefreshStats run, so both read the new stock.
    /// </summary>
    private void DoMerge()
    {
        Debug.Log("Number of " + mItemData.gemType + " gems before Merge: " + numberOfGems[(int)mItemData.gemType]);
        Debug.Log("Number of " + mItemData.baseType + " bases before Merge: " + numberOfBases[(int)mItemData.baseType]);
        // Tracking code is the base offset plus the gem index: base offsets are 0, 6, 12, 18 and
        // 24. For example, RingStat15 with Purple gives 12 + 3 = 15. It stays -1 if no base is
        // left, and then no merge is made.
        int buffStyle = -1;

        //Set a Buff value and base stat depending on base type used
        if (numberOfBases[(int)mItemData.baseType] > 0)
        {
            switch (mItemData.baseType)
            {

                case TypesOfBases.RingStat5:
                    buffStyle = 0;
                    buffValue = 5;
                    Debug.Log(buffValue);
                    break;
                case TypesOfBases.RingStat10:
                    buffStyle = 6;
                    buffValue = 10;
                    break;
                case TypesOfBases.RingStat15:
                    buffStyle = 12;
                    buffValue = 15;
                    break;
                case TypesOfBases.RingStat20:
                    buffStyle = 18;
                    buffValue = 20;
                    break;
                case TypesOfBases.RingStat40:
                    buffStyle = 24;
                    buffValue = 40;
                    break;
            }
        }
        else
        {
            Debug.LogError("Not enough bases!");
        }

        //Check if we have gems and a valid buff before Merging
        if (numberOfGems[(int)mItemData.gemType] > 0 && buffStyle != -1)
        {
            clothes.ResetBuffs();
            // Example: Blue with RingStat10 starts from buffStyle 6, adds 5 to give 11, and sets
            // both buffCasual and buffFormal to 10.
            switch (mItemData.gemType)
            {
                case TypesOfGems.Orange:
                    buffStyle += 0;
                    clothes.buffCasual = buffValue;
                    MergeListingsController.Instance.casualSparkleGold.Play();
                    MergeListingsController.Instance.casualSparklePink.Play();
                    break;
                case TypesOfGems.Green:
                    buffStyle += 1;
                    clothes.buffNightlife = buffValue;
                    MergeListingsController.Instance.nightlifeSparkleGold.Play();
                    MergeListingsController.Instance.nightlifeSparklePink.Play();
                    break;
                case TypesOfGems.Red:
                    buffStyle += 2;
                    clothes.buffFormal = buffValue;
                    MergeListingsController.Instance.formalSparkleGold.Play();
                    MergeListingsController.Instance.formalSparklePink.Play();
                    break;
                case TypesOfGems.Purple:
                    buffStyle += 3;
                    clothes.buffNightlife = buffValue;
                    clothes.buffFormal = buffValue;
                    MergeListingsController.Instance.nightlifeSparkleGold.Play();
                    MergeListingsController.Instance.nightlifeSparklePink.Play();
                    MergeListingsController.Instance.formalSparkleGold.Play();
                    MergeListingsController.Instance.formalSparklePink.Play();
                    break;
                case TypesOfGems.Teal:
                    buffStyle += 4;
                    clothes.buffCasual = buffValue;
                    clothes.buffNightlife = buffValue;
                    MergeListingsController.Instance.casualSparkleGold.Play();
                    MergeListingsController.Instance.casualSparklePink.Play();
                    MergeListingsController.Instance.nightlifeSparkleGold.Play();
                    MergeListingsController.Instance.nightlifeSparklePink.Play();
                    break;
                case TypesOfGems.Blue:
                    buffStyle += 5;
                    clothes.buffCasual = buffValue;
                    clothes.buffFormal = buffValue;
                    MergeListingsController.Instance.casualSparkleGold.Play();
                    MergeListingsController.Instance.casualSparklePink.Play();
                    MergeListingsController.Instance.formalSparkleGold.Play();
                    MergeListingsController.Instance.formalSparklePink.Play();
                    break;
            }
            // Kept in a static field so the listings controller can redraw this buff's slots later
            // without any MergeItem reference.
            buffGemType = mItemData.gemType;

            PlaySound(positiveString);

            //Remove item and merged items from inventory
            numberOfBases[(int)mItemData.baseType]--;
            // Each count drops by exactly one, and only after the buff has been written.
            numberOfGems[(int)mItemData.gemType]--;

            // Runs after the decrements, so the grid reads the reduced stock.
            GridOfRecipes grid = GridOfRecipes.Instance;
            grid.UpdateRecipes();

            //Show number of items after merge
            Debug.Log("Number of " + mItemData.gemType + " gems after Merge: " + numberOfGems[(int)mItemData.gemType]);
            Debug.Log("Number of " + mItemData.baseType + " bases after Merge: " + numberOfBases[(int)mItemData.baseType]);

            //Enable buffing state and (if it applies) start the tutorial
            Clothing.isBuffActive = true;
            // Every merge restarts this counter at numberOfBattles.
            Clothing.buffedBattlesLeft = numberOfBattles;
            Debug.Log("Buffing Successful!");
            // Sends the combined tracking code, which ranges from 0 (RingStat5 with Orange) to 29
            // (RingStat40 with Blue).
            FashionistaEventTracker.Instance.RegisterEvent("Select Boost (Merged Item)", new object[] { buffStyle });
            HideOverlay();
            MergeListingsController.Instance.RefreshStats();
            //Tutorial if it applies
            if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.MergingItems)
            {
                TutorialManager.Instance.MergeTutorialBuffGiven = true;
                TutorialManager.Instance.ExecuteNextTutorialStage();
            }
        }
        else
        {
            Debug.LogError("Not enough gems!");
        }


    }

    /// <summary>
    /// Starts from the unlocked state, and then each empty count can lock the item. A missing gem
    /// or a missing base turns on its own lock marker plus lockedMerge, hides unlockedRoot and dims
    /// the merged icons to half alpha. For example, 2 gems and 0 bases show X2 and X0, leave
    /// lockedGem off, and turn on lockedBase and lockedMerge.
    /// </summary>
    public void UpdateMergeInfo()
    {
        txtNumberOfGems.Text = "X" + numberOfGems[(int)mItemData.gemType].ToString();
        txtNumberOfBases.Text = "X" + numberOfBases[(int)mItemData.baseType].ToString();
        //Gem amount checking
        lockedMerge.SetActiveRecursively(false);
        unlockedRoot.SetActiveRecursively(true);
        // Only a count of exactly zero locks the item; any positive count leaves it unlocked.
        if (numberOfGems[(int)mItemData.gemType] == 0)
        {
            iconGem.color.a = 0.5f;
            iconMergedBase.color.a = 0.5f;
            iconMergedGem.color.a = 0.5f;
            lockedGem.SetActiveRecursively(true);
            lockedMerge.SetActiveRecursively(true);
            unlockedRoot.SetActiveRecursively(false);
        }
        else
        {
            Debug.Log("Gems here!");
            lockedGem.SetActiveRecursively(false);
        }

        //Base amount checking        
        if (numberOfBases[(int)mItemData.baseType] == 0)
        {
            iconBase.color.a = 0.5f;
            iconMergedBase.color.a = 0.5f;
            iconMergedGem.color.a = 0.5f;
            lockedBase.SetActiveRecursively(true);
            lockedMerge.SetActiveRecursively(true);
            unlockedRoot.SetActiveRecursively(false);
        }
        else
        {
            Debug.Log("Bases here!");
            lockedBase.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Passes this component and the method name ConfirmBuffOverride as a string, so renaming that
    /// method breaks the link without any compile error.
    /// </summary>
    private void ShowWarning()
    {
        WarningPopUp.ShowTwoButtonWithSoundSettings
            (
            LocalizationText.GetText("BUFF_OVERRIDE_QUESTION"),
            LocalizationText.GetText("BUFF_OVERRIDE_TITLE"),
            LocalizationText.GetText("GLOBAL_NO"),
            LocalizationText.GetText("GLOBAL_YES"),
            this,
            null,
            "ConfirmBuffOverride",
            false,
            true,
            false
            );

        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);

    }

    /// <summary>
    /// Reached through the popup by name. It records a click event and then merges, which replaces
    /// the active buff.
    /// </summary>
    private void ConfirmBuffOverride()
    {
        FashionistaEventTracker.Instance.RegisterEvent("Clicks", new object[] { 48 });
        DoMerge();
    }


    /// <summary>
    /// Plays at full volume, and skips quietly when no GlobalAudioListener instance exists.
    /// </summary>
    private void PlaySound(string sound)
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(sound, 1.0f);
        }
    }

    /// <summary>
    /// Turns on this item's overlay, hides the overlay of the item held in selected, and then takes
    /// the selection. The order matters because HideOverlay also sets selected to null.
    /// </summary>
    public void ShowOverlay()
    {
        if (overlay)
        {
            overlay.SetActiveRecursively(true);
        }
        if (selected != null)
        {
            selected.HideOverlay();
        }
        selected = this;
    }

    /// <summary>
    /// Sets selected to null whether or not this item held the selection.
    /// </summary>
    public void HideOverlay()
    {
        if (overlay)
        {
            overlay.SetActiveRecursively(false);
        }
        selected = null;
    }
}
