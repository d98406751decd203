/*
 * Describes a player character by name, level and worn clothing, and converts it to and from a
 * JSON object with the keys name, level, skin_tone, hair_color, lip_color, eye_color and clothing.
 * The JSON constructor reads the same keys SerializeToJson writes, so serialized text can be
 * turned back into a character. IsValid and GetMaximalStyleInfo work on the resulting
 * WearingClothes. UpdateCurrentInformation rebuilds the shared static CurrentCharacterInformation
 * from the live profile, stats and clothes.
 */
using static Clothing;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;

public class CharacterInformation
{
	/// <summary>
	/// Shared snapshot of the local player; it stays null until UpdateCurrentInformation finds a
	/// non-empty profile name.
	/// </summary>
	public static CharacterInformation CurrentCharacterInformation = null;
	
    public string Name { get; protected set; }
    public ClothingDescription WearingClothes { get; protected set; }
    public int Level { get; protected set; }
    public SocialPlugin.SNS Sns = SocialPlugin.SNS.NONE;
    public string UId { get; set; }
    public string UniqueName { get; set; }

    public CharacterInformation(ClothingDescription wearingClothes, string name, int level)
    {
        Name = name;
        WearingClothes = wearingClothes;
        Level = level;
    }
	
	/// <summary>
	/// WearingClothes stays null whenever parsing stops early, either because the text is not a
	/// JSON object or because the eye colour is missing or -1, and IsValid then reports false.
	/// </summary>
	public CharacterInformation(string jsonInformation)
	{
		WearingClothes = null;
		
		JSONReader reader = new JSONReader(jsonInformation);
		JSONObjectValue jsonNode = reader.read() as JSONObjectValue;
		
		if(jsonNode == null)
		{
			return;
		}
		
		JSONObjectCollection jsonRoot = jsonNode.ToObjectCollection();
         
        if (jsonRoot == null)
        {
            return;
        }
		
		Name = (jsonRoot["name"] as JSONStringValue).Value;
		int characterLevel = -1;
		// int.TryParse sets its result to 0 on failure, so a missing key gives -1 through
		// SafeGetJsonValue, but a value that does not parse as an integer, such as "3.5", gives 0;
		// the colour ids below behave the same way.
		int.TryParse(SafeGetJsonValue(jsonRoot["level"] as JSONNumberValue).Value, out characterLevel);
		Level = characterLevel;
		
		int skinToneId = -1;
		int hairColorId = -1;
		int lipColorId = -1;
		int.TryParse(SafeGetJsonValue(jsonRoot["skin_tone"] as JSONNumberValue).Value, out skinToneId);
		int.TryParse(SafeGetJsonValue(jsonRoot["hair_color"] as JSONNumberValue).Value, out hairColorId);
		int.TryParse(SafeGetJsonValue(jsonRoot["lip_color"] as JSONNumberValue).Value, out lipColorId);

		int eyeColor = -1;
		int.TryParse(SafeGetJsonValue(jsonRoot["eye_color"] as JSONNumberValue).Value, out eyeColor);
		// A result of -1 only comes from an absent key or an explicit -1, since a failed parse
		// gives 0; in that case the constructor stops with no clothing description.
		if(eyeColor == -1)
		{
			return;
		}
		Color parsedEyeColor = Tools.IntToColor(eyeColor);
		
		List<int> parsedEquippedItems = new List<int>();
		
		JSONArrayCollection equippedItems = jsonRoot["clothing"] as JSONArrayCollection;
		if(equippedItems != null)
		{
			for(int i = 0; i < equippedItems.Length; i++)
			{
				int parsedValue;
				// Entries whose text does not parse as an integer are dropped, so the list can be
				// shorter than the JSON array.
				if(int.TryParse(equippedItems[i].Value, out parsedValue))
				{
					parsedEquippedItems.Add(parsedValue);
				}
			}
		}
		
		WearingClothes = new ClothingDescription(skinToneId, hairColorId, lipColorId, parsedEyeColor, parsedEquippedItems);
	}
	
