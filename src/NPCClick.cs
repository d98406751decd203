/*
 * Holds an NPC's role, appearance and stats, and reacts to taps on it. Start adds a click collider
 * depending on tutorial progress. Update picks the NPC's style type from the active social event
 * once, and it positions the shared popup every frame. EmulatedOnMouseTap, the message name the
 * click emulator sends, stops the player, pauses this NPC's movement and opens the popup, subject
 * to tutorial gating. GetBFData copies appearance and equipped clothing into a BoyFriendData.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/NPC/NPC Click")]
public class NPCClick : MonoBehaviour
{
	public enum NPCType
	{
		None,
		QuestGiver,
		StyleBattler,
		Boyfriend,
		StoreOwner,
		QuestPartner,
		Boy,
        Follower
	}

    public enum NPCInteractionType
    {
        RegularNPC = 4,
        StrongNPC = 5,
        Celebrity = 6
    };

    /// <summary>
    /// Built by CreateBFData; clothList refers to the same list object that the NPC keeps in
    /// mEquipped.
    /// </summary>
    public class BoyFriendData
    {
        public string name;
        public int manliness;
        public BFManager.Job job;
        public int skinToneID, hairColorID, lipColorID;
        public Color eyeColor;
        public List<int> clothList;
        public GameObject npcReference;
    }

    [System.Serializable]
    public class NPCData
    {
        public int style;
        public int level;
        public int closetScore;
        public int followers;
        public int confidence;
        public bool superBattler;
        public string uniqueName;
        public SocialPlugin.SNS sns;
        public string uId;
        public Clothing.StyleType styleType = Clothing.StyleType.Nightlife;
    }

    public int questID = 0;
    public NPCType npcType;
    public BFManager.Job npcJob;
    
    public int skinToneID = 0;
    public int hairColorID = 0;
    public int lipColorID = 0;
    public int happiness = 10;
    public int manlinessScore = 10;
    public NPCData stats = new NPCData();
    public Color eyeColor = WearClothes.defaultEyeColor;
    public bool celebrity;

    /// <summary>
    /// Filled from the child Clothing component by CreateBFData and returned as is by GetClothing,
    /// so it is empty until GetBFData has run.
    /// </summary>
    private List<int> mEquipped = new List<int>();

    /// <summary>
    /// Set once EventsManager exists, even when no event is active, so the style is chosen at most
    /// once.
    /// </summary>
    bool mInitializedStyleIcon = false;
    GameObject questIndicator;

    private BoyFriendData mBFData;

    public string GetLocalizedName()
    {
        // The GameObject's name serves as the localization key.
        return LocalizationText.TryGetText(this.name);
    }

    public string GetNameKey()
    {
        return this.name;
    }

    void Start()
    {
        if (this.gameObject.GetComponent<BoxCollider>() == null)
        {
            CreateBoxCollider();                                                                                          // Call the function to create the box collider if it doesn't exists
        }

    }

    void Update()
    {
        if (!mInitializedStyleIcon)
        {
            EventsManager events_mgr = EventsManager.Instance;
            if (events_mgr)
            {
                mInitializedStyleIcon = true;

                EventsManager.SocialEvent pEvent = events_mgr.mActiveEvent;
                if (pEvent != null)
                {
                    // The flags are checked in the order casual, formal, night, so when several
                    // are set the later one wins. With none set, the serialized default stays.
                    if (pEvent.casual)
                    {
                        stats.styleType = Clothing.StyleType.Casual;
                    }
                    
                    if (pEvent.formal)
                    {
                        stats.styleType = Clothing.StyleType.Formal;
                    }

                    if (pEvent.night)
                    {
                        stats.styleType = Clothing.StyleType.Nightlife;
                    }
                }
            }
        }

        NPCPopUp popup = NPCPopUp.Instance;
        if (popup != null)
        {
            // Runs every frame, with this NPC as the argument.
            popup.UpdatePopUpLocation(this.gameObject);
        }
    }

    public bool IsMale()
    {
		return ((npcType == NPCType.Boy) || (npcType == NPCType.Boyfriend));
    }

    private void CreateBFData()
    {
        mBFData = new BoyFriendData();

        mBFData.name = this.name;
        mBFData.manliness = manlinessScore;
        mBFData.job = npcJob;
        mBFData.skinToneID = skinToneID;
        mBFData.hairColorID = hairColorID;
        mBFData.lipColorID = lipColorID;
        mBFData.eyeColor = eyeColor;

        Clothing clothing = this.GetComponentInChildren<Clothing>();
        if(clothing)
            clothing.GetEquippedItems(mEquipped);
        else
            Debug.LogError("clothing is NULL");
            
        mBFData.clothList = mEquipped;
        mBFData.npcReference = this.gameObject;
    }

    public BoyFriendData GetBFData()
    {
        // Builds a new snapshot on every call, reading equipped clothing again.
        CreateBFData();
        return mBFData;
    }

    void CreateBoxCollider()
    {
        // The collider is added only from the Wardrobe tutorial stage onward, never for quest
        // givers or partners, and for Boy NPCs only from ChooseItems on. The check runs only from
        // Start, so an NPC created earlier stays without this collider.
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Wardrobe && npcType != NPCType.QuestPartner && npcType != NPCType.QuestGiver)
        {
            if ((npcType == NPCType.Boy) && (PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.ChooseItems)) 
            {
                return;
            }

            BoxCollider box_collider = this.gameObject.AddComponent<BoxCollider>();
            // The box spans local y from -0.1 to 1.2 and has zero depth.
            box_collider.center = new Vector3(0.0f, 0.55f, 0.0f);
            box_collider.size = new Vector3(0.5f, 1.3f, 0.0f);
        }

    }

    public void Continue()
    {
        NPCMovement npc_move = this.gameObject.GetComponent<NPCMovement>();
        if (npc_move != null)
        {
            npc_move.Continue();
        }
    }

    void EmulatedOnMouseTap()
    {
        if (Player.Instance != null && NPC_UIController.Instance != null)
        {
            //Dont allow the pop up unless it is for trying to socialize with that npc
            bool can_pop_up = true;
            // While a popup exists, taps are ignored during any active feature tutorial except
            // SocialNPC and CarlaGossiBlogTutorial.
            if (NPCPopUp.Instance && TutorialManager.Instance && (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.None))
            {
                can_pop_up = false;
                if (TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC ||
                    TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.CarlaGossiBlogTutorial)
                {
                    can_pop_up = true;
                }
            }

            if (!can_pop_up)
            {
                return;
            }

            Player player = Player.Instance;
            if (player != null)
            {
                Movement player_move = player.GetComponent<Movement>();
                if (player_move != null)
                {
                    // Stopping the player also fires any pending finish listeners on it.
                    player_move.StopMovement();
                }
            }
            
            NPCMovement npc_move = GetComponent<NPCMovement>();
            if (npc_move != null)
            {
                npc_move.Pause();
            }

            GameObject npcObject = this.gameObject;
            //quick fix for an npc reacting before dialogue box selection
            if (npcObject.transform.localRotation.y == 1)
            {
                npcObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            }

            if (NPCPopUp.Instance)
            {              
                if (can_pop_up)
                {
                    NPCPopUp.Instance.DisplayPopUp(this.gameObject);
                }
            }

            // At the battle tutorial stage, a tap also starts the showdown coroutine, run on this
            // NPC.
            if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
            {
                if (TutorialBattleController.Instance)
                {
                    StartCoroutine(TutorialBattleController.Instance.StartShowDown());
                }
            }

            if (IsMale())
            {
                FashionistaEventTracker.Instance.RegisterEvent("Clicks", 35);
            }
        }
    }

    public string GetProfessionAsString()
    {
        BFManager manager = BFManager.Instance;
        if (manager != null)
        {
            // Returns a string only when a BFManager instance exists, though the conversion itself
            // is static; otherwise it returns an empty string.
            return BFManager.GetBFJobAsString(npcJob, false);
        }

        return System.String.Empty;
    }

    public List<int> GetClothing()
    {
        return mEquipped;
    }
}
