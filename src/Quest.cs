/*
 * Holds one quest's definition: localization keys for its texts, numeric fields, NPC appearance
 * data and the prefab that carries its Task component. StartQuest instantiates that prefab, keeps
 * the Task found on it, records the task's starting count, and fills the quest giver's clothing
 * list. That list comes either from nonRandomQuestGiverClothes or from the profile entry that
 * GetNPCClothes reads. SaveNPCClothes writes the same comma-separated layout that GetNPCClothes
 * parses, so the two must change together. The *Text properties resolve keys through
 * LocalizationText at each read, and the short description reads the live task, so task must be
 * set first.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Quest
{
    public int ID;
    
    [SerializeField] string title;
    [SerializeField] string longDescription;
    [SerializeField] string shortDescription;
    [SerializeField] string completionText;
    [SerializeField] string introDescription;
    [SerializeField] string blogStatus1;
    public int blogStat1Value;
    [SerializeField] string blogStatus2;
    public int blogStat2Value;
    [SerializeField] string blogStatus3;
    public int blogStat3Value;
    
    public int gameCash;
    public int realCash;
    public int xp;
    public string destination;
    public string nextQuestsIDs = string.Empty;
    public string nonRandomQuestGiverClothes;
    public bool isTutorialQuest;
    public bool missionScreenShowed;
    /// <summary>
    /// The float casts stop 166/255 and 147/255 from being integer divisions that would yield 0;
    /// instead they give about 0.651 and 0.576. GetNPCClothes replaces this default when a saved
    /// appearance exists.
    /// </summary>
    public Color eyeColor = new Color(0, (float)166/255, (float)147/255, 1);
    public GameObject prefab;
    
    [HideInInspector] public bool isEventQuest;
    /// <summary>
    /// Set by StartQuest from the instantiated prefab. GetLocalizedShortDescription dereferences
    /// it, and RegisterStartQuestBiTracking returns early while it is null.
    /// </summary>
    [HideInInspector] public Task task;
    /// <summary>
    /// Holds the entries after the six appearance values in the saved string. A non-empty list
    /// makes GetNPCClothes return without reading the profile.
    /// </summary>
    [HideInInspector] public List<int> questGiverClothes;
    [HideInInspector]
    public DateTime startTime;
    [HideInInspector]
    public int secondsPassedSinceStarted
    {
        // Each read recomputes from startTime and overwrites the backing field, so a value given
        // to the setter lasts only until the next read. The int cast truncates: 90.9 seconds gives
        // 90.
        get
        {
            TimeSpan ts = Tools.GetCurrentTime().Subtract(startTime);
            mSecondsPassedSinceStarted = (int)ts.TotalSeconds;
            return mSecondsPassedSinceStarted;
        }
        set
        {
            mSecondsPassedSinceStarted = value;
        }
    }
    
    /// <summary>
    /// Backing field written by both accessors of secondsPassedSinceStarted.
    /// </summary>
    int mSecondsPassedSinceStarted;
    
    // Local variables that determine an NPC's appearance. 
    // If local variables are empty, no additional clothing or 
    // modifications will be applied. Used in story and quiz quests.
    public int skinToneID;
    public int hairColorID;
    public int lipColorID;
    
    /// <summary>
    /// Each *Text property localizes its key at read time, so a language change shows on the next
    /// read. The matching *Key property gets or sets the raw serialized key.
    /// </summary>
    public string titleText
    {
        get { return GetLocalizedTitle(); }
    }

    public string titleKey
    {
        get { return title; }
        set { title = value; }
    }
    
    public string longDescriptionText
    {
        get { return LocalizationText.GetText(longDescription); }
    }

    public string longDescriptionKey
    {
        get { return longDescription; }
        set { longDescription = value; }
    }
    
    public string shortDescriptionText
    {
        get { return GetLocalizedShortDescription(); }
    }

    public string shortDescriptionKey
    {
        get { return shortDescription; }
        set { shortDescription = value; }
    }

    public string completionTextText
    {
        get { return LocalizationText.GetText(completionText); }
    }

    public string completionTextKey
    {
        get { return completionText; }
        set { completionText = value; }
    }
    
    public string introDescriptionText
    {
        get { return LocalizationText.GetText(introDescription); }
    }

    public string introDescriptionKey
    {
        get { return introDescription; }
        set { introDescription = value; }
    }
    
    public string blogStatus1Text
    {
        get { return LocalizationText.GetText(blogStatus1); }
    }

    public string blogStatus1Key
    {
        get { return blogStatus1; }
        set { blogStatus1 = value; }
    }
    
    public string blogStatus2Text
    {
        get { return LocalizationText.GetText(blogStatus2); }
    }

    public string blogStatus2Key
    {
        get { return blogStatus2; }
        set { blogStatus2 = value; }
    }
    
    public string blogStatus3Text
    {
        get { return LocalizationText.GetText(blogStatus3); }
    }

    public string blogStatus3Key
    {
        get { return blogStatus3; }
        set { blogStatus3 = value; }
    }

    string GetLocalizedTitle()
    {
        // The placeholder key CURRENTEVENTQUEST borrows the running event's localized name. If no
        // EventsManager exists or no event is active, it falls through to the normal lookup of the
        // key.
        if (titleKey == "CURRENTEVENTQUEST" && EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
        {
            return EventsManager.Instance.mActiveEvent.GetLocalizedEventName();
        }
        else
            return LocalizationText.GetText(title);
    }
    
    /// <summary>
    /// Chooses the format argument by task type. Most counted tasks insert initialQuantity, the
    /// count at start, into the {0} slot of the localized text: initialQuantity 3 with "Give {0}
    /// gifts" yields "Give 3 gifts". Unlisted types, and celebrities with no matching ID, return
    /// the empty string.
    /// </summary>
    string GetLocalizedShortDescription()
    {
        string outputShortDescription = "";
        
        switch (task.taskType)
        {
            case Task.TaskType.WinXStyleBattles:
            {
                // Quest 1's text is used without string.Format, so any braces in it appear
                // literally.
                if (ID == 1)
                    outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
                else
                    outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.BuyXItems:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.BuySpecifiedItems:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.SearchAllRacks:
            {
                // Unlike the other counted types, this inserts the remaining quantity, which
                // UpdateStoreRacksSearched lowers per new store, so the text shows what is left.
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.quantity);
                break;
            }
            case Task.TaskType.CompleteXEvents:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.IncreaseClosetSize:
            {
                // The cast requires the task component to be an IncreaseClosetSize; any other Task
                // subtype carrying this type throws InvalidCastException.
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), ((IncreaseClosetSize)task).percentageOfIncrease);
                break;
            }
            case Task.TaskType.FindXItems:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            // These types show their localized text as is, with no format argument.
            case Task.TaskType.FlirtWithBoyOfXManliness:
            case Task.TaskType.BuyItemsInAllRegions:
            case Task.TaskType.DoXJobs:
            case Task.TaskType.EditBlogStatusLine:
            case Task.TaskType.LoginToSocialNetwork:
            case Task.TaskType.ChangeAppearance:
            case Task.TaskType.SearchMagazineRack:
            case Task.TaskType.TakeAPicture:
            case Task.TaskType.SpinLotteryWheel:
            case Task.TaskType.MergeItems:
            case Task.TaskType.SocialNPC:
            case Task.TaskType.FriendsLeaderboard:
            case Task.TaskType.BuyXConsumables:
            {
                outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
                break;
            }
            case Task.TaskType.GiveXGifts:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.IncreaseFollowersByX:
            {
                outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.VisitXFollowersBlog:
			{
				// A count of 1 takes the unformatted text. Other counts fill {0}, so a count of 4
				// yields the string with 4 in its slot.
				if (task.initialQuantity == 1)
					outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
				else
					outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.ShareMessageOnFacebook:
            {
                outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
                break;
            }
            case Task.TaskType.EnterRunwayCompetition:
            case Task.TaskType.EnterRunwayCompetitionWithClothes:
            {
                // Same singular/plural split as the follower-blog case, shared by both runway
                // entry types.
                if (task.initialQuantity == 1)
                    outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
                else
                    outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.JudgeRunwayCompetition:
            {
                if (task.initialQuantity == 1)
                    outputShortDescription = LocalizationText.GetText(shortDescriptionKey);
                else
                    outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), task.initialQuantity);
                break;
            }
            case Task.TaskType.Celebrity:
            {
                // Finds the celebrity whose ID equals the task's eventID and inserts that
                // celebrity's localized name. The inner break leaves only the loop; the outer one
                // leaves the switch.
                CelebrityEvent celebrityEvent = (CelebrityEvent)(task);
                foreach (EventsManager.CelebrityNPC celeb in EventsManager.Instance.Celebrities)
                {
                    if (celeb.ID == celebrityEvent.eventID)
                    {
                        outputShortDescription = string.Format(LocalizationText.GetText(shortDescriptionKey), LocalizationText.GetText(celeb.Name));
                        break;
                    }
                }
                break;
            }
            // None, AttendParties and any other unlisted type end here and return the empty string
            // after logging.
            default:
            {
                //Show error
                Debug.LogError("Unrecognized task type. Cannot produce localized short description.");
            	break;
			}
        }
        
        return outputShortDescription;
    }
    
    /// <summary>
    /// Loads the NPC appearance saved under the profile key Quest&lt;ID&gt;, e.g. Quest12 for ID
    /// 12. Its layout is skin, hair and lip IDs, then eye r, g and b, then any number of clothing
    /// IDs: "2,5,1,0,0.65,0.58,30,41," gives clothes 30 and 41. A malformed number throws on Parse,
    /// and fewer than six entries throw IndexOutOfRangeException.
    /// </summary>
    public void GetNPCClothes()
    {
        // If the quest datafile doesn't have NPC clothing data, use initialized (empty) values
        if(questGiverClothes == null)
        {
            questGiverClothes = new List<int>();
        }
        
        // If the random quest generator has already attributed clothes to an NPC, don't override with input from profile settings
        // (as the random NPCs use the quest generator).
        if(questGiverClothes.Count > 0)
        {
            return;
        }
        
        string dataString = Profile.Instance.GetString("Quest"+ID);
        
        if (!String.IsNullOrEmpty(dataString))
        {
            // RemoveEmptyEntries drops the empty piece after the trailing comma that
            // SaveNPCClothes writes.
            string[] stringList = dataString.Split(new Char [] {','}, StringSplitOptions.RemoveEmptyEntries);
            skinToneID = Int32.Parse(stringList[0]);
            hairColorID = Int32.Parse(stringList[1]);
            lipColorID = Int32.Parse(stringList[2]);
            // The three-argument Color constructor sets alpha to 1, and SaveNPCClothes never
            // stores alpha.
            eyeColor = new Color(float.Parse(stringList[3], CultureInfo.InvariantCulture), float.Parse(stringList[4], CultureInfo.InvariantCulture), float.Parse(stringList[5], CultureInfo.InvariantCulture));
            for (int i = 6; i < stringList.Length; i++)
            {
                questGiverClothes.Add(Int32.Parse(stringList[i]));
            }
        }
    }

    /// <summary>
    /// Returns false when there is no prefab. Otherwise it instantiates the prefab under parent,
    /// adopts its Task and prepares NPC clothing. Within this method, fromSavedGame is passed only
    /// to the analytics call.
    /// </summary>
    public bool StartQuest(Transform parent, bool fromSavedGame)
    {
        // Recorded first so the elapsed-time getter counts from this call, and it is reset even
        // when resuming a saved game.
        startTime = Tools.GetCurrentTime();
        
        if (task)
        {
            RegisterStartQuestBiTracking(fromSavedGame);
        }
        
        if (prefab)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            go.transform.parent = parent;

            if (go)
            {
                task = go.GetComponent<Task>();
                // Keeps the starting count, because the task subclasses decrement quantity as
                // progress is made while short descriptions read initialQuantity.
                task.initialQuantity = task.quantity;
                
                if (task.taskType == Task.TaskType.Celebrity)
                {
                    // Celebrity tasks mark the quest as an event quest.
                    isEventQuest = true;
                }
                
                // If a non-random quest is in progress with particular NPC set for gear, use these settings instead.
                // This will ensure random NPC's are not used after random quests are saved.
                if(nonRandomQuestGiverClothes != null && nonRandomQuestGiverClothes != "")
                {
                    // This string is a plain comma list of clothing IDs, without the six
                    // appearance values that the profile format starts with.
                    string[] stringList = nonRandomQuestGiverClothes.Split(new Char [] {','}, StringSplitOptions.RemoveEmptyEntries);
                    // Otherwise the list is only created in GetNPCClothes, which runs after this.
                    if(questGiverClothes == null)
                    {
                        questGiverClothes = new List<int>();
                    }
                    foreach(string str in stringList)
                    {
                        questGiverClothes.Add(Int32.Parse(str));
                    }
                    
                    // Stores the list in the profile together with the current skin, hair, lip and
                    // eye values. Because the list is now non-empty, the GetNPCClothes call below
                    // returns without reading the profile.
                    SaveNPCClothes();
                }
                
                // Check for externally saved NPC clothes.
                GetNPCClothes();
                
                // Reached only after task is assigned, so the tracking call can read its type.
                RegisterStartQuestBiTracking(fromSavedGame);
                
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }

    public EventsManager.CelebrityNames storyQuestCelebrity;
    public QuestBarIcon.AlternateCelebrityIcon alternateStoryQuestIcon;

    /// <summary>
    /// Sends a "Quest Started" analytics event for fresh starts only. It is skipped for resumed
    /// quests and when task, PlayerStats or PlayerQuests is missing.
    /// </summary>
    public void RegisterStartQuestBiTracking (bool fromSavedGame)
    {
        if(fromSavedGame || task == null || PlayerStats.Instance == null || PlayerQuests.Instance == null)
        {
            return;
        }

        // 1 marks a random quest and 0 any other; the value is sent as the event's last argument.
        int randomQuestSavedGameInt = 0;

        if (PlayerQuests.Instance.IsQuestRandom (ID))
        {
            randomQuestSavedGameInt = 1;
        }

        // find the tid in the new list manager
        int tid = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "guest_name", titleKey);
        
        Debug.Log("quest bitid: " + tid);
        Debug.Log(titleKey);
        
        // The title key is looked up in the "guest_name" list, and a key absent from that list
        // gives -1, so no event is sent. The task type is converted by TaskTypeToBITID, whose -1
        // for unmapped types is passed on unchanged.
        if(tid != -1)
        {
            FashionistaEventTracker.Instance.RegisterEvent("Quest Started", Task.TaskTypeToBITID(task.taskType), tid, randomQuestSavedGameInt);
        }
    }
        
    
    /// <summary>
    /// Writes the fields in the order GetNPCClothes reads them: three IDs, three eye channels, then
    /// every clothing ID, each followed by a comma. Skin 2, hair 5, lip 1, eye (0, 0.65, 0.58) and
    /// clothes [30, 41] store "2,5,1,0,0.65,0.58,30,41,". questGiverClothes must be non-null before
    /// this runs.
    /// </summary>
    public void SaveNPCClothes()
    {
        // Floats are written in the invariant culture, as GetNPCClothes reads them, so a decimal
        // comma never splits the eye values into extra entries.
        string dataString = skinToneID.ToString() + ',' + hairColorID.ToString() + ',' + lipColorID.ToString() + ',' + eyeColor.r.ToString(CultureInfo.InvariantCulture) + ',' + eyeColor.g.ToString(CultureInfo.InvariantCulture) + ',' + eyeColor.b.ToString(CultureInfo.InvariantCulture) + ',' ;
        
        foreach(int i in questGiverClothes)
        {
            dataString += i.ToString() + ',';
        }
        
        Profile.Instance.Set("Quest" + ID, dataString);
    }
}
