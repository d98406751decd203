using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's wardrobe: the items she owns (her closet), the outfit she wears and the style
/// scores worked out from them. Sits on the player object; the worn items are those of the
/// Clothing on the player's model.
/// 
/// The last outfit that was fit to be seen (dressed, nothing locked) is kept as the player's
/// clothes. It and the closet are saved with the profile and put back on at the next start.
/// </summary>
[AddComponentMenu("Game/Player Clothes")]
public class PlayerClothes : MonoBehaviour
{
	/// <summary>
	/// Items a new player owns and wears.
	/// </summary>
	public List<int> startingItems = new List<int>();

	private static PlayerClothes mInstance = null;
	public static PlayerClothes Instance { get { return mInstance; } }

	private Clothing mClothing;
	private List<int> mUnlocked = new List<int>();

	// The last outfit fit to be seen, worn again by WearPlayerClothes.
	private Clothing.ClothingDescription mPlayerClothes;

	// Appearance when the wardrobe was entered.
	private Clothing.ClothingDescription mLastAppearance;

	public Clothing clothing
	{
		get
		{
			if (mClothing == null)
			{
				mClothing = GetComponentInChildren<Clothing>();
			}
			return mClothing;
		}
	}

	/// <summary>
	/// IDs of every item the player owns.
	/// </summary>
	public List<int> unlocked { get { return mUnlocked; } }

	void Awake()
	{
		// Only the first PlayerClothes becomes the instance. Later ones remove just this component.
		if (mInstance == null)
		{
			mInstance = this;
		}
		else if (mInstance != this)
		{
			DestroyImmediate(this);
		}
	}

	void Start()
	{
		// Hooked up in Start like PlayerStats, so a duplicate removed in Awake never saves.
		Profile.onAboutToSave += OnSave;

		Profile pro = Profile.Instance;

		// Read as text or number, since a list of one ID loads back as a number.
		foreach (int id in ParseIDs(pro.GetStringOrInt("Unlocked")))
		{
			if (!mUnlocked.Contains(id))
			{
				mUnlocked.Add(id);
			}
		}

		List<int> worn = ParseIDs(pro.GetStringOrInt("Clothes"));
		if (worn.Count > 0)
		{
			mPlayerClothes = new Clothing.ClothingDescription(pro.GetInt("SkinTone"), pro.GetInt("HairColor"),
				pro.GetInt("LipColor"), Tools.IntToColor(pro.GetInt("EyeColor", Tools.ColorToInt(WearClothes.defaultEyeColor))), worn);
		}
		else
		{
			// A new player owns and wears the starting items.
			foreach (int id in startingItems)
			{
				if (!mUnlocked.Contains(id))
				{
					mUnlocked.Add(id);
				}
			}
			Clothing cloth = clothing;
			mPlayerClothes = new Clothing.ClothingDescription(cloth ? cloth.skinToneID : 0, cloth ? cloth.hairColorID : 0,
				cloth ? cloth.lipColorID : 0, cloth ? cloth.eyeColor : WearClothes.defaultEyeColor, startingItems);
		}

		if (clothing)
		{
			Dress(mPlayerClothes);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
			Profile.onAboutToSave -= OnSave;
		}
	}

	void OnSave(Profile pro)
	{
		// An outfit that may not be shown is not saved; the last good one is kept instead.
		if (isValidForSaving)
		{
			mPlayerClothes = GetOutfit();
		}

		pro.Set("Unlocked", JoinIDs(mUnlocked));

		if (mPlayerClothes != null)
		{
			pro.Set("Clothes", JoinIDs(mPlayerClothes.equippedItems));
			pro.Set("SkinTone", mPlayerClothes.skinToneID);
			pro.Set("HairColor", mPlayerClothes.hairColorID);
			pro.Set("LipColor", mPlayerClothes.lipColorID);
			pro.Set("EyeColor", Tools.ColorToInt(mPlayerClothes.eyeColor));
		}
	}

	#region Closet

	public bool HasUnlocked(int itemID)
	{
		return mUnlocked.Contains(itemID);
	}

	/// <summary>
	/// Adds the item to the closet. A new item counts toward closet-size quests.
	/// </summary>
	public void Unlock(int itemID)
	{
		if (mUnlocked.Contains(itemID))
		{
			return;
		}

		mUnlocked.Add(itemID);

		if (PlayerQuests.Instance)
		{
			PlayerQuests.Instance.UpdateItemAddedToCloset();
		}
	}

