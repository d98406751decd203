using UnityEngine;
using System;
using System.Globalization;
using System.IO;

public class AddNewClothes : MonoBehaviour {

	//debug items
	string tempString = "6216,UP1_Dress008,Dress_Long,False,False,0,325,0,6,True,910,98,0,Gray,White,Gray,DLC/Update2/Textures/Clothes/Dresses DRS/Long Narrow/UP1_Dress008,False,0.992,0.957,0.902,1.000,0.957,0.506,0.424,1.000,0.941,0.902,0.851,1.000,-1,-1";
	string tempString2 = "6216|UP1_Dress008|40|910|98|98|4|NULL|NULL|127|0|0|325|Uncommon|253, 244, 230|244, 129, 108|240, 230, 217|0|36279|TRUE|39147";

	/// <summary>
	/// An empty path never exists as a file, so Awake skips the parse.
	/// </summary>
	string GetDataFilePath()
	{
		string platformPath = string.Empty;

		return platformPath;
	}	
    
	void Awake()
    {
		if(File.Exists(GetDataFilePath()))
			ParseNewClothesFile();
    }

	bool ParseNewClothesFile()
	{
		using(StreamReader sr = new StreamReader(GetDataFilePath()))
		{

		// The first line is the comma-separated item record and the second line is the '|'
		// separated record for ClothingInfo.
		AddItemToDB(sr.ReadLine(), sr.ReadLine());
		}

		return true;
	}

	void AddItemToDB(string newItemStr, string newItemStr2)
	{
		// Fields are read in fixed order, so the file's column order must match exactly. The full
		// record has 31 columns, and a short line throws IndexOutOfRange.
		Item newItem = new Item();
		//split via commas
		string[] itemStringSplit = newItemStr.Split(',');
		int index = 0;
		//"6216,UP1_Dress008,Dress_Long,False,False,0,325,0,6,True,910,98,0,Gray,White,Gray,
		newItem.itemID = int.Parse(itemStringSplit[index++]); //int
		newItem.key =  itemStringSplit[index++]; //string
		newItem.slot = (Limbs.Slot)Enum.Parse(typeof(Limbs.Slot), itemStringSplit[index++]); //enum
		newItem.CelebrityItem = bool.Parse(itemStringSplit[index++]); //bool
		newItem.isUnderwear = bool.Parse(itemStringSplit[index++]); //bool
		newItem.formal = int.Parse(itemStringSplit[index++]); //int
		newItem.casual = int.Parse(itemStringSplit[index++]); //int
		newItem.nightlife = int.Parse(itemStringSplit[index++]); //int
		newItem.rarity = int.Parse(itemStringSplit[index++]); //int
		newItem.customPrice = bool.Parse(itemStringSplit[index++]); //bool
		newItem.cost = int.Parse(itemStringSplit[index++]); //int
		newItem.diamonds = int.Parse(itemStringSplit[index++]); //int
		newItem.shopUnlockLevel = int.Parse(itemStringSplit[index++]); //int
		newItem.qualityFormal = (Item.Quality)Enum.Parse(typeof(Item.Quality), itemStringSplit[index++]);
		newItem.qualityCasual = (Item.Quality)Enum.Parse(typeof(Item.Quality), itemStringSplit[index++]);
		newItem.qualityNightlife = (Item.Quality)Enum.Parse(typeof(Item.Quality), itemStringSplit[index++]);
		//"...DLC/Update2/Textures/Clothes/Dresses DRS/Long Narrow/UP1_Dress008,False,0.992,0.957,0.902,1.000,0.957,0.506,0.424,1.000,0.941,0.902,0.851,1.000,-1,-1";
		newItem.textureName = itemStringSplit[index++]; //string
		newItem.useMaskShader = bool.Parse(itemStringSplit[index++]); //bool
		// Each colour takes four floats in R, G, B, A order, for example 0.992,0.957,0.902,1.000.
		// They are read in the invariant culture, as the data writes them, whatever the machine's culture.
		newItem.color0 = new Color(float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture));
		newItem.color1 = new Color(float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture));
		newItem.color2 = new Color(float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture), float.Parse(itemStringSplit[index++], CultureInfo.InvariantCulture));
		//,-1,-1)";
		newItem.bi_tracking_ID = int.Parse(itemStringSplit[index++]);
		newItem.e_commerce_ID = int.Parse(itemStringSplit[index++]);

		//add the native clothing entry for both item sets
		ClothingInfo.Instance.AddEntry(newItemStr2);
		//we have to call calculate stats so that the native wardrobe recognizes it
		newItem.CalculateStats(false);
		//add to database
		Database.Instance.AddItem(newItem);
	}
}
