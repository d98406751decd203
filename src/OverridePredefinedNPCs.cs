/*
 * Replaces a scene's preplaced NPCs with NPCs built from the active social event. Start hides
 * every child of this object, then takes one of two paths. For a celebrity event it spawns
 * generated male NPCs and celebrity prefabs. For a normal event it spawns each random NPC, treats
 * the first female as the host and marks the highest-scoring female as super battler. Female
 * outfits come from RandomizeClothes, which draws items through GetNonDuplicateItem against the
 * static currentlyUsedClothingItems list and alternates hair length via the static LastHairType.
 * Update polls until EventsManager exists and resumes a saved event for this location, while
 * SpawnCelebrityNPC and InstantiateNPC add NPCs later, all parented under this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class OverridePredefinedNPCs: MonoBehaviour
{
    /// <summary>
    /// Prefab instantiated for each non-male RandomNPC; at spawn it gains NPCClick and, if it has
    /// none, WearClothes.
    /// </summary>
    public GameObject femaleNPCPrefab;
    /// <summary>
    /// Prefab for male NPCs; the code looks up NPCClick and NPCMovement on it, and fills or removes
    /// WearRandomClothesEventBoy and WearRandomBoyClothesSets when present.
    /// </summary>
    public GameObject maleNPCPrefab;
    /// <summary>
    /// Compared in Update with a saved event's location; only a saved event at this same location
    /// is resumed by this instance.
    /// </summary>
    public EventsManager.EventLocation location;
    /// <summary>
    /// Static, so it outlives a single instance and scene. Start rebuilds it for a normal event,
    /// seeding -1 and the player's equipped items, and every chosen female item is appended
    /// afterwards. RandomizeClothes creates it if it is still null.
    /// </summary>
    public static List<int> currentlyUsedClothingItems = null;
    /// <summary>
    /// Hair slot used by the next RandomizeClothes call and flipped after each call, so consecutive
    /// randomized NPCs alternate long and short hair, starting with long.
    /// </summary>
    public static Limbs.Slot LastHairType = Limbs.Slot.LongHair;
    /// <summary>
    /// False until the first female NPC in Start has been built; that first female is the event
    /// host. Male NPCs never change it.
    /// </summary>
    private bool isFirstNPCCreated = false;
    /// <summary>
    /// Set once EventsManager.Instance is found, so the resume check in Update runs at most once
    /// per instance.
    /// </summary>
    private bool eventManagerLoaded = false;

    private void Start()
    {
        // The reset happens before any male NPC is instantiated in this call.
        WearRandomBoyClothesSets.ResetClaimedGroups();
        if(EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
        {
            // Deactivates this object and all its children, then reactivates only the root, so the
            // predefined NPC children stay hidden while NPCs parented here later are active.
            gameObject.SetActiveRecursively(false);
            gameObject.active = true;
            
            // Precondition: an object named NPCsData carrying an NPCsData component must exist in
            // the scene, since spawn points and POI sets come from it.
            var ndObj = GameObject.Find("NPCsData");
            var npcsData = ndObj.GetComponent<NPCsData>();
            
            int eventID = EventsManager.Instance.mActiveEvent.ID;
            // Celebrity events are IDs below 1000 that also have an entry in CelebrityEventsData.
            // Any other event, such as ID 1200 or an ID below 1000 without data, takes the
            // random-NPC path.
            if(eventID < 1000 && EventsManager.Instance.CelebrityEventsData.ContainsKey(eventID))
            {
                InitializeCelebrityEvent(eventID);
            }
            else
            {
                var ev = EventsManager.Instance.mActiveEvent;
                // Tracks the female NPC with the highest summed stats; male NPCs are never
                // considered.
                GameObject confidentNPC = null;
                int maximumScore = 0;
                
                // A fresh list per Start replaces whatever an earlier scene left in the static
                // field.
                currentlyUsedClothingItems = new List<int>();
                //Value invalid is set here because -1 is a valid key when doing name inference, infering a type with key -1 will get a dynamic piece of clothing
                currentlyUsedClothingItems.Add(-1);
                if(PlayerClothes.Instance && PlayerClothes.Instance.clothing)
                {
                    //make sure not to add a dynamic name infered item to this list too
                    List<int> playerClothes = new List<int>();
                    // The player's equipped item IDs join the list, so they are among the IDs
                    // handed to the database when NPC clothes are drawn.
                    PlayerClothes.Instance.clothing.GetEquippedItems(playerClothes);
                    foreach(int clothingItemID in playerClothes)
                    {
                        currentlyUsedClothingItems.Add(clothingItemID);
                    }
                }
                
                // Filled once by GetClothingWeightsForLocation and passed unchanged to each
                // RandomizeClothes call for this event.
                int shortDressWeight, longDressWeight, pantsWeight;
                //get the weights for clothing chosing based on location
                EventsManager.GetClothingWeightsForLocation(ev.location, out shortDressWeight, out longDressWeight, out pantsWeight);
                
                //NOTE! Need to remember that the host will always be the first NPC created, some data on him has hardcoded values for the UI
                foreach(EventsManager.RandomNPC npc in ev.randomNPCs)
                {
                    // The event entry's clothes list is reset to empty; the IDs chosen below live
                    // in a local list and the WearClothes component and are not written back to
                    // npc.clothes.
                    npc.clothes = new List<int>();
                    
                    if(!npc.Male)
                    {
                        //Create the NPC
                        var obj = Instantiate(femaleNPCPrefab, npcsData.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;

                        //host has to keep his predefined name as well
                        if(!isFirstNPCCreated)
                        {
                            // The host's object and event entry both take hostNameKey, replacing
                            // whatever name the RandomNPC carried.
                            obj.name = ev.hostNameKey;
                            npc.name = ev.hostNameKey;
                        }
                        else
                        {
                            obj.name = npc.name;
                        }
                        //Initialize movement
                        var movement = obj.GetComponent<NPCMovement>();
                        // currentPOISet is passed by ref, so GetRandomPOISet can update the
                        // movement's current set while returning the points it uses.
                        movement.pointsOfInterest = npcsData.GetRandomPOISet(ref movement.currentPOISet);
                        
                        //Initialize status
                        obj.AddComponent<NPCClick>();
                        // Stats are copied from the event NPC, with confidence fixed at 50 and
                        // superBattler cleared until the whole loop has picked the strongest
                        // female.
                        var click = obj.GetComponent<NPCClick>();
                        click.npcType = NPCClick.NPCType.StyleBattler;
                        click.stats.level = npc.level;
                        click.stats.style = npc.style;
                        click.stats.closetScore = npc.closetSize;
                        click.stats.followers = npc.followers;
                        click.stats.confidence = 50;
                        click.stats.superBattler = false;
                        
                        if(confidentNPC == null)
                        {
                            confidentNPC = obj;
                            // The score is level + style + closetScore + followers; for example 3
                            // + 10 + 20 + 5 = 38.
                            maximumScore = click.stats.level + click.stats.style + click.stats.closetScore + click.stats.followers;
                        }
                        else
                        {
                            //find the NPC with the greatest score
                            int score = click.stats.level + click.stats.style + click.stats.closetScore + click.stats.followers;
                            // The comparison is strict, so on a tie the earlier NPC keeps the
                            // title: a later NPC also scoring 38 does not replace one already at
                            // 38.
                            if(score > maximumScore)
                            {
                                confidentNPC = obj;
                                maximumScore = score;
                            }
                        }
                        //Initialize clothes if it's not the host, if it's the host get his predefined clothes
                        List<int> clothes = new List<int>();
                        if(!isFirstNPCCreated)
                        {
                            //event host is dressed accordingly
                            string[] hostClothes = ev.hostClothes.Split(new char[] {'*'}, StringSplitOptions.RemoveEmptyEntries);
                            // hostClothes is a '*'-separated list of item IDs; "12**34" yields 12
                            // and 34 because empty entries are dropped. int.Parse throws
                            // FormatException on any non-numeric entry.
                            foreach(string itemID in hostClothes)
                            {
                                int item = int.Parse(itemID);
                                clothes.Add(item);
                                currentlyUsedClothingItems.Add(item);
                            }
                        }
                        else
                        {
                            //other players will dress on their own
                            List<Item> randomizedClothes = RandomizeClothes(ev, shortDressWeight, longDressWeight, pantsWeight);
                            // The chosen IDs join the shared list only after RandomizeClothes
                            // returns, so within one call the pieces already picked are not yet in
                            // it.
                            foreach(Item clothingItem in randomizedClothes)
                            {
                                clothes.Add(clothingItem.itemID);
                                currentlyUsedClothingItems.Add(clothingItem.itemID);
                            }
                        }
                        
                        //Initialize colors
                        var clothing = obj.GetComponent<WearClothes>();
                        // Reuses a WearClothes already on the prefab and adds one only if it is
                        // missing.
                        if(clothing == null)
                        {
                            clothing = obj.AddComponent<WearClothes>();
                        }
                        // Copies the list into an array of the same length.
                        clothing.clothesIDs = new int[clothes.Count];
                        int index = 0;
                        foreach(int clothingItemID in clothes)
                        {
                            clothing.clothesIDs[index] = clothingItemID;
                            index++;
                        }
                        //only the host gets the host colors, unless he is a follower
                        if(!isFirstNPCCreated && !npc.isFollower)
                        {
                            // Event host colours replace the random NPC's own colours.
                            clothing.skinToneID = ev.hostSkinToneID;
                            clothing.hairColorID = ev.hostHairColorID;
                            clothing.lipColorID = ev.hostLipColorID;
                            clothing.eyeColor = ev.hostEyeColor;
                        }
                        else
                        {
                            clothing.skinToneID = npc.skinToneID;
                            clothing.hairColorID = npc.hairColorID;
                            clothing.lipColorID = npc.lipColorID;
                            clothing.eyeColor = npc.eyeColor;
                        }

                        // Parenting under this object keeps spawned NPCs active while the original
                        // children stay hidden.
                        obj.transform.parent = gameObject.transform;
                        
                        //this one is created by now for sure, hardcoded
                        isFirstNPCCreated = true;
                    }
                    else
                    {
                        //Initialize gameobject
                        List<Quest> quests = PlayerQuests.Instance.quests;
                        // A male NPC is skipped whenever the player's quest list holds a quest
                        // with ID 2; the loop keeps scanning after a match, but the result is the
                        // same.
                        bool shouldIncludeNPC = true;
                        foreach(Quest quest in quests)
                        {
                            if(quest.ID == 2)
                            {
                                shouldIncludeNPC = false;
                            }
                        }
                        
                        //NPC will be included in event only if the quest is not active
                        if(shouldIncludeNPC)
                        {
                            //Create the NPC
                            var obj = Instantiate(maleNPCPrefab, npcsData.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;
                            obj.name = npc.name;
                            var click = obj.GetComponent<NPCClick>();
                            click.npcJob = npc.job;
                            click.manlinessScore = npc.manliness;
                            click.skinToneID = npc.skinToneID;
                            click.hairColorID = npc.hairColorID;
                            click.lipColorID = npc.lipColorID;
                            click.eyeColor = npc.eyeColor;
                            
                            var dressUp = obj.GetComponent<WearRandomClothesEventBoy>();
                            // Unity's bool test on a component is false when GetComponent found
                            // nothing.
                            if(dressUp)
                            {
                                //selection of clothing for the NPC
                                dressUp.skinToneID = npc.skinToneID;
                                dressUp.hairColorID = npc.hairColorID;
                                dressUp.lipColorID = npc.lipColorID;
                                dressUp.eyeColor = npc.eyeColor;
                                // Colours are assigned before SetJobClothes is called.
                                dressUp.SetJobClothes(npc.job);
                            }

                            var randomSets = obj.GetComponent<WearRandomBoyClothesSets>();
                            // Only colours are assigned to this component; it is given no job.
                            if(randomSets)
                            {
                                randomSets.skinToneID = npc.skinToneID;
                                randomSets.hairColorID = npc.hairColorID;
                                randomSets.lipColorID = npc.lipColorID;
                                randomSets.eyeColor = npc.eyeColor;
                            }
                            
                            //Initialize movement
                            var movement = obj.GetComponent<NPCMovement>();
                            movement.pointsOfInterest = npcsData.GetRandomPOISet(ref movement.currentPOISet);
                            
                            obj.transform.parent = gameObject.transform;
                        }
                    }
                }
                //adjust super battler status
                var boss = confidentNPC.GetComponent<NPCClick>();
                // confidentNPC was dereferenced on the line above, so this path expects at least
                // one female NPC in the event.
                if(boss)
                {
                    boss.stats.superBattler = true;
                }
            }
        }
        else
        {
            // Without an active event, a non-empty saved "currentEvent" string still hides the
            // predefined NPCs, matching the event that Update may then resume.
            string currentEvent = Profile.Instance.GetString("currentEvent");
            if(!string.IsNullOrEmpty(currentEvent))
            {
                gameObject.SetActiveRecursively(false);
                gameObject.active = true;
            }
        }
    }

    /// <summary>
    /// Picks one female outfit: either a short dress, a long dress, or pants plus a shirt, then
    /// short boots, a hair piece of alternating length, eyes and a mouth. Only the clothing and
    /// hair slots go through the shared used-items list; eyes and mouth are drawn without it.
    /// </summary>
    public static List<Item> RandomizeClothes(EventsManager.SocialEvent socEvent, int shortDressWeight, int longDressWeight, int pantsWeight)
    {
        //get the event type that is passed as a parameter
        int casual = 0, formal = 0, night = 0;
        // Only one style column receives the event's style value. Casual wins over formal, and an
        // event that is neither counts as night; for example, a formal event with style 4 gives
        // (0, 4, 0).
        if(socEvent.casual)
        {
            casual = socEvent.style;
        }
        else if(socEvent.formal)
        {
            formal = socEvent.style;
        }
        else
        {
            night = socEvent.style;
        }

        List<Item> returnVal = new List<Item>();
        // The list is created here when this is called before Start has built it.
        if(currentlyUsedClothingItems == null)
        {
            currentlyUsedClothingItems = new List<int>();
        }
        //Value invalid is set here because -1 is a valid key when doing name inference, infering a type with key -1 will get a dynamic piece of clothing
        currentlyUsedClothingItems.Add(-1);
        
        //decide what kind of clothes the npc is going to wear, using weights
        int sum = shortDressWeight + longDressWeight + pantsWeight;
        // Integer Random.Range excludes the maximum, so lot runs from 0 to sum - 1. With weights
        // 3, 2 and 5 the sum is 10: lot 0-2 gives a short dress, 3-4 a long dress and 5-9 pants
        // and a shirt. If every weight is 0, lot is 0 and the pants branch is taken.
        int lot = UnityEngine.Random.Range(0, sum);
        if(lot >= 0 && lot < shortDressWeight)
        {
            returnVal.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Short, casual, formal, night));
        }
        else if(lot >= shortDressWeight && lot < shortDressWeight + longDressWeight)
        {
            returnVal.Add(GetNonDuplicateItem(Limbs.Slot.Dress_Long, casual, formal, night));
        }
        else
        {
            returnVal.Add(GetNonDuplicateItem(Limbs.Slot.Pants, casual, formal, night));
            returnVal.Add(GetNonDuplicateItem(Limbs.Slot.Shirt, casual, formal, night));
        }
        // Every outfit gets short boots.
        returnVal.Add(GetNonDuplicateItem(Limbs.Slot.Boots_Short, casual, formal, night));
        returnVal.Add(GetNonDuplicateItem(LastHairType, casual, formal, night));
        // The flip affects only the next call; this call already used the value read above.
        if(LastHairType == Limbs.Slot.LongHair)
        {
            LastHairType = Limbs.Slot.ShortHair;
        }
        else
        {
            LastHairType = Limbs.Slot.LongHair;
        }

        Item eyes;
        for(; ; )
        {
            eyes = Database.Instance.GetRandomItem(Limbs.Slot.Eyes, casual, formal, night);
            // Redraws until the ID lies between 101000 and 101999. No used-items list is passed,
            // so eyes may repeat across NPCs.
            if(eyes.itemID >= 101000 && eyes.itemID < 102000)
            {
                break;
            }
        }
        returnVal.Add(eyes);

        Item mouth;
        for(; ; )
        {
            mouth = Database.Instance.GetRandomItem(Limbs.Slot.Mouth, casual, formal, night);
            // The same redraw loop for the mouth accepts IDs from 102000 to 102999.
            if(mouth.itemID >= 102000 && mouth.itemID < 103000)
            {
                break;
            }
        }
        returnVal.Add(mouth);

        return returnVal;
    }

    /// <summary>
    /// Passes the static currentlyUsedClothingItems as the final argument, so the database draw for
    /// this slot receives the IDs already in use.
    /// </summary>
    public static Item GetNonDuplicateItem(Limbs.Slot chosenSlot, int casual, int formal, int night)
    {
        return Database.Instance.GetRandomItem(chosenSlot, casual, formal, night, currentlyUsedClothingItems);
    }

    /// <summary>
    /// Builds a celebrity event from its CelebrityEventsData entry, which is a comma-separated
    /// record parsed here without trimming.
    /// </summary>
    public void InitializeCelebrityEvent(int eventID)
    {
        var ndObj = GameObject.Find("NPCsData");
        var npcsData = ndObj.GetComponent<NPCsData>();

        //everything else is generated dynamically
        //get the info on the event
        string[] data = EventsManager.Instance.CelebrityEventsData[eventID].Split(new char[] {','}, StringSplitOptions.None);
        bool isFrankExists = false;
        
        //generate random NPCs for this celeb event
        RandomEventsGenData genData = RandomEventsGenData.Instance;
        // A fresh SocialEvent carries only the style into GenerateRandomNPCsCelebEvent, and its
        // randomNPCs list is read right after, so generation has to fill that list.
        EventsManager.SocialEvent socEvent = new EventsManager.SocialEvent();
        // The fifth field is the style. int.Parse throws if it is not numeric, and a record with
        // fewer than five fields throws IndexOutOfRangeException.
        socEvent.style = int.Parse(data[4]);
        genData.GenerateRandomNPCsCelebEvent(socEvent);
        
        //all events need the dynamically generated NPCs, they don't have predefined NPCs in the scene
        foreach(EventsManager.RandomNPC npc in socEvent.randomNPCs)
        {
            npc.clothes = new List<int>();
            
            // Only male entries are spawned here and female entries are skipped; unlike Start,
            // there is no quest-2 check.
            if(npc.Male)
            {
                //Create the NPC
                var obj = Instantiate(maleNPCPrefab, npcsData.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;
                obj.name = npc.name;
                var click = obj.GetComponent<NPCClick>();
                click.npcJob = npc.job;
                click.manlinessScore = npc.manliness;
                click.skinToneID = npc.skinToneID;
                click.hairColorID = npc.hairColorID;
                click.lipColorID = npc.lipColorID;
                click.eyeColor = npc.eyeColor;
                
                var dressUp = obj.GetComponent<WearRandomClothesEventBoy>();
                if(dressUp)
                {
                    //selection of clothing for the NPC
                    dressUp.SetJobClothes(npc.job);
                }
                
                //Initialize movement
                var movement = obj.GetComponent<NPCMovement>();
                movement.pointsOfInterest = npcsData.GetRandomPOISet(ref movement.currentPOISet);
                
                obj.transform.parent = gameObject.transform;
            }
        }
        
        if(EventsManager.Instance.mActiveEvent.celebrityUnlocked || !isFrankExists)
        {
            //instantiate the celebrities
            string[] celebrities = data[11].Split(new char[] {';'}, StringSplitOptions.None);
            // The twelfth field is a ';'-separated list of prefab*name entries. For example, "A*B"
            // loads Resources path "Celebrities/A" and names the instance "B". An entry without
            // '*' makes Substring(0, -1) throw.
            foreach(string celeb in celebrities)
            {
                int indexOfStar = celeb.IndexOf("*");
                // Every celebrity spawns at the same celebritySpawnPoint position.
                var obj = Instantiate(Resources.Load("Celebrities/" + celeb.Substring(0, indexOfStar)), npcsData.celebritySpawnPoint.transform.position, Quaternion.identity) as GameObject;
                obj.name = celeb.Substring(indexOfStar + 1);
                obj.transform.parent = gameObject.transform;
            }
            // Marks the event so that later SpawnCelebrityNPC calls return without spawning the
            // celebrities again.
            EventsManager.Instance.mActiveEvent.celebrityUnlocked = true;
        }
    }

    /// <summary>
    /// Spawns the active event's celebrities on demand, at most once per event because of
    /// celebrityUnlocked, parsing the same twelfth field as InitializeCelebrityEvent.
    /// </summary>
    public void SpawnCelebrityNPC()
    {
        if(EventsManager.Instance.mActiveEvent == null || EventsManager.Instance.mActiveEvent.celebrityUnlocked == true)
        {
            return;
        }
        
        int eventID = EventsManager.Instance.mActiveEvent.ID;
        // Uses the same celebrity test as Start; for any other event nothing is spawned and
        // celebrityUnlocked stays false.
        if(eventID < 1000 && EventsManager.Instance.CelebrityEventsData.ContainsKey(eventID))
        {
            var ndObj = GameObject.Find("NPCsData");
            var npcsData = ndObj.GetComponent<NPCsData>();

            string[] data = EventsManager.Instance.CelebrityEventsData[eventID].Split(new char[] {','}, StringSplitOptions.None);
            string[] celebrities = data[11].Split(new char[] {';'}, StringSplitOptions.None);
            foreach(string celeb in celebrities)
            {
                int indexOfStar = celeb.IndexOf("*");
                var obj = Instantiate(Resources.Load("Celebrities/" + celeb.Substring(0, indexOfStar)), npcsData.celebritySpawnPoint.transform.position, Quaternion.identity) as GameObject;
                obj.name = celeb.Substring(indexOfStar + 1);
                obj.transform.parent = gameObject.transform;
            }
            EventsManager.Instance.mActiveEvent.celebrityUnlocked = true;
        }
    }

    /// <summary>
    /// Spawns one NPC from a RandomNPC that already holds its clothes list, without randomizing an
    /// outfit.
    /// </summary>
    public void InstantiateNPC(EventsManager.RandomNPC rndNPC)
    {
        var ndObj = GameObject.Find("NPCsData");
        var npcsData = ndObj.GetComponent<NPCsData>();

        //NPC associated with the event
        if(!rndNPC.Male)
        {
            //Create the NPC
            var obj = Instantiate(femaleNPCPrefab, npcsData.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;
            obj.name = rndNPC.name;
            //Initialize movement
            var movement = obj.GetComponent<NPCMovement>();
            movement.pointsOfInterest = npcsData.GetRandomPOISet(ref movement.currentPOISet);
            //Initialize status
            obj.AddComponent<NPCClick>();
            var click = obj.GetComponent<NPCClick>();
            click.npcType = NPCClick.NPCType.StyleBattler;
            click.stats.level = rndNPC.level;
            click.stats.style = rndNPC.style;
            click.stats.closetScore = rndNPC.closetSize;
            click.stats.followers = rndNPC.followers;
            click.stats.confidence = 50;
            // Super battler status comes from the data rather than from the score comparison Start
            // performs.
            click.stats.superBattler = rndNPC.superBattler;
            //Initialize colors
            var clothing = obj.GetComponent<WearClothes>();
            if(clothing == null)
            {
                clothing = obj.AddComponent<WearClothes>();
            }
            // rndNPC.clothes must be non-null here, for both genders.
            clothing.clothesIDs = new int[rndNPC.clothes.Count];
            int index = 0;
            foreach(int item in rndNPC.clothes)
            {
                clothing.clothesIDs[index++] = item;
            }
            clothing.skinToneID = rndNPC.skinToneID;
            clothing.hairColorID = rndNPC.hairColorID;
            clothing.lipColorID = rndNPC.lipColorID;
            clothing.eyeColor = rndNPC.eyeColor;

            obj.transform.parent = gameObject.transform;
        }
        else
        {
            //Initialize gameobject
            List<Quest> quests = PlayerQuests.Instance.quests;
            bool shouldIncludeNPC = true;
            foreach(Quest quest in quests)
            {
                // The same quest-2 exclusion as in Start.
                if(quest.ID == 2)
                {
                    shouldIncludeNPC = false;
                }
            }

            //NPC will be included in event only if the quest is not active
            if(shouldIncludeNPC)
            {
                //Create the NPC
                var obj = Instantiate(maleNPCPrefab, npcsData.GetRandomSpawnPoint(), Quaternion.identity) as GameObject;
                obj.name = rndNPC.name;
                var click = obj.GetComponent<NPCClick>();
                click.npcJob = rndNPC.job;
                click.manlinessScore = rndNPC.manliness;
                click.skinToneID = rndNPC.skinToneID;
                click.hairColorID = rndNPC.hairColorID;
                click.lipColorID = rndNPC.lipColorID;
                click.eyeColor = rndNPC.eyeColor;
                
                //remove the dress up clothes script from the npc
                if(obj.GetComponent<WearRandomClothesEventBoy>())
                {
                    // Both random-dressing components are removed at once, within this call,
                    // before WearClothes is added and filled from rndNPC.clothes.
                    UnityEngine.Object.DestroyImmediate(obj.GetComponent<WearRandomClothesEventBoy>());
                }
                var randomSets = obj.GetComponent<WearRandomBoyClothesSets>();
                if(randomSets)
                {
                    UnityEngine.Object.DestroyImmediate(randomSets);
                }
                //Initialize clothes
                obj.AddComponent<WearClothes>();
                // Unlike the female branch, WearClothes is always added here, with no check for
                // one already on the prefab.
                var clothing = obj.GetComponent<WearClothes>();
                clothing.clothesIDs = new int[rndNPC.clothes.Count];
                int index = 0;
                foreach(int item in rndNPC.clothes)
                {
                    clothing.clothesIDs[index++] = item;
                }
                clothing.skinToneID = rndNPC.skinToneID;
                clothing.hairColorID = rndNPC.hairColorID;
                clothing.lipColorID = rndNPC.lipColorID;
                clothing.eyeColor = rndNPC.eyeColor;
                
                //Initialize movement
                var movement = obj.GetComponent<NPCMovement>();
                movement.pointsOfInterest = npcsData.GetRandomPOISet(ref movement.currentPOISet);
                
                obj.transform.parent = gameObject.transform;
            }
        }
    }
    
    /// <summary>
    /// Polls every frame until EventsManager.Instance exists and then does nothing further.
    /// </summary>
    private void Update()
    {
        //keep trying until we get the event manager
        if(!eventManagerLoaded)
        {
            if(EventsManager.Instance)
            {
                eventManagerLoaded = true;
                // A resume is attempted only when no event is already active.
                if(EventsManager.Instance.mActiveEvent == null)
                {
                    //we need to resume any event that was interrupted if possible
                    EventsManager.SocialEvent resumedEvent = EventsManager.Instance.LoadEvent("currentEvent");
                    // A null result or a saved event at another location leaves the active event
                    // unset for this instance.
                    if(resumedEvent != null && resumedEvent.location == location)
                    {
                        // The event is made active before ResumeEvent is called.
                        EventsManager.Instance.mActiveEvent = resumedEvent;
                        EventsManager.Instance.ResumeEvent();
                    }
                }
            }
        }
    }
}