	/// <summary>
	/// Substitutes a -1 number for a missing or non-numeric node, so the callers' .Value access
	/// never reads through null.
	/// </summary>
	JSONNumberValue SafeGetJsonValue(JSONNumberValue jsonValue)
	{
		if(jsonValue == null)
		{
			return new JSONNumberValue(-1);
		}
		return jsonValue;
	}
	
	public string SerializeToJson()
	{
		JSONObjectCollection root = new JSONObjectCollection();
		root.Add(new JSONStringValue("name"), new JSONStringValue(Name));
		root.Add(new JSONStringValue("level"), new JSONNumberValue(Level));
		root.Add(new JSONStringValue("skin_tone"), new JSONNumberValue(WearingClothes.skinToneID));
		root.Add(new JSONStringValue("hair_color"), new JSONNumberValue(WearingClothes.hairColorID));
		root.Add(new JSONStringValue("lip_color"), new JSONNumberValue(WearingClothes.lipColorID));
		root.Add(new JSONStringValue("eye_color"), new JSONNumberValue(Tools.ColorToInt(WearingClothes.eyeColor)));
		
		List<JSONValue> equippedItems = new List<JSONValue>();
		foreach(int wearingId in WearingClothes.equippedItems)
		{
			equippedItems.Add(new JSONNumberValue(wearingId));
		}
		JSONArrayCollection clothes = new JSONArrayCollection(equippedItems);
		root.Add(new JSONStringValue("clothing"), clothes);
		
		return root.PrettyPrint();
	}
	
	/// <summary>
	/// Sums the formal, casual and nightlife values of each equipped item and reports the largest
	/// total. A category wins only when it is strictly greater than both others, so ties fall to
	/// Nightlife: totals of 5, 5 and 2 give Nightlife with value 2.
	/// </summary>
	public void GetMaximalStyleInfo(out int styleValue, out Clothing.StyleType styleType)
	{
		int formalValue = 0;
		int casualValue = 0;
		int nightlifeValue = 0;
		
		foreach(int wearingItemId in WearingClothes.equippedItems)
		{
			Item item = Database.Instance.GetItem(wearingItemId);
			formalValue += item.effectiveFormal;
			casualValue += item.effectiveCasual;
			nightlifeValue += item.effectiveNightlife;
		}
		
		if(formalValue > casualValue && formalValue > nightlifeValue)
		{
			styleValue = formalValue;
			styleType = StyleType.Formal;
		}
		else if(casualValue > formalValue && casualValue > nightlifeValue)
		{
			styleValue = casualValue;
			styleType = StyleType.Casual;
		}
		else
		{
			styleValue = nightlifeValue;
			styleType = StyleType.Nightlife;
		}
	}
	
	public bool IsValid()
	{
		// Rejects a level below 1, missing clothing, a negative skin, hair or lip id, or fewer
		// than four equipped items; eye colour is not checked here.
		bool check = (Level < 1 || WearingClothes == null || WearingClothes.hairColorID < 0 || WearingClothes.skinToneID < 0 || WearingClothes.lipColorID < 0 || WearingClothes.equippedItems.Length < 4);
		if(check)
		{
			return false;
		}
		
		// Every equipped id must also be known to ClothingInfo, otherwise the character is
		// rejected.
		foreach(int wearingId in WearingClothes.equippedItems)
		{
			if(!ClothingInfo.Instance.DoWeHaveItemInDatabase(wearingId))
			{
				return false;
			}
		}
		
		return true;
	}
	
	public static void UpdateCurrentInformation ()
	{
		if (!string.IsNullOrEmpty (Profile.Instance.GetString ("Name"))) {
			// The level is clamped to at least 1, so a stats level of 0 becomes 1 and the snapshot
			// passes IsValid's level test.
			int playerLevel = System.Math.Max (1, PlayerStats.Instance.level);
			CurrentCharacterInformation = new CharacterInformation(PlayerClothes.Instance.clothing.GetDescription(), Profile.Instance.GetString("Name"), playerLevel);
		}
	}
}
