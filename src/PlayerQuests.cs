/*
 * Tracks the player's active and completed quests, adds quests from QuestDatabase by ID, and
 * builds random and event quests at runtime with IDs from 100000 up. Game systems report player
 * actions through the Update… and Finish… methods. Each walks the active list backwards, lets
 * every quest with the matching task type record progress, and hands finished quests to
 * QuestCompleted. QuestCompleted records the ID, frees the random-quest group, destroys the task
 * and adds the quest's follow-up IDs. Start builds the level-up and random-quest tables and reads
 * pending completions, and the first Update restores the saved state from Profile. Save, hooked to
 * Profile.onAboutToSave, writes that state back as strings separated by spaces, colons and
 * asterisks.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Scripts/Quest/Player")]
public class PlayerQuests : MonoBehaviour
{
	/// <summary>
	/// Boundary between database quests and runtime quests. IDs below it are looked up in
	/// QuestDatabase. IDs at or above it are built in this class (random and event quests) and
	/// saved in full under "RNDQST" keys, so they can be rebuilt on load.
	/// </summary>
	public const int rndQuestBeginningID = 100000;
	
	/// <summary>
	/// Set by the first Start. The static helpers at the end of the class go through Instance, so
	/// they assume this is set.
	/// </summary>
	private static PlayerQuests mInstance = null;
	
	/// Instance access to the singleton
	public static PlayerQuests Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	/// <summary>
	/// Next ID for a random or event quest. GenerateQuest and AddEventQuest post-increment it, so
	/// the first quest gets 100000 and the counter moves to 100001. Save stores the counter and the
	/// first Update restores it, so later sessions carry on from the last value.
	/// </summary>
	public int nextRndQuestID = rndQuestBeginningID;
    /// <summary>
    /// Fourteen tables of rewards, quest-giver looks and difficulty, filled by
    /// PopulateRandomQuests. GenerateQuest reads them by fixed index, so their order is a contract
    /// between the two methods.
    /// </summary>
    public List<RandomQuestCollection> RandomQuests;
	
	/// <summary>
	/// Maps a player level to the quest ID that LevelUpQuest grants at that level.
	/// </summary>
	public Dictionary<int, int> levelQuests = new Dictionary<int, int>();
	/// <summary>
	/// Quests in progress. The Update… methods walk this list from the end because QuestCompleted
	/// removes entries by index and appends follow-up quests while they iterate.
	/// </summary>
	public List<Quest> quests = new List<Quest>();
	/// <summary>
	/// IDs of finished quests, restored from the "completedQuests" profile string. CanAddQuest and
	/// the other add paths consult it, so a finished quest is not added again.
	/// </summary>
	public List<int> questsCompleted = new List<int>();
	/// <summary>
	/// ID of the current event quest, set by AddEventQuest; -1 until one is made. On load, only a
	/// positive saved value replaces it.
	/// </summary>
	public int activeEventQuestID = -1;
	
	/// <summary>
	/// Set once the first Update has restored the saved state, so that loading runs only once per
	/// component.
	/// </summary>
	public bool loadedQuests = false;
	
	// Temp variable with the last time that the quest reachability was checked
	private int m_TimerCheckQuestReachability = GameEventTracker.GetTimestamp();

	/// <summary>
	/// Quest IDs that CanAddQuest refused for now (quest 54 outside a running contest). Update
	/// retries them every frame while the quest bar exists, and Save persists them under
	/// "delayedQuests".
	/// </summary>
	private List<int> m_DelayedQuests = new List<int>();
	
    // Random quests
    public bool enableBattleRandomQuests;
    /// <summary>
    /// The enable flags open a random group for generation. QuestCompleted sets the battle,
    /// monetization and viralization flags after quests 61, 65 and 58 respectively.
    /// </summary>
    public bool enableMonetizationRandomQuests;
    public bool enableViralizationRandomQuests;
    /// <summary>
    /// These flags allow one random quest per group at a time. GetRandomizedQuests skips a group
    /// while its flag is true, RandomizeQuestType sets the flag, and MarkQuestGroupAsInactive
    /// clears it when a random quest of that group completes.
    /// </summary>
    public bool activeBattleRandomQuest;
    public bool activeMonetizationRandomQuest;
    public bool activeViralizationRandomQuest;
    /// <summary>
    /// Type most recently drawn for each group by RandomizeQuestType. It is left out of the next
    /// draw, so a group doesn't offer the same type twice in a row. Saved by enum member name.
    /// </summary>
    public RandomQuestType lastBattleQuestCompleted;
    public RandomQuestType lastMonetizationQuestCompleted;
    public RandomQuestType lastViralizationQuestCompleted;
	
	/// <summary>
	/// Set in Start from flags that other code left in the profile. Update applies them once the
	/// quest bar exists, then clears the profile keys.
	/// </summary>
	private bool pendingJobQuestCompletion = false;
    private bool pendingFlirtQuestCompletion = false;
	
	/// <summary>
	/// Flirt value read from "FlirtQuestCompleted". A positive value marks a pending flirt
	/// completion and is later passed to UpdateStyleBattleWon as the battler info.
	/// </summary>
	private int mManliness;

#region Unity Messages
    /// <summary>
    /// Runs once per component. It claims the singleton slot if empty, subscribes Save to profile
    /// saves, builds the static tables and reads pending completions. The saved quests themselves
    /// are read later, in the first Update.
    /// </summary>
    void Start()
    {
		if ( mInstance == null )
            mInstance = this;
		
		// OnDestroy removes this handler, so a destroyed component is not asked to save.
		Profile.onAboutToSave += Save;
		
		// Must run before any GenerateQuest call, because GenerateQuest indexes RandomQuests
		// directly.
		PopulateRandomQuests();
		populateLevelUpQuests();
		
		// Without a profile, no pending completions are read and both pending flags stay false.
		if ( Profile.Instance )
		{
			string	eventJobNotificationString	=	Profile.Instance.GetString( "PendingJobQuestCompleted" );
			// Any non-empty value counts as pending; the content of the string is not used.
			if ( eventJobNotificationString != null && eventJobNotificationString.Length > 0 )
			{
				pendingJobQuestCompletion	= true;
			}
			
			mManliness = Profile.Instance.GetInt( "FlirtQuestCompleted" );
			if ( mManliness > 0 )
			{
				pendingFlirtQuestCompletion = true;
			}
		}
    }
	
	/// <summary>
	/// Sets the flag passed by reference when the named profile string is non-empty. One helper can
	/// therefore drive whichever pending field the caller supplies.
	/// </summary>
	void CheckPendingCompletion(string questTypeName, ref bool pendingCompletionBool)
	{
		string	savedQuestTypeString	=	Profile.Instance.GetString( questTypeName );
		if ( savedQuestTypeString != null && savedQuestTypeString.Length > 0 )
		{
			pendingCompletionBool	= true;
		}
	}

    /// <summary>
    /// The first call restores the saved state. Every call then checks the fashion-week quest,
    /// applies pending job and flirt completions, grants quest 70 and retries delayed quests. The
    /// load block expects Profile.Instance to exist.
    /// </summary>
    void Update()
    {
	    if ( !loadedQuests )
		{
		   //add saved quests
		   string savedQuests = Profile.Instance.GetString( "completedQuests" );
		   // The saved form is "#" followed by space-separated IDs; "# 3 12 58" splits into
		   // ["#","3","12","58"], so reading starts at index 1 to skip the marker.
		   if (!string.IsNullOrEmpty(savedQuests)) 
		   {
				string[] completedQuests = savedQuests.Split(new char[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
				if( completedQuests.Length > 0 )
				{
					for (int i = 1; i < completedQuests.Length; i++) 
					{
						questsCompleted.Add( int.Parse( completedQuests[i] ) );
					}
				}
			}
	
			// Same marker-prefixed list as the completed quests; "# 54" puts quest 54 back on the
			// delayed list.
			string savedDelayedQuests = Profile.Instance.GetString("delayedQuests");
			if (!string.IsNullOrEmpty(savedDelayedQuests))
			{
				string[] delayedQuests = savedDelayedQuests.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (delayedQuests.Length > 0)
				{
					for (int i = 1; i < delayedQuests.Length; i++)
					{
						m_DelayedQuests.Add(int.Parse(delayedQuests[i]));
					}
				}
			}
		   
		   // Each entry after the marker is
		   // id:quantity:initialQuantity:seconds:missionScreenShowed, e.g. "12:3:5:40:False".
		   string activeQuests = Profile.Instance.GetString( "activeQuests" );
	       if ( !string.IsNullOrEmpty( activeQuests ) )
		   {
		      string[] tempQuestList = activeQuests.Split( new char[]{' '}, StringSplitOptions.RemoveEmptyEntries );
		      // A length of 1 means the string held only the marker, so nothing was active and the
		      // whole restore, including the quest-70 check below, is skipped.
		      if( tempQuestList.Length > 1 )
		      {
		          for ( int i = 1; i < tempQuestList.Length; i++ )
		          {
		              string[] questData = tempQuestList[i].Split( new char[]{':'}, StringSplitOptions.RemoveEmptyEntries );
		
		              int id = int.Parse( questData[0] );
		             
		              Quest QuestToLoad;
		              // Database quests are recreated through AddQuest with fromSavedGame true.
		              // Runtime quests are rebuilt from their own "RNDQST" record, since the
		              // database has no definition for them.
		              if ( id < rndQuestBeginningID )
		              {
		                  // AddQuest can refuse here. A saved casting quest 54 loaded outside a
		                  // running contest is moved to the delayed list, AddQuest returns null
		                  // and the entry is skipped.
		                  QuestToLoad = AddQuest( id, true );
		                  if ( QuestToLoad == null )
		                      continue;
						
						// Two task types keep extra progress under "LDQST<id>", written by Save as
						// "<TypeName>*a*b*c". Index 0 is the type name, so the fields are read
						// from index 1.
						if (QuestToLoad.task.taskType == Task.TaskType.BuyItemsInAllRegions)
						{
							Debug.Log("Loading the quest data");
							string questextradata = Profile.Instance.GetString("LDQST" + QuestToLoad.ID.ToString());
							if (!string.IsNullOrEmpty(questextradata))
							{
								string[] taskData = questextradata.Split(new char[]{'*'}, StringSplitOptions.RemoveEmptyEntries);
								BuyItemsInAllRegions task = (BuyItemsInAllRegions)QuestToLoad.task;
								// Convert.ToBoolean parses the "True"/"False" text that Save
								// produced with bool's ToString.
								task.AvenueMontaigne = Convert.ToBoolean(taskData[1]);
								task.LatinQuarter = Convert.ToBoolean(taskData[2]);
								task.LeMarais = Convert.ToBoolean(taskData[3]);
							}
							Debug.Log("screen opened: " + QuestToLoad.missionScreenShowed);
						}
						else if (QuestToLoad.task.taskType == Task.TaskType.IncreaseClosetSize)
						{
							Debug.Log("Loading the quest data");
							string questextradata = Profile.Instance.GetString("LDQST" + QuestToLoad.ID.ToString());
							if (!string.IsNullOrEmpty(questextradata))
							{
								string[] taskData = questextradata.Split(new char[]{'*'}, StringSplitOptions.RemoveEmptyEntries);
								IncreaseClosetSize task = (IncreaseClosetSize)QuestToLoad.task;
								// E.g. "IncreaseClosetSize*5*120" restores a percentage of 5 and
								// an initial closet size of 120.
								task.percentageOfIncrease = int.Parse(taskData[1]);
								task.initialClosetSize = int.Parse(taskData[2]);
							}
							Debug.Log("screen opened: " + QuestToLoad.missionScreenShowed);
						}
		              }
		              else
					  {
		                  // Returns null when no "RNDQST" record exists; the null check below then
		                  // skips the progress restore.
		                  QuestToLoad = CreateQuestFromPrefs( id );
					  }
					
		              // The saved progress is applied after the quest has been created and
		              // started, so these values are the ones left in place.
		              if ( QuestToLoad != null )
		              {
		                  QuestToLoad.task.quantity = int.Parse( questData[1] );
		                  QuestToLoad.task.initialQuantity = int.Parse( questData[2] );
		                  int savedSeconds = int.Parse( questData[3] );
		                  QuestToLoad.secondsPassedSinceStarted = savedSeconds;
		                  // The start time is rebuilt backwards from the elapsed seconds. With 40
		                  // saved seconds, the start time is set 40 seconds before now, so elapsed
		                  // time carries on from the saved value.
		                  QuestToLoad.startTime = Tools.GetCurrentTime().AddSeconds( -savedSeconds );
						  QuestToLoad.missionScreenShowed = bool.Parse(questData[4]);
		              }
		          }
					
		          if( questsCompleted.Contains( 3 ) )  // Following Josiane (3) special
		          {
		              // Runs only when something was active. It adds quest 70 if quest 3 is
		              // finished, the player is above level 5 and 70 is neither active nor
		              // completed.
		              if( !isQuestActiveOrCompleted( 70 ) && PlayerStats.Instance.level > 5 )
		              {
		                  AddQuest( 70, false );
		              }
		          }
		        
		      }
		   }
		   
		   // Only a positive saved value replaces the default, so reading zero keeps IDs starting
		   // at 100000.
		   int nextRndQuestID = Profile.Instance.GetInt( "nextRndQuestID" );
		   if ( nextRndQuestID > 0 )
		   {
		      this.nextRndQuestID = nextRndQuestID;
		   }
		   
		   // A stored -1, meaning no event quest, fails the positive check and leaves the field at
		   // -1.
		   int activeEventQuestID = Profile.Instance.GetInt( "activeEventQuestID" );
		   if ( activeEventQuestID > 0 )
		   {
		      this.activeEventQuestID = activeEventQuestID;
		   }
		   
		   // Nothing after this point in the block returns early, so the random-group flags below
		   // are still restored in this same frame.
		   loadedQuests = true;
		   
           // Each flag was saved with bool's ToString. A null or empty string leaves the field at
           // its current value.
           string enableBattleRandomQuestsStr = Profile.Instance.GetString( "enableBattleRandomQuests" );
           if ( !string.IsNullOrEmpty( enableBattleRandomQuestsStr ) )
		   {
			   enableBattleRandomQuests = Convert.ToBoolean( enableBattleRandomQuestsStr );
		   }
		   
           string enableMonetizationRandomQuestsStr = Profile.Instance.GetString( "enableMonetizationRandomQuests" );
           if ( !string.IsNullOrEmpty( enableMonetizationRandomQuestsStr ) )
		   {
		      enableMonetizationRandomQuests = Convert.ToBoolean( enableMonetizationRandomQuestsStr );
		   }
		   
           string enableViralizationRandomQuestsStr = Profile.Instance.GetString( "enableViralizationRandomQuests" );
           if ( !string.IsNullOrEmpty( enableViralizationRandomQuestsStr ) )
		   {
		      enableViralizationRandomQuests = Convert.ToBoolean( enableViralizationRandomQuestsStr );
		   }
		   
           string activeBattleRandomQuestStr = Profile.Instance.GetString( "activeBattleRandomQuest" );
           if ( !string.IsNullOrEmpty( activeBattleRandomQuestStr ) )
		   {
			   activeBattleRandomQuest = Convert.ToBoolean( activeBattleRandomQuestStr );
		   }
		   
           string activeMonetizationRandomQuestStr = Profile.Instance.GetString( "activeMonetizationRandomQuest" );
           if ( !string.IsNullOrEmpty( activeMonetizationRandomQuestStr ) )
		   {
		      activeMonetizationRandomQuest = Convert.ToBoolean( activeMonetizationRandomQuestStr );
		   }
		   
           string activeViralizationRandomQuestStr = Profile.Instance.GetString( "activeViralizationRandomQuest" );
           if ( !string.IsNullOrEmpty( activeViralizationRandomQuestStr ) )
		   {
		      activeViralizationRandomQuest = Convert.ToBoolean( activeViralizationRandomQuestStr );
		   }
		   
           string lastBattleQuestCompletedStr = Profile.Instance.GetString( "lastBattleQuestCompleted" );
           if ( !string.IsNullOrEmpty( lastBattleQuestCompletedStr ) )
		   {
		      // Enum.Parse takes the member name that Save wrote, e.g. "Flirt". Renaming a
		      // RandomQuestType member would make that saved text fail to parse.
		      lastBattleQuestCompleted = ( RandomQuestType )( Enum.Parse( typeof( RandomQuestType ), lastBattleQuestCompletedStr ) );
		   }
		   
           string lastMonetizationQuestCompletedStr = Profile.Instance.GetString( "lastMonetizationQuestCompleted" );
           if ( !string.IsNullOrEmpty( lastMonetizationQuestCompletedStr ) )
		   {
		      lastMonetizationQuestCompleted = ( RandomQuestType )( Enum.Parse( typeof( RandomQuestType ), lastMonetizationQuestCompletedStr ) );
		   }
		   
           string lastViralizationQuestCompletedStr = Profile.Instance.GetString( "lastViralizationQuestCompleted" );
           if ( !string.IsNullOrEmpty( lastViralizationQuestCompletedStr ) )
		   {
		      lastViralizationQuestCompleted = ( RandomQuestType )( Enum.Parse( typeof( RandomQuestType ), lastViralizationQuestCompletedStr ) );
		   }
		}
		
		// Check if Fashion Week quest should be queued 
		if ( IsQuestCompleted( 3 ) &&                                           // Following Josiane (3) quest completed
		     !isQuestActiveOrCompleted( 77 ) &&                                  // But new quest hasn't been pushed yet
		     GameEventTracker.GetTimestamp() - m_TimerCheckQuestReachability > 30 ) // Quest reachability hasn't been checked in 30 seconds
		{
			// Reachability is asked of the loading screen at most once every 30 seconds, because
			// the timer is reset below whether or not the destination is reachable. Quest 77 is
			// added at most once, since it then counts as active and fails the outer condition.
			if ( LoadingScreen.Instance != null && LoadingScreen.Instance.CanEnterShopWithName( "INT_FASHION_WEEK" ) ) // The destination is reachable
		    {
				Quest newQuest = AddQuest( 77, false );
				if ( QuestBarUI.Instance != null && newQuest != null )
		        {
		            QuestBarUI.Instance.QueueQuest( newQuest );
		        }
		    }
			
			m_TimerCheckQuestReachability = GameEventTracker.GetTimestamp();
		}
		
		// Waits until the quest bar exists, applies the job completion once, then clears the
		// profile key so the completion is not applied again in a later session.
		if( pendingJobQuestCompletion && QuestBarUI.Instance )
		{
			Instance.UpdateJobDone();
			Profile.Instance.Set( "PendingJobQuestCompleted", null );
			pendingJobQuestCompletion	= false; // done done done!
		}
		
		if(pendingFlirtQuestCompletion && QuestBarUI.Instance)
		{
			// The stored value is passed as the battler info that flirt quests compare against
			// their manliness target. Flirting is the game type, so only flirt quests respond.
			UpdateStyleBattleWon(mManliness, StyleBattle.MiniGameType.Flirting);
			Profile profile = Profile.Instance;
			if(profile)
			{
				profile.Set("FlirtQuestCompleted", null);
			}
			pendingFlirtQuestCompletion = false;
		}
		
		// This is evaluated every frame. Once AddQuest(70) succeeds, the quest counts as active
		// and the condition stops passing. It waits for the quest bar, which the quest is pushed to.
		if ( PlayerStats.Instance &&                      // If the player stats exist
             PlayerStats.Instance.level > 5 &&            // And the player is at least level 6
             Instance &&                                  // And the quest manager exists
             QuestBarUI.Instance &&                       // And the quest bar exists
             !Instance.isQuestActiveOrCompleted( 70 ) )   // And the IskandarjayaUnlocked Quest Is not picked or completed
		{
			QuestBarUI.Instance.PushQuest( Instance.AddQuest( 70, false ) );     // Push the quest.
		}
		
		// Check if there are any delayed quests that can now be added
		if ( m_DelayedQuests.Count > 0 && QuestBarUI.Instance != null )
		{
			// The IDs to drop are collected separately because removing them from m_DelayedQuests
			// inside the foreach would invalidate its enumerator. AddQuest's own CanAddQuest call
			// does not add to the list during this loop, since the ID is already in it.
			List<int> delayedQuestsToRemove = new List<int>();
			foreach (int questID in m_DelayedQuests)
			{
				// A quest that is still refused stays in the list and is tried again next frame.
				Quest questToAdd = AddQuest(questID, false);
				if (questToAdd != null)
				{
					QuestBarUI.Instance.QueueQuest(questToAdd);
					delayedQuestsToRemove.Add(questID);
				}
			}

			// Remove the added ones from the delayed list
			foreach (int questToRemove in delayedQuestsToRemove)
			{
				m_DelayedQuests.Remove(questToRemove);
			}
		}
    }
#endregion

    /// <summary>
    /// Shared guard for the add paths: true if the ID is in questsCompleted or anywhere in the
    /// active list.
    /// </summary>
    public bool isQuestActiveOrCompleted( int qID )
    {
        return IsQuestCompleted( qID ) || IsQuestActive( qID );
    }
    
#region Unhandled Unity Messages
    /// <summary>
    /// Unhooks Save from Profile.onAboutToSave, matching the subscription made in Start.
    /// </summary>
    void OnDestroy()
    {
		Profile.onAboutToSave -= Save;
	}
#endregion

    /// <summary>
    /// Decides whether AddQuest(int) may create a quest. Any ID already active or completed is
    /// refused first, so even quest 73 can't be added twice. Quest 54 is allowed only while
    /// ContestManager has a voting contest whose contestFinish is null. Otherwise it is put on
    /// m_DelayedQuests, once thanks to the Contains check, for Update to retry. fromSavedGame does
    /// not change the outcome.
    /// </summary>
    public bool CanAddQuest(int questID, bool fromSavedGame)
    {
		// The quest cannot be added again
		if (isQuestActiveOrCompleted(questID))
		{
			return false;
		}

		// Ignore events
		if (questID == 73)
		{
			return true;
		}

		// If it's a casting quest, make sure we are in the casting event
		if (questID == 54)
		{
			if (ContestManager.Instance != null && ContestManager.Instance.votingContest != null && ContestManager.Instance.votingContest.contestFinish == null)
			{
				return true;
			}
			else
			{
				if (!m_DelayedQuests.Contains(questID))
				{
					m_DelayedQuests.Add(questID);
				}
				return false;
			}
		}

		return true;
    }

    // return instance of quest with the id passed
    public Quest AddQuest( int questID, bool fromSavedGame )
    {
		// Returns the new database quest, or null when CanAddQuest refuses. A refused casting
		// quest may have been put on the delayed list as a side effect.
		if (!CanAddQuest(questID, fromSavedGame))
		{
			return null;
		}

	    // This is QuestDatabase's GetQuest, not this class's. An ID without a database entry
	    // yields null, and nothing is added to quests.
	    Quest newQuest = QuestDatabase.Instance.GetQuest( questID );
        if( newQuest != null )
        {
            // Allow any quest instance to perform pre-addition tasks
            newQuest.StartQuest( transform, fromSavedGame );

            // Adjust or localize generic descriptions
            switch( newQuest.task.taskType )
            {
                // Quests 1, 3, 66 and 67 and celebrity quests keep their own text. Every other
                // listed type gets a generic delivery key, and types not listed keep the key from
                // the database.
                case Task.TaskType.WinXStyleBattles:
                    if( newQuest.ID == 1 )
                    {
                        newQuest.shortDescriptionKey = "QUEST_LOUISE_02_DESCRIPTION_STORYEVENT";
                    }
                    else
                    {
                        newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_STYLEBATTLE";
                    }
                    break;
                case Task.TaskType.FlirtWithBoyOfXManliness:
                    if( newQuest.ID == 3 )
                    {
                        // Avoid overwriting localized Josiane flirting directive
                    }
                    else
                    {
                        newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FLIRT";
                    }
                    break;
                case Task.TaskType.BuyXItems:
                    if( newQuest.ID == 67 )
                    {
                        newQuest.shortDescriptionKey = "EVO_UPDATE1_SIDE_QUEST_SHOPPING_BUY1";
                    }
                    else
                    {
                        newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_BUY2";
                    }
                    break;
                case Task.TaskType.SearchAllRacks:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_SEARCHSTORES";
                    break;
                case Task.TaskType.CompleteXEvents:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_EVENTS2";
                    break;
                case Task.TaskType.IncreaseClosetSize:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_CLOSET";
                    break;
                case Task.TaskType.FindXItems:
                    if( newQuest.ID == 66 )
                    {
                        newQuest.shortDescriptionKey = "EVO_UPDATE1_SIDE_QUEST_SHOPPING_FIND1";
                    }
                    else
                    {
                        newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FIND2";
                    }
                    break;
                case Task.TaskType.BuyItemsInAllRegions:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_BUYREGION";
                    break;
                case Task.TaskType.GiveXGifts:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_SENDGIFT";
                    break;
                case Task.TaskType.IncreaseFollowersByX:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FOLLOWERS";
                    break;
                case Task.TaskType.ShareMessageOnFacebook:
                    newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_POSTBLOG";
                    break;
                case Task.TaskType.Celebrity:
                    // Avoid overwriting localized Celebrity Event directive
                    break;
                case Task.TaskType.SpinLotteryWheel:
                    newQuest.shortDescriptionKey = "EVO_UPDATE1_TUTQUEST1_OBJECTIVE";
                    break;
                case Task.TaskType.TakeAPicture:
                    newQuest.shortDescriptionKey = "EVO_UPDATE1_TUTQUEST2_OBJECTIVE";
                    break;
                case Task.TaskType.MergeItems:
                    newQuest.shortDescriptionKey = "EVO_UPDATE1_MERGETUT_OBJECTIVE";
                    break;
            }

            // Only quests that QuestDatabase returned reach the active list; the returned value is
            // null otherwise.
            quests.Add( newQuest );
        }

        return newQuest;
    }
    
    // return instance of quest with the id passed
    public Quest AddQuest( Quest newQuest, bool fromSavedGame )
    {
        // Used for quests built at runtime. It makes no CanAddQuest call, so there is no delay and
        // no special case, only the duplicate check against completed and active IDs. An accepted
        // quest is started with this component's transform and appended.
        if( questsCompleted.Contains( newQuest.ID ) || IsQuestActive( newQuest.ID ) )
        {
            return null; // You can never have a quest twice at the same time. (or complete it twice.)
        }
        if( newQuest != null )
        {
            newQuest.StartQuest( transform, fromSavedGame );
            quests.Add( newQuest );
        }

        return newQuest;
    }

    // returns an instance of a quest with the id passed
    public Quest GetQuest( int questID )
    {
        // try to find a database instance first
        QuestDatabase database = QuestDatabase.Instance;
        // Looks in QuestDatabase first and falls back to the active list. A runtime quest (ID
        // 100000 and up) is therefore found only while it is active, unless the database holds the
        // same ID.
        if( database != null )
        {
            Quest databaseQuest = database.GetQuest( questID );
            if( databaseQuest != null )
            {
                return databaseQuest;
            }
        }

        // otherwise return the current instance
        foreach( Quest quest in quests )
        {
            if( quest.ID == questID )
            {
                return quest;
            }
        }

        return null;
    }

    // marks the quest with the questID as inactive and completed.
    public bool CompleteQuest( int questID )
    {
        // Completes the first active quest with this ID. QuestCompleted removes it, the event path
        // runs if it was the current event quest, and the completion pop-up is shown. The loop
        // breaks straight after the removal, so the shifted indices are never read.
        for( int i = 0; i < quests.Count; i++ )
        {
            Quest quest = quests[i];
            if( quest.ID == questID )
            {
                QuestCompleted( i );
                
				// quest is the local reference taken before removal, so its ID is still readable.
				// The event path advances the event achievements and any CompleteXEvents quests
				// for EventsManager's active event.
				if( quest.ID == activeEventQuestID ) // The current event quest
				{
					UpdateEventQuestCompleted(EventsManager.Instance.mActiveEvent);
				}
				
                if( QuestUIController.Instance )
                {
                    QuestUIController.Instance.ShowQuestComplete( quest ); // show pop up
                }
                break;
            }
        }

        return false;
    }

    /// <summary>
    /// True for runtime IDs such as 100004; database IDs such as 70 give false.
    /// </summary>
    public bool IsQuestRandom( int questID )
    {
        return ( questID >= rndQuestBeginningID );
    }

    // returns true if the quest with questID is an active quest
    public bool IsQuestActive( int questID )
    {
        // Linear scan of the active list comparing IDs only.
        for( int i = 0; i < quests.Count; i++ )
        {
            if( quests[i].ID == questID )
            {
                return true;
            }
        }

        return false;
    }

    // returns true if the quest with questID was already completed
    public bool IsQuestCompleted( int questID )
    {
        // questsCompleted is a List, so this is a linear Contains scan.
        return questsCompleted.Contains( questID );
    }

    // loops through all tracked quests for event quests.
    // if one is found, calls the UpdateEventCompleted func.
    // if the event quest is completed after updating, calls the
    // QuestCompleted func in order to complete and remove it.
    public void UpdateEventQuestCompleted(EventsManager.SocialEvent so)
    {
		// Life of the party achievement
		Achievement.Advance<ACLifeOfParty>( 1 );
		
		// Each finished event advances the party achievement, plus one category achievement chosen
		// by the event's exclusiveType. A category outside these four advances only the first
		// achievement.
		switch( so.exclusiveType )
		{
		case BFManager.JobCategory.Movies:
			Achievement.Advance<ACMovies>( 1 );
			break;
		case BFManager.JobCategory.Fashion:
			Achievement.Advance<ACCatwalk>( 1 );
			break;
		case BFManager.JobCategory.Media:
			Achievement.Advance<ACCamsFlashing>( 1 );
			break;
		case BFManager.JobCategory.Music:
			Achievement.Advance<ACBackstagePass>( 1 );
			break;
		}
		
		// Walks backwards so that QuestCompleted's RemoveAt(i) shifts only entries already
		// visited. Follow-up quests it appends land past the cursor and are not updated by this
		// same event.
		for( int i = quests.Count - 1; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.CompleteXEvents )
            {
                CompleteXEvents task = (CompleteXEvents)quests[i].task;
                task.UpdateEventCompleted(so, quests[i]);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    // loops through all tracked quests for work quests. If one is found, calls the UpdateJobDone func.
    // if the work quest is completed after updating, calls the
    // QuestCompleted func in order to complete and remove it.
    public void UpdateJobDone()
    {
        // Called by game code when a job is done, and by Update for a completion recorded while
        // the quest bar wasn't ready.
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.DoXJobs )
            {
                DoXJobs task = (DoXJobs)quests[i].task;
                task.UpdateJobDone(quests[i]);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }
	
	/// <summary>
	/// Two task types respond to a runway entry. Each branch casts only after checking taskType, so
	/// a task whose class doesn't match its taskType would make the cast throw.
	/// </summary>
	public void UpdateEnteredRunwayCompetition()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.EnterRunwayCompetition )
            {
				EnterRunwayCompetition task = (EnterRunwayCompetition)quests[i].task;
				task.UpdateEnteredRunwayCompetition(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
			else if( quests[i].task.taskType == Task.TaskType.EnterRunwayCompetitionWithClothes )
            {
				EnterRunwayCompetitionWithClothes task = (EnterRunwayCompetitionWithClothes)quests[i].task;
				task.UpdateEnteredRunwayCompetition(quests[i]);
				if( task.complete )
				{
					// Completing quest 74 switches the contest to its special prize set before the
					// quest is removed.
					if ( quests[i].ID == 74 ) // FW quest
					{
						ContestManager.Instance.useFWSpecialPrizes = true;
					}
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// Each active social-NPC quest gets FinishSocialNPCQuest and is completed if its task then
	/// reports complete.
	/// </summary>
	public void FinishSocialNPCQuest()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.SocialNPC )
            {
				SocialNPCQuest task = (SocialNPCQuest)quests[i].task;
				task.FinishSocialNPCQuest(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// Same backward walk for friends-leaderboard quests, completing each one whose task reports
	/// complete after the update.
	/// </summary>
	public void FinishLeaderboardQuest()
	{
		for( int i = quests.Count-1 ; i >= 0; i-- )
		{
			if( quests[i].task.taskType == Task.TaskType.FriendsLeaderboard )
			{
				LeaderboardQuest task = (LeaderboardQuest)quests[i].task;
				task.FinishLeaderboardQuest(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
		}
	}
	
	/// <summary>
	/// Judging a runway competition updates every judge quest; finished ones are removed and their
	/// follow-ups added.
	/// </summary>
	public void UpdateJudgedRunwayCompetition()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.JudgeRunwayCompetition )
            {
				JudgeRunwayCompetition task = (JudgeRunwayCompetition)quests[i].task;
				task.UpdateJudgedRunwayCompetition(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// Merging items updates merge quests. Completing one also triggers the tutorial call in
	/// QuestCompleted.
	/// </summary>
	public void UpdateItemsMerged()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.MergeItems )
            {
				MergeItems task = (MergeItems)quests[i].task;
				task.UpdateItemsMerged(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// Spinning the wheel updates lottery quests. Like merge and picture quests, completing one
	/// calls StartTutorial with None in QuestCompleted.
	/// </summary>
	public void UpdateLotteryWheelSpun()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.SpinLotteryWheel )
            {
				SpinLotteryWheel task = (SpinLotteryWheel)quests[i].task;
				task.UpdateLotteryWheelSpun(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// The task is cast to TakePicture, the class behind the TakeAPicture task type.
	/// </summary>
	public void UpdateTakeAPicture()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.TakeAPicture )
            {
				TakePicture task = (TakePicture)quests[i].task;
				task.UpdateTakeAPicture(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}
	
	/// <summary>
	/// Each appearance change gives every ChangeAppearance quest one update.
	/// </summary>
	public void UpdateAppearanceChanged()
	{
		// loop through active quests that are ChangeAppearance quests
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.ChangeAppearance )
            {
				ChangeAppearance task = (ChangeAppearance)quests[i].task;
				task.UpdateAppearanceChanged(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}

    /// <summary>
    /// Each new follower updates the follower quests, which decide from their own counters whether
    /// they are complete.
    /// </summary>
    public void UpdateFollowerAdded()
    {
		// loop through active quests that are IncreaseFollowersByX quests
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.IncreaseFollowersByX )
            {
				IncreaseFollowersByX task = (IncreaseFollowersByX)quests[i].task;
				task.UpdateFollowerAdded(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
    }

    /// <summary>
    /// A social-network login updates every LoginToSocialNetwork quest.
    /// </summary>
    public void UpdateLoginToSocialNetwork()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.LoginToSocialNetwork )
            {
				LoginToSocialNetwork task = (LoginToSocialNetwork)quests[i].task;
				task.UpdateLoginToSocialNetwork(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
    }

    /// <summary>
    /// Quests are updated first, and the tracker event is sent only after the loop.
    /// </summary>
    public void UpdateBlogStatusLine()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.EditBlogStatusLine )
            {
				EditBlogStatusLine task = (EditBlogStatusLine)quests[i].task;
				task.UpdateEditedBlogStatusLine(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
		
		//we have to register the event even if it's not completed or unlocked!
		FashionistaEventTracker.Instance.RegisterEvent("Post on blog");
    }

    /// <summary>
    /// Sharing a message updates every ShareMessageOnFacebook quest.
    /// </summary>
    public void UpdateFacebookShare()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.ShareMessageOnFacebook )
            {
				ShareMessageOnFacebook task = (ShareMessageOnFacebook)quests[i].task;
				task.UpdateFacebookShare(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
    }

    /// <summary>
    /// Each gift updates the GiveXGifts quests, whose task class is SendXGifts.
    /// </summary>
    public void UpdateGiftGiven()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.GiveXGifts )
            {
				SendXGifts task = (SendXGifts)quests[i].task;
				task.UpdateGiftGiven(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
    }

    /// <summary>
    /// Each visit to a follower's blog updates the VisitXFollowersBlog quests.
    /// </summary>
    public void UpdateFollowerBlogVisited()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.VisitXFollowersBlog )
            {
				VisitXFollowerBlogs task = (VisitXFollowerBlogs)quests[i].task;
				task.UpdateVisitedFollowerBlog(quests[i]);
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
    }

    /// <summary>
    /// The store name is passed through so that SearchAllRacks can count stores individually. Save
    /// persists storesSearched for random quests.
    /// </summary>
    public void UpdateAllRacksSearched( string store )
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.SearchAllRacks )
            {
                Debug.Log( quests[i].task.taskType );

                SearchAllRacks task = (SearchAllRacks)quests[i].task;
                task.UpdateStoreRacksSearched(quests[i], store);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }
	
	/// <summary>
	/// Quest 77 gains progress only while the current level is INT_FASHION_WEEK. Elsewhere its
	/// update is skipped, but its completion check still runs.
	/// </summary>
	public void UpdateMagazineRackSearched()
	{
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.SearchMagazineRack )
            {
				Debug.Log( quests[i].task.taskType );
				SearchMagazineRack task = (SearchMagazineRack)quests[i].task;
				if( (quests[i].ID == 77) && (LoadingScreen.currentLevel != "INT_FASHION_WEEK") )
				{
				}
				else
				{
					task.UpdateMagazineRackSearched(quests[i]);
				}
				if( task.complete )
				{
					QuestCompleted( i );
				}
			}
        }
	}

    /// <summary>
    /// The found item is handed to each FindXItems quest, which decides whether it counts.
    /// </summary>
    public void UpdateItemFound( Item item )
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.FindXItems )
            {
                FindXItems task = (FindXItems)quests[i].task;
                task.UpdateItemFound( item, quests[i] );
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    /// <summary>
    /// Three buying task types share this hook, and each receives the item and the store. For quest
    /// 73, the item's ID is written to "FashionWeekTutorialItem" before its task sees the purchase,
    /// on every purchase that reaches it.
    /// </summary>
    public void UpdateItemBought( Item item, string store )
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.BuyXItems )
            {
                BuyItems task = (BuyItems)quests[i].task;
                task.UpdateItemBought( item, quests[i], store );
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
            else if( quests[i].task.taskType == Task.TaskType.BuyItemsInAllRegions )
            {
                BuyItemsInAllRegions task = (BuyItemsInAllRegions)quests[i].task;
                task.UpdateItemBought( item, quests[i], store );
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
            else if( quests[i].task.taskType == Task.TaskType.BuySpecifiedItems )
            {
                BuySpecifiedItems task = (BuySpecifiedItems)quests[i].task;
				if( quests[i].ID == 73 ) // Fashionweek pre-qualifying special
				{
					// Save the purchase
					Profile.Instance.Set( "FashionWeekTutorialItem", item.itemID ); 
				}
                task.UpdateItemBought( item, quests[i], store );
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    /// <summary>
    /// Each consumable purchase updates every BuyXConsumables quest.
    /// </summary>
    public void UpdateConsumableBought()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.BuyXConsumables )
            {
                BuyXConsumables task = (BuyXConsumables)quests[i].task;
                task.UpdateConsumablesBought(quests[i]);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    /// <summary>
    /// Each item added to the closet updates the closet-size quests, using the initial size and
    /// percentage stored on the task.
    /// </summary>
    public void UpdateItemAddedToCloset()
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.IncreaseClosetSize )
            {
                IncreaseClosetSize task = (IncreaseClosetSize)quests[i].task;
                task.UpdateItemAddedToCloset(quests[i]);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    // battlerInfo holds the information for the user type (NPC type) that won the battle:
    // for flirting, if this number is greater than or equal to the NPC's Metric, then the player's quest is completed
    // for style battles, if this number is Quest Defined, then the player's quest is completed
    public void UpdateStyleBattleWon( int battlerInfo, StyleBattle.MiniGameType gameType )
    {
		// A win during an active event whose ID is above 999 also updates that event, for battles
		// and flirts alike. Then each quest is updated only if its task type fits the mini-game:
		// style-battle and celebrity quests for Battle, flirt quests for Flirting.
		if( EventsManager.Instance != null && EventsManager.Instance.mActiveEvent != null && EventsManager.Instance.mActiveEvent.ID > 999 ) // If it's a social event
		{
			EventsManager.Instance.UpdateActiveEventWithBattleWon();
		}
		
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].task.taskType == Task.TaskType.WinXStyleBattles && gameType == StyleBattle.MiniGameType.Battle )
            {
				// Outside the battle tutorial the task is cast to WinXStyleBattles. During that
				// tutorial, the same task type is treated as a TutorialQuest through as, which
				// yields null for other classes.
				if( PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Battle )
				{
					WinXStyleBattles task = (WinXStyleBattles)quests[i].task;
					// The if uses Unity's Object truth test, which is false for a null or
					// destroyed component, so a missing task is skipped.
					if( task )
					{
						task.UpdateStyleBattlesWon(quests[i], battlerInfo);
						if( task.complete )
						{
							QuestCompleted( i );
						}
					}
				}
				else
				{
					TutorialQuest task = quests[i].task as TutorialQuest;
					if( task )
					{
						task.UpdateStyleBattlesWon(quests[i], battlerInfo);
						if( task.complete )
						{
							QuestCompleted( i );
						}
					}
				}
            }
            else if( quests[i].task.taskType == Task.TaskType.Celebrity && gameType == StyleBattle.MiniGameType.Battle )
            {
				// Celebrity tasks are updated without the battler info.
				CelebrityEvent task = (CelebrityEvent)quests[i].task;
				if( task )
				{
					task.UpdateStyleBattlesWon(quests[i]);
					if( task.complete )
					{
						QuestCompleted( i );
					}
				}
            }
            else if( quests[i].task.taskType == Task.TaskType.FlirtWithBoyOfXManliness && gameType == StyleBattle.MiniGameType.Flirting )
            {
                FlirtBoyOfXManliness task = (FlirtBoyOfXManliness)quests[i].task;
                task.UpdateFlirtBattlesWon(quests[i], battlerInfo);
                if( task.complete )
                {
                    QuestCompleted( i );
                }
            }
        }
    }

    /// <summary>
    /// Finishes the active quest at questIndex. The order is: tutorial call, profile cleanup and
    /// group release for runtime quests, celebrity event removal, record in questsCompleted, unlock
    /// groups, regenerate on the quest bar, destroy the task, remove it from quests, then add
    /// follow-ups. Because the ID is recorded before the follow-ups are added, a follow-up list
    /// that names this quest is refused by CanAddQuest.
    /// </summary>
    public void QuestCompleted( int questIndex )
    {
        var quest = this.quests[questIndex];
		
		// Finishing a lottery, picture or merge quest calls StartTutorial with
		// FeatureTutorialType.None.
		if (quest.task.taskType == Task.TaskType.SpinLotteryWheel ||
			quest.task.taskType == Task.TaskType.TakeAPicture ||
			quest.task.taskType == Task.TaskType.MergeItems)
		{
			if (TutorialManager.Instance)
			{
				TutorialManager.Instance.StartTutorial(TutorialManager.FeatureTutorialType.None);
			}
		}

        if( quest.ID >= rndQuestBeginningID ) // random quest
        {
            // Deletes the saved record, so a completed runtime quest is not rebuilt on the next
            // load. The "Quest<id>" key is removed as well.
            if( Profile.Instance ) // remove from profile
            {
                Profile.Instance.Remove( "RNDQST" + quest.ID.ToString() );
                Profile.Instance.Remove( "Quest" + quest.ID.ToString() );
            }

            // The event quest shares the runtime ID range but belongs to no random group, so it
            // leaves the group flags alone. Any other runtime quest frees its group for a new
            // random quest.
            if( quest.ID != activeEventQuestID )
            {
                MarkQuestGroupAsInactive( quest.task.taskType );
            }
        }

        // Database celebrity quests (IDs under 1000) remove their event ID from EventsManager's
        // lists.
        if( quest.ID < 1000 && quest.task.taskType == Task.TaskType.Celebrity )
        {
            // Remove event from the main, tier, and current busy event pools (it won't be available in the future.)
			CelebrityEvent task = (CelebrityEvent)quest.task;
            EventsManager.Instance.RemoveEventFromLists( task.eventID );
        }

        // Mark quest as completed
        questsCompleted.Add( quest.ID );

        // Completing 58, 65 or 61 opens the viralization, monetization or battle random group
        // respectively. The flags persist through Save.
        if( quest.ID == 58 )
        {
            enableViralizationRandomQuests = true;
        }
        else if( quest.ID == 65 )
        {
            enableMonetizationRandomQuests = true;
        }
        else if( quest.ID == 61 )
        {
            enableBattleRandomQuests = true;
        }

        // Regenerate random quests, if any
        QuestBarUI qbUI = QuestBarUI.Instance;
        // This runs after the group flag and the completed list have been updated.
        if( qbUI )
        {
            qbUI.GenerateQuests();
        }

        // The task is destroyed before the list entry is removed. quest still holds nextQuestsIDs
        // for the step below.
        if( quest.task )
        {
			quest.task.DestroyTask();
        }

        quests.RemoveAt( questIndex );

        // and add whatever is next
        string[] nextQuests = quest.nextQuestsIDs.Split( new char[]{','}, StringSplitOptions.RemoveEmptyEntries );
        // nextQuestsIDs is a comma list; "71,72" adds quest 71 and then 72. Any ID that
        // CanAddQuest refuses is skipped, and accepted quests are queued on the bar if it exists.
        // int.Parse throws on a non-numeric entry.
        foreach( string id in nextQuests )
        {
            Quest newQuest = AddQuest( int.Parse( id ), false );
            if( QuestBarUI.Instance && newQuest != null )
            {
                QuestBarUI.Instance.QueueQuest( newQuest );
            }
        }
    }

    /// <summary>
    /// Maps a task type to its random group and clears that group's active flag. The grouping
    /// matches the one RandomizeQuestType draws from, with BuySpecifiedItems also counted as
    /// monetization. Types outside these lists, such as DoXJobs, change nothing.
    /// </summary>
    public void MarkQuestGroupAsInactive( Task.TaskType taskType )
    {
        switch( taskType )
        {
            case Task.TaskType.WinXStyleBattles:
            case Task.TaskType.FlirtWithBoyOfXManliness:
            case Task.TaskType.CompleteXEvents:
                activeBattleRandomQuest = false;
                break;
            case Task.TaskType.BuyXItems:
            case Task.TaskType.BuySpecifiedItems:
            case Task.TaskType.IncreaseClosetSize:
            case Task.TaskType.SearchAllRacks:
            case Task.TaskType.FindXItems:
            case Task.TaskType.BuyItemsInAllRegions:
                activeMonetizationRandomQuest = false;
                break;
            case Task.TaskType.GiveXGifts:
            case Task.TaskType.IncreaseFollowersByX:
            case Task.TaskType.ShareMessageOnFacebook:
            case Task.TaskType.LoginToSocialNetwork:
            case Task.TaskType.VisitXFollowersBlog:
            case Task.TaskType.EnterRunwayCompetition:
            case Task.TaskType.EnterRunwayCompetitionWithClothes:
            case Task.TaskType.JudgeRunwayCompetition:
                activeViralizationRandomQuest = false;
                break;
        }
    }

    /// <summary>
    /// Ends every active quest with this ID, whether or not its task is done. The bar drops the
    /// quest first, then QuestCompleted runs as for a finished quest, so the ID is recorded and
    /// follow-ups are added.
    /// </summary>
    public void EndEventQuest( int qID )
    {
        for( int i = quests.Count-1 ; i >= 0; i-- )
        {
            if( quests[i].ID == qID )
            {
                QuestBarUI qbUI = QuestBarUI.Instance;
                if( qbUI )
                {
                    qbUI.PopQuest( quests[i] ); // remove from UI immediately so that it doesn't show as failed first.
                }
                QuestCompleted( i );
            }
        }
    }

    /// <summary>
    /// Writes all quest state to Profile just before a profile save. While the tutorial is at
    /// Shopping, Battle or FlirtingCompleted, nothing is written, so the profile keeps whatever the
    /// last allowed save stored.
    /// </summary>
    private void Save( Profile pro )
    {
		// Don't save a few special quests that may be lost / skipped when seeking help (see QuestCompleted event)
		if( (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
			|| (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
			|| (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.FlirtingCompleted) )
		{
			return;
		}
		
        // save the quests being tracked
        string activeQuests = "#"; //qID0:bQty:iQty:sTime, qID1:bQty:iQty:sTime
        string completedQuests = "#"; // qID, qID
        string delayedQuests = "#"; //qID, qID
        foreach( Quest q in quests )
        {
            // Each entry also carries a fifth field, missionScreenShowed, which Update reads back
            // with bool.Parse. E.g. quest 12 with 3 of 5 left after 40 seconds becomes "
            // 12:3:5:40:False".
            activeQuests += " " + q.ID.ToString() + ":" + q.task.quantity + ":" + q.task.initialQuantity + ":" + q.secondsPassedSinceStarted + ":" + q.missionScreenShowed;
            // The database can't supply runtime quests, so the whole definition goes under
            // "RNDQST<id>". It holds eleven '*'-terminated fields (title, long and short
            // description, completion text, three blog lines, cash, xp, event flag, destination),
            // then the task type name at index 11 and type data from index 12.
            // CreateQuestFromPrefs reads the same positions.
            if( q.ID >= rndQuestBeginningID ) // Save its data
            {
                string tempInfo = q.titleKey + "*";
                tempInfo += q.longDescriptionKey + "*";
                tempInfo += q.shortDescriptionKey + "*";
                tempInfo += q.completionTextKey + "*";
                tempInfo += q.blogStatus1Key + "*";
                tempInfo += q.blogStatus2Key + "*";
                tempInfo += q.blogStatus3Key + "*";
                tempInfo += q.gameCash + "*";
                tempInfo += q.xp + "*";
                tempInfo += q.isEventQuest + "*";
                tempInfo += q.destination + "*";
                // The names written here must match the case labels in CreateQuestFromPrefs.
                // GiveXGifts is stored as "SendXGifts", IncreaseFollowersByX as
                // "IncreaseFollowers" and ShareMessageOnFacebook as "ShareOnFacebook".
                switch( q.task.taskType )
                {
                    case Task.TaskType.WinXStyleBattles:
                        tempInfo += "WinXStyleBattles*";
                        // E.g. a battle level of 45 makes the tail "WinXStyleBattles*45".
                        tempInfo += ((WinXStyleBattles)q.task).level;
                        break;
                    case Task.TaskType.FlirtWithBoyOfXManliness:
                        tempInfo += "FlirtWithBoyOfXManliness*";
                        tempInfo += ((FlirtBoyOfXManliness)q.task).manliness;
                        break;
                    case Task.TaskType.BuyXItems:
                        tempInfo += "BuyXItems*";
                        BuyXItems task = (BuyXItems)q.task;
                        tempInfo += task.casual + "*";
                        tempInfo += task.formal + "*";
                        tempInfo += task.nightlife;
                        break;
                    case Task.TaskType.SearchAllRacks:
                        tempInfo += "SearchAllRacks*";
                        SearchAllRacks task1 = (SearchAllRacks)q.task;
                        // Each searched store ends with '*', so the list can be any length and is
                        // read from index 12 to the end.
                        foreach( string s in task1.storesSearched )
                        {
                            tempInfo += s + "*";
                        }
                        break;
                    case Task.TaskType.CompleteXEvents:
                        tempInfo += "CompleteXEvents*";
                        CompleteXEvents task2 = (CompleteXEvents)q.task;
                        tempInfo += task2.casual + "*";
                        tempInfo += task2.formal + "*";
                        tempInfo += task2.nightlife;
                        break;
                    case Task.TaskType.IncreaseClosetSize:
                        tempInfo += "IncreaseClosetSize*";
                        IncreaseClosetSize task4 = (IncreaseClosetSize)q.task;
                        tempInfo += task4.percentageOfIncrease + "*";
                        tempInfo += task4.initialClosetSize;
                        break;
                    case Task.TaskType.FindXItems:
                        tempInfo += "FindXItems*";
                        FindXItems task5 = (FindXItems)q.task;
                        tempInfo += task5.casual + "*";
                        tempInfo += task5.formal + "*";
                        tempInfo += task5.nightlife;
                        break;
                    case Task.TaskType.BuyItemsInAllRegions:
                        tempInfo += "BuyItemsInAllRegions*";
                        BuyItemsInAllRegions task6 = (BuyItemsInAllRegions)q.task;
                        tempInfo += task6.AvenueMontaigne + "*";
                        tempInfo += task6.LatinQuarter + "*";
                        tempInfo += task6.LeMarais;
                        break;
                    case Task.TaskType.GiveXGifts:
                        tempInfo += "SendXGifts*";
                        break;
                    case Task.TaskType.IncreaseFollowersByX:
                        tempInfo += "IncreaseFollowers*";
                        break;
                    case Task.TaskType.ShareMessageOnFacebook:
                        tempInfo += "ShareOnFacebook*";
                        break;
                    case Task.TaskType.DoXJobs:
                        tempInfo += "DoXJobs*";
                        break;
                    case Task.TaskType.EditBlogStatusLine:
                        tempInfo += "EditBlogStatusLine*";
                        break;
                    case Task.TaskType.LoginToSocialNetwork:
                        tempInfo += "LoginToSocialNetwork*";
                        break;

                    case Task.TaskType.EnterRunwayCompetition:
                        tempInfo += "EnterRunwayCompetition*";
                        break;
					
					case Task.TaskType.EnterRunwayCompetitionWithClothes:
                        // The name has no trailing '*'. Each item is written as "*id", so the item
                        // IDs occupy index 12 onward.
                        tempInfo += "EnterRunwayCompetitionWithClothes";
                        foreach( int item in ((EnterRunwayCompetitionWithClothes)q.task).m_SpecifiedItems )
                        {
                            tempInfo += "*" + item;
                        }
                        break;
					
                    case Task.TaskType.VisitXFollowersBlog:
                        tempInfo += "VisitXFollowersBlog*";
                        break;
					
                    case Task.TaskType.JudgeRunwayCompetition:
                        tempInfo += "JudgeRunwayCompetition*";
                        break;

                    case Task.TaskType.SearchMagazineRack:
                        tempInfo += "SearchMagazineRack*";
                        break;
						
                    case Task.TaskType.ChangeAppearance:
                        tempInfo += "ChangeAppearance*";
                        break;
						
				    case Task.TaskType.TakeAPicture:
						tempInfo += "TakeAPicture*";
						break;
						
					case Task.TaskType.SpinLotteryWheel:
						tempInfo += "SpinLotteryWheel*";
						break;
					
					case Task.TaskType.MergeItems:
						tempInfo += "MergeItems*";
						break;
                }

                Profile.Instance.Set("RNDQST" + q.ID.ToString(), tempInfo);
            }
            else
            {
                // Database quests store only the progress that the database can't supply. Just
                // these two types keep extra data, under "LDQST<id>" with the type name first.
                if( q.task.taskType == Task.TaskType.BuyItemsInAllRegions )
                {   
                    string tempInfo = "BuyItemsInAllRegions*";
                    BuyItemsInAllRegions task = (BuyItemsInAllRegions)q.task;
                    tempInfo += task.AvenueMontaigne + "*";
                    tempInfo += task.LatinQuarter + "*";
                    tempInfo += task.LeMarais;
                    Profile.Instance.Set("LDQST" + q.ID.ToString(), tempInfo);
                }
                else if( q.task.taskType == Task.TaskType.IncreaseClosetSize)
                {
                    string tempInfo = "IncreaseClosetSize*";
                    IncreaseClosetSize task = (IncreaseClosetSize)q.task;
                    tempInfo += task.percentageOfIncrease + "*";
                    tempInfo += task.initialClosetSize;
                    Profile.Instance.Set( "LDQST" + q.ID.ToString(), tempInfo );
                }
            }
        }

        // E.g. completed quests 3 and 12 give "# 3 12". The leading "#" is the entry the loader
        // skips at index 0.
        foreach( int id in questsCompleted )
        {
            completedQuests += " " + id.ToString();
        }
		
		// Delayed IDs use the same marker-prefixed, space-separated form.
		foreach ( int id in m_DelayedQuests )
		{
			delayedQuests += " " + id;
		}

        // The event quest ID is stored as-is, -1 included; loading ignores values that aren't
        // positive.
        Profile.Instance.Set( "activeQuests", activeQuests );
        Profile.Instance.Set( "completedQuests", completedQuests );
		Profile.Instance.Set( "delayedQuests", delayedQuests );
        Profile.Instance.Set( "nextRndQuestID", nextRndQuestID );
		Profile.Instance.Set( "activeEventQuestID", activeEventQuestID );
        // Bools are written with ToString ("True"/"False") and enums by member name, matching
        // Convert.ToBoolean and Enum.Parse in the first Update.
        Profile.Instance.Set( "enableBattleRandomQuests", enableBattleRandomQuests.ToString() );
        Profile.Instance.Set( "enableMonetizationRandomQuests", enableMonetizationRandomQuests.ToString() );
        Profile.Instance.Set( "enableViralizationRandomQuests", enableViralizationRandomQuests.ToString() );
        Profile.Instance.Set( "activeBattleRandomQuest", activeBattleRandomQuest.ToString() );
        Profile.Instance.Set( "activeMonetizationRandomQuest", activeMonetizationRandomQuest.ToString() );
        Profile.Instance.Set( "activeViralizationRandomQuest", activeViralizationRandomQuest.ToString() );
        Profile.Instance.Set( "lastBattleQuestCompleted", lastBattleQuestCompleted.ToString() );
        Profile.Instance.Set( "lastMonetizationQuestCompleted", lastMonetizationQuestCompleted.ToString() );
        Profile.Instance.Set( "lastViralizationQuestCompleted", lastViralizationQuestCompleted.ToString() );
    }

    /// <summary>
    /// Rebuilds a runtime quest from its "RNDQST&lt;id&gt;" record, the inverse of Save. Fields 0
    /// to 10 fill the quest, field 11 picks the task component, and fields 12 and up hold type
    /// data. Returns null when there is no record, which Update treats as "skip this entry".
    /// </summary>
    private Quest CreateQuestFromPrefs( int randQuestID )
    {
        string tempInfo = Profile.Instance.GetString( "RNDQST" + randQuestID.ToString() );
        if( string.IsNullOrEmpty( tempInfo ) )
        {
            return null;
        }

        Quest quest = new Quest();

        // StringSplitOptions.None matters here. An empty key between two '*' must still occupy its
        // slot, or every later index would shift and the wrong text would be parsed as cash, xp or
        // type.
        string[] qSplit = tempInfo.Split( new char[]{'*'}, StringSplitOptions.None );
        if( qSplit.Length > 0 )
        {
            quest.ID = randQuestID;
            quest.titleKey = qSplit[0];
            quest.longDescriptionKey = qSplit[1];
            quest.shortDescriptionKey = qSplit[2];
            quest.completionTextKey = qSplit[3];
            quest.blogStatus1Key = qSplit[4];
            quest.blogStatus2Key = qSplit[5];
            quest.blogStatus3Key = qSplit[6];
            // int.Parse and bool.Parse throw on malformed text, so the record has to be exactly in
            // the layout Save writes.
            quest.gameCash = int.Parse( qSplit[7] );
            quest.xp = int.Parse( qSplit[8] );
            quest.isEventQuest = bool.Parse( qSplit[9] );
            quest.destination = qSplit[10];
            quest.GetNPCClothes();

            // The task lives as a component on its own GameObject, named after the record key and
            // parented under "_Persistent Objects". GameObject.Find returns null when no such
            // object exists, and .transform would then throw.
            GameObject qObj = new GameObject();
            qObj.name = "RNDQST" + randQuestID.ToString();
            qObj.transform.parent = GameObject.Find("_Persistent Objects").transform;
            // Component names are passed to AddComponent and GetComponent as strings, so they must
            // match the task class names exactly. The "TakeAPicture" component is cast to
            // TakePicture.
            switch( qSplit[11] )
            {
			    case "WinXStyleBattles":
                    qObj.gameObject.AddComponent( "WinXStyleBattles" );
                    quest.task = (WinXStyleBattles)qObj.GetComponent( "WinXStyleBattles" );
                    quest.task.complete = false;
                    ((WinXStyleBattles)quest.task).level = int.Parse( qSplit[12] );
                    break;
                case "FlirtWithBoyOfXManliness":
                    qObj.gameObject.AddComponent( "FlirtBoyOfXManliness" );
                    quest.task = (FlirtBoyOfXManliness)qObj.GetComponent( "FlirtBoyOfXManliness" );
                    quest.task.complete = false;
                    ((FlirtBoyOfXManliness)quest.task).manliness = int.Parse( qSplit[12] );
                    break;
                case "BuyXItems":
                    qObj.gameObject.AddComponent( "BuyXItems" );
                    quest.task = (BuyXItems)qObj.GetComponent( "BuyXItems" );
                    quest.task.complete = false;
                    BuyXItems task = (BuyXItems)quest.task;
                    task.casual = int.Parse( qSplit[12] );
                    task.formal = int.Parse( qSplit[13] );
                    task.nightlife = int.Parse( qSplit[14] );
                    break;
                case "SearchAllRacks":
                    qObj.gameObject.AddComponent( "SearchAllRacks" );
                    quest.task = (SearchAllRacks)qObj.GetComponent( "SearchAllRacks" );
                    quest.task.complete = false;
                    SearchAllRacks task1 = (SearchAllRacks)quest.task;
                    // Store names fill storesSearched from index 12 to the end of the split,
                    // including any empty entry left by the final '*'.
                    for( int i = 12; i < qSplit.Length; i++ )
                    {
                        task1.storesSearched.Add( qSplit[i] );
                    }
                    break;
                case "CompleteXEvents":
                    qObj.gameObject.AddComponent( "CompleteXEvents" );
                    quest.task = (CompleteXEvents)qObj.GetComponent( "CompleteXEvents" );
                    quest.task.complete = false;
                    CompleteXEvents task2 = (CompleteXEvents)quest.task;
                    task2.casual = int.Parse( qSplit[12] );
                    task2.formal = int.Parse( qSplit[13] );
                    task2.nightlife = int.Parse( qSplit[14] );
                    break;
                case "IncreaseClosetSize":
                    qObj.gameObject.AddComponent( "IncreaseClosetSize" );
                    quest.task = (IncreaseClosetSize)qObj.GetComponent( "IncreaseClosetSize" );
                    quest.task.complete = false;
                    IncreaseClosetSize task4 = (IncreaseClosetSize)quest.task;
                    task4.percentageOfIncrease = int.Parse( qSplit[12] );
                    task4.initialClosetSize = int.Parse( qSplit[13] );
                    break;
                case "FindXItems":
                    qObj.gameObject.AddComponent( "FindXItems" );
                    quest.task = (FindXItems)qObj.GetComponent( "FindXItems" );
                    quest.task.complete = false;
                    FindXItems task5 = (FindXItems)quest.task;
                    task5.casual = int.Parse( qSplit[12] );
                    task5.formal = int.Parse( qSplit[13] );
                    task5.nightlife = int.Parse( qSplit[14] );
                    break;
                case "BuyItemsInAllRegions":
                    qObj.gameObject.AddComponent( "BuyItemsInAllRegions" );
                    quest.task = (BuyItemsInAllRegions)qObj.GetComponent( "BuyItemsInAllRegions" );
                    quest.task.complete = false;
                    BuyItemsInAllRegions task6 = (BuyItemsInAllRegions)quest.task;
                    task6.AvenueMontaigne = bool.Parse( qSplit[12] );
                    task6.LatinQuarter = bool.Parse( qSplit[13] );
                    task6.LeMarais = bool.Parse( qSplit[14] );
                    break;
                case "SendXGifts":
                    qObj.gameObject.AddComponent( "SendXGifts" );
                    quest.task = (SendXGifts)qObj.GetComponent( "SendXGifts" );
                    quest.task.complete = false;
                    break;
                case "IncreaseFollowers":
                    qObj.gameObject.AddComponent( "IncreaseFollowersByX" );
                    quest.task = (IncreaseFollowersByX)qObj.GetComponent( "IncreaseFollowersByX" );
                    quest.task.complete = false;
                    break;
                case "ShareOnFacebook":
                    qObj.gameObject.AddComponent( "ShareMessageOnFacebook" );
                    quest.task = (ShareMessageOnFacebook)qObj.GetComponent( "ShareMessageOnFacebook" );
                    quest.task.complete = false;
                    break;
                case "DoXJobs":
                    qObj.gameObject.AddComponent( "DoXJobs" );
                    quest.task = (DoXJobs)qObj.GetComponent( "DoXJobs" );
                    quest.task.complete = false;
                    break;
                case "EditBlogStatusLine":
                    qObj.gameObject.AddComponent( "EditBlogStatusLine" );
                    quest.task = (EditBlogStatusLine)qObj.GetComponent( "EditBlogStatusLine" );
                    quest.task.complete = false;
                    break;
                case "LoginToSocialNetwork":
                    qObj.gameObject.AddComponent( "LoginToSocialNetwork" );
                    quest.task = (LoginToSocialNetwork)qObj.GetComponent( "LoginToSocialNetwork" );
                    quest.task.complete = false;
                    break;
				case "EnterRunwayCompetition":
					qObj.gameObject.AddComponent( "EnterRunwayCompetition" );
					quest.task = (EnterRunwayCompetition)qObj.GetComponent( "EnterRunwayCompetition" );
					quest.task.complete = false;
					break;
				case "EnterRunwayCompetitionWithClothes":
					qObj.gameObject.AddComponent( "EnterRunwayCompetitionWithClothes" );
					quest.task = (EnterRunwayCompetitionWithClothes)qObj.GetComponent( "EnterRunwayCompetitionWithClothes" );
					quest.task.complete = false;
					// Item IDs are read from index 12 onward, the layout Save writes for this
					// type.
					for( int i = 12; i < qSplit.Length; i++ )
					{
						((EnterRunwayCompetitionWithClothes)quest.task).m_SpecifiedItems.Add( int.Parse( qSplit[i] ) );
					}
					break;
				case "JudgeRunwayCompetition":
					qObj.gameObject.AddComponent( "JudgeRunwayCompetition" );
					quest.task = (JudgeRunwayCompetition)qObj.GetComponent( "JudgeRunwayCompetition" );
					quest.task.complete = false;
					break;
                case "VisitXFollowerBlogs":
                case "VisitXFollowersBlog": // Was saved incorrectly in the past, keeping both cases to load old files
                    qObj.gameObject.AddComponent( "VisitXFollowerBlogs" );
                    quest.task = (VisitXFollowerBlogs)qObj.GetComponent( "VisitXFollowerBlogs" );
                    quest.task.complete = false;
                    break;
                case "SearchMagazineRack":
                    qObj.gameObject.AddComponent( "SearchMagazineRack" );
                    quest.task = (SearchMagazineRack)qObj.GetComponent( "SearchMagazineRack" );
                    quest.task.complete = false;
                    break;
				case "ChangeAppearance":
					qObj.gameObject.AddComponent("ChangeAppearance");
					quest.task = (ChangeAppearance)qObj.GetComponent("ChangeAppearance");
					quest.task.complete = false;
					break;
				case "TakeAPicture":
					qObj.gameObject.AddComponent("TakeAPicture");
					quest.task = (TakePicture)qObj.GetComponent("TakeAPicture");
					quest.task.complete = false;
					break;
				case "SpinLotteryWheel":
					qObj.gameObject.AddComponent("SpinLotteryWheel");
					quest.task = (SpinLotteryWheel)qObj.GetComponent("SpinLotteryWheel");
					quest.task.complete = false;
					break;
            }

            // Adds the quest through the duplicate-checked overload with fromSavedGame true. The
            // built quest is returned either way, and Update then restores its progress.
            AddQuest( quest, true );
        }
        
        return quest;
    }

	/// <summary>
	/// Builds one new random quest for each group that is enabled and has no random quest active,
	/// so at most three. Each GenerateQuest call also marks its group active and adds the quest to
	/// the active list. Returns an empty list when PlayerStats is absent.
	/// </summary>
	public List<Quest> GetRandomizedQuests()
	{
        List<Quest> newQuests = new List<Quest>();
        
		if ( PlayerStats.Instance )
        {
            // Only even attempt to generate quests if the player is "out of date", since the generation is expensive
            if( enableBattleRandomQuests && !activeBattleRandomQuest )
            {
                newQuests.Add( GenerateQuest( PlayerStats.Instance.level, RandomQuestGroup.Battle ) );
            }

            if( enableMonetizationRandomQuests && !activeMonetizationRandomQuest )
            {
                newQuests.Add( GenerateQuest( PlayerStats.Instance.level, RandomQuestGroup.Monetization ) );
            }

            if( enableViralizationRandomQuests && !activeViralizationRandomQuest )
            {
                newQuests.Add( GenerateQuest( PlayerStats.Instance.level, RandomQuestGroup.Viralization ) );
            }
        }
        
        return newQuests;
    }

    /// <summary>
    /// Creates a random quest of a type drawn for the group. It takes the next runtime ID and draws
    /// the type, which also records it as the group's last type and marks the group active. It then
    /// creates the task component, fills quantity, difficulty, rewards and quest-giver looks from
    /// the matching RandomQuests entry, picks text and adds the quest. The difficulty tables hold
    /// keys 1 to 60, so for the types that read them, any other level makes the dictionary lookup
    /// throw.
    /// </summary>
    private Quest GenerateQuest( int level, RandomQuestGroup questGroup )
    {
        Quest newQuest = new Quest();

        // Post-increment: the quest takes the current counter value, and the counter moves on by
        // one.
        newQuest.ID = nextRndQuestID++;
        RandomQuestType rndQuestType = RandomizeQuestType( questGroup );
        GameObject qObj = new GameObject();
        qObj.name = "RNDQST" + newQuest.ID.ToString();
        qObj.transform.parent = GameObject.Find("_Persistent Objects").transform;
        RandomQuestCollection rndQuestCollection;
        switch( rndQuestType )
        {
            case RandomQuestType.StyleBattle:
            {
               qObj.gameObject.AddComponent( "WinXStyleBattles" );
               newQuest.task = (WinXStyleBattles)qObj.GetComponent( "WinXStyleBattles" );
               newQuest.task.complete = false;
               // Random.Range with int arguments excludes the maximum, so this asks for 2 to 4
               // battles.
               newQuest.task.quantity = UnityEngine.Random.Range( 2, 5 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               // The battle level comes from the Y column of the table entry; player level 10
               // gives 45.
               rndQuestCollection = RandomQuests[0];
               ((WinXStyleBattles)newQuest.task).level = rndQuestCollection.RandomQuestLevels[level].Y;

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               // RandomizeQuestText doesn't touch the short description, which is set right after
               // it.
               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_STYLEBATTLE";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.Flirt:
            {
               qObj.gameObject.AddComponent( "FlirtBoyOfXManliness" );
               newQuest.task = (FlirtBoyOfXManliness)qObj.GetComponent( "FlirtBoyOfXManliness" );
               newQuest.task.complete = false;
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               // The flirt target comes from the X column; level 10 gives manliness 45, while the
               // battle table holds -1 in that column.
               rndQuestCollection = RandomQuests[1];
               ((FlirtBoyOfXManliness)newQuest.task).manliness = rndQuestCollection.RandomQuestLevels[level].X;

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FLIRT";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.BuyXItems:
            {
               qObj.gameObject.AddComponent( "BuyXItems" );
               newQuest.task = (BuyXItems)qObj.GetComponent( "BuyXItems" );
               newQuest.task.complete = false;
               // 3 to 7 items, because the int maximum is exclusive.
               newQuest.task.quantity = UnityEngine.Random.Range( 3, 8 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[2];
               
               BuyXItems tempTask = (BuyXItems)newQuest.task;
               // One category gets the level's Y value and the others get 0, each with about a
               // third of the chance. Below 0.3333 gives casual, below 0.66667 gives formal,
               // anything else nightlife; e.g. a value of 0.5 at level 25 sets formal to 20.
               float random = UnityEngine.Random.value;
               if( random < 0.3333f )
               {
                  tempTask.casual = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.formal = tempTask.nightlife = 0;
               }
               else if( random < 0.66667f )
               {
                  tempTask.formal = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.nightlife = 0;
               }
               else
               {
                  tempTask.nightlife = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.formal = 0;
               }

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_BUY2";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.SearchAllRacks:
            {
               qObj.gameObject.AddComponent( "SearchAllRacks" );
               newQuest.task = (SearchAllRacks)qObj.GetComponent( "SearchAllRacks" );
               newQuest.task.complete = false;
               newQuest.task.quantity = UnityEngine.Random.Range( 1, 1 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               // No difficulty lookup for this type; the table entry supplies only rewards and
               // quest-giver looks.
               rndQuestCollection = RandomQuests[3];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_SEARCHSTORES";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.CompleteXEvents:
            {
               qObj.gameObject.AddComponent( "CompleteXEvents" );
               newQuest.task = (CompleteXEvents)qObj.GetComponent( "CompleteXEvents" );
               newQuest.task.complete = false;
               // 2 or 3 events, with one category drawn as for bought items. At level 25 the
               // chosen category is set to 135.
               newQuest.task.quantity = UnityEngine.Random.Range( 2, 4 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[4];
               
               CompleteXEvents tempTask = (CompleteXEvents)newQuest.task;
               float random = UnityEngine.Random.value;
               if( random < 0.3333f )
               {
                  tempTask.casual = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.formal = tempTask.nightlife = 0;
               }
               else if( random < 0.66667f )
               {
                  tempTask.formal = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.nightlife = 0;
               }
               else
               {
                  tempTask.nightlife = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.formal = 0;
               }
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_EVENTS2";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.IncreaseClosetSize:
            {
               qObj.gameObject.AddComponent( "IncreaseClosetSize" );
               newQuest.task = (IncreaseClosetSize)qObj.GetComponent( "IncreaseClosetSize" );
               newQuest.task.complete = false;
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[5];
               
               // The percentage is drawn between X and Y inclusive, since Y + 1 offsets the
               // exclusive int maximum. Level 12 has X 4 and Y 8, so the draw is 4 to 8.
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               ((IncreaseClosetSize)newQuest.task).percentageOfIncrease = UnityEngine.Random.Range( rndQuestCollection.RandomQuestLevels[level].X, rndQuestCollection.RandomQuestLevels[level].Y + 1 );
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_CLOSET";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.FindXItems:
            {
               qObj.gameObject.AddComponent( "FindXItems" );
               newQuest.task = (FindXItems)qObj.GetComponent( "FindXItems" );
               newQuest.task.complete = false;
               // 3 to 7 finds, with the category drawn as above from table 6.
               newQuest.task.quantity = UnityEngine.Random.Range( 3, 8 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[6];
               
               FindXItems tempTask = (FindXItems)newQuest.task;
               float random = UnityEngine.Random.value;
               if( random < 0.3333f )
               {
                  tempTask.casual = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.formal = tempTask.nightlife = 0;
               }
               else if( random < 0.66667f )
               {
                  tempTask.formal = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.nightlife = 0;
               }
               else
               {
                  tempTask.nightlife = rndQuestCollection.RandomQuestLevels[level].Y;
                  tempTask.casual = tempTask.formal = 0;
               }
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FIND2";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.BuyXItemsFromEachDistrict:
            {
               qObj.gameObject.AddComponent( "BuyItemsInAllRegions" );
               newQuest.task = (BuyItemsInAllRegions)qObj.GetComponent( "BuyItemsInAllRegions" );
               newQuest.task.complete = false;
               // The quantity is fixed at 3. RandomizeQuestType offers this type only above level
               // 24.
               newQuest.task.quantity = 3;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[7];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_BUYREGION";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.SendGiftsToXFollowers:
            {
               qObj.gameObject.AddComponent( "SendXGifts" );
               newQuest.task = (SendXGifts)qObj.GetComponent( "SendXGifts" );
               newQuest.task.complete = false;
               // 1 to 3 gifts, with rewards from table 8.
               newQuest.task.quantity = UnityEngine.Random.Range( 1, 4 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[8];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_SENDGIFT";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.IncreaseFollowers:
            {
               qObj.gameObject.AddComponent( "IncreaseFollowersByX" );
               newQuest.task = (IncreaseFollowersByX)qObj.GetComponent( "IncreaseFollowersByX" );
               newQuest.task.complete = false;
               // 1 to 3 new followers, with rewards from table 9.
               newQuest.task.quantity = UnityEngine.Random.Range( 1, 4 );
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[9];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_FOLLOWERS";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.ShareMessageOnFacebook:
            {
               qObj.gameObject.AddComponent( "ShareMessageOnFacebook" );
               newQuest.task = (ShareMessageOnFacebook)qObj.GetComponent( "ShareMessageOnFacebook" );
               newQuest.task.complete = false;
               // A single share completes it; rewards come from table 10.
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[10];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_POSTBLOG";
               newQuest.destination = "";
               break;
            }
            case RandomQuestType.VisitXFollowersBlog:
            {
               qObj.gameObject.AddComponent( "VisitXFollowerBlogs" );
               newQuest.task = (VisitXFollowerBlogs)qObj.GetComponent( "VisitXFollowerBlogs" );
               newQuest.task.complete = false;
               // A single visit completes it; rewards come from table 11.
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[11];
               
               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();

               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_VISIT_A_FOLLOWER_BLOG_SINGULAR";
               newQuest.destination = "";
               break;
            }
			case RandomQuestType.EnterRunwayCompetition:
            {
               qObj.gameObject.AddComponent( "EnterRunwayCompetition" );
               newQuest.task = (EnterRunwayCompetition)qObj.GetComponent( "EnterRunwayCompetition" );
               newQuest.task.complete = false;
               // A single entry completes it; rewards come from table 12.
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               rndQuestCollection = RandomQuests[12];

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();
			
               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_ENTER_RUNWAY_SINGULAR";
               newQuest.destination = "";
               break;
            }
			
			case RandomQuestType.EnterRunwayCompetitionWithClothes:
            {
               qObj.gameObject.AddComponent( "EnterRunwayCompetitionWithClothes" );
               newQuest.task = (EnterRunwayCompetitionWithClothes)qObj.GetComponent( "EnterRunwayCompetitionWithClothes" );
               newQuest.task.complete = false;
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               // Uses table 12, the same as the plain runway entry, so both runway types share
               // rewards and looks.
               rndQuestCollection = RandomQuests[12];

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();
			
               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_ENTER_RUNWAY_SINGULAR";
               newQuest.destination = "";
               break;
            }
			
            case RandomQuestType.JudgeRunwayCompetition:
            {
               qObj.gameObject.AddComponent( "JudgeRunwayCompetition" );
               newQuest.task = (JudgeRunwayCompetition)qObj.GetComponent( "JudgeRunwayCompetition" );
               newQuest.task.complete = false;
               newQuest.task.quantity = 1;
               newQuest.task.initialQuantity = newQuest.task.quantity;
               // Judge runway uses table 13, the last entry in RandomQuests.
               rndQuestCollection = RandomQuests[13];

               newQuest.gameCash = rndQuestCollection.RewardCoins;
               newQuest.xp = rndQuestCollection.RewardXP;
               newQuest.questGiverClothes = rndQuestCollection.GetClothesList();
               newQuest.skinToneID = rndQuestCollection.QuestGiverSkinToneID;
               newQuest.hairColorID = rndQuestCollection.QuestGiverHairColorID;
               newQuest.lipColorID = rndQuestCollection.QuestGiverLipColorID;
               newQuest.eyeColor = rndQuestCollection.QuestGiverEyeColor;
               newQuest.SaveNPCClothes();
			
               RandomizeQuestText( newQuest );
   
               newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_JUDGE_RUNWAY_SINGULAR";
               newQuest.destination = "";
               break;
            }
        }

        // Added through the duplicate-checked overload. The ID is fresh from the counter, so it is
        // accepted unless that ID was already recorded.
        AddQuest( newQuest, false );

        return newQuest;
    }

    /// <summary>
    /// Picks a type for the group uniformly from its candidates, minus the last type drawn for that
    /// group. It then records the pick as the new last type and marks the group active. With the
    /// battle group and last Flirt, the candidates are StyleBattle and CompleteXEvents, and
    /// Range(0, 2) picks one. On the first draw, last is None, so every candidate is included.
    /// </summary>
    private RandomQuestType RandomizeQuestType( RandomQuestGroup questGroup )
    {
        List<RandomQuestType> availType = new List<RandomQuestType>();
        RandomQuestType rndQuestType = RandomQuestType.None;
        switch( questGroup )
        {
            case RandomQuestGroup.Battle:
                if( lastBattleQuestCompleted != RandomQuestType.StyleBattle )
                {
                    availType.Add( RandomQuestType.StyleBattle );
                }
                if( lastBattleQuestCompleted != RandomQuestType.Flirt )
                {
                    availType.Add( RandomQuestType.Flirt );
                }
                if( lastBattleQuestCompleted != RandomQuestType.CompleteXEvents )
                {
                    availType.Add( RandomQuestType.CompleteXEvents );
                }
                // Range(0, Count) never returns Count, so the index stays valid. Only one type is
                // ever left out, so each group keeps at least two candidates.
                rndQuestType = availType[UnityEngine.Random.Range( 0, availType.Count )];
                lastBattleQuestCompleted = rndQuestType;
                activeBattleRandomQuest = true;
                break;
            case RandomQuestGroup.Monetization:
                if( lastMonetizationQuestCompleted != RandomQuestType.BuyXItems )
                {
                    availType.Add( RandomQuestType.BuyXItems );
                }
                if( lastMonetizationQuestCompleted != RandomQuestType.SearchAllRacks )
                {
                    availType.Add( RandomQuestType.SearchAllRacks );
                }
                if( lastMonetizationQuestCompleted != RandomQuestType.FindXItems )
                {
                    availType.Add( RandomQuestType.FindXItems );
                }
                if( lastMonetizationQuestCompleted != RandomQuestType.IncreaseClosetSize )
                {
                    availType.Add( RandomQuestType.IncreaseClosetSize );
                }
                // The district type joins the monetization candidates only above level 24; at or
                // below that level, at most four types remain.
                if( lastMonetizationQuestCompleted != RandomQuestType.BuyXItemsFromEachDistrict && PlayerStats.Instance.level > 24 )
                {
                    availType.Add( RandomQuestType.BuyXItemsFromEachDistrict );
                }
                rndQuestType = availType[UnityEngine.Random.Range( 0, availType.Count )];
                lastMonetizationQuestCompleted = rndQuestType;
                activeMonetizationRandomQuest = true;
                break;
            case RandomQuestGroup.Viralization:
                if( lastViralizationQuestCompleted != RandomQuestType.IncreaseFollowers )
                {
                    availType.Add( RandomQuestType.IncreaseFollowers );
                }
                if( lastViralizationQuestCompleted != RandomQuestType.ShareMessageOnFacebook )
                {
                    availType.Add( RandomQuestType.ShareMessageOnFacebook );
                }
                if( lastViralizationQuestCompleted != RandomQuestType.SendGiftsToXFollowers )
                {
                    availType.Add( RandomQuestType.SendGiftsToXFollowers );
                }
                if( lastViralizationQuestCompleted != RandomQuestType.VisitXFollowersBlog )
                {
                    availType.Add( RandomQuestType.VisitXFollowersBlog );
                }
                if( lastViralizationQuestCompleted != RandomQuestType.EnterRunwayCompetition )
                {
                    availType.Add( RandomQuestType.EnterRunwayCompetition );
                }
				if( lastViralizationQuestCompleted != RandomQuestType.EnterRunwayCompetitionWithClothes )
				{
					availType.Add( RandomQuestType.EnterRunwayCompetitionWithClothes );
				}
                if( lastViralizationQuestCompleted != RandomQuestType.JudgeRunwayCompetition )
                {
                    availType.Add( RandomQuestType.JudgeRunwayCompetition );
                }
                rndQuestType = availType[UnityEngine.Random.Range( 0, availType.Count )];
                lastViralizationQuestCompleted = rndQuestType;
                activeViralizationRandomQuest = true;
                break;
			// An unknown group logs an error and returns None without touching any flags.
			default:
                Debug.LogError("Invalid random quest group.");
                break;
        }
            
        return rndQuestType;
    }

    /// <summary>
    /// Chooses the text prefab for the task type and loads it from Resources under "GameText/". It
    /// instantiates the prefab to read its RandomQuestText component, picks one entry per field and
    /// destroys the copy at once. Types without a file here, such as DoXJobs, keep their current
    /// keys, and if the prefab can't be loaded nothing changes.
    /// </summary>
    private void RandomizeQuestText( Quest newQuest )
    {
        string fileName = String.Empty;
        switch( newQuest.task.taskType )
        {
            case Task.TaskType.WinXStyleBattles:
                fileName = "RndQuestText_StyleBattle";
                break;
            case Task.TaskType.FlirtWithBoyOfXManliness:
                fileName = "RndQuestText_Flirt";
                break;
            case Task.TaskType.BuyXItems:
                fileName = "RndQuestText_BuyXItems";
                break;
            // BuySpecifiedItems and both runway-entry types reuse the text file of a related type.
            case Task.TaskType.BuySpecifiedItems:
                fileName = "RndQuestText_BuyXItems";
                break;
            case Task.TaskType.SearchAllRacks:
                fileName = "RndQuestText_SearchAllRacks";
                break;
            case Task.TaskType.CompleteXEvents:
                fileName = "RndQuestText_CompleteXEvents";
                break;
            case Task.TaskType.IncreaseClosetSize:
                fileName = "RndQuestText_IncreaseClosetSize";
                break;
            case Task.TaskType.FindXItems:
                fileName = "RndQuestText_FindXItems";
                break;
            case Task.TaskType.BuyItemsInAllRegions:
                fileName = "RndQuestText_BuyItemsInAllRegions";
                break;
            case Task.TaskType.GiveXGifts:
                fileName = "RndQuestText_SendGiftsToXFollowers";
                break;
            case Task.TaskType.IncreaseFollowersByX:
                fileName = "RndQuestText_IncreaseFollowers";
                break;
            case Task.TaskType.ShareMessageOnFacebook:
                fileName = "RndQuestText_PostBlogEntry";
                break;
            case Task.TaskType.VisitXFollowersBlog:
                fileName = "RndQuestText_VisitXFollowersBlog";
                break;
			case Task.TaskType.EnterRunwayCompetition:
                fileName = "RndQuestText_EnterRunwayCompetition";
                break;
			case Task.TaskType.EnterRunwayCompetitionWithClothes:
                fileName = "RndQuestText_EnterRunwayCompetition";
                break;
            case Task.TaskType.JudgeRunwayCompetition:
                fileName = "RndQuestText_JudgeRunwayCompetition";
                break;
        }
        if( !string.IsNullOrEmpty( fileName ) )
        {
            GameObject questTextGO = Resources.Load( "GameText/" + fileName ) as GameObject;
            if( questTextGO != null )
            {
                GameObject questText = Instantiate( questTextGO ) as GameObject;
                if( questText != null )
                {
                    RandomQuestText rndQuestText = questText.GetComponent<RandomQuestText>();
                    newQuest.titleKey = RandomizeTextEntry( rndQuestText.title );
                    newQuest.longDescriptionKey = RandomizeTextEntry( rndQuestText.start );
                    newQuest.completionTextKey = RandomizeTextEntry( rndQuestText.finish );
                    newQuest.blogStatus1Key = RandomizeTextEntry( rndQuestText.blogPositive );
                    newQuest.blogStatus2Key = RandomizeTextEntry( rndQuestText.blogMedium );
                    newQuest.blogStatus3Key = RandomizeTextEntry( rndQuestText.blogNegative );
                    DestroyImmediate( questText );
                }
            }
        }
    }

    /// <summary>
    /// Returns a uniformly chosen entry. Range's exclusive maximum keeps the index within 0 to
    /// Length - 1, and an empty array gives string.Empty.
    /// </summary>
    private string RandomizeTextEntry( string[] strColl )
    {
        if( strColl.Length > 0 )
        {
            return strColl[UnityEngine.Random.Range( 0, strColl.Length )];
        }
        return string.Empty;
    }

    // create the quest object for this weeks event. This is called when the event
    //  button is pressed and we are not on the street!
    public Quest AddEventQuest( EventsManager.SocialEvent currentEvent )
    {
        // Builds the quest for the current social event: a WinXStyleBattles task needing 3 wins at
        // level 0, with destination, XP, coins and host looks taken from the event. It uses the
        // runtime ID counter and records the ID in activeEventQuestID. CompleteQuest and
        // QuestCompleted check that ID to treat this quest as the event quest rather than a random
        // one.
        Quest newQuest = new Quest();

        newQuest.ID = nextRndQuestID++;
		activeEventQuestID = newQuest.ID;
        GameObject qObj = new GameObject();
        qObj.name = "RNDQST" + newQuest.ID.ToString();
        qObj.gameObject.AddComponent( "WinXStyleBattles" );
        qObj.transform.parent = GameObject.Find( "_Persistent Objects" ).transform;
        newQuest.task = (WinXStyleBattles)qObj.GetComponent( "WinXStyleBattles" );
        newQuest.task.complete = false;
        newQuest.task.quantity = 3;
        newQuest.task.initialQuantity = newQuest.task.quantity;
        ((WinXStyleBattles)newQuest.task).level = 0;
        // Text is randomized first, then the title, short description and completion keys are
        // replaced with fixed ones, so only the long description and blog lines keep random text.
        RandomizeQuestText( newQuest );
        newQuest.titleKey = "CURRENTEVENTQUEST";
        newQuest.shortDescriptionKey = "QUEST_DELIVERY_DESCRIPTION_STORYEVENT";
        newQuest.destination = currentEvent.location.ToString();
        newQuest.xp = currentEvent.XP;
        newQuest.gameCash = currentEvent.coins;
		
        newQuest.questGiverClothes = new List<int>();
        // Host clothes are '*'-separated, and entries that aren't integers are dropped;
        // "101000*x*102000" gives 101000 and 102000.
        string[] hostClothes = currentEvent.hostClothes.Split(new char[]{'*'}, StringSplitOptions.RemoveEmptyEntries);
        foreach( string garment in hostClothes )
        {
            int temp = 0;
            if( int.TryParse( garment, out temp ) )
            {
                newQuest.questGiverClothes.Add( temp );
            }
        }
		
        newQuest.skinToneID = currentEvent.hostSkinToneID;
        newQuest.hairColorID = currentEvent.hostHairColorID;
        newQuest.lipColorID = currentEvent.hostLipColorID;
        newQuest.eyeColor = currentEvent.hostEyeColor;
        newQuest.SaveNPCClothes();

        newQuest.completionTextKey = "EXTRA_TEXT_007";
		
        newQuest.isEventQuest = true;

        // The quest goes through the duplicate-checked overload and is then queued on the bar if
        // the bar exists.
        AddQuest( newQuest, false );

        QuestBarUI qbUI = QuestBarUI.Instance;
        if( qbUI != null )
        {
            qbUI.QueueQuest( newQuest );
        }

        return newQuest;
    }

    // called after every levelup. Any level that has a quest assigned to it will be added
    public bool LevelUpQuest ( int level )
    {
        // Grants the quest mapped to a level and queues it on the bar. Returns true whenever the
        // level has a mapping, even if AddQuest refused the quest because it was already active or
        // completed.
        if( levelQuests.ContainsKey( level ) )
        {
            Quest newQuest = AddQuest( levelQuests[level], false );
            QuestBarUI qbUI = QuestBarUI.Instance;
            if( qbUI && newQuest != null )
            {
                qbUI.QueueQuest( newQuest );
            }
            return true;
        }

        return false;
    }
    #region initializing quests
    /// <summary>
    /// Level to quest ID. Level 6 grants 70, which Update also adds for any player above level 5
    /// who lacks it, once the quest bar exists.
    /// </summary>
    private void populateLevelUpQuests ()
    {
        // Dictionary.Add throws on a repeated level, so each level maps to one quest. Start calls
        // this once per component.
        levelQuests.Add( 6, 70 );
        levelQuests.Add( 20, 32 );
        levelQuests.Add( 30, 37 );
        levelQuests.Add( 45, 42 );
        levelQuests.Add( 60, 47 );
    }

	/// <summary>
	/// Builds RandomQuests in the fixed order GenerateQuest indexes: 0 style battle, 1 flirt, 2 buy
	/// items, 3 search racks, 4 complete events, 5 closet size, 6 find items, 7 buy in each region,
	/// 8 gifts, 9 followers, 10 share, 11 visit blogs, 12 enter runway, 13 judge runway. Inserting
	/// or reordering entries shifts every later index.
	/// </summary>
	private void PopulateRandomQuests()
	{
       	RandomQuests = new List<RandomQuestCollection>();

        // Style Battle
        RandomQuestCollection tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 30;
        tempCollection.RewardCoins = 15;
        tempCollection.QuestGiverSkinToneID = 2;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 3;
        tempCollection.QuestGiverEyeColor = new Color( 0.22f, 0.22f, 0.22f );
        // A comma list of item IDs; int.Parse in GetClothesList accepts the leading space in "
        // 102004".
        tempCollection.QuestGiverClothes = "101013, 102004, 10029, 6209, 17051, 13042";

        // AddLevel(level, X, Y, Z). Style battles read Y as the battle level, and GenerateQuest
        // doesn't read X from this table.
        tempCollection.AddLevel( 1, -1, 6, 0);
        tempCollection.AddLevel( 2, -1, 6, 0);
        tempCollection.AddLevel( 3, -1, 7, 0);
        tempCollection.AddLevel( 4, -1, 9, 0);
        tempCollection.AddLevel( 5, -1, 12, 0);
        tempCollection.AddLevel( 6, -1, 16, 0);
        tempCollection.AddLevel( 7, -1, 21, 0);
        tempCollection.AddLevel( 8, -1, 27, 0);
        tempCollection.AddLevel( 9, -1, 37, 0);
        tempCollection.AddLevel( 10, -1, 45, 0);
        tempCollection.AddLevel( 11, -1, 50, 0);
        tempCollection.AddLevel( 12, -1, 55, 0);
        tempCollection.AddLevel( 13, -1, 63, 0);
        tempCollection.AddLevel( 14, -1, 70, 0);
        tempCollection.AddLevel( 15, -1, 75, 0);
        tempCollection.AddLevel( 16, -1, 83, 0);
        tempCollection.AddLevel( 17, -1, 87, 0);
        tempCollection.AddLevel( 18, -1, 93, 0);
        tempCollection.AddLevel( 19, -1, 95, 0);
        tempCollection.AddLevel( 20, -1, 99, 0);
        tempCollection.AddLevel( 21, -1, 103, 0);
        tempCollection.AddLevel( 22, -1, 110, 0);
        tempCollection.AddLevel( 23, -1, 120, 0);
        tempCollection.AddLevel( 24, -1, 127, 0);
        tempCollection.AddLevel( 25, -1, 135, 0);
        tempCollection.AddLevel( 26, -1, 145, 0);
        tempCollection.AddLevel( 27, -1, 155, 0);
        tempCollection.AddLevel( 28, -1, 163, 0);
        tempCollection.AddLevel( 29, -1, 170, 0);
        tempCollection.AddLevel( 30, -1, 175, 0);
        tempCollection.AddLevel( 31, -1, 193, 0);
        tempCollection.AddLevel( 32, -1, 204, 0);
        tempCollection.AddLevel( 33, -1, 207, 0);
        tempCollection.AddLevel( 34, -1, 212, 0);
        tempCollection.AddLevel( 35, -1, 217, 0);
        tempCollection.AddLevel( 36, -1, 242, 0);
        tempCollection.AddLevel( 37, -1, 255, 0);
        tempCollection.AddLevel( 38, -1, 260, 0);
        tempCollection.AddLevel( 39, -1, 275, 0);
        tempCollection.AddLevel( 40, -1, 282, 0);
        tempCollection.AddLevel( 41, -1, 303, 0);
        tempCollection.AddLevel( 42, -1, 315, 0);
        tempCollection.AddLevel( 43, -1, 318, 0);
        tempCollection.AddLevel( 44, -1, 321, 0);
        tempCollection.AddLevel( 45, -1, 330, 0);
        tempCollection.AddLevel( 46, -1, 340, 0);
        tempCollection.AddLevel( 47, -1, 355, 0);
        tempCollection.AddLevel( 48, -1, 360, 0);
        tempCollection.AddLevel( 49, -1, 365, 0);
        tempCollection.AddLevel( 50, -1, 375, 0);
        tempCollection.AddLevel( 51, -1, 410, 0);
        tempCollection.AddLevel( 52, -1, 425, 0);
        tempCollection.AddLevel( 53, -1, 435, 0);
        tempCollection.AddLevel( 54, -1, 440, 0);
        tempCollection.AddLevel( 55, -1, 490, 0);
        tempCollection.AddLevel( 56, -1, 494, 0);
        tempCollection.AddLevel( 57, -1, 495, 0);
        tempCollection.AddLevel( 58, -1, 496, 0);
        tempCollection.AddLevel( 59, -1, 500, 0);
        tempCollection.AddLevel( 60, -1, 507, 0);

        RandomQuests.Add( tempCollection );
        
        // Flirt Battle
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 30;
        tempCollection.RewardCoins = 15;
        tempCollection.QuestGiverSkinToneID = 2;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 3;
        tempCollection.QuestGiverEyeColor = new Color( 0.22f, 0.22f, 0.22f );
        tempCollection.QuestGiverClothes = "101013, 102004, 10029, 6209, 17051, 13042";

        // For flirts the target is read from X, so the numbers sit in the X column here and Y is
        // 0.
        tempCollection.AddLevel( 1, 6, 0, 0);
        tempCollection.AddLevel( 2, 6, 0, 0);
        tempCollection.AddLevel( 3, 7, 0, 0);
        tempCollection.AddLevel( 4, 9, 0, 0);
        tempCollection.AddLevel( 5, 12, 0, 0);
        tempCollection.AddLevel( 6, 16, 0, 0);
        tempCollection.AddLevel( 7, 21, 0, 0);
        tempCollection.AddLevel( 8, 27, 0, 0);
        tempCollection.AddLevel( 9, 37, 0, 0);
        tempCollection.AddLevel( 10, 45, 0, 0);
        tempCollection.AddLevel( 11, 50, 0, 0);
        tempCollection.AddLevel( 12, 55, 0, 0);
        tempCollection.AddLevel( 13, 63, 0, 0);
        tempCollection.AddLevel( 14, 70, 0, 0);
        tempCollection.AddLevel( 15, 75, 0, 0);
        tempCollection.AddLevel( 16, 83, 0, 0);
        tempCollection.AddLevel( 17, 87, 0, 0);
        tempCollection.AddLevel( 18, 93, 0, 0);
        tempCollection.AddLevel( 19, 95, 0, 0);
        tempCollection.AddLevel( 20, 99, 0, 0);
        tempCollection.AddLevel( 21, 103, 0, 0);
        tempCollection.AddLevel( 22, 110, 0, 0);
        tempCollection.AddLevel( 23, 120, 0, 0);
        tempCollection.AddLevel( 24, 127, 0, 0);
        tempCollection.AddLevel( 25, 135, 0, 0);
        tempCollection.AddLevel( 26, 145, 0, 0);
        tempCollection.AddLevel( 27, 155, 0, 0);
        tempCollection.AddLevel( 28, 163, 0, 0);
        tempCollection.AddLevel( 29, 170, 0, 0);
        tempCollection.AddLevel( 30, 175, 0, 0);
        tempCollection.AddLevel( 31, 193, 0, 0);
        tempCollection.AddLevel( 32, 204, 0, 0);
        tempCollection.AddLevel( 33, 207, 0, 0);
        tempCollection.AddLevel( 34, 212, 0, 0);
        tempCollection.AddLevel( 35, 217, 0, 0);
        tempCollection.AddLevel( 36, 242, 0, 0);
        tempCollection.AddLevel( 37, 255, 0, 0);
        tempCollection.AddLevel( 38, 260, 0, 0);
        tempCollection.AddLevel( 39, 275, 0, 0);
        tempCollection.AddLevel( 40, 282, 0, 0);
        tempCollection.AddLevel( 41, 303, 0, 0);
        tempCollection.AddLevel( 42, 315, 0, 0);
        tempCollection.AddLevel( 43, 318, 0, 0);
        tempCollection.AddLevel( 44, 321, 0, 0);
        tempCollection.AddLevel( 45, 330, 0, 0);
        tempCollection.AddLevel( 46, 340, 0, 0);
        tempCollection.AddLevel( 47, 355, 0, 0);
        tempCollection.AddLevel( 48, 360, 0, 0);
        tempCollection.AddLevel( 49, 365, 0, 0);
        tempCollection.AddLevel( 50, 375, 0, 0);
        tempCollection.AddLevel( 51, 410, 0, 0);
        tempCollection.AddLevel( 52, 425, 0, 0);
        tempCollection.AddLevel( 53, 435, 0, 0);
        tempCollection.AddLevel( 54, 440, 0, 0);
        tempCollection.AddLevel( 55, 490, 0, 0);
        tempCollection.AddLevel( 56, 494, 0, 0);
        tempCollection.AddLevel( 57, 495, 0, 0);
        tempCollection.AddLevel( 58, 496, 0, 0);
        tempCollection.AddLevel( 59, 500, 0, 0);
        tempCollection.AddLevel( 60, 507, 0, 0);
        
        RandomQuests.Add( tempCollection );
        
        // Buy X Items
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 20;
        tempCollection.RewardCoins = 10;
        tempCollection.QuestGiverSkinToneID = 4;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 6;
        tempCollection.QuestGiverEyeColor = new Color( 1f, 0.6f, 0.3f );
        tempCollection.QuestGiverClothes = "101007, 102018, 10027, 6205, 17003, 13024";

        // Buy-items quests read Y as the amount for the category that was drawn.
        tempCollection.AddLevel( 1, -1, 10, -1);
        tempCollection.AddLevel( 2, -1, 10, -1);
        tempCollection.AddLevel( 3, -1, 10, -1);
        tempCollection.AddLevel( 4, -1, 10, -1);
        tempCollection.AddLevel( 5, -1, 10, -1);
        tempCollection.AddLevel( 6, -1, 10, -1);
        tempCollection.AddLevel( 7, -1, 10, -1);
        tempCollection.AddLevel( 8, -1, 10, -1);
        tempCollection.AddLevel( 9, -1, 10, -1);
        tempCollection.AddLevel( 10, -1, 11, -1);
        tempCollection.AddLevel( 11, -1, 11, -1);
        tempCollection.AddLevel( 12, -1, 11, -1);
        tempCollection.AddLevel( 13, -1, 11, -1);
        tempCollection.AddLevel( 14, -1, 11, -1);
        tempCollection.AddLevel( 15, -1, 11, -1);
        tempCollection.AddLevel( 16, -1, 12, -1);
        tempCollection.AddLevel( 17, -1, 12, -1);
        tempCollection.AddLevel( 18, -1, 12, -1);
        tempCollection.AddLevel( 19, -1, 12, -1);
        tempCollection.AddLevel( 20, -1, 13, -1);
        tempCollection.AddLevel( 21, -1, 13, -1);
        tempCollection.AddLevel( 22, -1, 13, -1);
        tempCollection.AddLevel( 23, -1, 13, -1);
        tempCollection.AddLevel( 24, -1, 13, -1);
        tempCollection.AddLevel( 25, -1, 20, -1);
        tempCollection.AddLevel( 26, -1, 22, -1);
        tempCollection.AddLevel( 27, -1, 25, -1);
        tempCollection.AddLevel( 28, -1, 30, -1);
        tempCollection.AddLevel( 29, -1, 35, -1);
        tempCollection.AddLevel( 30, -1, 40, -1);
        tempCollection.AddLevel( 31, -1, 42, -1);
        tempCollection.AddLevel( 32, -1, 46, -1);
        tempCollection.AddLevel( 33, -1, 48, -1);
        tempCollection.AddLevel( 34, -1, 50, -1);
        tempCollection.AddLevel( 35, -1, 55, -1);
        tempCollection.AddLevel( 36, -1, 60, -1);
        tempCollection.AddLevel( 37, -1, 64, -1);
        tempCollection.AddLevel( 38, -1, 68, -1);
        tempCollection.AddLevel( 39, -1, 70, -1);
        tempCollection.AddLevel( 40, -1, 75, -1);
        tempCollection.AddLevel( 41, -1, 78, -1);
        tempCollection.AddLevel( 42, -1, 80, -1);
        tempCollection.AddLevel( 43, -1, 85, -1);
        tempCollection.AddLevel( 44, -1, 90, -1);
        tempCollection.AddLevel( 45, -1, 100, -1);
        tempCollection.AddLevel( 46, -1, 105, -1);
        tempCollection.AddLevel( 47, -1, 110, -1);
        tempCollection.AddLevel( 48, -1, 115, -1);
        tempCollection.AddLevel( 49, -1, 120, -1);
        tempCollection.AddLevel( 50, -1, 125, -1);
        tempCollection.AddLevel( 51, -1, 130, -1);
        tempCollection.AddLevel( 52, -1, 135, -1);
        tempCollection.AddLevel( 53, -1, 140, -1);
        tempCollection.AddLevel( 54, -1, 145, -1);
        tempCollection.AddLevel( 55, -1, 150, -1);
        tempCollection.AddLevel( 56, -1, 160, -1);
        tempCollection.AddLevel( 57, -1, 170, -1);
        tempCollection.AddLevel( 58, -1, 180, -1);
        tempCollection.AddLevel( 59, -1, 190, -1);
        tempCollection.AddLevel( 60, -1, 200, -1);
        
        RandomQuests.Add( tempCollection );
        
        // Search Racks
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 40;
        tempCollection.RewardCoins = 20;
        tempCollection.QuestGiverSkinToneID = 4;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 6;
        tempCollection.QuestGiverEyeColor = new Color( 1f, 0.6f, 0.3f );
        tempCollection.QuestGiverClothes = "101007, 102018, 10027, 6205, 17003, 13024";

        // This entry has no levels; GenerateQuest reads only rewards and looks from it.
        RandomQuests.Add( tempCollection );
        
        // Complete X Events
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 60;
        tempCollection.RewardCoins = 30;
        tempCollection.QuestGiverSkinToneID = 2;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 3;
        tempCollection.QuestGiverEyeColor = new Color( 0.22f, 0.22f, 0.22f );
        tempCollection.QuestGiverClothes = "101013, 102004, 10029, 6209, 17051, 13042";

        // Same curve as the style-battle table, read from Y for the event category that was drawn.
        tempCollection.AddLevel( 1, -1, 6, -1);
        tempCollection.AddLevel( 2, -1, 6, -1);
        tempCollection.AddLevel( 3, -1, 7, -1);
        tempCollection.AddLevel( 4, -1, 9, -1);
        tempCollection.AddLevel( 5, -1, 12, -1);
        tempCollection.AddLevel( 6, -1, 16, -1);
        tempCollection.AddLevel( 7, -1, 21, -1);
        tempCollection.AddLevel( 8, -1, 27, -1);
        tempCollection.AddLevel( 9, -1, 37, -1);
        tempCollection.AddLevel( 10, -1, 45, -1);
        tempCollection.AddLevel( 11, -1, 50, -1);
        tempCollection.AddLevel( 12, -1, 55, -1);
        tempCollection.AddLevel( 13, -1, 63, -1);
        tempCollection.AddLevel( 14, -1, 70, -1);
        tempCollection.AddLevel( 15, -1, 75, -1);
        tempCollection.AddLevel( 16, -1, 83, -1);
        tempCollection.AddLevel( 17, -1, 87, -1);
        tempCollection.AddLevel( 18, -1, 93, -1);
        tempCollection.AddLevel( 19, -1, 95, -1);
        tempCollection.AddLevel( 20, -1, 99, -1);
        tempCollection.AddLevel( 21, -1, 103, -1);
        tempCollection.AddLevel( 22, -1, 110, -1);
        tempCollection.AddLevel( 23, -1, 120, -1);
        tempCollection.AddLevel( 24, -1, 127, -1);
        tempCollection.AddLevel( 25, -1, 135, -1);
        tempCollection.AddLevel( 26, -1, 145, -1);
        tempCollection.AddLevel( 27, -1, 155, -1);
        tempCollection.AddLevel( 28, -1, 163, -1);
        tempCollection.AddLevel( 29, -1, 170, -1);
        tempCollection.AddLevel( 30, -1, 175, -1);
        tempCollection.AddLevel( 31, -1, 193, -1);
        tempCollection.AddLevel( 32, -1, 204, -1);
        tempCollection.AddLevel( 33, -1, 207, -1);
        tempCollection.AddLevel( 34, -1, 212, -1);
        tempCollection.AddLevel( 35, -1, 217, -1);
        tempCollection.AddLevel( 36, -1, 242, -1);
        tempCollection.AddLevel( 37, -1, 255, -1);
        tempCollection.AddLevel( 38, -1, 260, -1);
        tempCollection.AddLevel( 39, -1, 275, -1);
        tempCollection.AddLevel( 40, -1, 282, -1);
        tempCollection.AddLevel( 41, -1, 303, -1);
        tempCollection.AddLevel( 42, -1, 315, -1);
        tempCollection.AddLevel( 43, -1, 318, -1);
        tempCollection.AddLevel( 44, -1, 321, -1);
        tempCollection.AddLevel( 45, -1, 330, -1);
        tempCollection.AddLevel( 46, -1, 340, -1);
        tempCollection.AddLevel( 47, -1, 355, -1);
        tempCollection.AddLevel( 48, -1, 360, -1);
        tempCollection.AddLevel( 49, -1, 365, -1);
        tempCollection.AddLevel( 50, -1, 375, -1);
        tempCollection.AddLevel( 51, -1, 410, -1);
        tempCollection.AddLevel( 52, -1, 425, -1);
        tempCollection.AddLevel( 53, -1, 435, -1);
        tempCollection.AddLevel( 54, -1, 440, -1);
        tempCollection.AddLevel( 55, -1, 490, -1);
        tempCollection.AddLevel( 56, -1, 494, -1);
        tempCollection.AddLevel( 57, -1, 495, -1);
        tempCollection.AddLevel( 58, -1, 496, -1);
        tempCollection.AddLevel( 59, -1, 500, -1);
        tempCollection.AddLevel( 60, -1, 507, -1);
        
        RandomQuests.Add( tempCollection );
        
        // Increase Closet Size
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 20;
        tempCollection.RewardCoins = 10;
        tempCollection.QuestGiverSkinToneID = 4;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 6;
        tempCollection.QuestGiverEyeColor = new Color( 1f, 0.6f, 0.3f );
        tempCollection.QuestGiverClothes = "101007, 102018, 10027, 6205, 17003, 13024";

        // Closet growth draws a percentage between X and Y inclusive. The range narrows from 5–10
        // at low levels to 1–2 above level 50.
        tempCollection.AddLevel( 1, 5, 10, -1);
        tempCollection.AddLevel( 2, 5, 10, -1);
        tempCollection.AddLevel( 3, 5, 10, -1);
        tempCollection.AddLevel( 4, 5, 10, -1);
        tempCollection.AddLevel( 5, 5, 10, -1);
        tempCollection.AddLevel( 6, 5, 10, -1);
        tempCollection.AddLevel( 7, 5, 10, -1);
        tempCollection.AddLevel( 8, 5, 10, -1);
        tempCollection.AddLevel( 9, 5, 10, -1);
        tempCollection.AddLevel( 10, 5, 10, -1);
        tempCollection.AddLevel( 11, 4, 8, -1);
        tempCollection.AddLevel( 12, 4, 8, -1);
        tempCollection.AddLevel( 13, 4, 8, -1);
        tempCollection.AddLevel( 14, 4, 8, -1);
        tempCollection.AddLevel( 15, 4, 8, -1);
        tempCollection.AddLevel( 16, 3, 5, -1);
        tempCollection.AddLevel( 17, 3, 5, -1);
        tempCollection.AddLevel( 18, 3, 5, -1);
        tempCollection.AddLevel( 19, 3, 5, -1);
        tempCollection.AddLevel( 20, 3, 5, -1);
        tempCollection.AddLevel( 21, 3, 5, -1);
        tempCollection.AddLevel( 22, 3, 5, -1);
        tempCollection.AddLevel( 23, 3, 5, -1);
        tempCollection.AddLevel( 24, 3, 5, -1);
        tempCollection.AddLevel( 25, 3, 5, -1);
        tempCollection.AddLevel( 26, 3, 5, -1);
        tempCollection.AddLevel( 27, 3, 5, -1);
        tempCollection.AddLevel( 28, 3, 5, -1);
        tempCollection.AddLevel( 29, 3, 5, -1);
        tempCollection.AddLevel( 30, 3, 4, -1);
        tempCollection.AddLevel( 31, 3, 4, -1);
        tempCollection.AddLevel( 32, 3, 4, -1);
        tempCollection.AddLevel( 33, 3, 4, -1);
        tempCollection.AddLevel( 34, 3, 4, -1);
        tempCollection.AddLevel( 35, 3, 4, -1);
        tempCollection.AddLevel( 36, 3, 4, -1);
        tempCollection.AddLevel( 37, 3, 4, -1);
        tempCollection.AddLevel( 38, 3, 4, -1);
        tempCollection.AddLevel( 39, 3, 4, -1);
        tempCollection.AddLevel( 40, 3, 4, -1);
        tempCollection.AddLevel( 41, 2, 3, -1);
        tempCollection.AddLevel( 42, 2, 3, -1);
        tempCollection.AddLevel( 43, 2, 3, -1);
        tempCollection.AddLevel( 44, 2, 3, -1);
        tempCollection.AddLevel( 45, 2, 3, -1);
        tempCollection.AddLevel( 46, 2, 3, -1);
        tempCollection.AddLevel( 47, 2, 3, -1);
        tempCollection.AddLevel( 48, 2, 3, -1);
        tempCollection.AddLevel( 49, 2, 3, -1);
        tempCollection.AddLevel( 50, 2, 3, -1);
        tempCollection.AddLevel( 51, 1, 2, -1);
        tempCollection.AddLevel( 52, 1, 2, -1);
        tempCollection.AddLevel( 53, 1, 2, -1);
        tempCollection.AddLevel( 54, 1, 2, -1);
        tempCollection.AddLevel( 55, 1, 2, -1);
        tempCollection.AddLevel( 56, 1, 2, -1);
        tempCollection.AddLevel( 57, 1, 2, -1);
        tempCollection.AddLevel( 58, 1, 2, -1);
        tempCollection.AddLevel( 59, 1, 2, -1);
        tempCollection.AddLevel( 60, 1, 2, -1);
        
        RandomQuests.Add( tempCollection );
        
        // Find X Items
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 10;
        tempCollection.RewardCoins = 5;
        tempCollection.QuestGiverSkinToneID = 4;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 6;
        tempCollection.QuestGiverEyeColor = new Color( 1f, 0.6f, 0.3f );
        tempCollection.QuestGiverClothes = "101007, 102018, 10027, 6205, 17003, 13024";

        // Find-items quests read Y for the category that was drawn.
        tempCollection.AddLevel( 1, -1, 10, -1);
        tempCollection.AddLevel( 2, -1, 10, -1);
        tempCollection.AddLevel( 3, -1, 10, -1);
        tempCollection.AddLevel( 4, -1, 10, -1);
        tempCollection.AddLevel( 5, -1, 10, -1);
        tempCollection.AddLevel( 6, -1, 10, -1);
        tempCollection.AddLevel( 7, -1, 10, -1);
        tempCollection.AddLevel( 8, -1, 10, -1);
        tempCollection.AddLevel( 9, -1, 10, -1);
        tempCollection.AddLevel( 10, -1, 11, -1);
        tempCollection.AddLevel( 11, -1, 11, -1);
        tempCollection.AddLevel( 12, -1, 11, -1);
        tempCollection.AddLevel( 13, -1, 11, -1);
        tempCollection.AddLevel( 14, -1, 11, -1);
        tempCollection.AddLevel( 15, -1, 11, -1);
        tempCollection.AddLevel( 16, -1, 12, -1);
        tempCollection.AddLevel( 17, -1, 12, -1);
        tempCollection.AddLevel( 18, -1, 12, -1);
        tempCollection.AddLevel( 19, -1, 12, -1);
        tempCollection.AddLevel( 20, -1, 13, -1);
        tempCollection.AddLevel( 21, -1, 13, -1);
        tempCollection.AddLevel( 22, -1, 13, -1);
        tempCollection.AddLevel( 23, -1, 13, -1);
        tempCollection.AddLevel( 24, -1, 13, -1);
        tempCollection.AddLevel( 25, -1, 20, -1);
        tempCollection.AddLevel( 26, -1, 22, -1);
        tempCollection.AddLevel( 27, -1, 25, -1);
        tempCollection.AddLevel( 28, -1, 30, -1);
        tempCollection.AddLevel( 29, -1, 35, -1);
        tempCollection.AddLevel( 30, -1, 40, -1);
        tempCollection.AddLevel( 31, -1, 42, -1);
        tempCollection.AddLevel( 32, -1, 46, -1);
        tempCollection.AddLevel( 33, -1, 48, -1);
        tempCollection.AddLevel( 34, -1, 50, -1);
        tempCollection.AddLevel( 35, -1, 55, -1);
        tempCollection.AddLevel( 36, -1, 60, -1);
        tempCollection.AddLevel( 37, -1, 64, -1);
        tempCollection.AddLevel( 38, -1, 68, -1);
        tempCollection.AddLevel( 39, -1, 70, -1);
        tempCollection.AddLevel( 40, -1, 75, -1);
        tempCollection.AddLevel( 41, -1, 78, -1);
        tempCollection.AddLevel( 42, -1, 80, -1);
        tempCollection.AddLevel( 43, -1, 85, -1);
        tempCollection.AddLevel( 44, -1, 90, -1);
        tempCollection.AddLevel( 45, -1, 100, -1);
        tempCollection.AddLevel( 46, -1, 105, -1);
        tempCollection.AddLevel( 47, -1, 110, -1);
        tempCollection.AddLevel( 48, -1, 115, -1);
        tempCollection.AddLevel( 49, -1, 120, -1);
        tempCollection.AddLevel( 50, -1, 125, -1);
        tempCollection.AddLevel( 51, -1, 130, -1);
        tempCollection.AddLevel( 52, -1, 135, -1);
        tempCollection.AddLevel( 53, -1, 140, -1);
        tempCollection.AddLevel( 54, -1, 145, -1);
        tempCollection.AddLevel( 55, -1, 150, -1);
        tempCollection.AddLevel( 56, -1, 160, -1);
        tempCollection.AddLevel( 57, -1, 170, -1);
        tempCollection.AddLevel( 58, -1, 180, -1);
        tempCollection.AddLevel( 59, -1, 190, -1);
        tempCollection.AddLevel( 60, -1, 200, -1);
        
        RandomQuests.Add( tempCollection );
        
        // Buy from each region
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 30;
        tempCollection.RewardCoins = 15;
        tempCollection.QuestGiverSkinToneID = 4;
        tempCollection.QuestGiverHairColorID = 7;
        tempCollection.QuestGiverLipColorID = 6;
        tempCollection.QuestGiverEyeColor = new Color( 1f, 0.6f, 0.3f );
        tempCollection.QuestGiverClothes = "101007, 102018, 10027, 6205, 17003, 13024";

        // This entry has no levels; the district quest's quantity is fixed at 3 in GenerateQuest.
        RandomQuests.Add( tempCollection );
        
        // Send X Gifts
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 25;
        tempCollection.RewardCoins = 100;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";

        RandomQuests.Add( tempCollection );
        
        // Increase Followers
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 35;
        tempCollection.RewardCoins = 75;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";

        RandomQuests.Add( tempCollection );
        
        // Share on Facebook
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 25;
        tempCollection.RewardCoins = 50;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";

        RandomQuests.Add( tempCollection );
        
        // Visit X Blog Entries
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 50;
        tempCollection.RewardCoins = 25;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";

        RandomQuests.Add( tempCollection );
        
        // Enter Runway
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 25;
        tempCollection.RewardCoins = 25;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";

        // Shared by both runway-entry types through index 12.
        RandomQuests.Add( tempCollection );
        
        // Judge Runway
        tempCollection = new RandomQuestCollection();
        tempCollection.RewardXP = 30;
        tempCollection.RewardCoins = 15;
        tempCollection.QuestGiverSkinToneID = 0;
        tempCollection.QuestGiverHairColorID = 3;
        tempCollection.QuestGiverLipColorID = 4;
        tempCollection.QuestGiverEyeColor = new Color( 0f, 0.4f, 0.4f );
        tempCollection.QuestGiverClothes = "101000, 102000, 10000, 2112, 14000, 17004";
		
        RandomQuests.Add( tempCollection );
	}
    #endregion
    
    /// <summary>
    /// Generates a battle-group quest at the player's level regardless of the enable and active
    /// flags. It still marks the battle group active and adds the quest.
    /// </summary>
    public Quest DebugGenerateQuest()
	{
        return GenerateQuest( PlayerStats.Instance.level, RandomQuestGroup.Battle );
    }
	
	/// <summary>
	/// Quest 75 is offered only with a live manager, once the tutorial stage is Completed, and
	/// while 75 is neither active nor completed.
	/// </summary>
	public static bool CanAddSocialNPCQuest()
	{
		// No instance or already in progress or completed? Abort conversation!
		if( Instance == null || Instance.isQuestActiveOrCompleted( 75 ) || PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Completed )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Expects Instance to exist, which CanAddSocialNPCQuest checks. AddQuest can still return
	/// null, and then nothing is queued.
	/// </summary>
	public static void AddSocialNPCQuest()
    {
        Quest newQuest = Instance.AddQuest( 75, false );
        if( QuestBarUI.Instance && newQuest != null )
        {
            QuestBarUI.Instance.QueueQuest( newQuest );
        }
    }
	
	/// <summary>
	/// Quest 76 follows the same rules as 75: a live manager, a completed tutorial, and not already
	/// active or completed.
	/// </summary>
	public static bool CanAddLeaderboardQuest()
	{
		// No instance or already in progress or completed? Abort conversation!
		if( Instance == null || Instance.isQuestActiveOrCompleted( 76 ) || PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Completed )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Like AddSocialNPCQuest, this relies on Instance and queues the quest only if AddQuest
	/// returned one.
	/// </summary>
	public static void AddLeaderboardQuest()
    {
        Quest newQuest = Instance.AddQuest( 76, false );
        if( QuestBarUI.Instance && newQuest != null )
        {
            QuestBarUI.Instance.QueueQuest( newQuest );
        }
    }

    /// <summary>
    /// One row of a difficulty table. Which of X, Y and Z matters depends on the quest type reading
    /// the table.
    /// </summary>
    public class RandomQuestLevel
    {
        public int X;
        public int Y;
        public int Z;

        public RandomQuestLevel( int x, int y, int z )
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// Per-type settings for random quests: rewards, quest-giver looks and a difficulty table keyed
    /// by player level.
    /// </summary>
    public class RandomQuestCollection
    {
        public int RewardXP;
        public int RewardCoins;
        
        public string QuestGiverClothes;
        public int QuestGiverSkinToneID;
        public int QuestGiverHairColorID;
        public int QuestGiverLipColorID;
        /// <summary>
        /// Default eye color for a collection that doesn't set one; PopulateRandomQuests sets it on
        /// every entry.
        /// </summary>
        public Color QuestGiverEyeColor = new Color( 0f, 166f/255f, 147f/255f, 1f );
        
        public Dictionary<int, RandomQuestLevel> RandomQuestLevels;

        public RandomQuestCollection()
        {
            RandomQuestLevels = new Dictionary<int, RandomQuestLevel>();
        }

        public void AddLevel( int level, int x, int y, int z )
        {
            // Dictionary.Add throws on a repeated level, so each level can be added once.
            RandomQuestLevels.Add( level, new RandomQuestLevel( x, y, z ) );
        }
        
        /// <summary>
        /// Parses the comma list into item IDs. A null or empty string gives an empty list, and a
        /// non-numeric entry makes int.Parse throw.
        /// </summary>
        public List<int> GetClothesList()
        {
            List<int> retColl = new List<int>();
            if( !string.IsNullOrEmpty( QuestGiverClothes ) )
            {
                string[] rawClothes = QuestGiverClothes.Split( new char[]{','}, StringSplitOptions.RemoveEmptyEntries );
                foreach( string clothes in rawClothes )
                {
                    retColl.Add( int.Parse( clothes ) );
                }
            }
            return retColl;
        }
    }

    /// <summary>
    /// Random quests come in three groups, each with its own enable, active and last-type fields.
    /// </summary>
    public enum RandomQuestGroup
    {
        Battle,
        Monetization,
        Viralization
    }

    public enum RandomQuestType
    {
        /// <summary>
        /// None is the starting last-type value and excludes nothing from the first draw.
        /// </summary>
        None,
        StyleBattle,
        Flirt,
        BuyXItems,
        SearchAllRacks,
        CompleteXEvents,
        IncreaseClosetSize,
        FindXItems,
        IncreaseFollowers,
        PostXBlogEntries,
        SendGiftsToXFollowers,
        BuyXItemsFromEachDistrict,
        ShareMessageOnFacebook,
        VisitXFollowersBlog,
        EnterRunwayCompetition,
        EnterRunwayCompetitionWithClothes,
        JudgeRunwayCompetition
    }
}
