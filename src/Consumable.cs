/*
 * Describes one store consumable as a Unity component: what it is, what it costs, the icons it
 * shows, the stat effects it applies and how many the player owns. Start reads the owned count
 * from Profile and hooks Save onto Profile.onAboutToSave, so the count is written back whenever
 * the profile is about to save. OnDestroy removes that hook. AddItem changes the count only in
 * memory until that save event fires. GetPrice returns a level-based price from fixed tables for
 * seven item IDs, and the stored price field for every other item.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Consumable/Consumable")]
public class Consumable : MonoBehaviour {
	
	/// <summary>
	/// values must match with database ITEM
	/// </summary>
	public enum BattleItemType {
		NastyGossip, FashionTip, BadHairDay, BoyfriendMotivation,
		/// <summary>
		/// None is the fifth value (4), so adding a battle item before it shifts its number, which
		/// the summary above ties to database values.
		/// </summary>
		None
	} 
	
	public enum CostType {
		Cash, Coins, Diamonds
	}
	
	/// <summary>
	/// if more are added, don't forget to sync with ConsumableManager and its
	/// purchase item process method: EndProcess()
	/// </summary>
	public enum Type {
		/// <summary>
		/// Each value is a distinct power of two from 1 to 32, so each has its own bit; a new value
		/// would continue at 64.
		/// </summary>
		BattleItems = 1,
		Bonus = 2, // an automatic bonus on next battle
		Confidence = 4,
		Coins = 8,
		Diamonds = 16,
		Energy = 32
	}
	
	/// <summary>
	/// NULL (0) is the default and marks an ordinary item; ConsumableDatabase's ownership checks
	/// ignore any consumable whose bonus is not NULL.
	/// </summary>
	public enum WeeklyBonus {
		NULL, XP, Coins, Confidence, Energy
	}

	/// <summary>
	/// unique ID for each item: Diamonds = 1000 | Coins = 2000
	/// </summary>
	public int itemID;
	public BattleItemType battleItemType;
	public string consumableName;
	public CostType costType;
	/// <summary>
	/// GetPrice returns this for item IDs without a level table;
	/// ConsumableDatabase.updateFromServer overwrites it for Cash items with the product price.
	/// </summary>
	public float price;
	/// <summary>
	/// Even if the amount displays a different amount than this,
	/// this is the amount a player pays. Even if price is updated in
	/// a level lower than the player level, the player will always pay price.
	/// </summary>
	
	public int oldAmount;
	
	/// icon for this item on store etc.
		
	public UnityEngine.Rect iconRectOnAtlas;
	public bool isIconRotated; // if icon is rotated on atlas
	
	public bool secondaryIcon;
	public UnityEngine.Rect secondaryIconRectInAtlas;
	public bool isSecondaryIconRotated;	
	
	public Type type;
	public int addEnergy;   // if greater than 0, this amount of energy will be
	// applied to the player energy
	public int addConfidence; // confidence will added to player's confidence
	public bool fillUpEnergy;// player's energy will be filled up
	public bool fillUpConfidence; // player's confidence will be filled up
	public WeeklyBonus bonus; // if this consumable is weekly bonus,
	// then a list of consumables will be populated for the bonus reward
	/// <summary>
	/// IMPORTANT: if type is BattleItems, index must be set and correspond
	/// to the actual index in consumable collection
	/// </summary>
	public int index;
	
	/// <summary>
	/// Loaded from Profile in Start and written back by Save. AddItem raises it with no limit,
	/// while ConsumableDatabase.AddConsumable caps it at 999. ConsumableDatabase treats a value
	/// above 0 as owning the item.
	/// </summary>
	public int ownedAmount;
	
	/// <summary>
	/// Sample: Diamonds are sold in 10, 25, 100, 500 and 1000.
	/// The amount of 10 diamonds consumable, must be 10 and not increased.
	/// Also the price (in dollar) should be set to 0.99
	/// this will be set dynamically after receiving price info from services
	/// </summary>
	public int amount = 1;
	// this determines if the item will show the amount sign
	public bool showAmount = true;
	
	/// <summary>
	/// Not assigned in this class; ConsumableDatabase.updateFromServer copies product amount and
	/// price into amount and price instead of storing the product here.
	/// </summary>
	public StoreFacade.CProductInfo IAPProduct; 
	public StoreFacade IAPStore;
	
	public int rebate;
	public float salePrice;
		
	public string ecommerceID;
	
	public UISprite icon;
	public UISprite secondIcon;
	
	/// <summary>
	/// the original price before sale
	/// </summary>
	[HideInInspector]
	public float beforePrice;
	
	/// <summary>
	/// How many free items will be get wit this one
	/// </summary>
	[HideInInspector]
	public int amountFree;
	/// <summary>
	/// The quantity increase in percentage
	/// </summary>
	[HideInInspector]
	public int percentMore;

	
	/// <summary>
	/// if(pro) skips loading when no Profile instance is available, which leaves ownedAmount at its
	/// serialized value; the save hook is registered either way.
	/// </summary>
	public void Start () {
		// The event is reached through the Profile type, so it outlives this component; the
		// matching removal in OnDestroy keeps a destroyed item from still being saved.
		Profile.onAboutToSave += Save;
		
		Profile pro = Profile.Instance;
		if(pro) {
			// The key is the literal "consumable" plus the item ID, so itemID 2000 reads
			// "consumable2000"; Save writes the same key, and changing either side breaks the
			// round trip.
			ownedAmount = pro.GetInt("consumable"+itemID);
		}
	}
	
	void OnDestroy () {
		Profile.onAboutToSave -= Save; // detach the delegate
	}
	
	/// <summary>
	/// Adds to the in-memory count only, with no upper cap and no check on sign; the value reaches
	/// storage on the next Profile save through Save.
	/// </summary>
	public void AddItem (int addAmount) {
		this.ownedAmount += addAmount;
	}
	
	/// <summary>
	/// Handler for Profile.onAboutToSave; it writes into the Profile passed by the event, not
	/// Profile.Instance.
	/// </summary>
	private void Save (Profile pro) {
		pro.Set("consumable"+itemID, ownedAmount);
	}
	
	/// <summary>
	/// For seven item IDs the price comes from a table keyed by PlayerStats.Instance.level, read at
	/// call time so it follows the player's current level; PlayerStats.Instance must exist for
	/// those IDs. Any other ID returns price. For example, itemID 3000 returns 126 at level 10 and
	/// 1500 at level 60.
	/// </summary>
	public float GetPrice(){
		// 3000 is SmallConfidence in ConsumableDatabase.ConsumableID; this table holds the same
		// numbers as the 4003 table below.
		if(itemID == 3000){
			switch (PlayerStats.Instance.level){
			case 1: return 75;
			case 2: return 81;
			case 3: return 86;
			case 4: return 92;
			case 5: return 98;
			case 6: return 103;
			case 7: return 109;
			case 8: return 114;
			case 9: return 120;
			case 10: return 126;
			case 11: return 131;
			case 12: return 137;
			case 13: return 143;
			case 14: return 148;
			case 15: return 154;
			case 16: return 159;
			case 17: return 165;
			case 18: return 171;
			case 19: return 176;
			case 20: return 182;
			case 21: return 188;
			case 22: return 193;
			case 23: return 199;
			case 24: return 204;
			case 25: return 210;
			case 26: return 216;
			case 27: return 221;
			case 28: return 227;
			case 29: return 233;
			case 30: return 238;
			case 31: return 244;
			case 32: return 249;
			case 33: return 255;
			case 34: return 259;
			case 35: return 263;
			case 36: return 270;
			case 37: return 281;				
			case 38: return 293;
			case 39: return 300;
			case 40: return 319;
			case 41: return 338;
			case 42: return 356;
			case 43: return 375;
			case 44: return 394;
			case 45: return 413;
			case 46: return 431;
			case 47: return 450;
			case 48: return 469;
			case 49: return 488;
			case 50: return 525;
			case 51: return 563;
			case 52: return 600;
			case 53: return 638;
			case 54: return 675;					
			case 55: return 713;
			case 56: return 750;
			case 57: return 938;
			case 58: return 1125;
			case 59: return 1313;					
			case 60: return 1500;
			// Any level outside 1 to 60, including 0 or a negative level, falls through to
			// 100000000; every table here ends with the same default.
			default: return 100000000;
			}
		}
		// This table holds the same numbers as the 4001 table, from 300 at level 1 to 6000 at
		// level 60.
		if(itemID == 3003){
			switch (PlayerStats.Instance.level){
			case 1: return 300;
			case 2: return 323;
			case 3: return 345;
			case 4: return 368;
			case 5: return 390;
			case 6: return 413;
			case 7: return 435;
			case 8: return 458;
			case 9: return 480;
			case 10: return 503;
			case 11: return 525;
			case 12: return 548;
			case 13: return 570;
			case 14: return 593;
			case 15: return 615;
			case 16: return 638;
			case 17: return 660;
			case 18: return 683;
			case 19: return 705;
			case 20: return 728;
			case 21: return 750;
			case 22: return 773;
			case 23: return 795;
			case 24: return 818;
			case 25: return 840;
			case 26: return 863;
			case 27: return 885;
			case 28: return 908;
			case 29: return 930;
			case 30: return 953;
			case 31: return 975;
			case 32: return 998;
			case 33: return 1020;
			case 34: return 1035;
			case 35: return 1050;
			case 36: return 1080;
			case 37: return 1125;				
			case 38: return 1170;
			case 39: return 1200;
			case 40: return 1275;
			case 41: return 1350;
			case 42: return 1425;
			case 43: return 1500;
			case 44: return 1575;
			case 45: return 1650;
			case 46: return 1725;
			case 47: return 1800;
			case 48: return 1875;
			case 49: return 1950;
			case 50: return 2100;
			case 51: return 2250;
			case 52: return 2400;
			case 53: return 2550;
			case 54: return 2700;					
			case 55: return 2850;
			case 56: return 3000;
			case 57: return 3750;
			case 58: return 4500;
			case 59: return 5250;					
			case 60: return 6000;
			default: return 100000000;
			}
		}
		// 3004 is BadHairDay in ConsumableDatabase.ConsumableID, so this battle item's price also
		// climbs with level, from 45 at level 1 to 900 at level 60.
		if(itemID == 3004){
			switch (PlayerStats.Instance.level){
			case 1: return 45;
			case 2: return 48;
			case 3: return 52;
			case 4: return 55;
			case 5: return 59;
			case 6: return 62;
			case 7: return 65;
			case 8: return 69;
			case 9: return 72;
			case 10: return 75;
			case 11: return 79;
			case 12: return 82;
			case 13: return 86;
			case 14: return 89;
			case 15: return 92;
			case 16: return 96;
			case 17: return 99;
			case 18: return 102;
			case 19: return 106;
			case 20: return 109;
			case 21: return 113;
			case 22: return 116;
			case 23: return 119;
			case 24: return 123;
			case 25: return 126;
			case 26: return 129;
			case 27: return 133;
			case 28: return 136;
			case 29: return 140;
			case 30: return 143;
			case 31: return 146;
			case 32: return 150;
			case 33: return 153;
			case 34: return 155;
			case 35: return 158;
			case 36: return 162;
			case 37: return 169;				
			case 38: return 176;
			case 39: return 180;
			case 40: return 191;
			case 41: return 203;
			case 42: return 214;
			case 43: return 225;
			case 44: return 236;
			case 45: return 248;
			case 46: return 259;
			case 47: return 270;
			case 48: return 281;
			case 49: return 293;
			case 50: return 315;
			case 51: return 338;
			case 52: return 360;
			case 53: return 383;
			case 54: return 405;					
			case 55: return 428;
			case 56: return 450;
			case 57: return 563;
			case 58: return 675;
			case 59: return 788;					
			case 60: return 900;
			default: return 100000000;
			}
		}
		// 3007 is BoyfriendMotivation in ConsumableDatabase.ConsumableID; prices run from 60 at
		// level 1 to 1200 at level 60.
		if(itemID == 3007){
			switch (PlayerStats.Instance.level){
			case 1: return 60;
			case 2: return 65;
			case 3: return 69;
			case 4: return 74;
			case 5: return 78;
			case 6: return 83;
			case 7: return 87;
			case 8: return 92;
			case 9: return 96;
			case 10: return 101;
			case 11: return 105;
			case 12: return 110;
			case 13: return 114;
			case 14: return 119;
			case 15: return 123;
			case 16: return 128;
			case 17: return 132;
			case 18: return 137;
			case 19: return 141;
			case 20: return 146;
			case 21: return 150;
			case 22: return 155;
			case 23: return 159;
			case 24: return 164;
			case 25: return 168;
			case 26: return 173;
			case 27: return 177;
			case 28: return 182;
			case 29: return 186;
			case 30: return 191;
			case 31: return 195;
			case 32: return 200;
			case 33: return 204;
			case 34: return 207;
			case 35: return 210;
			case 36: return 216;
			case 37: return 225;				
			case 38: return 234;
			case 39: return 240;
			case 40: return 255;
			case 41: return 270;
			case 42: return 285;
			case 43: return 300;
			case 44: return 315;
			case 45: return 330;
			case 46: return 345;
			case 47: return 360;
			case 48: return 375;
			case 49: return 390;
			case 50: return 420;
			case 51: return 450;
			case 52: return 480;
			case 53: return 510;
			case 54: return 540;					
			case 55: return 570;
			case 56: return 600;
			case 57: return 750;
			case 58: return 900;
			case 59: return 1050;					
			case 60: return 1200;
			default: return 100000000;
			}
		}
		// 4000 is SmallEnergy in ConsumableDatabase.ConsumableID; prices run from 105 at level 1
		// to 2100 at level 60.
		if(itemID == 4000){
			switch (PlayerStats.Instance.level){
			case 1: return 105;
			case 2: return 113;
			case 3: return 121;
			case 4: return 129;
			case 5: return 137;
			case 6: return 144;
			case 7: return 152;
			case 8: return 160;
			case 9: return 168;
			case 10: return 176;
			case 11: return 184;
			case 12: return 192;
			case 13: return 200;
			case 14: return 207;
			case 15: return 215;
			case 16: return 223;
			case 17: return 231;
			case 18: return 239;
			case 19: return 247;
			case 20: return 255;
			case 21: return 263;
			case 22: return 270;
			case 23: return 278;
			case 24: return 286;
			case 25: return 294;
			case 26: return 302;
			case 27: return 310;
			case 28: return 318;
			case 29: return 326;
			case 30: return 333;
			case 31: return 341;
			case 32: return 349;
			case 33: return 357;
			case 34: return 362;
			case 35: return 368;
			case 36: return 378;
			case 37: return 394;				
			case 38: return 410;
			case 39: return 420;
			case 40: return 446;
			case 41: return 473;
			case 42: return 499;
			case 43: return 525;
			case 44: return 551;
			case 45: return 578;
			case 46: return 604;
			case 47: return 630;
			case 48: return 656;
			case 49: return 683;
			case 50: return 735;
			case 51: return 788;
			case 52: return 840;
			case 53: return 893;
			case 54: return 945;					
			case 55: return 998;
			case 56: return 1050;
			case 57: return 1313;
			case 58: return 1575;
			case 59: return 1838;					
			case 60: return 2100;
			default: return 100000000;
			}
		}
		// 4001 is MediumEnergy in ConsumableDatabase.ConsumableID.
		if(itemID == 4001){
			switch (PlayerStats.Instance.level){
			case 1: return 300;
			case 2: return 323;
			case 3: return 345;
			case 4: return 368;
			case 5: return 390;
			case 6: return 413;
			case 7: return 435;
			case 8: return 458;
			case 9: return 480;
			case 10: return 503;
			case 11: return 525;
			case 12: return 548;
			case 13: return 570;
			case 14: return 593;
			case 15: return 615;
			case 16: return 638;
			case 17: return 660;
			case 18: return 683;
			case 19: return 705;
			case 20: return 728;
			case 21: return 750;
			case 22: return 773;
			case 23: return 795;
			case 24: return 818;
			case 25: return 840;
			case 26: return 863;
			case 27: return 885;
			case 28: return 908;
			case 29: return 930;
			case 30: return 953;
			case 31: return 975;
			case 32: return 998;
			case 33: return 1020;
			case 34: return 1035;
			case 35: return 1050;
			case 36: return 1080;
			case 37: return 1125;				
			case 38: return 1170;
			case 39: return 1200;
			case 40: return 1275;
			case 41: return 1350;
			case 42: return 1425;
			case 43: return 1500;
			case 44: return 1575;
			case 45: return 1650;
			case 46: return 1725;
			case 47: return 1800;
			case 48: return 1875;
			case 49: return 1950;
			case 50: return 2100;
			case 51: return 2250;
			case 52: return 2400;
			case 53: return 2550;
			case 54: return 2700;					
			case 55: return 2850;
			case 56: return 3000;
			case 57: return 3750;
			case 58: return 4500;
			case 59: return 5250;					
			case 60: return 6000;
			default: return 100000000;
			}
		}
		// This table uses the same numbers as the 3000 table, number for number.
		if(itemID == 4003){
			switch (PlayerStats.Instance.level){
			case 1: return 75;
			case 2: return 81;
			case 3: return 86;
			case 4: return 92;
			case 5: return 98;
			case 6: return 103;
			case 7: return 109;
			case 8: return 114;
			case 9: return 120;
			case 10: return 126;
			case 11: return 131;
			case 12: return 137;
			case 13: return 143;
			case 14: return 148;
			case 15: return 154;
			case 16: return 159;
			case 17: return 165;
			case 18: return 171;
			case 19: return 176;
			case 20: return 182;
			case 21: return 188;
			case 22: return 193;
			case 23: return 199;
			case 24: return 204;
			case 25: return 210;
			case 26: return 216;
			case 27: return 221;
			case 28: return 227;
			case 29: return 233;
			case 30: return 238;
			case 31: return 244;
			case 32: return 249;
			case 33: return 255;
			case 34: return 259;
			case 35: return 263;
			case 36: return 270;
			case 37: return 281;				
			case 38: return 293;
			case 39: return 300;
			case 40: return 319;
			case 41: return 338;
			case 42: return 356;
			case 43: return 375;
			case 44: return 394;
			case 45: return 413;
			case 46: return 431;
			case 47: return 450;
			case 48: return 469;
			case 49: return 488;
			case 50: return 525;
			case 51: return 563;
			case 52: return 600;
			case 53: return 638;
			case 54: return 675;					
			case 55: return 713;
			case 56: return 750;
			case 57: return 938;
			case 58: return 1125;
			case 59: return 1313;					
			case 60: return 1500;
			default: return 100000000;
			}
		}
				
		// Reached by every item ID without a table, including the 1000 and 2000 ranges that
		// ConsumableDatabase filters and reprices.
		return price;
	}

}
