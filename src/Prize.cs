/*
 * A wheel prize that covers the angle sector from startAngle to endAngle. It converts to and from
 * a six-token, space-separated string, and it credits its reward to player singletons when
 * claimed. PrizeFromString reads tokens in the same order that ToString() writes them: type,
 * amount, itemID, isMergeBase, baseType, gemType. Neither of them carries the angles. Claim,
 * ItemDescription and Message all branch on type, so each prize kind reads only the fields that
 * matter to it.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ( "Scripts/Daily Lotto/Prize" )]
	public class Prize
{
    const float MIN_ANGLE = -180f;
    const float MAX_ANGLE = 180f;

	public enum Type
	{
		Coins,
		Experience,
		ClothingItem,
		Consumable,
		Pose,
		Collectable,
		Merge,
        Diamonds,
        Loss
    }

	
	public Type type;
	public int amount;
	/// <summary>
	/// -1 marks that no item is attached; Claim and GetClothingName check for that value before
	/// they look an item up.
	/// </summary>
	public int itemID = -1;
	public bool isMergeBase;
	public MergeItem.TypesOfGems gemType;
	public MergeItem.TypesOfBases baseType;
	public float startAngle;	// the wheel sector this prize covers, MIN_ANGLE to MAX_ANGLE degrees
	public float endAngle;

	/// <summary>
	/// MathUtils.IsAngleInRange decides whether the pointer angle falls inside this prize's sector;
	/// any wrap-around handling belongs to that helper.
	/// </summary>
	public bool CanClaim(float angle) { return MathUtils.IsAngleInRange(angle, startAngle, endAngle); }

	/// <summary>DailyLotto hands every ClothingItem prize the item it drew; -1 means none was left.</summary>
	public void InitializeRandom(int randomItemID) { itemID = randomItemID; }

	/// <summary>
	/// Only one branch runs. Coins, Experience and Diamonds use amount; ClothingItem, Consumable
	/// and Pose use itemID; Merge uses the merge fields; Loss only logs.
	/// </summary>
	public void Claim()
	{
		switch( type )
		{
			case Type.Coins:
				PlayerStats.Instance.AddCoins( amount );
				break;
			
			case Type.Experience:
				PlayerStats.Instance.AddExperience( amount );
				break;
		
			case Type.ClothingItem:
				// With no PlayerClothes instance or an itemID of -1, the claim quietly gives
				// nothing.
				if ( PlayerClothes.Instance && itemID > -1 )
				{
					PlayerClothes.Instance.Unlock ( itemID );
				}
				break;

            case Type.Consumable:
                // itemID is cast straight to the ConsumableID enum, and exactly one unit is added
                // whatever amount holds.
                ConsumableDatabase.Instance.AddConsumable( (ConsumableDatabase.ConsumableID) itemID, 1 );
                break;

			case Type.Pose:
				Consumable consumable = ConsumableDatabase.Instance.GetConsumable (itemID);
				
				// Battle item types other than these three fall through and grant nothing.
				switch (consumable.battleItemType)
				{
				case Consumable.BattleItemType.BadHairDay:
					PlayerStats.Instance.AddBadHairDay (1);
					break;
				case Consumable.BattleItemType.NastyGossip:
					PlayerStats.Instance.AddNastyGossip (1);
					break;
				case Consumable.BattleItemType.BoyfriendMotivation:
					PlayerStats.Instance.AddMotivation (1);
					break;
				}
				
				break;

            case Type.Merge:
			    // The static counter arrays are indexed by the enum's integer value, and
			    // isMergeBase picks which array is bumped.
			    if(isMergeBase)
				    MergeItem.numberOfBases[(int) baseType]++;
			    else
			    {
				    MergeItem.numberOfGems[(int) gemType]++;
				    // Only a gem win, not a base win, sets the tutorial flag.
				    if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
				    {
					    TutorialManager.Instance.firstGamblingTutorialPrizeWon = true;
				    }
			    }
                break;

            case Type.Diamonds:
                PlayerStats.Instance.AddDiamonds( amount );
                break;

            case Type.Loss:
                Debug.Log("Losses give you nothing.");
                break;
		}
	}

	/// <summary>
	/// An empty string returns null. Any other input needs at least six tokens, or the indexing
	/// throws; a malformed number or bool makes Parse throw. For example, "0 500 -1 False 0 0"
	/// becomes a Coins prize worth 500 with no item, and its angles stay at 0.
	/// </summary>
	public static Prize PrizeFromString( string desc )
	{
		if(desc == string.Empty )
						return null;
		Prize retVal = new Prize();
		// RemoveEmptyEntries lets runs of several spaces count as a single separator.
		string[] tokens = desc.Split( new char[]{' '}, System.StringSplitOptions.RemoveEmptyEntries );
		retVal.type = (Type) int.Parse( tokens[0] );
		retVal.amount = int.Parse( tokens[1] );
		retVal.itemID = int.Parse( tokens[2] );
		retVal.isMergeBase = bool.Parse( tokens[3] );
		retVal.baseType = (MergeItem.TypesOfBases) int.Parse( tokens[4] );
		retVal.gemType = (MergeItem.TypesOfGems) int.Parse( tokens[5] );
		return retVal;
	}
	
	public string GetClothingName()
	{
		string returnString = string.Empty;
		
		Database db = Database.Instance;
		// The generic label is used whenever the database is missing or no item is attached.
		if ( db != null && itemID != -1 )
		{
			Item item = db.GetItem( itemID );
			returnString = item.name;
		}
		else
		{
			returnString = "clothing item";
		}
		return returnString;
	}

	public override string ToString()
	{
		// isMergeBase prints as True or False, which bool.Parse reads back, so the output
		// round-trips through PrizeFromString.
		return string.Format( "{0} {1} {2} {3} {4} {5}", (int) type, amount, itemID, isMergeBase.ToString(), (int) baseType, (int) gemType );
	}
	
	/// <summary>ItemDescription with coins and experience multiplied, as the daily lotto's streak credits them.</summary>
	public string ToString(int multiplier)
	{
		// A shallow copy gets the multiplied amount, so this prize keeps its own amount; for
		// example, Coins 100 with multiplier 3 is described as 300.
		Prize credited = (Prize)MemberwiseClone();
		if (type == Type.Coins || type == Type.Experience) credited.amount *= multiplier;
		return credited.ItemDescription();
	}
	
	public string ItemDescription()
	{
		string returnString = string.Empty;
		
		if ( type == Type.Experience)
		{
			// Get the full XP to be awarded, after all users bonuses.
			int xp = amount;
			if ( PlayerStats.Instance )
			{
				xp = PlayerStats.Instance.CalculateXPRewardWithBonuses( xp );
			}
			// If bonuses change the value, for example 100 becoming 120, the number is placed
			// between the string forms of Color.green and Color.black; otherwise it appears plain.
			if ( xp != amount )
			{
				returnString = Color.green.ToString() + xp + Color.black.ToString();
			}
			else
			{
				returnString = xp.ToString();
			}
			
			returnString = string.Format( LocalizationText.GetText("DAILYWHEEL_REWARD_XP"), returnString );
		}
		
		if ( type == Type.Coins)
		{
			// Get the full coins to be awarded, after all users bonuses.
			int coins = amount;
			if ( PlayerStats.Instance )
			{
				coins = PlayerStats.Instance.CalculateCoinRewardWithBonuses( coins );
			}
			if ( coins != amount )
			{
				returnString = Color.green.ToString() + coins + Color.black.ToString();
			}
			else
			{
				returnString = coins.ToString();
			}
			returnString = string.Format( LocalizationText.GetText("DAILYWHEEL_REWARD_COINS"), returnString );
		}
		// type matches at most one of these independent checks. Diamonds has no branch, so its
		// description is the empty string.
		if ( type == Type.ClothingItem )
		{
			returnString = GetClothingName();
		}
		if (type == Type.Consumable)
		{
			returnString = LocalizationText.GetText( ConsumableDatabase.Instance.GetConsumable( itemID ).consumableName );
		}
		if (type == Type.Pose)
		{
			returnString = LocalizationText.GetText(ConsumableDatabase.Instance.GetConsumable(itemID).consumableName);
		}
		if( type == Type.Merge )
		{
			if(isMergeBase)
			{
				returnString = MergeItem.GetNameForBase( baseType );
			}
			else
			{
				returnString = MergeItem.GetNameForGem( gemType );
			}
		}
        if ( type == Type.Loss )
        {
            returnString = "LOSS";
        }
		return returnString;
	}
	
	/// <summary>
	/// Only Merge prizes get a message. For a base, its power is written into the {0} slot with
	/// Replace; gems use fixed text, and every other type returns empty.
	/// </summary>
	public string Message()  // added to specify messages for extended tokens
	{
		string returnString = string.Empty;
		
		if( type == Type.Merge )
		{
			if(isMergeBase)
			{
				returnString = LocalizationText.GetText( "MERGE_DESCRIPTION_2" ).Replace( "{0}", MergeItem.GetPowerForBase( baseType ).ToString() );
			}
			else
			{
				returnString = LocalizationText.GetText( "MERGE_DESCRIPTION" );
			}
		}
		
		return returnString;
	}
}
