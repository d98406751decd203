/*
 * Tracks which magazine racks are stocked and restocks one region per day in a fixed rotation,
 * keeping that state in the player's Profile. Instance creates the singleton on first access.
 * Awake subscribes Save to Profile.onAboutToSave and then loads the stored state. Update compares
 * the current time with mNextRestockTime and calls NextDay, which moves the turn on, restocks that
 * region and refreshes the rack registered through SetCurrentRack. RackSearched empties a region's
 * rack, and GetSceneWithStockedRack reports a scene that still has one.
 */
using UnityEngine;
using System;
using System.Globalization;


public class MagazineRackManager : MonoBehaviour
{
	public enum Region{QuartierLatin, Salon, Montaigne, Cafe, LeMarais, None}
	DateTime mNextRestockTime;
	DateTime mLastRestockDate;
	Region whichRegionsTurn;
	
	EnvironmentClick mCurrentRack;
	
	static MagazineRackManager sInstance = null;
	public static MagazineRackManager Instance {
		get {
			if (sInstance == null) {
				GameObject go = new GameObject("_MagazineRackManager");
				sInstance = go.AddComponent<MagazineRackManager>();
				DontDestroyOnLoad(go);
			}
			return sInstance;
		}
	}

	static string saveDataID = "EnvironmentClick";
	/// <summary>
	/// Static and indexed by the Region values, so five slots cover QuartierLatin to LeMarais;
	/// Region.None has no slot.
	/// </summary>
	static bool[] stocked = new bool[5];

	void Awake()
	{		
		Profile.onAboutToSave += Save;
		LoadSaveGameData();
	}
	
	void Update()
	{
		
		// NextDay moves the restock time on by one day only, so after several missed days one day
		// is caught up on each frame until the time is passed.
		if (Tools.GetCurrentTime() > mNextRestockTime) {
			NextDay();
		}
	}
	
	void OnDestroy()
	{
		Profile.onAboutToSave -= Save;
	}
	 
	void LoadSaveGameData()
	{		
		string dataString = Profile.Instance.GetString(saveDataID);
		if(string.IsNullOrEmpty(dataString))
			ResetSaveData();
		else
		{
			// The saved form is "region date b0 b1 b2 b3 b4", for example "2 dd/MM/yyyy True False
			// True True True" for Montaigne's turn.
			string[] dataStrings = dataString.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			
			// A short string (an index out of range), a bad number, date or bool all land in the
			// catch and reset everything to defaults.
			try{
				whichRegionsTurn = (Region)int.Parse(dataStrings[0]);
				mNextRestockTime = DateTime.ParseExact(dataStrings[1] , "dd/MM/yyyy", CultureInfo.InvariantCulture);
				stocked[(int)Region.QuartierLatin] = bool.Parse(dataStrings[2]);
				stocked[(int)Region.Salon] = bool.Parse(dataStrings[3]);
				stocked[(int)Region.Montaigne] = bool.Parse(dataStrings[4]);			
				stocked[(int)Region.Cafe] = bool.Parse(dataStrings[5]);
				stocked[(int)Region.LeMarais] = bool.Parse(dataStrings[6]);
			}
			catch
			{					
				Debug.LogWarning(saveDataID + " had a corrupt save string");
				ResetSaveData();
			}
		}
	}
	
	void ResetSaveData()
	{
		whichRegionsTurn = Region.QuartierLatin;
		// Midnight tomorrow; the saved format keeps only the day, so a loaded time is always
		// midnight as well.
		mNextRestockTime = DateTime.Today.AddDays(1.0);
		
		for(int i = 0; i < stocked.Length; i++)
			stocked[i] = true;
	}
	
	void Save(Profile pro)
	{
		string dataString = ((int)whichRegionsTurn) + " " +
							mNextRestockTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		
		// Written in array order, which matches the Region order that LoadSaveGameData reads back.
		foreach(bool stock in stocked)
			dataString += " " + stock.ToString();
		
		Profile.Instance.Set(saveDataID, dataString);
	}
	
	void NextDay()
	{
		// Only QuartierLatin, Montaigne and LeMarais rotate; any other value is left unchanged and
		// is restocked again.
		switch(whichRegionsTurn)
		{
		case Region.QuartierLatin:
			whichRegionsTurn = Region.Montaigne;
			break;
		case Region.Montaigne:
			whichRegionsTurn = Region.LeMarais;
			break;
		case Region.LeMarais:
			whichRegionsTurn = Region.QuartierLatin;
			break;
		}
		
		stocked[(int)whichRegionsTurn] = true;
		
		mNextRestockTime = mNextRestockTime.AddDays(1.0);
		
		// The rack in the current scene is refreshed at once when its region's turn comes up.
		if(mCurrentRack != null && mCurrentRack.regionOfObject == whichRegionsTurn){
			mCurrentRack.Restock();
		}
	}
	
	public bool GetStockData(Region region)
	{
		return stocked[(int)region];
	}
	
	public void RackSearched(Region region)
	{		
		// Region.None equals the array length, so it is skipped instead of indexing past the end.
		if(stocked.Length > (int)region)
			stocked[(int)region] = false;
		
		FashionistaEventTracker.Instance.RegisterEvent("Magazine Rack");		
	}
	
	public string GetSceneWithStockedRack()
	{
		Region reg = Region.None;
		
		// The loop keeps the last stocked rotating region, so LeMarais wins over Montaigne, which wins over
		// QuartierLatin; Salon and Cafe have no scene of their own and are passed over.
		for(int i = 0; i < stocked.Length; i++)
		{
			if(stocked[i] && i != (int)Region.Salon && i != (int)Region.Cafe)
				reg = (Region)i;
		}
		
		switch(reg)
		{
		case Region.LeMarais:
			return "LeMarais";
		case Region.Montaigne:
			return "Montaigne";
		case Region.QuartierLatin:
			return "LatinQuarter";
		}
		
		return string.Empty;
	}
	
	public void SetCurrentRack(EnvironmentClick rack)
	{
		mCurrentRack = rack;
	}
}
