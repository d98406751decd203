/*
 * Keeps the party events offered in four city regions, saves and restores them through Profile,
 * and runs the one event the player is attending. Start restores saved random events from a
 * comma-joined ID list, tops each region up to six events, reads the celebrity table and localizes
 * names. Save is hooked to Profile.onAboutToSave and writes each listed event, plus the active
 * one, as comma-separated records that LoadEvent and ResumeEvent read back by position. StartEvent
 * moves a listed event into mActiveEvent, loads its scene and may attach a quest; EndEvent clears
 * both. IDs above 999 mark random events, 999 the tutorial event, and celebrity events are only
 * added with IDs up to 999.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the first instance to run Start becomes Instance. A later copy still subscribes its own
/// Save and fills its own lists, but Instance never returns it.
/// </summary>
public class EventsManager : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////////////
	// Enums
	//////////////////////////////////////////////////////////////////////////////////////
	#region enums
	public enum Region
	{
		/// <summary>
		/// Region names are written with ToString and read back with case-insensitive Enum.Parse.
		/// Renaming a member stops events saved under the old name from loading.
		/// </summary>
		QuartierLatin,
		AvenueMontaigne,
		LeMarais,
		FaubourgSaintHonore
	}
	
	public enum CelebrityNames
	{
		MissGala,
		NickyWelthie,
		KarenBrown,
		TilaBlanks,
		EllyTutu,
		ViolettaDemance,
		Rienne,
		EmmaWinter,
		JaneTree,
		MaloryCollard,
		Louise
	}
	
	public enum CelebrityCategory
	{
		/// <summary>
		/// Set from the category column text in LoadCelebrityEventsData. A row whose text matches
		/// no case keeps the default, FamousFaces.
		/// </summary>
		FamousFaces,
		PaparazziMagnets,
		SparklingSuperstars
	}
	
	public enum EventLocation
	{
		/// <summary>
		/// Saved by name and parsed back in LoadEvent. StartEvent chooses the scene to load from
		/// this value.
		/// </summary>
		WineCellar,
		NightClub,
		Tutorial,
		Banquet,
		Park
	}
	
	public enum EventStyleType
	{
		/// <summary>
		/// StartEvent casts this to int for analytics, so Casual is 0, Nightlife 1, Formal 2 and
		/// None 3. Reordering the members changes the reported numbers and the None check there.
		/// </summary>
		Casual,
		Nightlife,
		Formal,
		None
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Delegates
	//////////////////////////////////////////////////////////////////////////////////////
	#region delegates
	public delegate void CallbackFunction();
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Structs
	//////////////////////////////////////////////////////////////////////////////////////
	#region structs
	[System.Serializable]
	public class LocationAndClothingWeights
	{
		/// <summary>
		/// The class is serializable and kept in a public list on the MonoBehaviour, so entries can
		/// be set in the Unity inspector. A location with no entry gets weight 1 for each garment
		/// from GetClothingWeightsForLocation.
		/// </summary>
		public EventLocation location;
		public int spawnShortDressWeight 	= 1;
		public int spawnLongDressWeight 	= 1;
		public int spawnPantsWeight 		= 1;
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Classes
	//////////////////////////////////////////////////////////////////////////////////////
	#region classes
	public class RandomNPC
	{
		/// <summary>
		/// The name doubles as the spawned GameObject's name. Save finds the NPC with
		/// GameObject.Find(name) to read its worn clothes and super battler flag, and RemoveNPC
		/// matches on it.
		/// </summary>
		public string name;
		public bool Male;
		public List<int> clothes;
		public int lipColorID;
		public int hairColorID;
		public int skinToneID;
		public int followers;
		public int closetSize;
		public int level;
		public int style;
		public int	happiness;
		public int manliness;
		public BFManager.Job job;
		public bool superBattler;
		public Color eyeColor = new Color(0.0f,0.65098f,0.57647f,1.0f);
		public bool defeated;
		public bool isFollower;
		public string uniqueName;
		public SocialPlugin.SNS sns;
		public string uId;
		
		//NPC's have a max StyleType and cannot buy higher than their StyleType.
		public Clothing.StyleType maxStyleType = Clothing.StyleType.None;
	}
	
	/// <summary>
	/// Built by LoadCelebrityEventsData from one row of the celebrity table. Unlocked and completed
	/// are set there from whether the row's ID text appears in the saved lists, so the true default
	/// of Unlocked is overwritten for every loaded row.
	/// </summary>
	public class CelebrityNPC
	{
		public int ID;
		public string Name;
		public int XP;
		public int Coins;
		public int Style;
		public bool Unlocked = true;
		public bool completed;
		public CelebrityCategory category;
		public int giftID;
	}
	
	public class SocialEvent
	{
		/// <summary>
		/// Every field from ID to secondsPassedSinceStarted is written in a fixed order by
		/// SaveEventsFromList and Save, and read back by index in LoadEvent. A new saved field must
		/// go in the same position in all three.
		/// </summary>
		public int ID;
		public string name;
		public Region region;
		public int NPCID;
		public int XP;
		public int coins;
		public int style;
		public int following;
		public BFManager.JobCategory exclusiveType;
		public EventLocation location;
		/// <summary>
		/// If more than one of casual, formal and night is true, GetStyleType returns the first one
		/// in that order.
		/// </summary>
		public bool casual;
		public bool formal;
		public bool night;
		public string hostName;
		public bool celebrityUnlocked;
		/// <summary>
		/// Counted down by UpdateActiveEventWithBattleWon, which reports the event quest done when
		/// it reaches zero. AddCelebrityEvent starts celebrity events at 1.
		/// </summary>
		public int battlesLeftToComplete;
		public string hostClothes = string.Empty;
		public bool isCelebrityEvent;
		//UNLOCALIZED FIELDS
		public int randNameIndex;
		/// <summary>
		/// IsEventHostNameTaken compares against this field to find whether a host index is already
		/// used by a listed event.
		/// </summary>
		public int randHostIndex;
		public int hostLipColorID;
		public int hostHairColorID;
		public int hostSkinToneID;
		public Color hostEyeColor = new Color(0.0f,0.65098f,0.57647f,1.0f);
		public string hostNameKey;
		public string eventNameKey;
		public DateTime startTime;
		public bool eventStarted;
		/// <summary>
		/// Filled by GenerateRandomNPCsEvent when StartEvent runs, or by ResumeEvent from saved
		/// data. It is not part of the per-event record; Save writes it only for the active event,
		/// in the additional data string.
		/// </summary>
		public List<RandomNPC> randomNPCs = new List<RandomNPC>();
		
		/// <summary>
		/// Removes only the first NPC whose name equals NPCName, then stops. If no name matches,
		/// the list is unchanged.
		/// </summary>
		public void RemoveNPC(string NPCName)
		{
			for(int i=0; i<randomNPCs.Count; i++)
			{
				if(randomNPCs[i].name.Equals(NPCName))
				{
					randomNPCs.RemoveAt(i);
					return;
				}
			}
		}
		
		/// <summary>
		/// Backing total for the property below. Reading this field directly skips the catch-up
		/// that the getter performs.
		/// </summary>
		public int mSecondsPassedSinceStarted;
		/// <summary>
		/// Each read while eventStarted is true adds the seconds since startTime to the stored
		/// total and moves startTime up to now, so a span is counted once. Save reads this once
		/// per event.
		/// </summary>
		public int secondsPassedSinceStarted
		{
			get
			{
				if(eventStarted)
				{
					DateTime currentTime = Tools.GetCurrentTime();
					// Worked example: if startTime is t and now is t+4.5 s, then 4 seconds are
					// added and startTime moves to t+4 s. The leftover half second is counted on a
					// later read.
					TimeSpan difference = currentTime.Subtract(startTime);
					mSecondsPassedSinceStarted += (int)difference.TotalSeconds;
					startTime = startTime.AddSeconds((int)difference.TotalSeconds);
				}
				return mSecondsPassedSinceStarted;
			}
			// Sets the total without touching startTime or eventStarted. LoadEvent calls this
			// while eventStarted is still false, so the restored value is stored unchanged.
			set
			{
				mSecondsPassedSinceStarted = value;
			}
		}
		
		/// <summary>
		/// Example: casual false, formal true and night true returns Formal. All three false
		/// returns None.
		/// </summary>
		public EventStyleType GetStyleType()
		{
			if(casual)
			{
				return EventStyleType.Casual;
			}
			else if(formal)
			{
				return EventStyleType.Formal;
			}
			else if(night)
			{
				return EventStyleType.Nightlife;
			}
			return EventStyleType.None;
		}
		
		/// <summary>
		/// Maps the job category to the number StartEvent sends to analytics: Fashion 1, Movies 2,
		/// Media 3, Music 4. None and every other category give 0.
		/// </summary>
		public int GetExclusiveTypeBiTIndex()
		{
			switch(exclusiveType)
			{
			//All
			default:
				return 0;
			//Fashion
			case BFManager.JobCategory.Fashion:
				return 1;
			//Movies
			case BFManager.JobCategory.Movies:
				return 2;
			//Media
			case BFManager.JobCategory.Media:
				return 3;
			//Music
			case BFManager.JobCategory.Music:
				return 4;
			}
		}
		
		public string GetLocalizedEventName()
		{
			string localizedName = string.Empty;
			// The localized event name is used as a format string with the localized host name as
			// {0}. A translation with no placeholder comes back unchanged.
			localizedName = string.Format(LocalizationText.GetText(eventNameKey),
			                              LocalizationText.GetText(hostNameKey));
		
			return localizedName;
		}
	#endregion
	}

	//////////////////////////////////////////////////////////////////////////////////////
	// Class Fields
	//////////////////////////////////////////////////////////////////////////////////////
	#region class_fields
	private CallbackFunction 								mCallbackFunction	= null;

	/// <summary>
	/// Maps a celebrity ID to the rest of its table row after the first comma. AddCelebrityEvent
	/// splits that remainder, so its index 0 is the row's second column.
	/// </summary>
	public Dictionary<int, string> CelebrityEventsData = new Dictionary<int, string>();
	/// <summary>
	/// Each region list holds the events offered there. Save, FindEvent, RemoveEventFromLists,
	/// PurgeRandomEvents and LocalizeEvents walk all four.
	/// </summary>
	public List<SocialEvent> Events_QuartierLatin 		= new List<SocialEvent>();
	public List<SocialEvent> Events_AvenueMontaigne 	= new List<SocialEvent>();
	public List<SocialEvent> Events_LeMarais 			= new List<SocialEvent>();
	public List<SocialEvent> Events_FaubourgSaintHonore = new List<SocialEvent>();
	/// <summary>
	/// Read by the static GetClothingWeightsForLocation through Instance.
	/// </summary>
	public List<LocationAndClothingWeights> locationClothingWeights = new List<LocationAndClothingWeights>();
	
	/// <summary>
	/// Null until LoadCelebrityEventsData runs from Start. IsCelebrityUnlocked and GetCelebrityName
	/// loop over it, so they must not be called earlier.
	/// </summary>
	public List<CelebrityNPC> 	Celebrities;
	/// <summary>
	/// Both lists hold celebrity IDs as text. Save writes each ID followed by a comma, and
	/// LoadCelebrityEventsData splits them back, dropping the empty piece after the last comma.
	/// </summary>
	public List<string> 		unlockedCelebs;
	public List<string> 		completedCelebs;
	
	private RandomEventsGenData	eventsGenData;
	/// <summary>
	/// The scene that was loaded when StartEvent ran. It is saved as the first field of the
	/// additional data and loaded again by LoadLastScene.
	/// </summary>
	public string mLastScene	= string.Empty;
	
	/// <summary>
	/// Set by ResumeEvent when a saved NPC has no clothes IDs. It is reset when that method ends
	/// the event.
	/// </summary>
	private bool 				badNPCData 		= false;
	/// <summary>
	/// Quest attached by StartEvent, or restored by ResumeEvent from the saved quest ID. EndEvent
	/// ends the quest and sets this back to null.
	/// </summary>
	public Quest 				mEventQuest 	= null;
	/// <summary>
	/// Set to true by ShowLeavePartyWarning when there is no active event to leave.
	/// </summary>
	public bool 				mEndEvent 		= true;
	
	/// <summary>
	/// Once started, a random event is no longer in any region list and exists only here. Save
	/// writes it under "currentEvent".
	/// </summary>
	public SocialEvent mActiveEvent 			= null;
	#endregion

	//////////////////////////////////////////////////////////////////////////////////////
	// Singleton
	//////////////////////////////////////////////////////////////////////////////////////
	#region singleton
	private static EventsManager mInstance = null;
	public static EventsManager Instance
	{
		get { return mInstance; }
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Public Interface
	//////////////////////////////////////////////////////////////////////////////////////
	#region public_interface
	void Start()
	{
		// Keeps the first instance. Any later one leaves Instance unchanged.
		if(mInstance == null )
		{
			mInstance = this;
		}
		
		// Removed again in OnDestroy, so a destroyed manager is not called when the profile saves.
		Profile.onAboutToSave += Save;
		
		// Must be set before PopulateEvents and LocalizeEvents, which both call into it.
		eventsGenData = RandomEventsGenData.Instance;
		
		//Load from saved state
		string EventIDs = Profile.Instance.GetString("RndEventIDs");
		
		// Save writes the IDs as, for example, "1003,1007," with a trailing comma.
		// RemoveEmptyEntries drops the empty piece after it.
		if(!string.IsNullOrEmpty(EventIDs))
		{
			string[] IDs = EventIDs.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
			
			if(IDs.Length>0)
			{
				for(int i=0; i<IDs.Length; i++)
				{
					// Each loaded event goes back into its region list. An ID with no saved record
					// returns null and adds nothing.
					LoadEvent(IDs[i]);
				}
			}
		}
		
		// Runs after the saved events are back, so GenerateEvents only tops each list up to six
		// instead of replacing what was loaded.
		PopulateEvents();
		
		LoadCelebrityEventsData();
		
		LocalizeEvents();
	}
	
	//If we're loading from a saved state, we don't want to use a seed for
	//randomness. Load events here and insert them into the lists
	public SocialEvent LoadEvent(string evID)
	{
		string Data;
		
		// The key "currentEvent" reads the active event's record written by Save. Any other value
		// is an event ID and reads "RndEvent" plus that ID.
		if (evID == "currentEvent") {
			Data = Profile.Instance.GetString ("currentEvent");
		
		} else {
			Data = Profile.Instance.GetString ("RndEvent" + evID);
		}

		
		if(!string.IsNullOrEmpty(Data))
		{	
			// Fields are read by position, 0 to 28, in the order SaveEventsFromList writes them. A
			// record with fewer fields throws IndexOutOfRangeException, and text that is not a
			// number throws FormatException, since neither the indexer nor the Parse calls has a
			// fallback.
			string[] evDatum = Data.Split(',');
			
			if(evDatum.Length>0)
			{
				SocialEvent se 			= new SocialEvent();
				se.ID 					= int.Parse(evDatum[0]);
				se.name					= evDatum[1];
				se.region 				= (Region) Enum.Parse(typeof(Region), evDatum[2],true);
				se.XP 					= int.Parse(evDatum[3]);
				se.coins 				= int.Parse(evDatum[4]);
				se.style 				= int.Parse(evDatum[5]);
				se.following 			= int.Parse(evDatum[6]);
				se.exclusiveType 		= (BFManager.JobCategory) Enum.Parse(typeof(BFManager.JobCategory), evDatum[7],true);
				se.location 			= (EventLocation) Enum.Parse(typeof(EventLocation), evDatum[8],true);
				se.casual 				= bool.Parse(evDatum[9]);
				se.formal 				= bool.Parse(evDatum[10]);
				se.night 				= bool.Parse(evDatum[11]);
				se.hostName 			= evDatum[12];
				se.celebrityUnlocked 	= bool.Parse(evDatum[13]);
				se.battlesLeftToComplete= int.Parse(evDatum[14]);
				se.hostClothes			= evDatum[15];
				se.isCelebrityEvent 	= bool.Parse(evDatum[16]);
				se.randNameIndex		= int.Parse(evDatum[17]);
				se.randHostIndex 		= int.Parse(evDatum[18]);
				se.hostLipColorID		= int.Parse(evDatum[19]);
				se.hostHairColorID		= int.Parse(evDatum[20]);
				se.hostSkinToneID		= int.Parse(evDatum[21]);
				// The color parts are written and read with the invariant culture, so the decimal
				// mark is always a point. A comma would split a number into two fields.
				se.hostEyeColor			= new Color(float.Parse(evDatum[22], CultureInfo.InvariantCulture),
				                               		float.Parse(evDatum[23], CultureInfo.InvariantCulture),
				                               		float.Parse(evDatum[24], CultureInfo.InvariantCulture),
				                               		float.Parse(evDatum[25], CultureInfo.InvariantCulture));
				se.eventNameKey			= evDatum[26];
				se.hostNameKey			= evDatum[27];
				// Assigned while eventStarted is still false, so the getter's catch-up cannot run
				// and the saved total is kept as is.
				se.secondsPassedSinceStarted = int.Parse(evDatum[28]);
				// The active event is only returned to the caller. It is not added to a region
				// list.
				if(evID != "currentEvent")
				{
					//insert this event back into the appropriate region list
					if(se.region == Region.QuartierLatin)
					{
						Events_QuartierLatin.Add(se);
					}
					else if(se.region == Region.AvenueMontaigne)
					{
						Events_AvenueMontaigne.Add(se);
					}
					else if(se.region == Region.LeMarais)
					{
						Events_LeMarais.Add(se);
					}
					else if(se.region == Region.FaubourgSaintHonore)
					{
						Events_FaubourgSaintHonore.Add(se);
					}
				}
				// Restarting the clock at load means time spent while the game was closed is not
				// counted. Only the saved total plus time since loading accumulates.
				se.startTime			= Tools.GetCurrentTime();
				se.eventStarted 		= true;
				
				return se;
			}
		}
		return null;
	}
	
	public static void GetClothingWeightsForLocation(EventLocation location, out int shortDressWeight, out int longDressWeight, out int pantsWeight)
	{
		// Every matching entry overwrites the outputs, so if a location appears twice the last
		// entry wins. With no Instance or no matching entry, all three weights stay 1.
		shortDressWeight 	= 1;
		longDressWeight 	= 1;
		pantsWeight 		= 1;
		
		// Uses the implicit bool conversion of UnityEngine.Object, which is false for a missing or
		// destroyed manager.
		if(Instance)
		{
			foreach(LocationAndClothingWeights locClothWeights in Instance.locationClothingWeights)
			{
				if(location == locClothWeights.location)
				{
					shortDressWeight 	= locClothWeights.spawnShortDressWeight;
					longDressWeight 	= locClothWeights.spawnLongDressWeight;
					pantsWeight 		= locClothWeights.spawnPantsWeight;
				}
			}
		}
	}

	public void PurgeRandomEvents()
	{
		PurgeRandomEventsFromList(Events_QuartierLatin);
		PurgeRandomEventsFromList(Events_AvenueMontaigne);
		PurgeRandomEventsFromList(Events_LeMarais);
		PurgeRandomEventsFromList(Events_FaubourgSaintHonore);
	}
	
	public void PurgeRandomEventsFromList(List<SocialEvent> eventsList)
	{		
		// Walks backwards so that removing an item does not shift the next item to be checked into
		// an index already visited.
		for(int i=eventsList.Count-1; i>=0; i--)
		{
			// Only random events, with IDs of 1000 and up, are removed. The tutorial event (999)
			// and celebrity events stay.
			if(eventsList[i].ID > 999)
			{
				if(Profile.Instance)
				{
					// Deleting the saved record stops the event from coming back on the next load.
					Profile.Instance.Remove("RndEvent"+eventsList[i].ID);
				}
				eventsList.Remove(eventsList[i]);
			}
		}
	}

	public void PopulateEvents()
	{
		if(PlayerStats.Instance)
		{
			// The tutorial event is created only while the tutorial is at the AddBattleEvent stage
			// and Quartier Latin has no events yet. This keeps it from being added twice.
			if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent &&
				Events_QuartierLatin.Count == 0)
			{
				SocialEvent tutorialEvent = new SocialEvent();
				// ID 999 is not counted as random by IsRandomEvent, so purging leaves it and
				// StartEvent attaches no quest to it.
				tutorialEvent.ID = 999;
                tutorialEvent.name = "STORYEVENT_1";
				tutorialEvent.hostNameKey = "TUTORIAL_GIVER";
				tutorialEvent.eventNameKey = "STORYEVENT_1";
				tutorialEvent.region = Region.QuartierLatin;
				tutorialEvent.style = 11;
				tutorialEvent.following = 0;
				tutorialEvent.exclusiveType = BFManager.JobCategory.None;
				tutorialEvent.location = EventLocation.Tutorial;
				tutorialEvent.XP = 100;
				tutorialEvent.coins = 150;
				Events_QuartierLatin.Add(tutorialEvent);
				tutorialEvent.casual = false;
				tutorialEvent.formal = false;
				tutorialEvent.night = true;
				tutorialEvent.hostName = LocalizationText.GetText("TUTORIAL_GIVER");
				tutorialEvent.celebrityUnlocked = false;
				tutorialEvent.isCelebrityEvent = false;
			}
			else if((int)PlayerStats.Instance.tutorialStage > 4)
			{
				// The tutorial event is dropped before filling, so it does not take one of the six
				// places.
				RemoveEventFromLists(999);	//tutorial event
				GenerateEvents(Events_QuartierLatin, Region.QuartierLatin);
				GenerateEvents(Events_AvenueMontaigne, Region.AvenueMontaigne);
				GenerateEvents(Events_LeMarais, Region.LeMarais);
				GenerateEvents(Events_FaubourgSaintHonore, Region.FaubourgSaintHonore);
			}
		}
		// Runs even when PlayerStats.Instance is missing, so names of events already in the lists
		// are still localized.
		LocalizeEvents();
	}
	
	private void LoadCelebrityEventsData()
	{
		// All three lists are rebuilt from scratch. CelebrityEventsData is not cleared, so this
		// method runs only once per instance.
		Celebrities 		= new List<CelebrityNPC>();
		unlockedCelebs 		= new List<string>();
		completedCelebs 	= new List<string>();

		string unlockedCelebData 	= Profile.Instance.GetString("unlockedCelebs");
		string completedCelebData 	= Profile.Instance.GetString("completedCelebs");

		string[] unlockedCelebArray = unlockedCelebData.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		if(unlockedCelebArray.Length > 0)
		{
			foreach(string celeb in unlockedCelebArray)
			{
				unlockedCelebs.Add(celeb);
			}
		}
		
		string[] completedCelebArray = completedCelebData.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		if(completedCelebArray.Length > 0)
		{
			foreach(string celeb in completedCelebArray)
			{
				completedCelebs.Add(celeb);
			}
		}

		// The table is a text asset loaded from Resources. Its rows are split on plain commas, so
		// no column may contain a comma.
		TextAsset textData = Resources.Load("GameData/CelebrityEventsData") as TextAsset;
		System.IO.StringReader filereader = new System.IO.StringReader(textData.text); 

		if (filereader != null) 
		{ 
			// The first line is the header and is discarded.
			string lineString = filereader.ReadLine(); // skipping the header 
			while((lineString = filereader.ReadLine()) != null)
			{
				// Only the first comma splits key from value here. For a row "4,LeMarais,…" the
				// key is 4 and the value starts at "LeMarais". A repeated ID makes Dictionary.Add
				// throw ArgumentException.
				int commaIndex = lineString.IndexOf(",");
				CelebrityEventsData.Add(int.Parse(lineString.Substring(0, commaIndex)), lineString.Substring(commaIndex+1));
				string[] lineArray 					= lineString.Split(',');
				CelebrityNPC celeb 					= new CelebrityNPC();
				celeb.ID 							= int.Parse(lineArray[0]);
				// The name is the text after the first '*' in column 12. If there is no '*',
				// IndexOf gives -1, the start index becomes 0, and the whole text is used.
				celeb.Name 							= lineArray[12].Substring(lineArray[12].IndexOf("*")+1);
				celeb.XP 							= int.Parse(lineArray[3]);
				celeb.Coins 						= int.Parse(lineArray[4]);
				celeb.Style 						= int.Parse(lineArray[5]);
				switch(lineArray[14])
				{
				case "Famous Faces":
					celeb.category = CelebrityCategory.FamousFaces;
					break;
				case "Paparazzi Magnets":
					celeb.category = CelebrityCategory.PaparazziMagnets;
					break;
				case "Sparkling Superstars":
					celeb.category = CelebrityCategory.SparklingSuperstars;
					break;
				}
				celeb.giftID						= int.Parse(lineArray[15]);
				// Membership is tested on the ID text. Row ID "5" is unlocked only if "5" was
				// saved in unlockedCelebs.
				celeb.Unlocked 						= unlockedCelebs.Contains(lineArray[0]);
				celeb.completed 					= completedCelebs.Contains(lineArray[0]);
				Celebrities.Add(celeb); 
			} 

		} 
	}

	public void GenerateEvents(List<SocialEvent> eventList, Region region)
	{
		if(!PlayerStats.Instance)
		{
			return;
		}
		
		// Tops the list up to exactly six events. A list holding 4 gets 2 new ones; a list of six
		// or more is left alone.
		if(eventList.Count < 6)
		{
			for(int i=eventList.Count; i < 6; i++)
			{
				// Passes the player's level minus one to the generator. The trailing false is
				// given to RandomizeEvent unchanged.
				eventList.Add(eventsGenData.RandomizeEvent(PlayerStats.Instance.level-1, region, false));
			}
		}
	}
	
	public void LocalizeEvents()
	{
		// Each entry is replaced by whatever LocalizeEventNames returns, so that method may hand
		// back the same object or a new one.
		for(int i=0; i<Events_QuartierLatin.Count; i++)
		{
			Events_QuartierLatin[i] = eventsGenData.LocalizeEventNames(Events_QuartierLatin[i]);
		}
		
		for(int i=0; i<Events_LeMarais.Count; i++)
		{
			Events_LeMarais[i] = eventsGenData.LocalizeEventNames(Events_LeMarais[i]);
		}
		
		for(int i=0; i<Events_FaubourgSaintHonore.Count; i++)
		{
			Events_FaubourgSaintHonore[i] = eventsGenData.LocalizeEventNames(Events_FaubourgSaintHonore[i]);
		}
		
		for(int i=0; i<Events_AvenueMontaigne.Count; i++)
		{
			Events_AvenueMontaigne[i] = eventsGenData.LocalizeEventNames(Events_AvenueMontaigne[i]);
		}
	}
	
	public bool IsRandomEvent(SocialEvent e)
	{
		// Random events are exactly those with IDs of 1000 and up. The tutorial (999) and
		// celebrity events fall below.
		return e.ID > 999;
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Private Methods
	//////////////////////////////////////////////////////////////////////////////////////
	#region private methods
	//Save event IDs for events that haven't been started yet
	private void Save(Profile pro)
	{
		// Each listed event's full record is written by SaveEventsFromList under "RndEvent" plus
		// its ID; only the IDs collect in this string.
		string evIDs = string.Empty;
		
		//dump all ids into a string
		evIDs += SaveEventsFromList(Events_QuartierLatin);
		evIDs += SaveEventsFromList(Events_AvenueMontaigne);
		evIDs += SaveEventsFromList(Events_LeMarais);
		evIDs += SaveEventsFromList(Events_FaubourgSaintHonore);
		
		// Read back in Start to decide which "RndEvent" records to load.
		Profile.Instance.Set("RndEventIDs", evIDs);
		
		//save modified event and save on off chance the loading screen doesn't kick in
		if(mActiveEvent != null)
		{
			// Uses the same 29-field layout as SaveEventsFromList, so LoadEvent("currentEvent")
			// can read it. Reading secondsPassedSinceStarted here also adds the time since the
			// last read.
			string currEv = mActiveEvent.ID+","+mActiveEvent.name+","+
							mActiveEvent.region.ToString()+","+
							mActiveEvent.XP.ToString()+","+
							mActiveEvent.coins.ToString()+","+
							mActiveEvent.style.ToString()+","+
							mActiveEvent.following.ToString()+","+
							mActiveEvent.exclusiveType.ToString()+","+
							mActiveEvent.location.ToString()+","+
							mActiveEvent.casual.ToString()+","+
							mActiveEvent.formal.ToString()+","+
							mActiveEvent.night.ToString()+","+
							mActiveEvent.hostName+","+
							mActiveEvent.celebrityUnlocked.ToString()+","+
							mActiveEvent.battlesLeftToComplete.ToString()+","+
							mActiveEvent.hostClothes.ToString()+","+
							mActiveEvent.isCelebrityEvent.ToString()+","+
							mActiveEvent.randNameIndex.ToString()+","+
							mActiveEvent.randHostIndex.ToString()+","+
							mActiveEvent.hostLipColorID.ToString()+","+
							mActiveEvent.hostHairColorID.ToString()+","+
							mActiveEvent.hostSkinToneID.ToString()+","+
							mActiveEvent.hostEyeColor.r.ToString(CultureInfo.InvariantCulture)+","+
							mActiveEvent.hostEyeColor.g.ToString(CultureInfo.InvariantCulture)+","+
							mActiveEvent.hostEyeColor.b.ToString(CultureInfo.InvariantCulture)+","+
							mActiveEvent.hostEyeColor.a.ToString(CultureInfo.InvariantCulture)+","+
							mActiveEvent.eventNameKey+","+
							mActiveEvent.hostNameKey+","+
							mActiveEvent.secondsPassedSinceStarted.ToString();
	
			Profile.Instance.Set("currentEvent", currEv);
			
			// The additional data starts with the scene to return to, then the quest ID, or -1
			// when no quest is attached.
			string eventAdditionalData = mLastScene+",";
			
			if(mEventQuest != null)
			{
				eventAdditionalData += mEventQuest.ID;
			}
			else
			{
				eventAdditionalData += "-1";
			}
			
			// Party NPCs are written only for random events. Events below 1000 rebuild their NPCs
			// in ResumeEvent through InitializeCelebrityEvent.
			if(mActiveEvent.ID >= 1000)
			{	
				//this is where we'll save basic party npc data
				eventAdditionalData += "," + mActiveEvent.randomNPCs.Count;
				foreach(RandomNPC npc in mActiveEvent.randomNPCs)
				{
					bool npcIsSuperBattler = false;
					// Each NPC adds 19 fields: name, Male, clothes, then followers, closetSize,
					// level, style, happiness, manliness, job, superBattler, hair, lip, skin, the
					// four eye color parts, and defeated.
					eventAdditionalData += "," + npc.name + "," + npc.Male + ",";
					
					// The NPC must still be in the scene under its name. If it is not, the clothes
					// field stays empty and superBattler is false, and ResumeEvent then treats
					// that NPC's data as corrupt.
					GameObject npcGo = GameObject.Find(npc.name);
					if(npcGo)
					{
						WearClothes wearClothes = npcGo.GetComponent<WearClothes>();
						if(wearClothes)
						{
							foreach(int ID in wearClothes.clothesIDs)
							{
								// Clothes IDs are joined with '*' so they stay in one comma field.
								// IDs 12, 40 and 7 give "12*40*7*".
								eventAdditionalData += ID.ToString() + "*";
							}
						}
						NPCClick nc = npcGo.GetComponent<NPCClick>();
						if(nc)
						{
							// The flag comes from the live NPCClick stats, not from
							// npc.superBattler.
							npcIsSuperBattler = nc.stats.superBattler;
						}
					}
					
					eventAdditionalData += 	"," + npc.followers.ToString() +"," + npc.closetSize.ToString() + "," + 
											npc.level.ToString() + "," + npc.style.ToString() + "," + npc.happiness.ToString() + "," + 
											npc.manliness.ToString() + "," +npc.job.ToString() + "," + npcIsSuperBattler.ToString() + "," + 
											npc.hairColorID.ToString() + "," + npc.lipColorID.ToString() + "," + 
											npc.skinToneID.ToString() + "," + npc.eyeColor.r.ToString(CultureInfo.InvariantCulture) + "," + 
											npc.eyeColor.g.ToString(CultureInfo.InvariantCulture) + "," + npc.eyeColor.b.ToString(CultureInfo.InvariantCulture) + "," + 
											npc.eyeColor.a.ToString(CultureInfo.InvariantCulture) + "," + npc.defeated.ToString();
				}
			}
			
			Profile.Instance.Set("currEventAdditionalData", eventAdditionalData);
		}
		
		//save celebrity events data
		string unlockedCelebData 	= string.Empty;
		// Each ID gets a trailing comma, which LoadCelebrityEventsData drops with
		// RemoveEmptyEntries.
		foreach(string celeb in unlockedCelebs)
		{
			unlockedCelebData += celeb + ",";
		}
		Profile.Instance.Set("unlockedCelebs", unlockedCelebData);
        string completedCelebData 	= string.Empty;
		foreach(string celeb in completedCelebs)
		{
			completedCelebData += celeb + ",";
		}
		Profile.Instance.Set("completedCelebs", completedCelebData);
	}
	
	string SaveEventsFromList(List<SocialEvent> eventList)
	{
		// Returns "ID," for each event in order. A list with events 1001 and 1002 gives
		// "1001,1002,".
		string retV = string.Empty;
		
		foreach(SocialEvent se in eventList)
		{
			//store ID in the singular events datastring
			retV += se.ID + ",";
			
			//store individual datastrings
			string data = se.ID+","+se.name+","+
							se.region.ToString()+","+
							se.XP.ToString()+","+
							se.coins.ToString()+","+
							se.style.ToString()+","+
							se.following.ToString()+","+
							se.exclusiveType.ToString()+","+
							se.location.ToString()+","+
							se.casual.ToString()+","+
							se.formal.ToString()+","+
							se.night.ToString()+","+
							se.hostName+","+
							se.celebrityUnlocked.ToString()+","+
							se.battlesLeftToComplete.ToString()+","+
							se.hostClothes.ToString()+","+
							se.isCelebrityEvent.ToString()+","+
							se.randNameIndex.ToString()+","+
							se.randHostIndex.ToString()+","+
							se.hostLipColorID.ToString()+","+
							se.hostHairColorID.ToString()+","+
							se.hostSkinToneID.ToString()+","+
							se.hostEyeColor.r.ToString(CultureInfo.InvariantCulture)+","+
							se.hostEyeColor.g.ToString(CultureInfo.InvariantCulture)+","+
							se.hostEyeColor.b.ToString(CultureInfo.InvariantCulture)+","+
							se.hostEyeColor.a.ToString(CultureInfo.InvariantCulture)+","+
							se.eventNameKey+","+
							se.hostNameKey+","+
							se.secondsPassedSinceStarted.ToString();
			
			Profile.Instance.Set("RndEvent"+se.ID, data);
		}
		
		return retV;
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////////////////
	// Public Methods
	//////////////////////////////////////////////////////////////////////////////////////
	#region public_methods
	public string StartEvent(int eventID)
	{
		// An unknown ID does nothing, and the method still returns an empty string.
		SocialEvent se = FindEvent(eventID);
		if(se != null)
		{
			//initialize event
			se.eventStarted = true;
			// Starting the clock here lets secondsPassedSinceStarted measure the time spent in
			// this event.
			se.startTime = Tools.GetCurrentTime();
			
			if(mActiveEvent != null)
			{
				// A running event is ended first and logged as an interruption. This has to happen
				// before mActiveEvent is replaced, because EndEvent clears it.
				EndEvent(true);
			}
			
			mActiveEvent = se;
			
			eventsGenData.GenerateRandomNPCsEvent(mActiveEvent );
			
			// Read before the loading screen switches scenes, so it names the scene to return to
			// after the event.
			mLastScene = Application.loadedLevelName;
			
			// The tutorial event and celebrity events get no event quest.
			if(mActiveEvent.ID != 999 && !mActiveEvent.isCelebrityEvent)
			{
				mEventQuest = PlayerQuests.Instance.AddEventQuest(mActiveEvent);
			}
			
			if(IsRandomEvent(mActiveEvent))
			{
				// A started random event leaves its region list and loses its saved record. From
				// here it is saved only as "currentEvent". Tutorial and celebrity events stay
				// listed.
				RemoveEventFromLists(mActiveEvent.ID);
			}

			// A location with no branch here loads no scene.
			if(mActiveEvent.location == EventLocation.WineCellar)
			{
				LoadingScreen.Load("WineCellar");
			}
			else if(mActiveEvent.location == EventLocation.NightClub)
			{
				LoadingScreen.Load("Club");
			}
			else if(mActiveEvent.location == EventLocation.Banquet)
			{
				LoadingScreen.Load("Banquet");
			}
			else if(mActiveEvent.location == EventLocation.Park)
			{
				LoadingScreen.Load("Park");
			}
			else if(mActiveEvent.location == EventLocation.Tutorial)
			{
				// The tutorial location also moves the tutorial on to its Battle stage before
				// loading.
				PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Battle);
				LoadingScreen.Load("BattleTutorial");
			}

			int styleType = (int)se.GetStyleType();
			int partyNameListIndex = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists,
			                                                          "party_name",
			                                                          se.eventNameKey);
			
			// Reports to analytics only when the event has a style, its name key is in the
			// "party_name" list, and PlayerStats exists.
			if(styleType >= (int)EventStyleType.Casual && styleType != (int)EventStyleType.None &&
			   partyNameListIndex >= 0 && 
			   PlayerStats.Instance &&
			   FashionistaEventTracker.Instance.listManager.lists != null)
			{
				FashionistaEventTracker.Instance.RegisterEvent(
					"Attending Parties",
					new object[]
					{
						styleType,
						partyNameListIndex,
						PlayerStats.Instance.followers,
						se.GetExclusiveTypeBiTIndex(),
						IsRandomEvent(se) ? 1 : 0,
						LoadingScreen.lastStreetBITID
					});
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Expects mActiveEvent to be set already, for example from LoadEvent("currentEvent"), and a
	/// GameObject named "NPCs" in the loaded scene. Reads the additional data that Save wrote.
	/// </summary>
	public void ResumeEvent()
	{
		bool settedUpHost = false;
		
		//re-extract event data
		string Data = Profile.Instance.GetString("currEventAdditionalData");
		string[] adData = Data.Split(',');
		
		// Index 0 is the scene to return to and index 1 the quest ID.
		if(adData.Length > 0)
		{
			mLastScene = adData[0];
			
			int questID = int.Parse(adData[1]);
			// -1 is the value Save writes when no quest was attached.
			if(questID >  -1)
			{
				mEventQuest = PlayerQuests.Instance.GetQuest(questID);
			}
			else
			{
				mEventQuest = null;
			}
			
			// Celebrity and tutorial events have no saved NPC list. The scene's predefined NPCs
			// are set up from the event ID instead.
			if(mActiveEvent.ID < 1000)
			{
				GameObject npcsGO = GameObject.Find("NPCs");
				OverridePredefinedNPCs OPNPC = npcsGO.GetComponent<OverridePredefinedNPCs>();
				if(OPNPC)
				{
					OPNPC.InitializeCelebrityEvent(mActiveEvent.ID );
				}
			}
			else
			{
				// Despite the name, this holds the NPC count that Save wrote after the quest ID.
				int followers = int.Parse(adData[2]);
				// NPC fields start at index 3. Each NPC takes 19 fields, so the first uses 3–21
				// and the second starts at 22.
				int index = 3;
				for(int i=0; i<followers; i++)
				{
					RandomNPC	npc 	= new RandomNPC();
					npc.name 			= adData[index++];
					npc.Male 			= bool.Parse(adData[index++]);
					string clothesIDString = adData[index++];
					npc.clothes 		= new List<int>();
					// Splitting on '*' with RemoveEmptyEntries drops the empty piece after the
					// trailing '*'.
					string[] clothesArray = clothesIDString.Split(new char[]{'*'}, StringSplitOptions.RemoveEmptyEntries);
					if(clothesArray.Length > 0)
					{
						foreach(string idString in clothesArray)
						{
							npc.clothes.Add(int.Parse(idString));
						}
					}
					else
					{
						// An empty clothes field is how Save records an NPC it could not find in
						// the scene. The break stops reading all remaining NPCs.
						Debug.Log("Corrupted party NPC data detected");
						badNPCData = true;
						break;
					}
					npc.followers 		= int.Parse(adData[index++]);
					npc.closetSize 		= int.Parse(adData[index++]);
					npc.level 			= int.Parse(adData[index++]);
					npc.style 			= int.Parse(adData[index++]);
					npc.happiness 		= int.Parse(adData[index++]);
					npc.manliness 		= int.Parse(adData[index++]);
					npc.job = (BFManager.Job)Enum.Parse(typeof(BFManager.Job), adData[index++],true);
					npc.superBattler 	= bool.Parse(adData[index++]); 
					// The first non-male NPC takes the host's saved appearance instead of its own
					// stored colors.
					if(!settedUpHost && !npc.Male)	//set custom appearance for non-male host
					{
						npc.hairColorID		= mActiveEvent.hostHairColorID;
						npc.lipColorID		= mActiveEvent.hostLipColorID;
						npc.skinToneID		= mActiveEvent.hostSkinToneID;
						npc.eyeColor		= mActiveEvent.hostEyeColor;
						// Skips the seven stored appearance fields (hair, lip, skin and four eye
						// color parts) so the index lands on defeated.
						index += 7;
						settedUpHost = true;
					}
					else
					{
						npc.hairColorID		= int.Parse(adData[index++]);
						npc.lipColorID		= int.Parse(adData[index++]);
						npc.skinToneID		= int.Parse(adData[index++]);
						npc.eyeColor		= new Color( float.Parse(adData[index++], CultureInfo.InvariantCulture),
					                        float.Parse(adData[index++], CultureInfo.InvariantCulture),
					                        float.Parse(adData[index++], CultureInfo.InvariantCulture),
					                        float.Parse(adData[index++], CultureInfo.InvariantCulture));
					}
					npc.defeated 		= bool.Parse(adData[index++]); 
					
					mActiveEvent.randomNPCs.Add(npc);
				}
				
				//corrupted event data. return to location they started at
				if(badNPCData)
				{
					// The event is ended as an interruption and the player is sent back to the
					// previous scene. No NPCs are spawned.
					Debug.Log("Ending corrupted event");
					badNPCData = false;
					EndEvent(true);
					LoadingScreen.LoadPrevious();
					return;
				}
				
				//spawn NPCs from event
				GameObject npcsGO = GameObject.Find("NPCs");
				OverridePredefinedNPCs OPNPC = npcsGO.GetComponent<OverridePredefinedNPCs>();
				if(OPNPC)
				{
					foreach(RandomNPC npc in mActiveEvent.randomNPCs)
					{
						// NPCs already beaten in this event are not spawned again.
						if(npc.defeated)
						{
							continue;
						}
						
						OPNPC.InstantiateNPC(npc);
					}
				}
			}
		}
	}
	
	public void EndEvent(bool forceQuit)
	{
		if(forceQuit)
		{
			// A forced quit is logged to analytics as a game interruption.
			FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[]{1, 0});
		}
		
		if(mEventQuest != null)
		{
			PlayerQuests.Instance.EndEventQuest(mEventQuest.ID);
			Profile.Instance.Remove("RndEvent"+mEventQuest.ID);
			// Clearing both saved strings stops a later ResumeEvent from finding this event.
			Profile.Instance.Set("currentEvent", string.Empty);
			Profile.Instance.Set("currEventAdditionalData", string.Empty);
		}
		
		// The active event and quest are cleared even when no quest was attached.
		mEventQuest = null;
		mActiveEvent = null;
	}
	
	public void LoadLastScene()
	{
		LoadingScreen.Load(mLastScene);
		// Cleared after use, so a second call loads an empty scene name.
		mLastScene = string.Empty;
	}
	
	public SocialEvent FindEvent(int eventID)
	{
		// Lists are searched in region order, and the first event with a matching ID is returned.
		// Null means no list holds it.
		foreach(SocialEvent se in Events_QuartierLatin)
		{
			if(se.ID == eventID)
			{
				return se;
			}
		}
		
		foreach(SocialEvent se in Events_AvenueMontaigne)
		{
			if(se.ID == eventID)
			{
				return se;
			}
		}
		
		foreach(SocialEvent se in Events_LeMarais)
		{
			if(se.ID == eventID)
			{
				return se;
			}
		}
		
		foreach(SocialEvent se in Events_FaubourgSaintHonore)
		{
			if(se.ID == eventID)
			{
				return se;
			}
		}
		return null;
	}
	
	public void RemoveEventFromLists(int eventID)
	{
		if(Profile.Instance)
		{
			//remove saved data
			Profile.Instance.Remove("RndEvent"+eventID);
		}
		
		foreach(SocialEvent se in Events_QuartierLatin)
		{
			if(se.ID == eventID)
			{
				Events_QuartierLatin.Remove(se);
				// Returns right after Remove. Going on with a foreach over a list changed inside
				// it would throw InvalidOperationException.
				return;
			}
		}
		
		foreach(SocialEvent se in Events_AvenueMontaigne)
		{
			if(se.ID == eventID)
			{
				Events_AvenueMontaigne.Remove(se);
				return;
			}
		}
		
		foreach(SocialEvent se in Events_LeMarais)
		{
			if(se.ID == eventID)
			{
				Events_LeMarais.Remove(se);
				return;
			}
		}
		
		foreach(SocialEvent se in Events_FaubourgSaintHonore)
		{
			if(se.ID == eventID)
			{
				Events_FaubourgSaintHonore.Remove(se);
				return;
			}
		}
	}
	
	void OnDestroy()
	{
		// Without this, the profile's save event would keep calling Save on a destroyed manager.
		Profile.onAboutToSave -= Save;
	}
	
	//GENERATION HELPERS
	#region generation_helpers
	public bool AddCelebrityEvent(int eventID)
	{
		// Only IDs up to 999 can be celebrity rows.
		if(eventID > 999)	//can't parse into celebrity if it's not there
		{
			return false;
		}
		
		// An event already in any region list is not added a second time.
		if(FindEvent(eventID) != null)	//don't re-add celebrity
		{
			return false;
		}
		
		if(!CelebrityEventsData.ContainsKey(eventID))
		{
			return false;
		}
		
		string[] hostData = CelebrityEventsData[eventID].Split(',');
		
		SocialEvent se = new SocialEvent();
		
		se.ID				= eventID;
		// Keys follow the ID. For ID 3, the event key is "STORYEVENT_4" and the host key is
		// "CELEBRITY_NAME_3".
		se.eventNameKey		= string.Format("STORYEVENT_{0}",eventID+1);
		se.name				= LocalizationText.GetText(se.eventNameKey);
		se.hostNameKey		= string.Format("CELEBRITY_NAME_{0}", eventID);
		se.hostName			= LocalizationText.GetText(se.hostNameKey);
		
		// hostData[1] is the row's third column, because CelebrityEventsData drops the ID.
		// Unmatched text leaves the region at its default, QuartierLatin.
		if(hostData[1] == "QuartierLatin")
		{
			se.region = Region.QuartierLatin;
		}
		else if(hostData[1] == "AvenueMontaigne")
		{
			se.region = Region.AvenueMontaigne;
		}
		else if(hostData[1] == "LeMarais")
		{
			se.region = Region.LeMarais;
		}
		else if(hostData[1] == "FaubourgSaintHonore")
		{
			se.region = Region.FaubourgSaintHonore;
		}
		
		se.XP				= int.Parse(hostData[2]);
		se.coins			= int.Parse(hostData[3]);
		se.style			= int.Parse(hostData[4]);
		se.following		= int.Parse(hostData[5]);
		
		// An empty column means no exclusive job category. Text that matches no case leaves the
		// field at its default value.
		switch(hostData[6])
		{
		case "Movies":
			se.exclusiveType = BFManager.JobCategory.Movies;
			break;
		case "Fashion":
			se.exclusiveType = BFManager.JobCategory.Fashion;
			break;
		case "Media":
			se.exclusiveType = BFManager.JobCategory.Media;
			break;
		case "Music":
			se.exclusiveType = BFManager.JobCategory.Music;
			break;
		case "Cars":
			se.exclusiveType = BFManager.JobCategory.Cars;
			break;
		case "Food":
			se.exclusiveType = BFManager.JobCategory.Food;
			break;
		case "Games":
			se.exclusiveType = BFManager.JobCategory.Games;
			break;
		case "Sports":
			se.exclusiveType = BFManager.JobCategory.Sports;
			break;
		case "":
			se.exclusiveType = BFManager.JobCategory.None;
			break;
		}
		
		// Unmatched text leaves the location at its default, WineCellar.
		switch(hostData[7])
		{
		case "WineCellar":
			se.location = EventLocation.WineCellar;
			break;
		case "Club":
			se.location = EventLocation.NightClub;
			break;
		case "Banquet":
			se.location = EventLocation.Banquet;
			break;
		case "Park":
			se.location = EventLocation.Park;
			break;
		}
		
		// Any non-empty text in these columns sets the flag, whatever the text says.
		se.casual = !string.IsNullOrEmpty(hostData[8]);
		se.formal = !string.IsNullOrEmpty(hostData[9]);
		se.night = !string.IsNullOrEmpty(hostData[10]);
		se.battlesLeftToComplete = 1;
		se.isCelebrityEvent = true;
		
		//place at head of list so it shows up first in UI
		InsertEventToRegionList(se);
		
		return true;
	}
	
	/// <summary>
	/// Returns true if any region list has an event whose randHostIndex equals nameIndex.
	/// </summary>
	public bool IsEventHostNameTaken(int nameIndex)
	{
		if(findHostNameIndex(nameIndex, Events_QuartierLatin))
		{
			return true;
		}
		
		if(findHostNameIndex(nameIndex, Events_AvenueMontaigne))
		{
			return true;
		}
		
		if(findHostNameIndex(nameIndex, Events_LeMarais))
		{
			return true;
		}
		
		if(findHostNameIndex(nameIndex, Events_FaubourgSaintHonore))
		{
			return true;
		}
		
		return false;
	}
	
	private bool findHostNameIndex(int hostNameIndex, List<SocialEvent> eventList)
	{
		foreach(SocialEvent se in eventList)
		{
			if(se.randHostIndex == hostNameIndex)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public SocialEvent LocalizeCelebrityEvent(SocialEvent se)
	{
		// Builds the same keys from the ID as AddCelebrityEvent, and returns the same object it
		// was given.
		se.eventNameKey		= string.Format("STORYEVENT_{0}",se.ID+1);
		se.name				= LocalizationText.GetText(se.eventNameKey);
		se.hostNameKey		= string.Format("CELEBRITY_NAME_{0}", se.ID);
		se.hostName			= LocalizationText.GetText(se.hostNameKey);
		
		return se;
	}
	
	private void AddEventToRegionList(SocialEvent se)
	{
		if(se.region == Region.QuartierLatin)
		{
			// Appends to the end of the region list, while InsertEventToRegionList puts the event
			// first. An event whose region matches no branch is not added.
			Events_QuartierLatin.Add(se);
		}
		else if(se.region == Region.AvenueMontaigne)
		{
			Events_AvenueMontaigne.Add(se);
		}
		else if(se.region == Region.LeMarais)
		{
			Events_LeMarais.Add(se);
		}
		else if(se.region == Region.FaubourgSaintHonore)
		{
			Events_FaubourgSaintHonore.Add(se);
		}
	}
	
	private void InsertEventToRegionList(SocialEvent se)
	{
		if(se.region == Region.QuartierLatin)
		{
			Events_QuartierLatin.Insert(0,se);
		}
		else if(se.region == Region.AvenueMontaigne)
		{
			Events_AvenueMontaigne.Insert(0,se);
		}
		else if(se.region == Region.LeMarais)
		{
			Events_LeMarais.Insert(0,se);
		}
		else if(se.region == Region.FaubourgSaintHonore)
		{
			Events_FaubourgSaintHonore.Insert(0,se);
		}
	}
	
	public string[] GetListOfEventIDs()
	{
		// Sized for and filled from the Quartier Latin, Avenue Montaigne and Le Marais lists only,
		// in that order.
		string[] retV = new string[Events_QuartierLatin.Count + Events_AvenueMontaigne.Count + Events_LeMarais.Count];
		
		int index = 0;
		
		foreach(SocialEvent e in Events_QuartierLatin)
		{
			retV[index++] = e.ID.ToString();
		}
		
		foreach(SocialEvent e in Events_AvenueMontaigne)
		{
			retV[index++] = e.ID.ToString();
		}
		
		foreach(SocialEvent e in Events_LeMarais)
		{
			retV[index++] = e.ID.ToString();
		}
		
		return retV;
	}
	#endregion
	
	//SERVER COMMANDS
	#region server_commands
	public string GetEventData(int eventID)
	{
		string retV = string.Empty;
		
		SocialEvent se = FindEvent(eventID);
		
		if(se != null)
		{
			retV = "ID: "+se.ID.ToString()+Environment.NewLine+
						"Name: "+se.name+Environment.NewLine+
						"Region: "+se.region.ToString()+Environment.NewLine+
						"Exclusive Type: "+se.exclusiveType.ToString()+Environment.NewLine+
						"Followers Req: "+se.following.ToString()+Environment.NewLine+
						"Style Req: "+se.style.ToString();
			// An event that is neither casual nor formal is labelled nightlife, even if night is
			// false.
			if(se.casual)
			{
				retV += " casual";
			}
			else if(se.formal)
			{
				retV += " formal";
			}
			else
			{
				retV += " nightlife";
			}			
			retV += Environment.NewLine+
						"Coins: "+se.coins+Environment.NewLine+
						"XP: "+se.XP+Environment.NewLine;
		}
		
		return retV;
	}
	#endregion
	
	//CELEBRITY BATTLING
	#region celebrity_battling
	
	public void UpdateActiveEventWithBattleWon()
	{
		if(mActiveEvent != null)
		{
			// A count already at zero is left alone, so the quest is reported done only once, on
			// the battle that brings it from 1 to 0.
			if(mActiveEvent.battlesLeftToComplete > 0)
			{
				mActiveEvent.battlesLeftToComplete--;
				if(mActiveEvent.battlesLeftToComplete == 0)
				{
					PlayerQuests.Instance.UpdateEventQuestCompleted(mActiveEvent);
				}
			}
		}										
	}
	
	#endregion
	
		
	public bool IsEventUnlocked(EventLocation location)
	{
		if(eventsGenData != null)
		{
			// Unlocking is decided by the generator data, not by this class.
			return eventsGenData.IsLocationUnlocked(location);
		}
		Debug.LogWarning("eventsGenData is null");
		return false;
	}
	
	public bool IsCelebrityUnlocked(int id)
	{
		foreach(CelebrityNPC celeb in Celebrities)
		{
			if(celeb.ID == id)
			{
				// Returns the matching celebrity's completed flag, not its Unlocked flag. An
				// unknown ID gives false.
				return celeb.completed;
			}
		}
		return false;
	}
	
	public string GetCelebrityName(int id)
	{
		foreach(CelebrityNPC celeb in Celebrities)
		{
			if(celeb.ID == id)
			{
				// An unknown ID gives an empty string.
				return celeb.Name;
			}
		}
		return string.Empty;
	}
	
	public Region GetRandomRegion()
	{
		// The integer overload of Random.Range excludes its upper bound, so only 0, 1 and 2 occur
		// and FaubourgSaintHonore is never picked.
		int randRegionIndex = UnityEngine.Random.Range(0, 3);
		switch(randRegionIndex)
		{
            case 0: return Region.AvenueMontaigne;
            case 1: return Region.QuartierLatin;
            case 2: return Region.LeMarais;
		}

		//return the first region if there was an error
		return Region.QuartierLatin;
	}
	
	#endregion
	
	#region warning_methods
	
	/// <summary>
	/// Shows the leave event warning. Will let leave if player is not in an active event
	/// </summary>
	/// <param name="callbackFunction">Callback function.</param>
	public void ShowLeavePartyWarning(CallbackFunction callbackFunction)
	{
		// The callback is kept until ExecuteCallback runs it, which happens now if no event is
		// active, or later from the popup.
		mCallbackFunction = callbackFunction;
		
		if(mActiveEvent != null)
		{
			// The OK button is wired by method name to OnClickLeaveEvent on this component.
			// Renaming that method breaks the link.
			WarningPopUp.Show(
				LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY"),
				LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"),
				LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_OK"),
				LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_CANCEL"),
				null,
				MessageBox.IconType.None,
				false,
				this,
				"OnClickLeaveEvent",
				null,
				null,
				null,
				-1,
				UIButtonColor.ColorType.Green,
				UIButtonColor.ColorType.Purple,
				UIButtonColor.ColorType.Red,
				0,
				Consumable.CostType.Diamonds,
				null,
				true,
				true,
				false,
				null,
				"sfx_menu_back",
				null
			);
		}
		else
		{
			mEndEvent = true;
			ExecuteCallback();
		}
	}
	
	private void OnClickLeaveEvent()
	{
		// Leaving through the popup counts as a forced quit, so it is logged and the event quest
		// is ended.
		EventsManager.Instance.EndEvent(true);
		
		ExecuteCallback();
	}
	
	private void ExecuteCallback()
	{
		if(mCallbackFunction != null)
		{
			mCallbackFunction();
			// Cleared after the call, so each stored callback runs at most once. If the callback
			// itself calls ShowLeavePartyWarning and a popup opens, the new callback is cleared
			// here too.
			mCallbackFunction = null;
		}
	}
	
	#endregion
}
