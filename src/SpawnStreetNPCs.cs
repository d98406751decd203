/*
 * Spawns one batch of NPCs on the first frame when spawn points, player stats and database item
 * 101000 are all available. It asks RandomEventsGenData for a social event for the player's level
 * and region, has it generate the event's NPC list, then instantiates each entry from the female
 * or male prefab at a random spawn point with a random set of points of interest. Female
 * non-followers get newly rolled clothes, hair, eyes and mouth, with a static list of item IDs
 * already in use passed to each pick; followers wear their stored clothes. The highest-scoring
 * female non-follower becomes the super battler.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnStreetNPCs : MonoBehaviour {

	/// <summary>
	/// Set by the first instance whose Update runs, and cleared in OnDestroy only while it still
	/// refers to that instance.
	/// </summary>
	static private SpawnStreetNPCs mInstance;
	static public SpawnStreetNPCs Instance { get { return mInstance; } }

	public GameObject femaleNPCPrefab;
	public GameObject maleNPCPrefab;
	public EventsManager.Region region;
    
	public RandomEventsGenData.NPCsStyle OverrideStyle = RandomEventsGenData.NPCsStyle.Casual;
    public int spawnShortDressWeight = 1;
    public int spawnLongDressWeight = 1;
    public int spawnPantsWeight = 1;

    public bool MenOnly = false;
    public bool BFCountsAsSpawnedNPC = false;

    /// <summary>
    /// Static, so the long/short alternation carries across every female NPC and every spawner
    /// instance.
    /// </summary>
    public static Limbs.Slot LastHairType = Limbs.Slot.LongHair;
	/// <summary>
	/// Rebuilt on each GenerateNPCs from -1 and the player's equipped items, then grown with every
	/// female NPC's item IDs, and handed to each pick made through GetNonDuplicateItem.
	/// </summary>
	private static List<int> currentlyUsedClothingItems;
   
	// Use this for initialization
	void Start () {       
        NPCDscript = NPCsData.Instance;
	}
    private NPCsData NPCDscript;

    private bool spawnPointsAcquired = false;
	// Update is called once per frame
	void Update () {
	    if( mInstance == null )
	    {
	        mInstance = this;
	    }

        // Every dependency here must be ready before spawning; the flag then limits GenerateNPCs
        // to one run per spawner.
        if (!spawnPointsAcquired &&
			NPCDscript != null && NPCDscript.spawnPointVectors != null &&
			PlayerStats.Instance && Database.Instance && Database.Instance.GetItem(101000) != null)
	    {
            // The flag is true only for the duration of the synchronous GenerateNPCs call.
            DLCDownloader.IsNPCSpawned = true;
            GenerateNPCs();
            spawnPointsAcquired = true;
            DLCDownloader.IsNPCSpawned = false;
        }
    }

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	void GenerateNPCs()
	{
		WearRandomBoyClothesSets.ResetClaimedGroups();

		RandomEventsGenData data = RandomEventsGenData.Instance;
        currentlyUsedClothingItems = new List<int>();
        currentlyUsedClothingItems.Add(-1);

        // have to check for nil clothing. In the unity editor there is no clothing.
        if (PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
        {
            List<int> items = new List<int>();
            PlayerClothes.Instance.clothing.GetEquippedItems(items);
            foreach (int X in items)
            {
                currentlyUsedClothingItems.Add(X);
            }
        }
       
		// The level is passed zero-based, so level 1 becomes 0. A null event, or quest 1 not yet
		// completed, ends spawning early, and because Update sets spawnPointsAcquired either way,
		// no retry follows.
		EventsManager.SocialEvent evt = data.RandomizeEvent((PlayerStats.Instance.level-1), region, true, OverrideStyle);
		if(evt == null)
		{
			return;
		}

		if (PlayerQuests.Instance && PlayerQuests.Instance.questsCompleted.Contains(1))
		{     
            // MenOnly selects the salon/cafe generator instead of the street one; the loop below
            // reads evt.randomNPCs after either call.
            if( MenOnly  )
            {
                data.GenerateRandomNPCsSalonOrCafe(evt);
            }
            else
            {
                data.GenerateRandomNPCsStreet(evt);
            }	
		} 
		else
		{
			return;
		}

		NPCsData NPCsList = NPCsData.Instance;
		      
        GameObject bestNPC = null;
        int NPCScore = 0;
        foreach (EventsManager.RandomNPC npc in evt.randomNPCs)
         {    
			if(!npc.Male)
			{
                GameObject go = Instantiate(femaleNPCPrefab, NPCsList.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;
                go.name = npc.name;
                NPCMovement movement = go.GetComponent<NPCMovement>();
                movement.pointsOfInterest = NPCsList.GetRandomPOISet(ref movement.currentPOISet);
				             
                go.AddComponent<NPCClick>();
                NPCClick dude = go.GetComponent<NPCClick>();
                dude.stats.level = npc.level;

                if( !npc.isFollower )
                {
                    // The style type follows the first true flag in the order casual, formal,
                    // night; if none is set, the prefab's value is kept.
                    if( evt.casual )
                        dude.stats.styleType = Clothing.StyleType.Casual;
                    else if( evt.formal )
                        dude.stats.styleType = Clothing.StyleType.Formal;
                    else if( evt.night ) {
                        dude.stats.styleType = Clothing.StyleType.Nightlife;
                    }

                    dude.npcType = NPCClick.NPCType.StyleBattler;                  
                }
                else
                {
                    //move NPC position if tutorial is at social NPC
                    if(TutorialManager.Instance!= null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
                    {
                        go.transform.position = new Vector3(-0.67f,-0.92f,4.61f); //don't get too close trespassing the window
                    }                   
                    // The icon is optional: if the resource does not load, the follower spawns
                    // without one.
                    Object followerIcon = Resources.Load("GUI/FollowerIcon");
                    if (followerIcon != null)
                    {
                        GameObject followerIconObject = Instantiate(followerIcon, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                        Tools.ChangeParent(followerIconObject, go, false);
                        FollowerIconOffset.SetIconType(followerIconObject, npc.sns, npc.uId);
                    }

                    // Followers take their style type and identity from the NPC entry rather than
                    // from the event.
                    dude.stats.styleType = npc.maxStyleType;
                    dude.stats.uniqueName = npc.uniqueName;
                    dude.stats.sns = npc.sns;
                    dude.stats.uId = npc.uId;
                    dude.npcType = NPCClick.NPCType.Follower;
                }
                
                dude.stats.style = npc.style;
                dude.stats.closetScore = npc.closetSize;
                dude.stats.followers = npc.followers;
                dude.stats.confidence = 50;
                dude.stats.superBattler = false;

                if(!npc.isFollower)
                {
                    //superbattlers will never be followers
                    if( bestNPC == null )
                    {
                        bestNPC = go;
                        // The score is the plain sum of level, style, closet score and followers,
                        // for example 5+20+30+100 = 155. Only a strictly higher score replaces the
                        // current best, so on a tie the earlier NPC keeps the slot.
                        NPCScore = dude.stats.level + dude.stats.style + dude.stats.closetScore + dude.stats.followers;
                    }
                    else
                    {
                        int score = dude.stats.level + dude.stats.style + dude.stats.closetScore + dude.stats.followers;
                        if( score > NPCScore ) {
                            bestNPC = go;
                            NPCScore = score;
                        }
                    }
                }

                // clothes
                List<Item> clothes = new List<Item>();

                if (!npc.isFollower)
                {
                    npc.clothes = new List<int>();							
                    // Only the event's active style receives evt.style and the other two stay 0,
                    // so a formal event with style 40 gives (0, 40, 0). If neither casual nor
                    // formal is set, night gets the value even when evt.night is false.
                    int casual = 0;
                    int formal = 0;
                    int night = 0;
                    
                    if ( evt.casual )
                        casual = evt.style;
                    else if ( evt.formal )
                        formal = evt.style;
                    else
                        night = evt.style;

                    // With weights 1, 2, 3 the total is 6 and Random.Range yields 0 to 5: 0 gives
                    // a short dress, 1 to 2 a long dress, 3 to 5 pants plus shirt. If every weight
                    // is 0, Range(0, 0) returns 0 and the pants-plus-shirt branch runs.
                    int totalWeights = spawnShortDressWeight + spawnLongDressWeight + spawnPantsWeight;
                    int weightIndex = Random.Range(0, totalWeights);

                    // In the holiday branch, a shirt, jacket and pants are used only if all three
                    // are found; otherwise the weighted pick applies. Long boots are preferred,
                    // with short boots used when none are found.
                    if (LoadingScreen.IsItHolidaysNow())
                    {
                        Item shirt = GetNonDuplicateItem(Limbs.Slot.Shirt, casual, formal, night);
                        Item jacket = GetNonDuplicateItem(Limbs.Slot.Jacket, casual, formal, night);
                        Item pants = GetNonDuplicateItem(Limbs.Slot.Pants, casual, formal, night);
                        Item boots = Database.Instance.GetRandomItem(Limbs.Slot.Boots_Long, casual, formal, night);

                        if (shirt != null && jacket != null && pants != null)
                        {
                            clothes.Add(shirt);
                            clothes.Add(jacket);
                            clothes.Add(pants);
                        }
                        else
                        {
                            if (weightIndex >= 0 && weightIndex < spawnShortDressWeight)
                            {
                                clothes.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Short, casual, formal, night));
                            }
                            else if (weightIndex >= spawnShortDressWeight && weightIndex < spawnShortDressWeight + spawnLongDressWeight)
                            {
                                clothes.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Long, casual, formal, night));
                            }
                            else
                            {
                                clothes.Add(GetNonDuplicateItem(Limbs.Slot.Pants, casual, formal, night));
                                clothes.Add(GetNonDuplicateItem(Limbs.Slot.Shirt, casual, formal, night));
                            }
                        }
                        if (boots != null)
                        {
                            clothes.Add(boots);
                        }
                        else
                        {
                            clothes.Add(Database.Instance.GetRandomItem(Limbs.Slot.Boots_Short, casual, formal, night));
                        }
                    }
                    else
                    {
                        if (weightIndex >= 0 && weightIndex < spawnShortDressWeight)
                         {
                                        clothes.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Short, casual, formal, night));
                                       }
                         else if (weightIndex >= spawnShortDressWeight && weightIndex < spawnShortDressWeight + spawnLongDressWeight)
                         {
                                       clothes.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Long, casual, formal, night));
                                       }
                         else
                         {
                                       clothes.Add(GetNonDuplicateItem(Limbs.Slot.Pants, casual, formal, night));
                                       clothes.Add(GetNonDuplicateItem(Limbs.Slot.Shirt, casual, formal, night));
                                       }
                        clothes.Add(Database.Instance.GetRandomItem(Limbs.Slot.Boots_Short, casual, formal, night));
                    }
                    
                    //hair
                    clothes.Add(GetNonDuplicateItem(LastHairType, casual, formal, night));
                    if( LastHairType == Limbs.Slot.LongHair )
                    {
                        LastHairType = Limbs.Slot.ShortHair;
                    }
                    else {
                        LastHairType = Limbs.Slot.LongHair;
                    }

                    Item eyes;
                    // eyes
                    while (true) {
                        eyes = Database.Instance.GetRandomItem(Limbs.Slot.Eyes, casual, formal, night);
                        if (eyes.itemID >= 101000 && eyes.itemID < 102000)
						{
							break;
						}
                        

                    }

                   
                    clothes.Add(eyes);

                    //mouth
                    Item mouth;
                    // Rerolls until the mouth item's ID lies in 102000–102999.
                    while (true)
                    {
                         mouth = Database.Instance.GetRandomItem(Limbs.Slot.Mouth, casual, formal, night);
						if (mouth.itemID >= 102000 && mouth.itemID < 103000)
						{
							break;
						}
                        

                    }
                    clothes.Add(mouth);
                }
                else
                {
                    // Followers keep the item IDs already stored on their entry, each looked up in
                    // the database.
                    foreach (int X in npc.clothes)
                    {
                        clothes.Add(Database.Instance.GetItem(X));
                    }
                }
                
                WearClothes wr = go.GetComponent<WearClothes>();
                // The array length matches the item list exactly, and each ID is also added to the
                // used list so that later picks in this batch receive it.
                wr.clothesIDs = new int[clothes.Count];
                int index = 0;
                foreach (Item item in clothes)
                {
                    wr.clothesIDs[index] = item.itemID;
                    currentlyUsedClothingItems.Add(item.itemID);
                    ++index;
                }
                
                wr.skinToneID = npc.skinToneID;
                wr.hairColorID = npc.hairColorID;
                wr.lipColorID = npc.lipColorID;
                wr.eyeColor = npc.eyeColor;

                // Each NPC is parented under the spawner, so it goes when the spawner's object is
                // destroyed.
                go.transform.parent = this.gameObject.transform;
			}
			else
			{          
                // Male NPCs copy their appearance to both NPCClick and WearRandomBoyClothesSets.
                // They get no item list here and take no part in the super-battler scoring.
                GameObject go = Instantiate(maleNPCPrefab, NPCsList.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;                
                go.name = npc.name;
                NPCClick dude = go.GetComponent<NPCClick>();

                dude.npcJob = npc.job;
                dude.manlinessScore = npc.manliness;
                dude.skinToneID = npc.skinToneID;
                dude.hairColorID = npc.hairColorID;
                dude.lipColorID = npc.lipColorID;
                dude.eyeColor = npc.eyeColor;
                
                WearRandomBoyClothesSets wr = go.GetComponent<WearRandomBoyClothesSets>();
                wr.skinToneID = npc.skinToneID;
                wr.hairColorID = npc.hairColorID;
                wr.lipColorID = npc.lipColorID;
                wr.eyeColor = npc.eyeColor;

                NPCMovement movement = go.GetComponent<NPCMovement>();
                movement.pointsOfInterest = NPCsList.GetRandomPOISet(ref movement.currentPOISet);
                go.transform.parent = this.gameObject.transform;
			}
		}

        // At most one super battler per batch; if every NPC is male or a follower, bestNPC stays
        // null and none is chosen.
        if (bestNPC)
        {
            NPCClick click = bestNPC.GetComponent<NPCClick>();
            if (click)
            {
                click.stats.superBattler = true;
            }
        }
	}

    /// <summary>
    /// Makes a random pick for the slot and style values through the database, passing the shared
    /// used-ID list.
    /// </summary>
    public static Item GetNonDuplicateItem(Limbs.Slot chosenSlot, int casual, int formal, int night)
    {
        return Database.Instance.GetRandomItem(chosenSlot, casual, formal, night, currentlyUsedClothingItems);
    }

	
}
