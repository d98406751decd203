/*
 * Defines a clothing item and its pricing. CalculateStats first lets ClothingInfo update the item.
 * For items with dynamic stats, it then interpolates stats and prices from a level, keeps the
 * pre-promotion prices and applies any offline promotions. Finally, unless the price is custom, it
 * derives the coin and diamond costs from the effective stats. The sale helpers compare previous
 * and current prices in coins or diamonds, and premium items always use diamonds. Retain and
 * Release count the users of the lazily loaded texture and release it when the count runs out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Per-stat ranges for dynamic items: each stat moves from its Min value at its MinLevel to its Max
/// value at the maximum player level, and the coin price always starts at level 1.
/// </summary>
[Serializable]
public class DinamicStatsData 
{
	public int m_CasualMin;
	public int m_CasualMax;

	public int m_FormalMin;
	public int m_FormalMax;

	public int m_NightLifeMin;
	public int m_NightLifeMax;

	public int m_DiamondsPriceMin;
	public int m_DiamondsPriceMax;

	public int m_CoinsPriceMin;
	public int m_CoinsPriceMax;

	public int m_CasualMinLevel = 1;
	public int m_FormalMinLevel = 1;
	public int m_NightLifeMinLevel = 1;
	public int m_DiamondsPriceMinLevel = 1;
}

[Serializable]
public class Item
{
	public enum Group
	{
		Dress,
		Top,
		Bottom,
		Shoes,
		Bag,
		Accessory,
		Face,
		Hair,
		Underwear,
		CelebrityItem,
		AllClothing,
		Specials,
	}

	public enum Quality
	{
		Gray,
		White,
		Green,
		Blue,
		Purple
	}

	public enum Rarity
	{
		Trendy,
		Limited,
		Exclusive,
		Unique
	}

	public int itemID;

	public string key;

	public Limbs.Slot slot;

	public bool CelebrityItem;

	public bool isUnderwear;

	public int formal;

	public int casual;

	public int nightlife;

	public int rarity;

	public bool customPrice;

	public int cost;

	public int previousCost;

	public int diamonds;

	public int previousDiamondCost;

	public int shopUnlockLevel;

	//UI Sriptened values
	public Quality qualityFormal = Quality.White;
	public Quality qualityCasual = Quality.White;
	public Quality qualityNightlife = Quality.White;

	// Tracking ID && E-Commerce cross reffrence
	[HideInInspector]
	public int bi_tracking_ID = -1;

	[HideInInspector]
	public int e_commerce_ID = -1;

	public string textureName;

	public bool useMaskShader;

	public Color color0;

	public Color color1;

	public Color color2;

	private TextureResource mTex;

	[NonSerialized]
	public int effectiveNightlife;

	[NonSerialized]
	public int effectiveFormal;

	[NonSerialized]
	public int effectiveCasual;

	// Unlock level depending on item stats.
	[NonSerialized]
	public int unlockLevel;

	// Item level.
	[NonSerialized]
	public int itemLevel;

	// Editor level.
	[NonSerialized]
	public int m_EditorLevel = 1;

	[NonSerialized]
	public bool m_IsItemNeedShowInShop = true;

	public bool m_itemUseDynamicStats;

	public DinamicStatsData m_DinamicStatsData;

	public bool m_IsEnableStartEndDateTimeFiche;

	[NonSerialized]
	public bool m_IsEnableNewRibbon;

	private int m_referenceCount;

	public void Retain()
	{
		m_referenceCount++;
	}

	/// <summary>
	/// Any positive shop unlock level marks the item as premium, which makes every price helper use
	/// diamonds whatever price type is requested.
	/// </summary>
	public bool isPremium => shopUnlockLevel > 0;

	public int GetBeforeCost(UIItem.Price priceType = UIItem.Price.None)
	{
		if ((isPremium || priceType == UIItem.Price.Diamonds))
		{
			return previousDiamondCost;
		}

		return previousCost;
	}

	public bool isCompletePromo = false;

	/// <summary>
	/// Percent off, truncated: a previous cost of 200 coins and a current cost of 150 give (50 *
	/// 100) / 200 = 25. A complete promo reports 100.
	/// </summary>
	public int GetRebate(UIItem.Price priceType = UIItem.Price.None)
	{
		if ( isCompletePromo)
		{
			return 100;
		}

		if ((isPremium || priceType == UIItem.Price.Diamonds))
		{
			return (int)((previousDiamondCost - diamonds) * 100f / previousDiamondCost);
		}

		return (int)((previousCost - cost) * 100f / previousCost);
	}

	public int GetAfterSaleCost(UIItem.Price priceType = UIItem.Price.None)
	{
		// Set a minimum cost of 1 for promotions.
		int result = 0;

		if ((isPremium || priceType == UIItem.Price.Diamonds))
		{
			result = diamonds;
		}
		else
		{
			result = cost;
		}

		return Mathf.Max(result, 1);
	}

	/// <summary>
	/// Compares against the sale cost after its floor of 1, so a zero-cost item with a previous
	/// cost of 1 is not on sale.
	/// </summary>
	public bool IsOnSale(UIItem.Price priceType = UIItem.Price.None)
	{
		return GetBeforeCost(priceType) > GetAfterSaleCost(priceType);
	}

	public string name
	{
		get
		{
			// A null key yields null; otherwise the result is the localized text for the key.
			if (key == null) return key;
			return LocalizationText.TryGetText(key);
		}
	}

	public TextureResource res
	{
		get
		{
			// The texture is loaded on first access and kept until Release drops the count to
			// zero.
			if (mTex == null)
			{
				mTex = TextureManager.LoadItemTexture(textureName);
			}

			return mTex;
		}
	}

	public Group group
	{
		get
		{
			// Underwear is only the starting value. Every slot lands in a case, and unlisted slots
			// default to Bottom. The isUnderwear flag then overrides whatever was chosen.
			Group group = Group.Underwear;
			switch (slot)
			{
				case Limbs.Slot.Tights:
					{
						group = Group.Accessory;
						break;
					}
				case Limbs.Slot.Dress_Short:
				case Limbs.Slot.Dress_WideMid:
				case Limbs.Slot.Dress_Long:
				case Limbs.Slot.Dress_WideLong:
					{
						group = Group.Dress;
						break;
					}
				case Limbs.Slot.Shirt:
				case Limbs.Slot.Jacket:
					{
						group = Group.Top;
						break;
					}
				case Limbs.Slot.Boots_Short:
				case Limbs.Slot.Boots_Long:
					{
						group = Group.Shoes;
						break;
					}
				case Limbs.Slot.Glasses:
				case Limbs.Slot.Earring:
				case Limbs.Slot.Necklace:
				case Limbs.Slot.Bracelet:
				case Limbs.Slot.Scarf:
				case Limbs.Slot.Clutch:
				case Limbs.Slot.Bag:
					{
						group = Group.Accessory;
						break;
					}
				case Limbs.Slot.Eyes:
				case Limbs.Slot.Mouth:
					{
						group = Group.Face;
						break;
					}
				case Limbs.Slot.LongHair:
				case Limbs.Slot.ShortHair:
					{
						group = Group.Hair;
						break;
					}
				default:
					{
						group = Group.Bottom;
						break;
					}
			}

			if (isUnderwear) group = Group.Underwear;

			return group;
		}
	}

	public string GetRarityAsString()
	{
		// Only the numeric rarity codes 4, 5, 6 and 8 have a label; any other value gives an empty
		// string.
		switch (this.rarity)
		{
			case 6:
				return LocalizationText.GetText("RARITY_UNCOMMON");
			case 5:
				return LocalizationText.GetText("RARITY_RARE");
			case 4:
				return LocalizationText.GetText("RARITY_UNIQUE");
			case 8:
				return LocalizationText.GetText("RARITY_COMMON");
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// The count is reset to zero only when a texture was released; without a loaded texture, the
	/// decremented value is kept as is.
	/// </summary>
	public void Release()
	{
		// Check if we have no more references on the item.
		if (--m_referenceCount <= 0)
		{
			// If we have a texture reference we should release it.
			if (mTex != null)
			{
				TextureManager.ReleaseItemTexture(mTex);
				mTex = null;
				// Force the item start count to zero - if not we are forever leaking.
				m_referenceCount = 0;
			}
		}
	}

	/// <summary>
	/// Gives each slot's share of an outfit. The noFormalJacketBonus flag raises bottoms, shirts
	/// and dresses, and unlisted slots get 0.
	/// </summary>
	private static float GetSlotMultiplier(Limbs.Slot slot, bool noFormalJacketBonus)
	{
		switch (slot)
		{
			case Limbs.Slot.Boots_Short:
			case Limbs.Slot.Boots_Long:
				{
					return 0.15f;
				}
			case Limbs.Slot.Tights:
			case Limbs.Slot.Shorts:
			case Limbs.Slot.Pants:
			case Limbs.Slot.Skirt_Short:
			case Limbs.Slot.Skirt_Mid:
			case Limbs.Slot.Skirt_Long:
			case Limbs.Slot.Skirt_WideMid:
			case Limbs.Slot.Skirt_WideLong:
				{
					return (noFormalJacketBonus ? 0.29f : 0.22f);
				}
			case Limbs.Slot.Shirt:
				{
					return (noFormalJacketBonus ? 0.30f : 0.23f);
				}
			case Limbs.Slot.Jacket:
				{
					return 0.14f;
				}
			case Limbs.Slot.Dress_Short:
			case Limbs.Slot.Dress_WideMid:
			case Limbs.Slot.Dress_Long:
			case Limbs.Slot.Dress_WideLong:
				{
					return (noFormalJacketBonus ? 0.59f : 0.45f);
				}
			case Limbs.Slot.Glasses:
			case Limbs.Slot.Earring:
			case Limbs.Slot.Necklace:
			case Limbs.Slot.Bracelet:
			case Limbs.Slot.Scarf:
				{
					return 0.03f;
				}
			case Limbs.Slot.LongHair:
			case Limbs.Slot.ShortHair:
				{
					return 0.01f;
				}
			case Limbs.Slot.Bag:
				{
					return 0.1f;
				}
			default:
				{
					return 0f;
				}
		}
	}

	/// <summary>
	/// Quality scale from 0.6 for Gray up to 1 for Purple, in steps of 0.1.
	/// </summary>
	private static float GetQualityMultiplier(Quality q)
	{
		switch (q)
		{
			case Quality.Purple:
				{
					return 1f;
				}
			case Quality.Blue:
				{
					return 0.9f;
				}
			case Quality.Green:
				{
					return 0.8f;
				}
			case Quality.White:
				{
					return 0.7f;
				}
			case Quality.Gray:
				{
					return 0.6f;
				}
			default:
				{
					return 0f;
				}
		}
	}

	public void CalculateStats(bool _IsEditor = false)
	{
		// ClothingInfo updates the item before the calculations below read its fields.
		ClothingInfo.Instance.UpdateItemProperties(this);

		if (m_itemUseDynamicStats)
		{
			int playerLevel = 0;
			if (Profile.Instance)
			{
				// A level stored for this item ID takes priority over the player's level. A stored
				// 0 counts as none, and editor runs use m_EditorLevel instead.
				playerLevel = Profile.Instance.GetInt("ItemDynamicScaleLevel" + itemID);
			}
			RecalculateDinamicEffectiveStats(_IsEditor ? m_EditorLevel : (playerLevel != 0 ? playerLevel : PlayerStats.Instance.level));
		}

		if (!customPrice)
		{
			var levels = 0;

			if (levels > 0)
			{
				levels++;
			}

			if (levels > 0)
			{
				levels++;
			}

			if (levels > 0)
			{
				levels++; ;
			}

			// With levels at 0, the factor is 1 - 0.2 * (0 - 1) = 1.2. So stats of 10 + 20 + 30
			// give 60 * 5 * 1.2 = 360 coins and 36 diamonds. This also replaces the prices set by
			// the dynamic path.
			float value = (effectiveCasual + effectiveFormal + effectiveNightlife) * 5f * (1f - 0.2f * (levels - 1));
			cost = Mathf.RoundToInt(value);
			diamonds = Mathf.RoundToInt(value * 0.1f);
		}
	}


	public int GetAppropriatenessBITIndex()
	{
		// Stays 7 when no branch matches, including when all three stats are 0. Otherwise each
		// combination of positive casual, nightlife and formal picks 0 to 6; for example, casual
		// 0, nightlife 5 and formal 3 give 5.
		int idx = 7;
		if (this.casual > 0 && this.nightlife > 0 && this.formal > 0)
			idx = 6;
		else if (this.casual == 0 && this.nightlife > 0 && this.formal > 0)
			idx = 5;
		else if (this.casual > 0 && this.nightlife > 0 && this.formal == 0)
			idx = 4;
		else if (this.casual > 0 && this.nightlife == 0 && this.formal > 0)
			idx = 3;
		else if (this.casual == 0 && this.nightlife == 0 && this.formal > 0)
			idx = 2;
		else if (this.casual == 0 && this.nightlife > 0 && this.formal == 0)
			idx = 1;
		else if (this.casual > 0 && this.nightlife == 0 && this.formal == 0)
			idx = 0;
		return idx;
	}

	private void RecalculateDinamicEffectiveStats(int _Level)
	{
		// A stat below its own minimum level is 0. At or above that level it is interpolated up to
		// the maximum player level, or up to 60 when PlayerStats has no instance.
		if(_Level >= m_DinamicStatsData.m_CasualMinLevel)
		{
			effectiveCasual = GetDinamicValue(_Level, m_DinamicStatsData.m_CasualMinLevel, PlayerStats.Instance != null ? PlayerStats.Instance.getMaxLevel() : 60, m_DinamicStatsData.m_CasualMin, m_DinamicStatsData.m_CasualMax);
		}
		else
		{
			this.effectiveCasual = 0;
		}

		if(_Level >= m_DinamicStatsData.m_FormalMinLevel)
		{
			effectiveFormal = GetDinamicValue(_Level, m_DinamicStatsData.m_FormalMinLevel, PlayerStats.Instance != null ? PlayerStats.Instance.getMaxLevel() : 60, m_DinamicStatsData.m_FormalMin, m_DinamicStatsData.m_FormalMax);
		}
		else
		{
			this.effectiveFormal = 0;
		}

		if(_Level >= m_DinamicStatsData.m_NightLifeMinLevel)
		{
			effectiveNightlife = GetDinamicValue(_Level, m_DinamicStatsData.m_NightLifeMinLevel, PlayerStats.Instance != null ? PlayerStats.Instance.getMaxLevel() : 60, m_DinamicStatsData.m_NightLifeMin, m_DinamicStatsData.m_NightLifeMax);
		}
		else
		{
			this.effectiveNightlife = 0;
		}

		if(_Level >= m_DinamicStatsData.m_DiamondsPriceMinLevel)
		{
			this.diamonds = GetDinamicValue(_Level, m_DinamicStatsData.m_DiamondsPriceMinLevel, PlayerStats.Instance != null ? PlayerStats.Instance.getMaxLevel() : 60, m_DinamicStatsData.m_DiamondsPriceMin, m_DinamicStatsData.m_DiamondsPriceMax);
		}
		else
		{
			this.diamonds = 0;
		}

		this.cost = GetDinamicValue(_Level, 1, PlayerStats.Instance != null ? PlayerStats.Instance.getMaxLevel() : 60, m_DinamicStatsData.m_CoinsPriceMin, m_DinamicStatsData.m_CoinsPriceMax);

		// The prices before promotions are kept here so GetBeforeCost and GetRebate can show the
		// discount.
		this.previousCost = cost;
		this.previousDiamondCost = diamonds;

		if (OfflinePricingManager.Instance.IsDataLoaded && OfflinePricingManager.Instance.OfflineInfo.m_promos != null)
		{
			Dictionary<string, OfflinePricingXMLParser.OfflinePromoInfo> g_XMLData = OfflinePricingManager.Instance.OfflineInfo.m_promos;
			if (g_XMLData != null)
			{
				foreach (KeyValuePair<string, OfflinePricingXMLParser.OfflinePromoInfo> KVPromo in g_XMLData)
				{
					if (KVPromo.Value != null)
					{
						var diamondCost = this.diamonds;

						OfflinePricingXMLParser.OfflinePromoInfo p = KVPromo.Value;
						foreach (string promoItem in p.m_items)
						{
							if (this.e_commerce_ID.ToString() == promoItem || promoItem == "ALL")
							{
								// The rebate rounds the discount up and floors the price at 1: 200
								// coins at 25% lose ceil(50) = 50 and drop to 150. Matching promos
								// are applied one after another, so several can stack.
								this.cost -= (int)System.Math.Ceiling(this.cost * (p.m_rebate / 100f));
                                this.diamonds -= (int)System.Math.Ceiling(this.diamonds * (p.m_rebate / 100f));
								this.cost = this.cost > 0 ? this.cost : 1;
								this.diamonds = this.diamonds > 0 ? this.diamonds : 1;

								break;
							}
						}
						// The promo's description is published only when it changed the diamond
						// price.
						if(diamondCost !=diamonds)
						{
							GridOfClothes.currentPromoString = p.m_description;
						}
					}
				}
			}
		}
	}

	private int GetDinamicValue(int _Level, int _MinLevel, int _MaxLevel, int _MinValue, int _MaxValue)
	{
		// Integer arithmetic truncates: level 10, with a minimum level of 1, a maximum of 60 and
		// values from 0 to 100, gives 0 + 9 * 100 / 59 = 15.
		return _MinValue + (_Level - _MinLevel) * (_MaxValue - _MinValue) / (_MaxLevel - _MinLevel);
	}
}
