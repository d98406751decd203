/*
 * Builds randomized social events and the NPCs that attend them, from two CSV resources loaded
 * once by the lazily created shared instance. The constructor reads per-level style, follower and
 * exclusive-category ranges into levels, and a grid of job flags into boyJobs. It also fills the
 * name-key lists and restores the event ID counter from Profile. RandomizeEvent picks a level row,
 * rolls the event's stats, host and name, and then dresses the host. The GenerateRandomNPCs family
 * then fills the event's randomNPCs with random women, follower characters and men. Each man's
 * skin tone, hair colour and job are chosen so that the crowd stays varied. The ID counter is
 * written back to Profile whenever Profile raises onAboutToSave.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

public partial class RandomEventsGenData
{
	/// <summary>
	/// Choosing anything other than DoNotOverride in RandomizeEvent sets exactly that one of the
	/// event's casual, formal or night flags instead of rolling one at random.
	/// </summary>
	public enum NPCsStyle
	{
		DoNotOverride,
		Casual,
		Formal,
		Nightlife
	}
	
	/// <summary>
	/// Each NPC-count table holds eight values, in order: female min, female max, male min, male
	/// max, then the same four for high-end devices. The max values are exclusive in
	/// UnityEngine.Random.Range, which returns the min when both are equal, so {1,1,...} always
	/// yields exactly 1.
	/// </summary>
	private static readonly int[] STREET_NPC_NUMBERS = { 1, 1, 1, 1, 4, 4, 4, 4 };
	private static readonly int[] CAFE_SALON_NPC_NUMBERS = { 1, 1, 1, 1, 2, 2, 2, 2 };
	private static readonly int[] EVENT_NPC_NUMBERS = { 3, 3, 1, 1, 3, 3, 3, 3 };
	private static readonly int[] CELEB_EVENT_NPC_NUMBERS = { 1, 1, 1, 1, 1, 1, 4, 6 };

	/// <summary>
	/// Every skin tone ID from 0 to 7 except IDEAL_WHITE_SKIN_TONE; GetAcceptableSkinTone picks
	/// uniformly from these when its roll misses.
	/// </summary>
	private static readonly int[] NON_IDEAL_WHITE_SKIN_TONES = { 0, 2, 3, 4, 5, 6, 7 };
	
	private const int IDEAL_WHITE_SKIN_TONE = 1;

	/// <summary>
	/// Shares of each batch of males in GenerateRandomNPCs that get a forced light, medium or dark
	/// skin tone, each floored and then raised to at least one.
	/// </summary>
	private const float LIGHT_SKINID_PERCENT = 0.75f;
	private const float MED_SKINID_PERCENT = 0.15f;
	private const float DARK_SKINID_PERCENT = 0.1f;

	// Define medium and dark skin tone ids preference
	private static readonly int[] MED_SKIN_TONES = { 2, 3, 4, 5 };
	private static readonly int[] DARK_SKIN_TONES = { 6, 7 };

	/// <summary>
	/// Lazily created on first access to Instance; its constructor loads resources and reads
	/// Profile, so the first call must come after both are available.
	/// </summary>
	private static List<int> usedWhiteGuyHairIDs = new List<int>();

	private static RandomEventsGenData instance;

	public static RandomEventsGenData Instance
	{
		get 
		{
			if(instance == null) instance = new RandomEventsGenData();
			return instance; 
		}
	}

	/// <summary>
	/// Passed as spawnFollowerNpcs only by the street and salon/cafe generators; the event and
	/// celebrity generators always pass false.
	/// </summary>
	private bool isSpawnFollowers = true;

	private TextAsset eventDataFile;
	private List<EventLevel> levels;
	/// <summary>
	/// Counter behind real event IDs; RandomizeEvent pre-increments it, so with the default the
	/// first real event gets 1001. Save persists it.
	/// </summary>
	private int nextRndEventID = 1000;

	/// <summary>
	/// The constructor fills this with all four locations, and RandomizeEvent draws the event
	/// location from it.
	/// </summary>
	private List<EventsManager.EventLocation> UnlockedEventLocations = new List<EventsManager.EventLocation>();
	public bool IsLocationUnlocked(EventsManager.EventLocation location)
	{
		return UnlockedEventLocations.Contains(location);
	}

	/// <summary>
	/// Rows follow the data file's valid lines and are indexed in RandomizeBoyJob by player level
	/// minus one. Columns match allBoyJobs, and true means the job may spawn at that level. A file
	/// with more than 60 valid rows would overrun this array.
	/// </summary>
	private bool[,] boyJobs = new bool[60,32];

	/// <summary>
	/// Chance from 0 to 1 that GetAcceptableSkinTone returns IDEAL_WHITE_SKIN_TONE when no override
	/// is given.
	/// </summary>
	private float percentOfWhites = 0.6f;

	#region names
	private List<string> mBoyNames = new List<string>();
	private List<string> mGirlNames = new List<string>();

	private List<string> mEventNames_WineCellar = new List<string>();
	private List<string> mEventNames_NightClub = new List<string>();
	private List<string> mEventNames_Park = new List<string>();
	private List<string> mEventNames_Banquet = new List<string>();
	#endregion
	/// <summary>
	/// Filled by PopulateAllJobTypes, in the same column order as boyJobs.
	/// </summary>
	private BFManager.Job[] allBoyJobs = new BFManager.Job[32];

	public RandomEventsGenData()
	{
		levels = new List<EventLevel>();

		// Subscribing here means every Profile save also writes the current event ID counter.
		Profile.onAboutToSave += Save;
		
		TextAsset eventDataFile = Resources.Load("GameData/RandomEventsData") as TextAsset;
		StringReader reader = new StringReader(eventDataFile.text);
		
		if (reader != null)
		{
			string line;
			
			//toss away the first line (titles)
			line = reader.ReadLine();
			
			//parse file
			while ((line = reader.ReadLine()) != null)
			{
				// RemoveEmptyEntries collapses blank cells, so an empty column shifts every later
				// field left by one.
				string[] items = line.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries);
				
				// ensure that it's a valid line
				if (items.Length > 10)
				{
					// Fields 1 to 10 are the ten ints passed to AddLevel; field 0 is ignored.
					// Anything from field 11 on is a category list that the Split broke apart, so
					// it is re-joined here and split again in AddLevel.
					string exTypes = string.Empty;

					// might be something like "Music Media", i need to re-join this comma split
					for(int i=11;i<items.Length; i++)
					{
						exTypes += items[i]+",";
					}
					
					// A level's index in levels is the order of its valid row in the file, and
					// RandomizeEvent indexes levels directly with its level argument.
					AddLevel(int.Parse(items[1]), int.Parse(items[2]), 
					         int.Parse(items[3]),int.Parse(items[4]),
					         int.Parse(items[5]),int.Parse(items[6]),
					         int.Parse(items[7]),int.Parse(items[8]),
					         int.Parse(items[9]),int.Parse(items[10]),exTypes);
				}
			}
		}
		
		eventDataFile = Resources.Load("GameData/RandomBoyJobData") as TextAsset;
		
		reader = new StringReader(eventDataFile.text);
		
		if (reader != null)
		{
			string line;
			// Unlike the events file, no header line is skipped here; only lines with exactly 32
			// fields become rows, so any other line is passed over without using up a row.
			int curLevel = 0;
			
			//parse file
			while ((line = reader.ReadLine()) != null)
			{
				string[] items = line.Split(new[] { ','}, StringSplitOptions.None);
				
				// ensure that it's a valid line
				if (items.Length == 32)
				{
					for(int i=0;i<items.Length;i++)
					{
						// A cell counts as set if it contains an uppercase X anywhere; any other
						// content, including blank, is false.
						boyJobs[curLevel,i] = (items[i].Contains("X"))? true : false;
					}

					curLevel++;
				}
			}
		}


		PopulateAllJobTypes();
		
		// Only a stored value above zero replaces the default of 1000, so a missing or zero entry
		// leaves IDs starting after 1000.
		int nextRandomEventNumber = Profile.Instance.GetInt("nextRndEventID");
		
		if (nextRandomEventNumber > 0) 
		{
			nextRndEventID = nextRandomEventNumber;
		}

		PopulateNPCNames();
		PopulateEventNames();

		UnlockedEventLocations.Add(EventsManager.EventLocation.WineCellar);
		UnlockedEventLocations.Add(EventsManager.EventLocation.NightClub);
		UnlockedEventLocations.Add(EventsManager.EventLocation.Banquet);
		UnlockedEventLocations.Add(EventsManager.EventLocation.Park);
	}

	/// <summary>
	/// Copies the ten range bounds into a new EventLevel and appends it. The comma-joined exTypes
	/// is turned into job categories. Only the exact, case-sensitive words Fashion, Movie, Media
	/// and Music are recognised, and unknown words are skipped. For example "Music,Media," adds
	/// Music and then Media.
	/// </summary>
	private void AddLevel(int latinMin, int latinMax, int montMin, int montMax, int maraisMin, int maraisMax, int faubMin, int faubMax, int followMin, int followMax, string exTypes)
	{
		EventLevel l = new EventLevel();
		
		l.latin_style_min = latinMin;
		l.latin_style_max = latinMax;
		
		l.montaigne_style_min = montMin;
		l.montaigne_style_max = montMax;
		
		l.marais_style_min = maraisMin;
		l.marais_style_max = maraisMax;
		
		l.faubourg_style_min = faubMin;
		l.faubourg_style_max = faubMax;
		
		l.followers_min = followMin;
		l.followers_max = followMax;
		
		
		//special exclusive event types
		string[] split = exTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		
		foreach (string s in split)
		{
			if (s == "Fashion")
			{
				l.exclusiveTypes.Add(BFManager.JobCategory.Fashion);
			}
			else if (s == "Movie")
			{
				l.exclusiveTypes.Add(BFManager.JobCategory.Movies);
			}
			else if (s == "Media")
			{
				l.exclusiveTypes.Add(BFManager.JobCategory.Media);
			}
			else if (s == "Music")
			{
				l.exclusiveTypes.Add(BFManager.JobCategory.Music);
			}
		}
		
		levels.Add(l);
	}

	/// <summary>
	/// Per-level generation ranges; every max bound is used as the exclusive upper limit of
	/// UnityEngine.Random.Range.
	/// </summary>
	private class EventLevel
	{
		public int latin_style_min;
		public int latin_style_max;
		
		public int montaigne_style_min;
		public int montaigne_style_max;

		public int marais_style_min;
		public int marais_style_max;

		public int faubourg_style_min;
		public int faubourg_style_max;
		
		public int followers_min;
		public int followers_max;

		/// <summary>
		/// An empty list means events at this level never get an exclusive category.
		/// </summary>
		public List<BFManager.JobCategory> exclusiveTypes = new List<BFManager.JobCategory>();
	}

	public EventsManager.SocialEvent RandomizeEvent(int level, EventsManager.Region region, bool fakeEvent)
	{
		return RandomizeEvent(level,region,fakeEvent,NPCsStyle.DoNotOverride);
	}

	/// <summary>
	/// Builds one event for the given level row and region. Stats come from the level's ranges,
	/// then host, name, outfit style, host clothes and appearance are filled in. A fakeEvent gets
	/// ID -1 and does not advance the counter.
	/// </summary>
	public EventsManager.SocialEvent RandomizeEvent(int level, EventsManager.Region region, bool fakeEvent, NPCsStyle overrideStyle)
	{
		EventsManager.SocialEvent se = new EventsManager.SocialEvent();

		EventLevel l = levels[level];

		if(!fakeEvent)
		{
			se.ID = ++nextRndEventID;

		}
		else
		{
			se.ID = -1;
		}
		
		se.region = region;
		
		// random exclusivity type here
		int exclusiveRoll = UnityEngine.Random.Range(0,100);
		
		// A roll of 0 to 69 out of 0 to 99 means about 70% of events are non-exclusive, even when
		// the level lists categories.
		if(exclusiveRoll < 70 || l.exclusiveTypes.Count == 0)
		{
			se.exclusiveType = BFManager.JobCategory.None;
		}
		else
		{
			se.exclusiveType = l.exclusiveTypes[UnityEngine.Random.Range(0,l.exclusiveTypes.Count)];
		}

		int minStyle = 0;
		int maxStyle = 0;

		// A region other than these four leaves both bounds at 0, so the style becomes 0.
		if(region == EventsManager.Region.QuartierLatin)
		{
			minStyle = l.latin_style_min;
			maxStyle = l.latin_style_max;
		}
		else if(region == EventsManager.Region.AvenueMontaigne)
		{
			minStyle = l.montaigne_style_min;
			maxStyle = l.montaigne_style_max;
		}
		else if(region == EventsManager.Region.LeMarais)
		{
			minStyle = l.marais_style_min;
			maxStyle = l.marais_style_max;
		}
		else if(region == EventsManager.Region.FaubourgSaintHonore)
		{
			minStyle = l.faubourg_style_min;
			maxStyle = l.faubourg_style_max;
		}

		// Integer Range excludes maxStyle; for bounds 100 and 150 the style is 100 to 149.
		se.style = UnityEngine.Random.Range(minStyle,maxStyle);
		
		int followerClassRoll = UnityEngine.Random.Range(0,100);
		
		// About 70% of events have no follower requirement; the rest draw from the level's
		// follower range, max exclusive.
		if(followerClassRoll < 70)
		{
			se.following = 0;
		}
		else
		{
			se.following = UnityEngine.Random.Range(l.followers_min,l.followers_max);
		}

		// Integer arithmetic: style 101, following 20 and an exclusive category give 50 + 50 + 40
		// + 50 + 50 = 240 XP and 120 coins. Style 100 with no following and no category gives 100
		// XP and 50 coins.
		se.XP = 50 + se.style/2 + se.following*2 + ((se.exclusiveType != BFManager.JobCategory.None)? 50 : 0) + ((se.following != 0)? 50 : 0);
		se.coins = (int)(0.5 * se.XP);

		se.location = UnlockedEventLocations[UnityEngine.Random.Range(0,UnlockedEventLocations.Count)];

		// Keeps rerolling the host index until EventsManager reports it is not already hosting
		// another event. The unlocalized name key is kept in hostNameKey before any localization.
		se.hostName = GetRandomGirlName(ref se.randHostIndex);

		// If the host is already going to a party
		while(EventsManager.Instance.IsEventHostNameTaken(se.randHostIndex))
		{
			se.hostName = GetRandomGirlName(ref se.randHostIndex);
		}
		se.hostNameKey = se.hostName;
		
		// Writes the chosen name template index and its key back into the event, which
		// LocalizeEventNames later uses to rebuild the key.
		se.name = RandomizeEventName(se.location, se.hostName, ref se.randNameIndex, ref se.eventNameKey);

		// LocalizeEventNames replaces hostName with its localized text and may add the _NO_S
		// suffix to eventNameKey; se.name is left as already formatted.
		if (se.hostName.EndsWith("s"))
		{
			LocalizeEventNames(se);
		}

		if (overrideStyle == NPCsStyle.DoNotOverride)
		{
			// Range(0, 3) gives 0, 1 or 2, so each of the three outfit styles is about equally
			// likely.
			int styleInt = UnityEngine.Random.Range(0, 3);
			if(styleInt == 0)
			{
				se.casual = true;
			}
			else if(styleInt == 1)
			{
				se.formal = true;
			}
			else
			{
				se.night = true;
			}
		}
		else if(overrideStyle == NPCsStyle.Casual)
		{
			se.casual = true;
		}
		else if(overrideStyle == NPCsStyle.Formal)
		{
			se.formal = true;
		}
		else if(overrideStyle == NPCsStyle.Nightlife)
		{
			se.night = true;
		}

		// number of battles the character needs to complete before the player can hang out with this guy
		se.battlesLeftToComplete = 3;

		se.hostClothes = string.Empty;
		
		// randomize the host clothing here
		OverridePredefinedNPCs.currentlyUsedClothingItems = new List<int>();
		int redLipColor,wideRedLipColor,noLipColor;
		
		// The location decides the lip colour weights passed to the clothing randomizer.
		EventsManager.GetClothingWeightsForLocation(se.location,out redLipColor,out wideRedLipColor, out noLipColor);
		
		foreach(Item item in OverridePredefinedNPCs.RandomizeClothes(se,redLipColor,wideRedLipColor,noLipColor))
		{
			// Item IDs are joined with a trailing asterisk after each one, for example "12*40*7*".
			se.hostClothes += item.itemID.ToString()+"*";
		}

		// Integer Range(0, 8) gives IDs 0 to 7. The eye colour has no red, and green and blue each
		// take one of 256 steps from 0 to 1.
		se.hostLipColorID = UnityEngine.Random.Range(0,8);
		se.hostHairColorID = UnityEngine.Random.Range(0,8);
		se.hostSkinToneID = UnityEngine.Random.Range(0,8);
		se.hostEyeColor = new Color(0.0f,UnityEngine.Random.Range(0,256)/255.0f,UnityEngine.Random.Range(0,256)/255.0f, 1.0f);

		return se;
	}

	/// <summary>
	/// Street crowds: one woman and one man normally, and four of each on high-end devices, with
	/// follower characters allowed.
	/// </summary>
	public void GenerateRandomNPCsStreet(EventsManager.SocialEvent so)
	{
		GenerateRandomNPCs(
		so,
		STREET_NPC_NUMBERS[0],
		STREET_NPC_NUMBERS[1],
		STREET_NPC_NUMBERS[2],
		STREET_NPC_NUMBERS[3],
		STREET_NPC_NUMBERS[4],
		STREET_NPC_NUMBERS[5],
		STREET_NPC_NUMBERS[6],
		STREET_NPC_NUMBERS[7],
		isSpawnFollowers
		);
	}

	public void GenerateRandomNPCsSalonOrCafe(EventsManager.SocialEvent so)
	{
		GenerateRandomNPCs(
			so,
			CAFE_SALON_NPC_NUMBERS[0],
			CAFE_SALON_NPC_NUMBERS[1],
			CAFE_SALON_NPC_NUMBERS[2],
			CAFE_SALON_NPC_NUMBERS[3],
			CAFE_SALON_NPC_NUMBERS[4],
			CAFE_SALON_NPC_NUMBERS[5],
			CAFE_SALON_NPC_NUMBERS[6],
			CAFE_SALON_NPC_NUMBERS[7],
			isSpawnFollowers
			);
	}
	
	/// <summary>
	/// This and the celebrity variant go through the nine-argument overload, which never spawns
	/// follower characters.
	/// </summary>
	public void GenerateRandomNPCsEvent(EventsManager.SocialEvent so)
	{
		GenerateRandomNPCs(
			so,
			EVENT_NPC_NUMBERS[0],
			EVENT_NPC_NUMBERS[1],
			EVENT_NPC_NUMBERS[2],
			EVENT_NPC_NUMBERS[3],
			EVENT_NPC_NUMBERS[4],
			EVENT_NPC_NUMBERS[5],
			EVENT_NPC_NUMBERS[6],
			EVENT_NPC_NUMBERS[7]
		);
	}
	
	public void GenerateRandomNPCsCelebEvent(EventsManager.SocialEvent so)
	{
		GenerateRandomNPCs(
			so,
			CELEB_EVENT_NPC_NUMBERS[0],
			CELEB_EVENT_NPC_NUMBERS[1],
			CELEB_EVENT_NPC_NUMBERS[2],
			CELEB_EVENT_NPC_NUMBERS[3],
			CELEB_EVENT_NPC_NUMBERS[4],
			CELEB_EVENT_NPC_NUMBERS[5],
			CELEB_EVENT_NPC_NUMBERS[6],
			CELEB_EVENT_NPC_NUMBERS[7]
		);
	}
	
	/// <summary>
	/// Generates a random number of female and male NPCs for the event, within the given ranges.
	/// The high end ranges are used on high end devices.
	/// </summary>
	/// <param name="so">Whichever social event object you're going to.</param>
	public void GenerateRandomNPCs(EventsManager.SocialEvent so, int femaleMin, int femaleMax, int maleMin, int maleMax, int femaleMin_HighEnd, int femaleMax_HighEnd, int maleMin_HighEnd, int maleMax_HighEnd)
	{
		GenerateRandomNPCs(so,femaleMin,femaleMax,maleMin,maleMax,femaleMin_HighEnd,femaleMax_HighEnd,maleMin_HighEnd,maleMax_HighEnd,false);
	}

	/// <summary>
	/// Adds random women, then follower characters, then random men to so.randomNPCs. High-end
	/// devices switch to the second set of ranges before any other step, so the iPhone4 check below
	/// sees the high-end values.
	/// </summary>
	public void GenerateRandomNPCs(EventsManager.SocialEvent so, int femaleMin, int femaleMax, int maleMin, int maleMax, int femaleMin_HighEnd, int femaleMax_HighEnd, int maleMin_HighEnd, int maleMax_HighEnd, bool spawnFollowerNpcs)
	{
		if (Tools.IsHighEndDevice())
		{
			femaleMin = femaleMin_HighEnd;
			femaleMax = femaleMax_HighEnd;
			
			maleMin   = maleMin_HighEnd;
			maleMax   = maleMax_HighEnd;
		}

		// Reduce the number of NPCs further if on iPhone4 (or equivalent non-retina device)
		if (Tools.IsIphone4Device() && femaleMin == STREET_NPC_NUMBERS[4])
		{
			femaleMin -= 2;
			femaleMax -= 2;
			
			maleMin   -= 2;
			maleMax   -= 2;
		}

		// Both singletons are read by AddRandomFemaleNPC, AddFollowerNPC and GenerateRandomMale,
		// so without them nothing at all is added.
		if(!PlayerStats.Instance)
		{
			// Nothing to base the NPCs on yet: generate none, don't crash
			return;
		}
		
		if(!PlayerClothes.Instance)
		{
			// Nothing to base the NPCs on yet: generate none, don't crash
			return;
		}

		int numOfFemales = UnityEngine.Random.Range(femaleMin, femaleMax);
		List<CharacterInformation> followerCharacters = new List<CharacterInformation>();

		if (spawnFollowerNpcs)
		{
			var followersCount = 0;

			// Half the women, rounded down, are requested as followers: 5 gives 2 and 4 gives 2. A
			// single woman gives a coin flip between 0 and 1.
			if (numOfFemales > 1)
			{
				followersCount = numOfFemales / 2;
			}
			else if (numOfFemales == 1)
			{
				followersCount = UnityEngine.Random.Range(0, 2);
			}

			// During the social NPC tutorial exactly one follower is requested, even if the roll
			// gave no women.
			if (TutorialManager.Instance != null && (TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC))
			{
				followersCount = 1;
			}
			
			followerCharacters = SelectRandomFollowerInformation(followersCount);
		}
		
		// Followers take the place of random women. For example, 4 women and 2 available followers
		// give 2 random women plus 2 followers. If fewer characters are available, more random
		// women fill the gap, and a negative result just adds none.
		numOfFemales -= followerCharacters.Count;
		
		for (int i = 0; i < numOfFemales; i++)
		{
			AddRandomFemaleNPC(so);
		}

		foreach (var characterInformation in followerCharacters)
		{
			AddFollowerNPC(so, characterInformation);
		}
		
		int numOfMales = UnityEngine.Random.Range(maleMin, maleMax);
		
		// For 4 males: light is floor(3.0) = 3, medium is max(1, floor(0.6)) = 1 and dark is
		// max(1, floor(0.4)) = 1. The loop uses light first, then medium, so the 4 men get three
		// light tones and one medium. Males beyond the combined quota get -1 and a random tone.
		int numOfLightSkinMales = Mathf.Max(1, Mathf.FloorToInt(LIGHT_SKINID_PERCENT * numOfMales));
		int numOfMedSkinMales = Mathf.Max(1, Mathf.FloorToInt(MED_SKINID_PERCENT * numOfMales));
		int numOfDarkSkinMales = Mathf.Max(1, Mathf.FloorToInt(DARK_SKINID_PERCENT * numOfMales));
		
		// make sure the Player doesn't get pimped out
		List<int> playerHairColorIDs = new List<int>();
		// The player's partner's hair colour is reserved when their skin tone is below 3, so no
		// light-skinned NPC shares it.
		if (BFManager.Instance && BFManager.Instance.skinToneID < 3)
			playerHairColorIDs.Add(BFManager.Instance.hairColorID);

		for (int i = 0; i < numOfMales; i++)
		{
			int overrideSkinID = -1;
			if (numOfLightSkinMales > 0)
			{
				numOfLightSkinMales--;
				// Uses IDEAL_WHITE_SKIN_TONE's value directly.
				overrideSkinID = 1; // we decide in this case
			}
			else if (numOfMedSkinMales > 0)
			{
				numOfMedSkinMales--;
				overrideSkinID = MED_SKIN_TONES[ UnityEngine.Random.Range(0, MED_SKIN_TONES.Length) ];
			}
			else if (numOfDarkSkinMales > 0)
			{
				numOfDarkSkinMales--;
				overrideSkinID = DARK_SKIN_TONES[ UnityEngine.Random.Range(0, DARK_SKIN_TONES.Length) ];
			}

			EventsManager.RandomNPC newNPC = GenerateRandomMale(so, overrideSkinID);  // Note that we can pass -1 as the skin tone, it'll be ignored in this case
			
			// If we grab the "special" skin tones, we need to ensure none of these NPCs use the same colour of hair,
			// so that the game feels unique.
			if (newNPC.skinToneID < 3)
			{
				// Steps the hair ID up by one, wrapping from 7 to 0, until it is free, then
				// reserves it. After eight tries with every colour reserved, it ends on its
				// starting colour and is not reserved.
				for (int j = 0; j < 8; j++)
				{
					if (playerHairColorIDs.Contains(newNPC.hairColorID))
					{
						newNPC.hairColorID++;
						if (newNPC.hairColorID >= 8)
						{
							newNPC.hairColorID = 0;
						}
					}
					else
					{
						playerHairColorIDs.Add(newNPC.hairColorID);
						break;
					}
				}
			}
			
			so.randomNPCs.Add(newNPC);
		}
	}

	/// <summary>
	/// Returns up to followerCount distinct follower characters picked at random. It copies the
	/// shared dictionary's values while holding the lock and shuffles the copy after releasing it.
	/// A count of zero or an empty pool gives an empty list.
	/// </summary>
	private List<CharacterInformation> SelectRandomFollowerInformation(int followerCount)
	{
		var allAvailableCharactersInfo = new List<CharacterInformation>();

		// lock before accessing because other threads could be adding followers
		lock (CharacterLoadController.FollowerCharacterInfoLock)
		{
			var characterInfoValues = CharacterLoadController.FollowerCharacterInfo.Values;

			foreach (var characterInfo in characterInfoValues)
			{
				allAvailableCharactersInfo.Add(characterInfo);
			}
		}

		// shuffle npcs
		Utils.Shuffle(allAvailableCharactersInfo);

		var FollowerCharacterInfo = new List<CharacterInformation>();

		var cnt = Math.Min(followerCount, allAvailableCharactersInfo.Count);

		for (var i = 0; i < cnt; ++i)
		{
			FollowerCharacterInfo.Add(allAvailableCharactersInfo[i]);
		}

		return FollowerCharacterInfo;
	}
	
	/// <summary>
	/// Builds a random woman whose stats are scaled from the player's and the event's. The name
	/// index written by GetRandomGirlName is discarded.
	/// </summary>
	private void AddRandomFemaleNPC(EventsManager.SocialEvent so)
	{
		EventsManager.RandomNPC newNPC = new EventsManager.RandomNPC();
		
		int nameIndex = 0;
		newNPC.name = GetRandomGirlName(ref nameIndex);
		newNPC.Male = false;
		
		// At least the event's follower requirement, otherwise 50% to 150% of the player's
		// followers, truncated.
		newNPC.followers = Mathf.Max(so.following, (int)(PlayerStats.Instance.followers * UnityEngine.Random.Range(.5f, 1.5f)));
		newNPC.closetSize = (int)(PlayerClothes.Instance.CalculateClosetScore() * UnityEngine.Random.Range(.5f, 2.5f));
		
		// The player's level or one above, capped at the number of defined levels.
		newNPC.level = Mathf.Min(PlayerStats.Instance.mLevels.Count, PlayerStats.Instance.level + UnityEngine.Random.Range(0, 2));
		// Float range from the event style up to 15% above, truncated; style 200 gives 200 to 230.
		newNPC.style = (int)UnityEngine.Random.Range(so.style, so.style * 1.15f);
		
		newNPC.skinToneID = GetAcceptableSkinTone(percentOfWhites);
		
		// Get hair and eye color here
		GetAcceptableColoursFromSkinTone(newNPC.skinToneID, ref newNPC.hairColorID, ref newNPC.eyeColor);
		
		newNPC.lipColorID = GetAcceptableLipColourFromSkinTone(newNPC.skinToneID);
		
		so.randomNPCs.Add(newNPC);
	}

	/// <summary>
	/// Builds a woman from a loaded follower character. Identity, level, style and the full
	/// appearance come from that data; only followers and closet size are randomized as for other
	/// women.
	/// </summary>
	private void AddFollowerNPC(EventsManager.SocialEvent so, CharacterInformation characterInformation)
	{
		NativeUtils.NativeLog("[Spawning follower] Information = " + characterInformation.SerializeToJson());

		var newNpc = new EventsManager.RandomNPC();
		
		newNpc.name = characterInformation.Name;
		newNpc.Male = false;

		newNpc.isFollower = true;
		newNpc.uniqueName = characterInformation.UniqueName;
		newNpc.sns = characterInformation.Sns;
		newNpc.uId = characterInformation.UId;

		newNpc.followers = Mathf.Max(so.following, (int)(PlayerStats.Instance.followers * UnityEngine.Random.Range(.5f, 1.5f)));
		newNpc.closetSize = (int)(PlayerClothes.Instance.CalculateClosetScore() * UnityEngine.Random.Range(.5f, 2.5f));

		newNpc.level = characterInformation.Level;

		characterInformation.GetMaximalStyleInfo(out newNpc.style, out newNpc.maxStyleType);

		newNpc.skinToneID = characterInformation.WearingClothes.skinToneID;
		newNpc.hairColorID = characterInformation.WearingClothes.hairColorID;
		newNpc.eyeColor = characterInformation.WearingClothes.eyeColor;
		newNpc.lipColorID = characterInformation.WearingClothes.lipColorID;
		// The new List copies the character's equipped item IDs, so changes to the NPC's clothes
		// do not touch the source list.
		newNpc.clothes = new List<int>(characterInformation.WearingClothes.equippedItems);
		
		so.randomNPCs.Add(newNpc);
	}
	
	public EventsManager.RandomNPC GenerateRandomMale(EventsManager.SocialEvent so)
	{
		return GenerateRandomMale(so, -1);
	}
	
	/// <summary>
	/// A negative overrideSkinID means the skin tone is rolled with GetAcceptableSkinTone; zero or
	/// above is used as given. Hair and lip colour are then derived from that tone, and a job comes
	/// from RandomizeBoyJob.
	/// </summary>
	public EventsManager.RandomNPC GenerateRandomMale(EventsManager.SocialEvent so, int overrideSkinID)
	{
		EventsManager.RandomNPC newNPC = new EventsManager.RandomNPC();
		
		newNPC.name = GetRandomGuyName();
		newNPC.Male = true;
		
		newNPC.happiness = 100;
		
		newNPC.level = Mathf.Min(PlayerStats.Instance.mLevels.Count, PlayerStats.Instance.level + UnityEngine.Random.Range(0, 2));
		// Event style times 1.0 to 1.5, truncated and capped at 509; style 400 can reach 600,
		// which is capped.
		newNPC.manliness = Mathf.Min(509, (int)(so.style * UnityEngine.Random.Range(1.0f, 1.5f)));
		newNPC.job = RandomizeBoyJob();
		
		newNPC.skinToneID =  (overrideSkinID >= 0) ? overrideSkinID : GetAcceptableSkinTone(percentOfWhites);
		
		GetAcceptableColoursFromSkinTone(newNPC.skinToneID, ref newNPC.hairColorID, ref newNPC.eyeColor);
			
		newNPC.lipColorID = GetAcceptableLipColourFromSkinTone(newNPC.skinToneID);
		
		return newNPC;
	}

	private static int GetAcceptableSkinTone(float percentOfWhites)
	{
		// Float Range includes both ends, so the roll hits the ideal tone with about
		// percentOfWhites odds. Otherwise one of the seven other tones is picked uniformly, giving
		// about 40% / 7 each at 0.6.
		bool tryingToMakeItWhite = UnityEngine.Random.Range(0.0f, 1.0f) <= percentOfWhites;
		return tryingToMakeItWhite ? IDEAL_WHITE_SKIN_TONE : NON_IDEAL_WHITE_SKIN_TONES[UnityEngine.Random.Range(0, NON_IDEAL_WHITE_SKIN_TONES.Length)];
	}

	private int GetAcceptableLipColourFromSkinTone(int skinToneID)
	{
		// Skin-tone lip colours follow the first eight entries of LipColors, so skin tone 3 maps
		// to lip colour 11. Index 0 is the fallback when the list is missing or too short.
		int lipColourID = skinToneID + 8;
		
		if (LipColors.instance == null || lipColourID >= LipColors.instance.list.Length)
		{
			Debug.LogWarning("Male lip colour index: " + lipColourID + " is larger than the length of the list.  Using default female lip colour instead");
			lipColourID = 0;
		}
		
		return lipColourID;
	}

	/// <summary>
	/// Stood in the part of this partial class that src lacks. Hair is one of the eight hair colour
	/// IDs and the eyes get the host's pattern (no red, random green and blue); src holds no table
	/// narrowing either by skin tone.
	/// </summary>
	private void GetAcceptableColoursFromSkinTone(int skinToneID, ref int hairColorID, ref Color eyeColor)
	{
		hairColorID = UnityEngine.Random.Range(0, 8);
		eyeColor = new Color(0.0f, UnityEngine.Random.Range(0, 256) / 255.0f, UnityEngine.Random.Range(0, 256) / 255.0f, 1.0f);
	}

	#region Random Names
	/// <summary>
	/// Picks a random template key for the location, returning its index and unlocalized key
	/// through the ref parameters. It then fills the localized template's {0} placeholder with the
	/// localized host name.
	/// </summary>
	public string RandomizeEventName(EventsManager.EventLocation loc, string hostName, ref int index, ref string key)
	{
		int randomName = 0;
		string name = string.Empty;

		if (loc == EventsManager.EventLocation.WineCellar)
		{
			randomName = UnityEngine.Random.Range(0, mEventNames_WineCellar.Count);
			name = mEventNames_WineCellar[randomName];
			index = randomName;
		}
		else if (loc == EventsManager.EventLocation.NightClub)
		{
			randomName = UnityEngine.Random.Range(0, mEventNames_NightClub.Count);
			name = mEventNames_NightClub[randomName];
			index = randomName;
		}
		else if (loc == EventsManager.EventLocation.Park)
		{
			randomName = UnityEngine.Random.Range(0, mEventNames_Park.Count);
			name = mEventNames_Park[randomName];
			index = randomName;
		}
		else if (loc == EventsManager.EventLocation.Banquet)
		{
			randomName = UnityEngine.Random.Range(0, mEventNames_Banquet.Count);
			name = mEventNames_Banquet[randomName];
			index = randomName;
		}
		
		key = name;
		name = LocalizationText.GetText(name);

		return string.Format(name, LocalizationText.GetText(hostName));
	}

	/// <summary>
	/// For ordinary events, localizes the stored host name from its index and rebuilds eventNameKey
	/// from the saved location and name index. A localized name ending in "s" appends _NO_S to the
	/// key. Celebrity events are handed to EventsManager instead, and are returned unchanged if it
	/// does not exist.
	/// </summary>
	public EventsManager.SocialEvent LocalizeEventNames(EventsManager.SocialEvent se)
	{
		if(!se.isCelebrityEvent)
		{
			se.hostName = LocalizationText.GetText(mGirlNames[se.randHostIndex]);
			
			if (se.location == EventsManager.EventLocation.WineCellar)
			{
				se.eventNameKey = mEventNames_WineCellar[se.randNameIndex];
			}
			else if (se.location == EventsManager.EventLocation.Banquet)
			{
				se.eventNameKey = mEventNames_Banquet[se.randNameIndex];
			}
			else if (se.location == EventsManager.EventLocation.Park)
			{
				se.eventNameKey = mEventNames_Park[se.randNameIndex];
			}
			else if (se.location == EventsManager.EventLocation.NightClub)
			{
				se.eventNameKey = mEventNames_NightClub[se.randNameIndex];
			}
			
			if (se.hostName.EndsWith("s"))
			{
				se.eventNameKey += "_NO_S";
			}
		}
		else if(EventsManager.Instance)
		{
			se = EventsManager.Instance.LocalizeCelebrityEvent(se);
		}

		return se;
	}

	/// <summary>
	/// Ten keys per location, numbered 1 to 10, so RandomizeEventName stores indices 0 to 9. The
	/// banquet keys use the HOTEL prefix.
	/// </summary>
	private void PopulateEventNames()
	{
		// NIGHT CLUBS
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_1");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_2");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_3");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_4");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_5");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_6");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_7");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_8");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_9");
		mEventNames_NightClub.Add("RANDOMEVENT_NIGHTCLUB_10");

		// WINE CELLAR
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_1");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_2");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_3");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_4");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_5");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_6");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_7");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_8");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_9");
		mEventNames_WineCellar.Add("RANDOMEVENT_WINECELLAR_10");

		// BANQUET
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_1");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_2");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_3");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_4");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_5");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_6");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_7");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_8");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_9");
		mEventNames_Banquet.Add("RANDOMEVENT_HOTEL_10");

		// PARK
		mEventNames_Park.Add("RANDOMEVENT_PARK_1");
		mEventNames_Park.Add("RANDOMEVENT_PARK_2");
		mEventNames_Park.Add("RANDOMEVENT_PARK_3");
		mEventNames_Park.Add("RANDOMEVENT_PARK_4");
		mEventNames_Park.Add("RANDOMEVENT_PARK_5");
		mEventNames_Park.Add("RANDOMEVENT_PARK_6");
		mEventNames_Park.Add("RANDOMEVENT_PARK_7");
		mEventNames_Park.Add("RANDOMEVENT_PARK_8");
		mEventNames_Park.Add("RANDOMEVENT_PARK_9");
		mEventNames_Park.Add("RANDOMEVENT_PARK_10");
	}

	/// <summary>
	/// Returns a girl name key and writes its list index, 0 to 111, which maps to suffix index + 1.
	/// </summary>
	public string GetRandomGirlName(ref int index)
	{
		var randomName = UnityEngine.Random.Range(0, mGirlNames.Count);
		index = randomName;

		return mGirlNames[randomName];
	}

	public string GetRandomGuyName()
	{
		var randomName = UnityEngine.Random.Range(0, mBoyNames.Count);
		
		return mBoyNames[randomName];
	}

	private void PopulateNPCNames()
	{
		// Runs for i from 1 to 112, so each list gets 112 localization keys.
		for(int i=1; i<113; i++)
		{
			mBoyNames.Add("RANDOMNPCBOY_"+i);
			mGirlNames.Add("RANDOMNPCGIRL_"+i);
		}
	}

	#endregion
	/// <summary>
	/// Eight groups of four jobs each, filling all 32 slots; slot i is the job that column i of
	/// boyJobs enables.
	/// </summary>
	private void PopulateAllJobTypes()
	{
		allBoyJobs[0] = BFManager.Job.Actor;
		allBoyJobs[1] = BFManager.Job.Director;
		allBoyJobs[2] = BFManager.Job.MovieCritic;
		allBoyJobs[3] = BFManager.Job.Screenwriter;
		
		allBoyJobs[4] = BFManager.Job.Model;
		allBoyJobs[5] = BFManager.Job.Designer;
		allBoyJobs[6] = BFManager.Job.Stylist;
		allBoyJobs[7] = BFManager.Job.Photographer;
		
		allBoyJobs[8] = BFManager.Job.Blogger;
		allBoyJobs[9] = BFManager.Job.Reporter;
		allBoyJobs[10] = BFManager.Job.MagazineEditor;
		allBoyJobs[11] = BFManager.Job.Journalist;
		
		allBoyJobs[12] = BFManager.Job.RockStar;
		allBoyJobs[13] = BFManager.Job.DJ;
		allBoyJobs[14] = BFManager.Job.Tenor;
		allBoyJobs[15] = BFManager.Job.Idol;
		
		allBoyJobs[16] = BFManager.Job.Trucker;
		allBoyJobs[17] = BFManager.Job.StuntRacer;
		allBoyJobs[18] = BFManager.Job.Mechanic;
		allBoyJobs[19] = BFManager.Job.BusDriver;
		
		allBoyJobs[20] = BFManager.Job.Chef;
		allBoyJobs[21] = BFManager.Job.Dietitian;
		allBoyJobs[22] = BFManager.Job.Waiter;
		allBoyJobs[23] = BFManager.Job.Farmer;
		
		allBoyJobs[24] = BFManager.Job.ChessMaster;
		allBoyJobs[25] = BFManager.Job.PokerStar;
		allBoyJobs[26] = BFManager.Job.Contestant;
		allBoyJobs[27] = BFManager.Job.PoolShark;
		
		allBoyJobs[28] = BFManager.Job.Athlete;
		allBoyJobs[29] = BFManager.Job.Referee;
		allBoyJobs[30] = BFManager.Job.Timekeeper;
		allBoyJobs[31] = BFManager.Job.Scorekeeper;
	}

	/// <summary>
	/// Once quest 3 is in questsCompleted, any job flagged in boyJobs for the player's level may be
	/// picked. Level 1 reads row 0. Before that quest only Model, Designer, Stylist and
	/// Photographer are possible.
	/// </summary>
	private BFManager.Job RandomizeBoyJob()
	{
		BFManager.Job randomJob = BFManager.Job.END;
		
		int playerLevel = PlayerStats.Instance.level - 1;
		List<BFManager.Job> availJobs = new List<BFManager.Job>();

		// Defaults to a less job-diverse spawn until you complete all of the Sponsor Shops (JobUnlock_PostBi)
		if (PlayerQuests.Instance && PlayerQuests.Instance.questsCompleted.Contains(3))
		{
			for(int i=0;i<32;i++)
			{
				if(boyJobs[playerLevel,i])
				{
					availJobs.Add(allBoyJobs[i]);
				}
			}
		}
		else
		{
			// Models through Photographers (cannot get anything else until the JobUnlock_PostBi quest is completed)
			for (int i = 4; i < 8; i++)
			{
				availJobs.Add(allBoyJobs[i]);
			}
		}

		randomJob = availJobs[UnityEngine.Random.Range(0,availJobs.Count)];
		
		return randomJob;
	}

	/// <summary>
	/// Writes through Profile.Instance rather than the pro argument passed by the save event.
	/// </summary>
	void Save(Profile pro)
	{
		Profile.Instance.Set("nextRndEventID", nextRndEventID);
	}

	/// <summary>
	/// Removes the save handler that the constructor added.
	/// </summary>
	~RandomEventsGenData()
	{
		Profile.onAboutToSave -= Save;
	}
}