	/// <summary>
	/// Closet size: the number of owned items the database knows, underwear left out.
	/// </summary>
	public int CalculateClosetScore()
	{
		Database db = Database.Instance;
		int score = 0;
		foreach (int id in mUnlocked)
		{
			Item item = db.GetItem(id);
			if (item != null && !item.isUnderwear)
			{
				score++;
			}
		}
		return score;
	}

	/// <summary>
	/// Whether the best outfit the closet can make reaches the style in the selected category,
	/// buff included. An event with no category asks for nothing.
	/// </summary>
	public bool CanMeetStyleRequirements(int style, Clothing.StyleType selectedStyle)
	{
		if (selectedStyle == Clothing.StyleType.None)
		{
			return true;
		}

		// Owned items, best first for this category
		List<Item> owned = new List<Item>();
		Database db = Database.Instance;
		foreach (int id in mUnlocked)
		{
			Item item = db.GetItem(id);
			if (item != null && StyleOf(item, selectedStyle) > 0)
			{
				owned.Add(item);
			}
		}
		owned.Sort((a, b) => StyleOf(b, selectedStyle).CompareTo(StyleOf(a, selectedStyle)));

		// Take the best item for each part of the body, as Equip would leave them.
		int best = BuffOf(selectedStyle);
		int usedMask = 0;
		foreach (Item item in owned)
		{
			int mask = Limbs.GetSlotMask(item.slot);
			if ((usedMask & mask) == 0)
			{
				usedMask |= mask;
				best += StyleOf(item, selectedStyle);
			}
		}
		return best >= style;
	}

	#endregion

	#region Style

	/// <summary>
	/// The worn outfit's score in its best category, buffs included.
	/// </summary>
	public int CalculateStyleScore()
	{
		Clothing c = clothing;
		if (c == null) return 0;
		return Mathf.Max(c.casual, Mathf.Max(c.nightlife, c.formal));
	}

	/// <summary>
	/// The worn outfit's score in its best category, without buffs.
	/// </summary>
	public int CalculateUnbuffedStyleScore()
	{
		Clothing c = clothing;
		if (c == null) return 0;
		return Mathf.Max(c.unbuffedCasual, Mathf.Max(c.unbuffedNightlife, c.unbuffedFormal));
	}

	/// <summary>
	/// The category the worn outfit scores highest in, buffs included. Ties go to casual, then
	/// nightlife.
	/// </summary>
	public Clothing.StyleType GetMaxStyle()
	{
		Clothing c = clothing;
		if (c == null) return Clothing.StyleType.None;

		Clothing.StyleType maxStyle = Clothing.StyleType.Casual;
		int max = c.casual;
		if (c.nightlife > max)
		{
			maxStyle = Clothing.StyleType.Nightlife;
			max = c.nightlife;
		}
		if (c.formal > max)
		{
			maxStyle = Clothing.StyleType.Formal;
		}
		return maxStyle;
	}

	#endregion

	#region Outfit

	/// <summary>
	/// Dressed means a top, a bottom and shoes are worn; a dress counts as top and bottom, a
	/// jacket alone is not a top.
	/// </summary>
	public bool isDressed
	{
		get
		{
			Clothing c = clothing;
			if (c == null) return false;

			bool hasTop = false, hasBottom = false, hasShoes = false;
			foreach (Item item in c.GetItemsEquipped())
			{
				switch (item.group)
				{
				case Item.Group.Dress:
					hasTop = true;
					hasBottom = true;
					break;
				case Item.Group.Top:
					if (item.slot != Limbs.Slot.Jacket) hasTop = true;
					break;
				case Item.Group.Bottom:
					hasBottom = true;
					break;
				case Item.Group.Shoes:
					hasShoes = true;
					break;
				}
			}
			return hasTop && hasBottom && hasShoes;
		}
	}

