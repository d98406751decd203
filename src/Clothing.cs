/*
 * Tracks which items a character wears and its skin, hair, lip and eye colours, and rebuilds the
 * visible outfit once textures are ready. Equip calls remove every equipped item whose slot mask
 * overlaps the new one, add the new item and Retain it; unequip calls move items to a
 * pending-release list. Most changes call RemergeNextFrame, which registers DoneLoadingTextures
 * with LoadingResourceTracker; that callback releases pending items, adds underwear into free
 * slots, tints body meshes after a skin change, shows each item and enables the front or back
 * renderers. ClothingDescription carries the same state for serialization and copying.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Small helper class that manages clothing.
/// </summary>

[AddComponentMenu("Scripts/Clothing/Manager")]
public class Clothing : Limbs
{
    public enum StyleType
    {
        Casual,
        Nightlife,
        Formal,
        None
    }

    /// <summary>
    /// Snapshot of the colour IDs, eye colour and equipped item IDs; it is built by GetDescription
    /// and applied by ApplyDescription.
    /// </summary>
    [Serializable]
    public class ClothingDescription : Blog.BlogSerializer.ISerializable
    {
        public int skinToneID;
        public int hairColorID;
        public Color eyeColor = new Color(0.0f, 0.6509804f, 0.5764706f, 1.0f);
        public int lipColorID;
        public int[] equippedItems = null;

        public ClothingDescription(int theSkinToneID, int theHairColorID, int theLipColorID, Color theEyeColor, List<int> theEquippedItems)
        {
            skinToneID = theSkinToneID;
            hairColorID = theHairColorID;
            lipColorID = theLipColorID;
            eyeColor = theEyeColor;
            // The list is copied into a new array; a null list stays null, and ApplyDescription
            // then equips nothing.
            equippedItems = theEquippedItems != null ? theEquippedItems.ToArray() : null;
        }

        /// <summary>
        /// Allows an empty instance to be created and then filled by Read.
        /// </summary>
        public ClothingDescription()
        { }

        /// <summary>
        /// Fields are read in the same order Write emits them (skin, hair, lip, eye, items);
        /// changing one order without the other breaks round-tripping.
        /// </summary>
        public void Read(Blog.BlogSerializer serializer)
        {
            serializer.Read(ref skinToneID);
            serializer.Read(ref hairColorID);
            serializer.Read(ref lipColorID);
            serializer.Read(ref eyeColor);
            serializer.Read(ref equippedItems);
        }

        public void Write(Blog.BlogSerializer serializer)
        {
            serializer.Write(skinToneID);
            serializer.Write(hairColorID);
            serializer.Write(lipColorID);
            serializer.Write(eyeColor);
            serializer.Write(equippedItems);
        }
    }
 
    public bool allowMerging = true;
    public MergeSkinnedMesh.TextureRes textureResolution;
    /// <summary>
    /// Item IDs that EquipUnderwear adds on every remerge, but only into slots no equipped item
    /// covers.
    /// </summary>
    public List<int> underwear = new List<int>();

    public int buffCasual;
    public int buffNightlife;
    public int buffFormal;
    /// <summary>
    /// Static, so the countdown and the active flag below are shared by all Clothing instances.
    /// </summary>
    public static int buffedBattlesLeft;
    public static bool isBuffActive = false;

    /// <summary>
    /// Each entry was Retained when added and is Released later through m_itemsToRelease or in
    /// OnDestroy.
    /// </summary>
    private List<Item> mEquipped = new List<Item>();
    /// <summary>
    /// Items already removed from mEquipped whose textures are still in use until the next remerge,
    /// which releases them.
    /// </summary>
    private List<Item> m_itemsToRelease = new List<Item>();

    /// <summary>
    /// When set, it is disabled after each remerge.
    /// </summary>
    private MergeSkinnedMesh mMesh;

    //Current Values for Colors
    public int mSkinToneID = 0;
    /// <summary>
    /// Writing these public fields directly skips RemergeNextFrame; the properties below trigger a
    /// remerge.
    /// </summary>
    public int mHairColorID = 0;
    public int mLipColorID = 0;

    /// <summary>
    /// Starts true so the first remerge tints the body; only the skinToneID setter sets it again.
    /// </summary>
    private bool mUpdateSkin = true;

    /// <summary>
    /// Returns the live list, not a copy, so changes by callers bypass Retain and remerge.
    /// </summary>
    public List<Item> GetItemsEquipped()
    {
        return mEquipped;
    }

    // COLORS SETTINGS

    public int skinToneID
    {
        get
        {
            return this.mSkinToneID;
        }
        set
        {
            // The equality check avoids a remerge, and a body retint, when the same ID is assigned
            // again.
            if (this.mSkinToneID != value)
            {
                this.mSkinToneID = value;
                this.mUpdateSkin = true;
                this.RemergeNextFrame();
            }
        }
    }

    public Color eyeColor = new Color(0.0f, 0.6509804f, 0.5764706f, 1.0f);

    public int lipColorID
    {
        get
        {
            return this.mLipColorID;
        }
        set
        {
            if (this.mLipColorID != value)
            {
                this.mLipColorID = value;
                this.RemergeNextFrame();
            }
        }
    }

    public int hairColorID
    {
        get
        {
            return this.mHairColorID;
        }
        set
        {
            if (this.mHairColorID != value)
            {
                this.mHairColorID = value;
                this.RemergeNextFrame();
            }
        }
    }

    // STATISTICS

    public int nightlife
    {
        // Sum of effectiveNightlife over equipped items plus buffNightlife; for example items of 3
        // and 4 with a buff of 2 give 9. With nothing equipped only the buff remains.
        get
        {
            int total = 0;
            foreach (Item item in mEquipped)
            {
                total += item.effectiveNightlife;
            }
            return total + buffNightlife;
        }
    }

    public int formal
    {
        get
        {
            int total = 0;
            foreach (Item item in mEquipped)
            {
                total += item.effectiveFormal;
            }
            return total + buffFormal;
        }
    }

    public int casual
    {
        get
        {
            int total = 0;
            foreach (Item item in mEquipped)
            {
                total += item.effectiveCasual;
            }
            return total + buffCasual;
        }
    }
	
	/// <summary>
	/// Same sums as the stats above but without the buff values.
	/// </summary>
	public int unbuffedCasual
	{
		get
		{
			int total = 0;
            foreach (Item item in mEquipped)
            {
				total += item.effectiveCasual;
            }
			return total;
		}
	}
	
	public int unbuffedFormal
	{
		get
		{
            int total = 0;
            foreach (Item item in mEquipped)
            {
                total += item.effectiveFormal;
            }
            return total;
		}
	}
	
	public int unbuffedNightlife
	{
		get
		{
            int total = 0;
            foreach (Item item in mEquipped)
            {
                total += item.effectiveNightlife;
            }
			return total;
		}
	}

    /// <summary>
    /// Zeroes this instance's buffs and clears the shared active flag; buffedBattlesLeft is left as
    /// it is.
    /// </summary>
    public void ResetBuffs()
    {
        buffCasual = 0;
        buffNightlife = 0;
        buffFormal = 0;
        isBuffActive = false;
    }

    /// <summary>
    /// Counts down one battle per call while a buff is active; for example 2 becomes 1, then 0,
    /// which resets the buffs. A count already at 0 changes nothing.
    /// </summary>
    public void UpdateBuffTimer()
    {
        if (isBuffActive && buffedBattlesLeft != 0)
        {
            buffedBattlesLeft--;
            if (buffedBattlesLeft == 0)
            {
                ResetBuffs();
            }
        }
    }

    /// <summary>
    /// Gets a list of equipped items. Exposes non-IO stat calculation
    /// </summary>
    public void GetEquippedItems(List<int> list)
    {
        // The caller's list is cleared first, so it ends up holding only the current item IDs in
        // equip order.
        list.Clear();
        foreach (Item item in mEquipped)
        {
            list.Add(item.itemID);
        }
    }

    /// <summary>
    /// Determines whether the specified item is equipped.
    /// </summary>
    public bool IsEquipped(int itemID)
    {
        foreach (Item item in mEquipped)
        {
            if (item.itemID == itemID) return true;
        }
        return false;
    }

    /// <summary>
    /// Equip this item, replacing any item that uses that part of the body
    /// </summary>
    /// <param name="itemID">Item ID to be equipped.</param>
    public bool Equip(int itemID)
    {
        // An ID the database does not return yields false with nothing changed.
        Item item = Database.Instance.GetItem(itemID);

        if (item != null)
        {
            return Equip(item);
        }
        return false;
    }

    public bool Equip(Item item)
    {
        // An item already equipped returns false, so it is never added or Retained twice.
        if (item != null && !IsEquipped(item.itemID))
        {
            // Get the slot mask
            int slotMask = GetSlotMask(item.slot);

            // Count down to make sure elements are removed in the right order
            int i = mEquipped.Count;
            // Going down from the end keeps the unvisited lower indices valid when Unequip removes
            // the current entry.
            while (i > 0)
            {
                Item existing = mEquipped[--i];

                // Do masks overlap?
                if ((slotMask & GetSlotMask(existing.slot)) != 0)
                {
                    Unequip(existing.itemID);
                }

                // replace underwear bottoms with fish nets
                if (existing.isUnderwear && existing.slot == Slot.Shorts && item.slot == Slot.Tights)
                {
                    // Underwear in the Shorts slot is removed when Tights are equipped, even if
                    // their masks do not overlap.
                    Unequip(existing.itemID);
                }
            }

            // Added only after the removals, so the new item sits at the end of the list; the
            // Retain here is paired with a later Release.
            mEquipped.Add(item);
            RemergeNextFrame();

            item.Retain();
            return true;
        }

        return false;
    }

    public bool EquipForThumbnail(int itemID, bool fullBodyThumbnail)
    {
        Item item = Database.Instance.GetItem(itemID);
        if (item != null)
        {

            int slotMask = GetSlotMask(item.slot);
            // For masks 0x01 and 0x02 a thumbnail that is not full-body also clears whatever
            // overlaps the Dress_Long mask; mask 0x08 also clears the Jacket mask. Unlike Equip,
            // there is no already-equipped check and no shorts rule.
            switch (slotMask)
            {
                case 0x01:   // Hat
                case 0x02:  // Face
                    if (fullBodyThumbnail == false)
                        slotMask |= GetSlotMask(Slot.Dress_Long);
                    break;
                case 0x08:  // Suims
                    slotMask |= GetSlotMask(Slot.Jacket);
                    break;
                default:
                    break;
            }

            int i = mEquipped.Count;
            while (i > 0)
            {
                Item existing = mEquipped[--i];
                if ((slotMask & GetSlotMask(existing.slot)) != 0)
                {
                    Unequip(existing.itemID);
                }
            }

            mEquipped.Add(item);
            RemergeNextFrame();

            item.Retain();

            return true;
        }
        return false;
    }

    // Content manager requested an unequip of all items.  
    // Unequip now, and release the items after the remerge is complete
    public bool UnequipAndRelease()
    {
        // Removes every item from last to first, hides its slot and queues it for release, so the
        // textures stay alive until DoneLoadingTextures releases them after the remerge.
        int i = mEquipped.Count;

        while (i > 0)
        {
            Item existing = mEquipped[--i];

            mEquipped.Remove(existing);
            Hide(existing.slot);
            m_itemsToRelease.Add(existing);
        }

        // Wait until the remerge is done to actually release these items, because we're still using their textures until then
        RemergeNextFrame();

        return true;
    }

    /// <summary>
    /// Same effect as UnequipAndRelease: all items are hidden and queued for release at the next
    /// remerge.
    /// </summary>
    public bool Unequip()
    {
        int i = mEquipped.Count;

        while (i > 0)
        {
            Item existing = mEquipped[--i];

            mEquipped.Remove(existing);

            m_itemsToRelease.Add(existing);

            Hide(existing.slot);
        }

        RemergeNextFrame();
        return true;
    }

    /// <summary>
    /// Only the first matching item is removed, and the method returns at once, so changing the
    /// list inside the loop is harmless; an ID not equipped returns false and triggers no remerge.
    /// </summary>
    public bool Unequip(int itemID)
    {
        int numItems = mEquipped.Count;
        for (int i = 0; i < numItems; i++)
        {
            Item item = mEquipped[i];
            if (item.itemID == itemID)
            {
                mEquipped.Remove(item);
                Hide(item.slot);

                m_itemsToRelease.Add(item);

                RemergeNextFrame();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the Show overload for the item: no texture hides the slot, mask-shader items get three
    /// colours, and other items get only their texture.
    /// </summary>
    private void Show(Item item)
    {
        if (item.res.texture == null)
        {
            Hide(item.slot);
        }
        else if (item.useMaskShader)
        {
            if (item.slot == Slot.Eyes)
            {
                Show(item.slot, item.res.texture, eyeColor, Color.black, Color.white);
            }
            else if (item.slot == Slot.LongHair || item.slot == Slot.ShortHair)
            {
                // Only the upper bound is checked; for example with 5 palette entries an ID of 5
                // falls back to plain white.
                if (HairColors.instance != null && HairColors.instance.list != null && mHairColorID < HairColors.instance.list.Length)
                {
                    HairColors.Entry entry = HairColors.instance.list[mHairColorID];
                    Show(item.slot, item.res.texture, entry.main, entry.highlight, entry.shadow);
                }
                else
                {
                    Show(item.slot, item.res.texture, Color.white, Color.white, Color.white);
                }
            }
            else if (item.slot == Slot.Mouth)
            {
                if (LipColors.instance != null && LipColors.instance.list != null && mLipColorID < LipColors.instance.list.Length)
                {
                    LipColors.Entry entry = LipColors.instance.list[mLipColorID];
                    Show(item.slot, item.res.texture, entry.main, entry.highlight, entry.shadow);
                }
                else
                {
                    Show(item.slot, item.res.texture, Color.white, Color.white, Color.white);
                }
            }
            else
            {
                // Shadow, light and ear detail colors
                Show(item.slot, item.res.texture, item.color0, item.color1, item.color2);
            }
        }
        else
        {
            Show(item.slot, item.res.texture);
        }
    }




    /// <summary>
    /// Loops over all renderers and orders them to show.
    /// </summary>
    private bool mHasBeenReversed = false;
    /// <summary>
    /// Selects which half of paired meshes is hidden: true hides names containing _front, false
    /// hides names containing _back.
    /// </summary>
    [HideInInspector]
    public bool m_isLookingBack = false;

    /// <summary>
    /// Walks all child skinned renderers, inactive ones included; a renderer is re-enabled if its
    /// name contains [Active] or its material has a main texture, and disabled ones without either
    /// stay off. For example, when not looking back an enabled mesh named Skirt_back is turned off.
    /// </summary>
    public void SortAndShowRenderers()
    {
        SkinnedMeshRenderer[] skinnedMeshRenderers = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            SkinnedMeshRenderer sk = skinnedMeshRenderers[i];
            if ((sk.name.Contains("[Active]")) || (sk.material.mainTexture != null))
            {
                sk.enabled = true;   // Reenable the mesh
            }

            if (sk.enabled)
            {
                if (m_isLookingBack == true && sk.gameObject.name.Contains("_front")
                    || m_isLookingBack == false && sk.gameObject.name.Contains("_back"))
                {
                    sk.enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Marks the outfit as reversed so later remerges take this path; the only difference from
    /// SortAndShowRenderers is that, when not looking back, a mesh whose name contains both _back
    /// and _front stays visible.
    /// </summary>
    public void ReverseSortAndShowRenderers()
    {
        mHasBeenReversed = true;

        SkinnedMeshRenderer[] skinnedMeshRenderers = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            SkinnedMeshRenderer sk = skinnedMeshRenderers[i];
            if ((sk.name.Contains("[Active]")) || (sk.material.mainTexture != null))
            {
                sk.enabled = true;   // Reenable the mesh
            }

            if (sk.enabled)
            {
                if (m_isLookingBack == true && sk.gameObject.name.Contains("_front")
                    || m_isLookingBack == false && sk.gameObject.name.Contains("_back") && !sk.gameObject.name.Contains("_front"))
                {
                    sk.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Restores old z positions of all The outfit pieces.
    /// </summary>

    public bool clothesSortedBack
    {
        // When true after a reversal, DoneLoadingTextures neither restores z positions nor
        // re-shows renderers.
        get { return m_clothesSortedBack; }
        set { m_clothesSortedBack = value; }
    }

    bool m_clothesSortedBack = false;

    /// <summary>
    /// A transform paired with the local z it should be restored to.
    /// </summary>
    private class ZSortedEntry
    {
        public Transform trans;
        public float zPos;
    }

    List<ZSortedEntry> mSortedMeshes = new List<ZSortedEntry>();

    /// <summary>
    /// Writes each saved z back onto its transform, skipping destroyed ones, then clears the list
    /// so each entry is restored once.
    /// </summary>
    void RestoreZPositions()
    {
        foreach (ZSortedEntry entry in mSortedMeshes)
        {
            if (entry.trans != null)
            {
                Vector3 pos = entry.trans.localPosition;
                pos.z = entry.zPos;
                entry.trans.localPosition = pos;
            }
        }
        mSortedMeshes.Clear();
    }

    /// <summary>
    /// Each underwear ID is equipped only if no equipped item's mask overlaps it; an equipped
    /// Tights item is tested with the Pants mask instead of its own.
    /// </summary>
    private void EquipUnderwear()
    {
        foreach (int id in underwear)
        {
            Item item = Database.Instance.GetItem(id);
            if (item != null)
            {
                int mask = GetSlotMask(item.slot);
                bool shouldEquip = true;

                foreach (Item compare in mEquipped)
                {
                    int compareSlot = compare.slot == Slot.Tights ? GetSlotMask(Slot.Pants) : GetSlotMask(compare.slot);

                    if ((mask & compareSlot) != 0)
                    {
                        shouldEquip = false;
                        break;
                    }
                }

                // The Contains check stops the same underwear from being added and Retained again
                // on every remerge.
                if (shouldEquip && !mEquipped.Contains(item))
                {
                    mEquipped.Add(item);  // add underwear if not overlapped
                    item.Retain();
                }
            }
        }
    }

    /// <summary>
    /// Copies the existing Clothing information.
    /// </summary>
    public void CopyClothing(Clothing clothingToCopy)
    {
        // Goes through a description, so the other outfit's items are added to this one; only
        // items that overlap are replaced by Equip.
        ClothingDescription clothes = clothingToCopy.GetDescription();
        ApplyDescription(clothes);
    }

    public ClothingDescription GetDescription()
    {
        // Null entries are skipped; colours come from the properties, eyeColor from the field.
        List<int> equippedItemIDs = new List<int>();

        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i];
            if (item != null)
            {
                equippedItemIDs.Add(item.itemID);
            }
        }

        ClothingDescription description = new ClothingDescription(skinToneID, hairColorID, lipColorID, eyeColor, equippedItemIDs);
        return description;
    }


    /// <summary>
    /// Returns the tracking ID of the first equipped item in the Eyes slot, or 0 when none is
    /// found.
    /// </summary>
    public int GetEyesBITID()
    {
        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i] as Item;
            if (item != null)
            {
                if (item.slot == Slot.Eyes)
                {
                    return item.bi_tracking_ID;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Either hair slot matches; the first hit in equip order wins.
    /// </summary>
    public int GetHairBITID()
    {
        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i] as Item;
            if (item != null)
            {
                if (item.slot == Slot.LongHair || item.slot == Slot.ShortHair)
                {
                    return item.bi_tracking_ID;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 when no item fills the Mouth slot.
    /// </summary>
    public int GetLipsBITID()
    {
        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i] as Item;
            if (item != null)
            {
                if (item.slot == Slot.Mouth)
                {
                    return item.bi_tracking_ID;
                }
            }
        }

        return 0;
    }

    public int GetEyesItemID()
    {
        return GetItemIDForSlot(Slot.Eyes);
    }

    public int GetLipsItemID()
    {
        return GetItemIDForSlot(Slot.Mouth);
    }

    public int GetHairItemID()
    {
        return GetItemIDByGroup(Item.Group.Hair);
    }

    /// <summary>
    /// 0 is returned when nothing fills the slot, so 0 also means none.
    /// </summary>
    private int GetItemIDForSlot(Slot itemSlot)
    {
        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i] as Item;
            if (item != null)
            {
                if (item.slot == itemSlot)
                {
                    return item.itemID;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Matches by group rather than slot, so hair in either hair slot is found.
    /// </summary>
    private int GetItemIDByGroup(Item.Group itemGroup)
    {
        for (int i = 0; i < mEquipped.Count; ++i)
        {
            Item item = mEquipped[i] as Item;
            if (item != null)
            {
                if (item.group == itemGroup)
                {
                    return item.itemID;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// The property setters remerge only on a changed value; eyeColor is a plain field. Listed
    /// items are added through Equip, which skips ones already worn and replaces overlapping ones;
    /// unknown IDs are ignored.
    /// </summary>
    public void ApplyDescription(ClothingDescription clothingDescription)
    {
        skinToneID = clothingDescription.skinToneID;
        lipColorID = clothingDescription.lipColorID;
        hairColorID = clothingDescription.hairColorID;
        eyeColor = clothingDescription.eyeColor;

        if (clothingDescription.equippedItems != null)
        {
            foreach (var itemID in clothingDescription.equippedItems)
            {
                var item = Database.Instance.GetItem(itemID);
                if (item != null)
                {
                    Equip(item);
                }
            }
        }
    }

    /// <summary>
    /// Re-registering on enable makes a re-enabled character rebuild its outfit.
    /// </summary>
    private void OnEnable()
    {
        RemergeNextFrame();
    }

    /// <summary>
    /// Balances the Retain made for every item still in mEquipped.
    /// </summary>
    private void OnDestroy()
    {
        // release textures
        foreach (Item item in mEquipped)
        {
            item.Release();
        }
    }

    /// <summary>
    /// Registers DoneLoadingTextures with the tracker; the rebuild happens when the tracker invokes
    /// it.
    /// </summary>
    public void RemergeNextFrame()
    {
        LoadingResourceTracker.AddResource(this, this.DoneLoadingTextures);
    }

    // Actually execute the re-merge (needs to wait until the new textures have loaded)
    private bool DoneLoadingTextures()
    {
        // Without the skin database nothing is released or shown and false is returned; a full
        // pass returns true.
        if (SkinToneDatabase.Instance == null)
        {
            return false;
        }

        // Release any items that we need to
        for (int i = m_itemsToRelease.Count - 1; i >= 0; i--)
        {

            // Runs from the end so RemoveAt leaves the lower indices untouched.
            m_itemsToRelease[i].Release();
            m_itemsToRelease.RemoveAt(i);
        }

        // Underwear is added before the Show loop so it appears in the same pass.
        EquipUnderwear();
        if (mUpdateSkin)
        {
            mUpdateSkin = false;
            // Only renderers whose name starts with MESH_body, ignoring case, receive the skin
            // colour, and only when the skin tone changed.
            Color clothingColor = SkinToneDatabase.Instance.skinTones[mSkinToneID].colour;

            Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);

            foreach (Renderer rend in renderers)
            {

                if (rend.name.StartsWith("MESH_body", StringComparison.OrdinalIgnoreCase))
                {
                    rend.material.color = clothingColor;
                }
            }
        }

        foreach (Item item in mEquipped)
        {
            // Every equipped item is shown again, so colour changes reach all slots.
            Show(item);
        }

        if (mMesh != null)
        {
            // Disable the mesh merging functionality (we don't want the merged bad-looking mesh)
            mMesh.enabled = false;
        }

        // Before any reversal the normal sort runs every time; after one, the reversed sort runs
        // only while clothesSortedBack is false.
        if (!mHasBeenReversed)
        {
            RestoreZPositions();
            SortAndShowRenderers();
        }
        else if (!m_clothesSortedBack)
        {
            RestoreZPositions();
            ReverseSortAndShowRenderers();
            m_clothesSortedBack = false;
        }
        return true;
    }
}