	/// <summary>
	/// True while an item the player does not own is worn (one being tried on). Underwear is
	/// always hers.
	/// </summary>
	public bool isWearingLockedItem
	{
		get
		{
			Clothing c = clothing;
			if (c == null) return false;

			foreach (Item item in c.GetItemsEquipped())
			{
				if (!item.isUnderwear && !mUnlocked.Contains(item.itemID))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The worn outfit may be saved and shown to others.
	/// </summary>
	public bool isValidForSaving
	{
		get { return clothing != null && isDressed && !isWearingLockedItem; }
	}

	/// <summary>
	/// Keeps the worn outfit as the player's clothes when it is fit to be seen, then dresses the
	/// player in her clothes again. An unfit outfit (undressed, or wearing items not owned) is so
	/// replaced by the last good one. Items are looked up afresh in the database.
	/// </summary>
	public void WearPlayerClothes()
	{
		if (clothing == null)
		{
			return;
		}

		if (isValidForSaving)
		{
			mPlayerClothes = GetOutfit();
		}

		if (mPlayerClothes != null)
		{
			Dress(mPlayerClothes);
		}
	}

	/// <summary>
	/// Takes off everything but underwear, hair and face.
	/// </summary>
	public void Undress()
	{
		Clothing c = clothing;
		if (c == null) return;

		List<Item> worn = new List<Item>(c.GetItemsEquipped());
		foreach (Item item in worn)
		{
			if (!item.isUnderwear && item.group != Item.Group.Hair && item.group != Item.Group.Face)
			{
				c.Unequip(item.itemID);
			}
		}
	}

	/// <summary>
	/// Remembers the appearance on entering the wardrobe.
	/// </summary>
	public void StoreLastAppearance()
	{
		mLastAppearance = clothing != null ? GetOutfit() : null;
	}

	/// <summary>
	/// Whether items, skin tone, hair, lip or eye colour differ from the stored appearance.
	/// </summary>
	public bool HasAppearanceChanged()
	{
		if (mLastAppearance == null || clothing == null)
		{
			return false;
		}

		Clothing.ClothingDescription now = GetOutfit();
		if (now.skinToneID != mLastAppearance.skinToneID ||
			now.hairColorID != mLastAppearance.hairColorID ||
			now.lipColorID != mLastAppearance.lipColorID ||
			Tools.ColorToInt(now.eyeColor) != Tools.ColorToInt(mLastAppearance.eyeColor) ||
			now.equippedItems.Length != mLastAppearance.equippedItems.Length)
		{
			return true;
		}

		foreach (int id in now.equippedItems)
		{
			if (Array.IndexOf(mLastAppearance.equippedItems, id) < 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The worn outfit without underwear, which Clothing puts back on by itself.
	/// </summary>
	private Clothing.ClothingDescription GetOutfit()
	{
		Clothing c = clothing;
		List<int> items = new List<int>();
		foreach (Item item in c.GetItemsEquipped())
		{
			if (!item.isUnderwear)
			{
				items.Add(item.itemID);
			}
		}
		return new Clothing.ClothingDescription(c.skinToneID, c.hairColorID, c.lipColorID, c.eyeColor, items);
	}

	private void Dress(Clothing.ClothingDescription outfit)
	{
		clothing.Unequip();
		clothing.ApplyDescription(outfit);
	}

	#endregion

	private int StyleOf(Item item, Clothing.StyleType style)
	{
		switch (style)
		{
		case Clothing.StyleType.Casual: return item.effectiveCasual;
		case Clothing.StyleType.Nightlife: return item.effectiveNightlife;
		case Clothing.StyleType.Formal: return item.effectiveFormal;
		}
		return 0;
	}

	private int BuffOf(Clothing.StyleType style)
	{
		Clothing c = clothing;
		if (c == null) return 0;
		switch (style)
		{
		case Clothing.StyleType.Casual: return c.buffCasual;
		case Clothing.StyleType.Nightlife: return c.buffNightlife;
		case Clothing.StyleType.Formal: return c.buffFormal;
		}
		return 0;
	}

	/// <summary>
	/// Reads a space-separated list of item IDs; anything not a number is skipped.
	/// </summary>
	private static List<int> ParseIDs(string data)
	{
		List<int> ids = new List<int>();
		if (!string.IsNullOrEmpty(data))
		{
			foreach (string token in data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int id;
				if (int.TryParse(token, out id))
				{
					ids.Add(id);
				}
			}
		}
		return ids;
	}

	private static string JoinIDs(IEnumerable<int> ids)
	{
		string value = string.Empty;
		if (ids != null)
		{
			foreach (int id in ids)
			{
				value += id + " ";
			}
		}
		return value;
	}
}
