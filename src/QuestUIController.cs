/*
 * Drives a quest pop-up with three screens (the quest dialog, the completion screen and the blog
 * headline panel), along with the NPC avatar, tutorial sparkles and rewards tied to them. Callers
 * push a QuestPopUpData onto mStack through ShowQuest or ShowQuestComplete and then call Push.
 * Show reads only the top entry, stores its quest in the static mCurrentQuest and fills the
 * matching screen. Close returns the NPC, runs completion bookkeeping if the completion screen was
 * shown, pops one entry and calls Pop. A completed quest moves from the completion screen through
 * BlogThis, which either closes or swaps in the blog panel through PostHeadline, and then through
 * one of the PostBlog methods, which close and blog the chosen status. Several fields carry state
 * between these steps: movedNPC pairs each NPC move to the screen with one move back,
 * mQuestCompleted tells Close to finish the quest, and many branches compare PlayerStats tutorial
 * stages by their integer enum order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
     This is the UI that displays the quests: the quest dialog, the completion screen
     and the blog headline panel, as well as the buttons and arrows, etc.
 */


[AddComponentMenu("Scripts/UI/Quest/Quest UI")]
public class QuestUIController : PopUp
{
    /// <summary>
    /// Which screen a stack entry asks for. Show switches on it and handles Dialog, Complete and
    /// PostHeadline, while None falls to the default branch and leaves the screen untouched.
    /// </summary>
    public enum QuestScreen
    {
        Dialog,
        Complete,
        PostHeadline,
        None	
    }
    #region VARIABLES

    /// <summary>
    /// GUI anchors for the NPC avatar, one for each screen. OnShowQuestDialog or
    /// OnShowQuestComplete copies one of them into npcLocation, and MoveNPCtoScreen hands that
    /// transform to CharacterToGUI.SendToGUI.
    /// </summary>
    public GameObject npcLocationDialog;
    public GameObject npcLocationComplete;

    /// <summary>
    /// Objects shown in place of the dressed dummy NPC when the quest is a tutorial quest, one per
    /// screen. The matching one is copied into louise before MoveNPCtoScreen runs.
    /// </summary>
    public GameObject louiseDialog;
    public GameObject louiseComplete;

    [HideInInspector]
    public GameObject npcLocation;
    [HideInInspector]
    public GameObject louise;

    /// <summary>
    /// mArrow holds the tutorial arrow built by ShowTutorialItems, which Hide destroys.
    /// mCurrentSparkleParent is the object the sparkle was attached to, either the target button or
    /// its child that carries a BoxCollider, and it is the object later passed to
    /// RemoveSparkleFromObject.
    /// </summary>
    GameObject mArrow = null;
    GameObject mCurrentSparkleParent = null;

    // Top-level Objects
    public GameObject dialogRoot;
    // Objects of interest for the Dialog state
    public SpriteText titleTextDialog;
    public SpriteText questTextDialog;
    public SpriteText objectiveWithThreeStyleDialog; //the quest that shows the scores for all three styles
    public SpriteText objectiveWithStyleDialog; //i.e Earn 1 nightlife style' etc
    public SpriteText objectiveDialog; // all the rest that don't show any score
    /// <summary>
    /// Its UIPositionOffset children, inactive ones included, are switched by whether the quest
    /// pays diamonds, so the reward row lays itself out with or without the diamond entry.
    /// </summary>
    public GameObject rewardItemsParent;
    public GameObject congratulationRewardItems;
    public SpriteText coinRewardDialog;
    public SpriteText xpRewardDialog;
    public GameObject diamondRewardParent;
    public SpriteText diamondRewardDialog;
    /// <summary>
    /// Shows the diamond price of completing the quest at once: 1 for a random quest and 2 for any
    /// other. It is only written once the tutorial stage reaches Completed, and OnCompleteQuest
    /// spends the same amounts.
    /// </summary>
    public SpriteText diamondsDialog;
    /// <summary>
    /// completeNowRoot is shown only for random quests, and btnDialogOK is moved to one of the two
    /// anchors below to make room for it or not.
    /// </summary>
    public GameObject completeNowRoot;
    public GameObject btnDialogOK;
    public GameObject btnGoNow;
    public GameObject objectiveBoxRoot;
    public Transform posBtnOkWithComplete;
    public Transform posBtnOkWithoutComplete;
    /// <summary>
    /// The objective box sits at one of these anchors, depending on whether the Go Now button is
    /// enabled for the quest.
    /// </summary>
    public Transform posObjectiveBoxWithGo;
    public Transform posObjectiveBoxWithoutGo;

    // style icon holders
    public UIWidget casualIcon;
    /// <summary>
    /// Style icons are faded rather than deactivated by ShowIcon. They sit at their local origin
    /// for ordinary style quests and at the three anchors below for WinXStyleBattles quests with a
    /// level above zero.
    /// </summary>
    public UIWidget formalIcon;
    public UIWidget nightlifeIcon;
    public UIWidget manlinessIcon;
    public Transform positionCasual3Icons;
    public Transform positionNightlife3Icons;
    public Transform positionFormal3Icons;

    // the or for 3 style quests
    public SpriteText textOrOne;
    /// <summary>
    /// Both labels are enabled only when threeIconsShown is true, so they appear between the three
    /// icons of a style battle quest.
    /// </summary>
    public SpriteText textOrTwo;

    // Objects of interest for the Complete state
    public GameObject completedRoot;
    /// <summary>
    /// Labels of the completion screen. OnShowQuestComplete fills them and later parses the coin
    /// and XP labels back into integers for event tracking.
    /// </summary>
    public SpriteText completionTextCompleted;    
    public SpriteText xpRewardCompleted;
    public SpriteText coinRewardCompleted;
    public GameObject diamondRewardCompletedParent;
    public SpriteText diamondRewardCompleted;
    /// <summary>
    /// Static flag that is true while completedRoot is active. It is set only in
    /// OnShowQuestComplete when completedRoot exists, and cleared in Awake, OnDestroy, Hide and
    /// PostHeadline. Other code reads it through isCompletedScreenUp.
    /// </summary>
    static private bool s_isCompleteScreenUp = false;
    
    public GameObject btnCompletedOK;

    public SpriteText title1completed;
    public SpriteText title2completed;

    /// <summary>
    /// Holds the three headline choices. OnShowPostHeadline fills the labels from the quest's three
    /// blog status texts and brings the panel in, and Hide dismisses it.
    /// </summary>
    public UIPanel blogPanel;
    public SpriteText positiveBlog;
    public SpriteText neutralBlog;
    public SpriteText negativeBlog;
	
	/// <summary>
	/// Name of the sound that PlaySound hands to GlobalAudioListener when the completion screen
	/// opens.
	/// </summary>
	public string completedQuestFanfareString;
	
    /// <summary>
    /// True between MoveNPCtoScreen and MoveNPCBackToWorld. It makes a second MoveNPCtoScreen
    /// return at once and tells Hide, Close and PostHeadline whether the NPC still has to be
    /// returned.
    /// </summary>
    bool movedNPC = false;
    bool exitFromCongratulations = false;

    /// <summary>
    /// Static, so every instance and every static caller sees the quest of the most recent Show.
    /// The handlers read it after Close, which never clears it.
    /// </summary>
    public static Quest mCurrentQuest = null;
    /// <summary>
    /// Set only by OnShowQuestComplete. Close does the completion work (ending an event quest, the
    /// deferred Shopping reward, removing the quest from the bar) only while it is true, then
    /// resets it so a later Close does not repeat it.
    /// </summary>
    bool mQuestCompleted = false;
    /// <summary>
    /// Carries the target scene from LoadScene to LoadSceneCallBack, because the leave-party
    /// callback takes no arguments.
    /// </summary>
    string mSceneName = string.Empty;
    
    /// <summary>
    /// Requests waiting to be shown. Show looks only at the top entry and Close removes exactly
    /// one, so an entry pushed over another covers it until closed, after which the older entry is
    /// on top again.
    /// </summary>
    public Stack<QuestPopUpData> mStack = new Stack<QuestPopUpData>();
    /// <summary>
    /// Pairs a quest with the screen it should be shown on.
    /// </summary>
    public class QuestPopUpData
    {
        public Quest quest;
        public QuestScreen screen;
        public QuestPopUpData(Quest q, QuestScreen qs)
        {
            quest = q;
            screen = qs;
        }
    }
    
    static private QuestUIController sInstance = null;
    /// <summary>
    /// Lazily creates the controller. The first access instantiates the GUI/QuestUI resource,
    /// renames the copy to QuestUI and reparents it under the object found at
    /// QuestUI/EZScreenCenter. It then calls Hide so every root starts inactive.
    /// </summary>
    public static QuestUIController Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load("GUI/QuestUI")) as GameObject;
                // If the instantiated object is not a GameObject, sInstance stays null. The getter
                // then returns null and the next access tries again.
                if (go != null)
                {
                    sInstance = go.GetComponent<QuestUIController>();

                    go.name = "QuestUI";

                    GameObject root = GameObject.Find("QuestUI/EZScreenCenter");
                    Tools.ChangeParent(go, root, true);

                    sInstance.Hide();
                }
            }

            return sInstance;
        }
    }

    #endregion

    /// <summary>
    /// Overrides the base pop-up's stopBGM so it always returns true for this pop-up.
    /// </summary>
    public override bool stopBGM
    {
        get
        {
            return true;
        }
    }

    static public bool isCompletedScreenUp
    {
        get
        {
            return s_isCompleteScreenUp;
        }
    }

    // --------------------------------------------------------------------------
    void OnDestroy()
    {
        // The static flag outlives this object, so it is reset here. Otherwise a later instance
        // would report a completion screen that no longer exists.
        s_isCompleteScreenUp = false;
    }

    #region SETUP
    // --------------------------------------------------------------------------
    void Awake()
    {
        // Clears the static flag on creation for the same reason, and starts with no completed
        // quest pending for Close.
        s_isCompleteScreenUp = false;
        mQuestCompleted = false;
        
        //Get our ol colour out the way before :)
        mOriginalTextColour = (coinRewardDialog != null) ? coinRewardDialog.color : Color.white;

		// make sure we don't have the filter in Tutorial mode
        if(PlayerStats.Instance && (int)PlayerStats.Instance.tutorialStage >= (int)PlayerStats.TutorialStage.Shopping)
		{
            // Once the Shopping stage or a later one is reached, the UIEnableInTutorialStage
            // component is removed from the Go Now button. DestroyImmediate removes it at once
            // rather than at the end of the frame.
            UIEnableInTutorialStage uietist = btnGoNow.GetComponent<UIEnableInTutorialStage>();
            if(uietist != null)
			{
                GameObject.DestroyImmediate(uietist);
			}
		}
    }

    // --------------------------------------------------------------------------
    public void ShowQuest(Quest q)
    {
        // Queues the quest on the dialog screen. Whatever is on top of the stack when Show runs is
        // what gets displayed.
        mStack.Push(new QuestPopUpData(q, QuestScreen.Dialog));

        Push();
    }
    // --------------------------------------------------------------------------
    public void ShowQuestComplete(Quest q)
    {
        //reward the quest right away, unless we are in the Shopping tutorial stage (rewarded on close then)
        if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Shopping)
            RewardQuestCompleted(q);
        
        // The reward has already been granted just above, except in the Shopping tutorial stage,
        // where Close grants it through the mQuestCompleted path. If PlayerStats.Instance is
        // missing, neither path pays.
        mStack.Push(new QuestPopUpData(q, QuestScreen.Complete));

        Push();			

    }
	
    // --------------------------------------------------------------------------
    void PostHeadline(Quest q)
    {
        // Called from BlogThis after the completion screen. It returns the NPC, shuts the
        // completion root and clears its flag, then fills and brings in the headline panel. The
        // stack entry is not popped here; one of the PostBlog methods does that through Close.
        if(movedNPC)
            MoveNPCBackToWorld();

        // this needs to stop here
        if (completedRoot != null)
        {
            s_isCompleteScreenUp = false;
            completedRoot.SetActiveRecursively(false);
        }

        OnShowPostHeadline(q);
    }
    void RewardQuestCompleted(Quest q)
    {
        // Adds only the amounts above zero. For example, gameCash 100, realCash 0 and xp 50 gives
        // AddCoins(100) and AddExperience(50) and no diamond call. Nothing is granted when
        // PlayerStats is missing.
        PlayerStats ps = PlayerStats.Instance;
        if (ps != null)
        {
            //Add givewaways
            if ( q.gameCash > 0 )
                ps.AddCoins( q.gameCash );

            if ( q.realCash > 0 )
                ps.AddDiamonds( q.realCash );

            if ( q.xp > 0 )
                ps.AddExperience( q.xp );

            // Finishing a quest during the Battle tutorial stage moves the tutorial on to Flirting
            // and clears the battle tutorial's display first.
            if (ps.tutorialStage == PlayerStats.TutorialStage.Battle )
            {
                if(TutorialBattleController.Instance)
                    TutorialBattleController.Instance.MoveAwayTutorial();

                ps.SetTutorialStage(PlayerStats.TutorialStage.Flirting);
            }

        }
    }

    // --------------------------------------------------------------------------
    void BlogThis()
    {
        // Posts a quest timeline story whose first two values are both the localized quest title
        // and whose third value is the task group's name.
        OpengraphManager.PostTimeline(OpengraphManager.Types.Quest, new string[] { LocalizationText.GetText(mCurrentQuest.titleKey, true), LocalizationText.GetText(mCurrentQuest.titleKey, true), mCurrentQuest.task.taskGroup.ToString() });

        // tell sparkle manager to stop
        if (SparkleManager.Instance && mCurrentSparkleParent)
        {
            // The sparkle is removed both from the stored parent and from the completion OK
            // button, since either may be carrying it.
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
            SparkleManager.Instance.RemoveSparkleFromObject(btnCompletedOK);
        }

        // close the QuestUI to make sure the Shopping tutorial stuff gets done
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping || // keep Shopping tutorial arrows
            TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FriendsLeaderboard)
        {
            // In these two cases BlogThis ends here. No headline panel appears and the tutorial
            // steps further down do not run.
            Close();
            return;
        }

        PlayerQuests pq = PlayerQuests.Instance;

        if (pq)
        {
            // Random event quests close without a headline, and the quest bar then shows its
            // queued quests. Every other quest goes on to the headline panel. If PlayerQuests is
            // missing, neither happens.
            if (mCurrentQuest.isEventQuest && 
                PlayerQuests.Instance.IsQuestRandom(mCurrentQuest.ID)
                )
            {
                // 랜덤이벤트만 헤드라인 포스팅 안함
                Close();

                if(QuestBarUI.Instance)
                    QuestBarUI.Instance.PushQueuedQuests();
            }
            else
            {
                PostHeadline(mCurrentQuest);
            }
        }

        // During the battle tutorial in the Flirting stage, the tutorial controller is told about
        // the blog post and explains it.
        if (StyleBattle.Instance != null
            && StyleBattle.Instance.tutorialMode
            && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting
            )
        {
            TutorialBattleController.Instance.PostToBlog();
            TutorialBattleController.Instance.ExplainBlogPost();
        }

        // A quest completed during the PremiumStore stage moves the tutorial back to the Flirting
        // stage.
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.PremiumStore)
        {
            PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Flirting );
        }
    }

    // --------------------------------------------------------------------------
    void PostBlogPositive()
    {
        // Close runs first, which pops the completion entry; mCurrentQuest stays set because it is
        // static and not cleared. The positive label was filled from blogStatus1Text, so its key,
        // blogStatus1Key, is the one blogged here.
        Close();

        if (PlayerBlog.Instance != null && mCurrentQuest != null)
            PlayerBlog.Instance.BlogQuestResult(mCurrentQuest, new LocalizationKey(mCurrentQuest.blogStatus1Key));

        // In the Flirting stage, choosing a headline also clears the tutorial arrows and banner
        // through GoToBlog.
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
        {
            GoToBlog();
        }

    }
    // --------------------------------------------------------------------------
    void PostBlogNeutral()
    {
        // Same as the positive choice, but blogs blogStatus2Key, which matches the neutral label's
        // text.
        Close();

        if (PlayerBlog.Instance != null && mCurrentQuest != null)
            PlayerBlog.Instance.BlogQuestResult(mCurrentQuest, new LocalizationKey(mCurrentQuest.blogStatus2Key));

        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
        {
            GoToBlog();
        }
    }
    // --------------------------------------------------------------------------
    void PostBlogNegative()
    {
        // Same as the positive choice, but blogs blogStatus3Key, which matches the negative
        // label's text.
        Close();

        if (PlayerBlog.Instance != null && mCurrentQuest != null)
            PlayerBlog.Instance.BlogQuestResult(mCurrentQuest, new LocalizationKey(mCurrentQuest.blogStatus3Key));

        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
        {
            GoToBlog();
        }
    }
    // --------------------------------------------------------------------------
    void GoToBlog()
    {
        // call the secondary tutorial banner
        if (TutorialBattleController.Instance != null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
        {
            // Removes the battle tutorial's arrows and its tutorial display together.
            TutorialBattleController.Instance.MoveAwayArrows();
            TutorialBattleController.Instance.MoveAwayTutorial();
        }
    }

    // --------------------------------------------------------------------------
    // UI Setters
    public override void Show()
    {
        // Does nothing on an empty stack. Otherwise mCurrentQuest is set from the top entry even
        // when its quest is null, in which case no screen is filled.
        if(mStack.Count > 0)
        {
            QuestPopUpData data = mStack.Peek();

            Quest q = data.quest;
            mCurrentQuest = q;
            if (q != null)
            {
                switch(data.screen)
                {
                    case(QuestScreen.PostHeadline):
                        OnShowPostHeadline(q);
                        break;
                    case(QuestScreen.Dialog):
                        OnShowQuestDialog(q);
                        break;
                    case(QuestScreen.Complete):
                        OnShowQuestComplete(q);
                        break;
                    default:
                        break;
                }
                
            }
        }
    }

    // --------------------------------------------------------------------------
    void OnShowPostHeadline(Quest q)
    {
        // Post the headline text
        if (blogPanel != null)
        {
            // update the text
            if (positiveBlog != null)
                positiveBlog.Text = q.blogStatus1Text;
            if (neutralBlog != null)
                neutralBlog.Text = q.blogStatus2Text;
            if (negativeBlog != null)
                negativeBlog.Text = q.blogStatus3Text;

            // The panel is brought in only if it is assigned. Each headline label is optional and
            // left empty when missing.
            blogPanel.BringIn();
        }
    }

    // --------------------------------------------------------------------------
    void OnShowQuestDialog(Quest q)
    {
        npcLocation = npcLocationDialog;
        louise = louiseDialog;

        PlayerQuests pq = PlayerQuests.Instance;
        if (pq != null)
        {
            // A quest that is neither completed nor active is accepted as soon as its dialog
            // opens, so its progress starts counting from here.
            if (!pq.questsCompleted.Contains(mCurrentQuest.ID) &&
                !pq.IsQuestActive(mCurrentQuest.ID))
            {
                // Auto-accept the quest when talking to the Quest Giver
                AcceptQuest();
            }

            // diamond price for completing the quest now
            if ((int)PlayerStats.Instance.tutorialStage >= (int)PlayerStats.TutorialStage.Completed)
            {
                // The price label is written only after the tutorial is completed and uses the
                // same 1 or 2 rule as OnCompleteQuest.
                if (pq.IsQuestRandom(mCurrentQuest.ID))
                {
                    diamondsDialog.Text = "1";
                }
                else
                {
                    diamondsDialog.Text = "2";
                }
            }
        }

        // toggle the NOW button off and on - if its a quest that is for the future, dont allow right now.
		bool btnGoNowEnabled = false;
        Task task = q.task;
        // Go Now is enabled only for these groups and types, and each of them has a matching
        // branch in OnClickGoNow. A type added here without such a branch gives a button that just
        // closes the dialog.
        if (task.taskGroup == Task.Group.Shopping //buying an item task
					|| task.taskGroup == Task.Group.Partying //joining event tasks
				    || task.taskGroup == Task.Group.Celebrity   
					|| task.taskType == Task.TaskType.DoXJobs   
					|| task.taskType == Task.TaskType.EditBlogStatusLine 
                    || task.taskType == Task.TaskType.LoginToSocialNetwork
                    || task.taskType == Task.TaskType.IncreaseFollowersByX
                    || task.taskType == Task.TaskType.ShareMessageOnFacebook
				    || task.taskType == Task.TaskType.ChangeAppearance 
				    || task.taskType == Task.TaskType.VisitXFollowersBlog 
			        || task.taskType == Task.TaskType.GiveXGifts
				    || task.taskType == Task.TaskType.SearchMagazineRack
				    || task.taskType == Task.TaskType.EnterRunwayCompetition
				    || task.taskType == Task.TaskType.EnterRunwayCompetitionWithClothes
					|| task.taskType == Task.TaskType.JudgeRunwayCompetition
				    || task.taskType == Task.TaskType.SpinLotteryWheel 
					|| task.taskType == Task.TaskType.MergeItems 
					|| task.taskType == Task.TaskType.TakeAPicture
                    || task.taskType == Task.TaskType.SocialNPC
                    || task.taskType == Task.TaskType.FriendsLeaderboard)
            btnGoNowEnabled = true;
	
		//random event quests have no NOW button
		if (q.isEventQuest && PlayerQuests.Instance && PlayerQuests.Instance.IsQuestRandom(q.ID))
            btnGoNowEnabled = false;

		// The objective box moves to the anchor that fits whether Go Now is shown. The random
		// event rule just above can still turn the button off for a listed type.
		if (objectiveBoxRoot != null)
		{
        	if(btnGoNowEnabled)
            	objectiveBoxRoot.transform.position = posObjectiveBoxWithGo.position;
        	else
            	objectiveBoxRoot.transform.position = posObjectiveBoxWithoutGo.position;
		}
        

        // The same component removal as in Awake, repeated because the tutorial stage can have
        // reached Shopping since Awake ran.
        if (PlayerStats.Instance && (int)PlayerStats.Instance.tutorialStage >= (int)PlayerStats.TutorialStage.Shopping)
        {
            UIEnableInTutorialStage uietist = btnGoNow.GetComponent<UIEnableInTutorialStage>();
            if(uietist != null)
                GameObject.DestroyImmediate(uietist);
        }
        
        // Enables or disables the button with its children after the tutorial component is gone,
        // so that component does not change the button's state again.
        UITools.EnableRecursive(btnGoNow, btnGoNowEnabled);
			    
        // update the styles
        int numCasualStyles=0;
        // Style counts start at zero, and any icon still at zero is hidden by ShowIcon. hasStyles
        // selects the one-style objective label, and threeIconsShown selects the three-style one.
        int numFormalStyles=0;
        int numNightStyles=0;
        int manliness=0;
        bool threeIconsShown = false;
        bool hasStyles = false;

        // The task type checks are separate ifs, so a task matching more than one copies its
        // counts from the last match.
        if(q.task is FindXItems)
        {
            FindXItems t = q.task as FindXItems;

            numNightStyles = t.nightlife;
            numCasualStyles = t.casual;
            numFormalStyles = t.formal;
            hasStyles = true;
        }
		if(q.task is BuyXItems)
        {
            BuyXItems t = q.task as BuyXItems;

            numNightStyles = t.nightlife;
            numCasualStyles = t.casual;
            numFormalStyles = t.formal;
            hasStyles = true;
        }
        if(q.task is BuySpecifiedItems)
        {
            BuySpecifiedItems t = q.task as BuySpecifiedItems;

            numNightStyles = t.nightlife;
            numCasualStyles = t.casual;
            numFormalStyles = t.formal;
            hasStyles = true;
        }
        if(q.task is CompleteXEvents)
        {
            CompleteXEvents t = q.task as CompleteXEvents;

            numNightStyles = t.nightlife;
            numCasualStyles = t.casual;
            numFormalStyles = t.formal;
            hasStyles = true;
        }
        // A style battle uses its level for all three styles and does not set hasStyles. With
        // level 2, for example, each icon shows 2, the two "or" labels appear and the three-style
        // label is used. With level 0 every icon is hidden and the plain label is used.
        if(q.task is WinXStyleBattles)
        {
            WinXStyleBattles t = q.task as WinXStyleBattles;
			int styleExp = t.level;
        	numCasualStyles = styleExp;
        	numFormalStyles = styleExp;
        	numNightStyles = styleExp;

            if (t.level > 0)
                threeIconsShown = true;
        }
        
        // The manliness task is found by its task type rather than by class and uses only the
        // manliness icon.
        if(q.task.taskType == Task.TaskType.FlirtWithBoyOfXManliness)
        {
            FlirtBoyOfXManliness t = q.task as FlirtBoyOfXManliness;
            manliness = t.manliness;
            hasStyles = true;
        }

        //Setup the styles
        ShowIcon(nightlifeIcon, numNightStyles != 0, numNightStyles);
        // A zero count hides its icon. For example, FindXItems with nightlife 0, casual 3 and
        // formal 0 leaves only the casual icon visible, labelled 3.
        ShowIcon(casualIcon, numCasualStyles != 0, numCasualStyles);
        ShowIcon(formalIcon, numFormalStyles != 0, numFormalStyles);
        ShowIcon(manlinessIcon, manliness != 0, manliness);
        
        // Setup the texts
        if (titleTextDialog != null)
            titleTextDialog.Text = q.titleText;
        
        if (questTextDialog != null)
            questTextDialog.Text = q.longDescriptionText;
        
        // All three objective labels are emptied first, so text from a previous quest does not
        // remain on whichever labels are not chosen below.
        if (objectiveWithStyleDialog)
            objectiveWithStyleDialog.Text = string.Empty;
        
        if (objectiveDialog)
            objectiveDialog.Text = string.Empty;

        if (objectiveWithThreeStyleDialog)
            objectiveWithThreeStyleDialog.Text = string.Empty;

        // style 3 icons helper logic
        UITools.EnableRecursive(textOrOne.gameObject, threeIconsShown);
        // The "or" labels are switched together with the three-icon layout. These two calls expect
        // both labels to be assigned.
        UITools.EnableRecursive(textOrTwo.gameObject, threeIconsShown);

        // find out the object we need to use to display the text
        SpriteText textDisplayed = objectiveDialog;
        // The plain label is the default. A style quest switches to the one-style label and puts
        // the icons back at their local origin, and a three-icon quest overrides both with the
        // three-style label and the three anchors.
        if (hasStyles)
        {
            textDisplayed = objectiveWithStyleDialog;
            nightlifeIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
            formalIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
            casualIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (threeIconsShown)
        {
            textDisplayed = objectiveWithThreeStyleDialog;
            nightlifeIcon.transform.localPosition = positionNightlife3Icons.localPosition;
            formalIcon.transform.localPosition = positionFormal3Icons.localPosition;
            casualIcon.transform.localPosition = positionCasual3Icons.localPosition;
        }

        // set text
        if (textDisplayed != null)
        {
            // The chosen label gets the short description, optionally followed by a progress line
            // in brackets.
            int initialQuantity = 0;
            int currentQuantity = 0;
            textDisplayed.Text = q.shortDescriptionText;

            if (q.task.taskType == Task.TaskType.IncreaseClosetSize && PlayerClothes.Instance != null)
            {
                IncreaseClosetSize ics = (IncreaseClosetSize)q.task;
                // The target is the starting closet size raised by the percentage and rounded up.
                // With a starting size of 40 and 25 percent, that is 40 + 1000 / 100 = 50, so the
                // line reads "(current/50)", where current comes from CalculateClosetScore.
                initialQuantity = Mathf.CeilToInt(ics.initialClosetSize + (ics.initialClosetSize * ics.percentageOfIncrease)/100.0f);
                currentQuantity = PlayerClothes.Instance.CalculateClosetScore(); //current score

                // No progress line is added when the target is 0 or 1.
                if(initialQuantity != 1 && initialQuantity != 0)
                    textDisplayed.Text += "\n(" + currentQuantity.ToString() + "/" + initialQuantity.ToString() + ")";
            }
            else if (q.task.taskType == Task.TaskType.BuyXItems ||
                    q.task.taskType == Task.TaskType.BuySpecifiedItems ||
                    q.task.taskType == Task.TaskType.AttendParties ||
                    q.task.taskType == Task.TaskType.WinXStyleBattles ||
                    q.task.taskType == Task.TaskType.BuyXConsumables ||
                    q.task.taskType == Task.TaskType.CompleteXEvents ||
                    q.task.taskType == Task.TaskType.FindXItems ||
                    q.task.taskType == Task.TaskType.GiveXGifts ||
                    q.task.taskType == Task.TaskType.IncreaseFollowersByX ||
                    q.task.taskType == Task.TaskType.DoXJobs ||
                    q.task.taskType == Task.TaskType.VisitXFollowersBlog)
            {
                // For these counting tasks, quantity holds what is still left, so the progress
                // shown is initial minus quantity. With initial 5 and quantity 3, the line reads
                // "(2/5)". It is shown for any nonzero initial value, including 1.
                initialQuantity = q.task.initialQuantity;
                currentQuantity = q.task.quantity;
                
                if(initialQuantity != 0)    
                    textDisplayed.Text += "\n(" + (initialQuantity - currentQuantity).ToString() + "/" + initialQuantity.ToString() + ")";
            }
            else
            {
                initialQuantity = q.task.initialQuantity;
                currentQuantity = q.task.quantity;
                
                // Other tasks use the same formula but skip a target of 1, so single-step tasks
                // show no "(0/1)" line.
                if(initialQuantity != 1 && initialQuantity != 0)
                    textDisplayed.Text += "\n(" + (initialQuantity - currentQuantity).ToString() + "/" + initialQuantity.ToString() + ")";
            }
        }

        // The helper writes the XP and coin rewards into their labels, using the coin label's
        // colour that Awake cached as the base colour.
        UIBonusHelper.PrepXPRewardForDisplay(xpRewardDialog, q.xp, mOriginalTextColour);
        UIBonusHelper.PrepCoinRewardForDisplay(coinRewardDialog, q.gameCash, mOriginalTextColour);

        // The diamond row and the layout offsets follow whether the quest pays diamonds. The
        // diamond count text is still written when it is 0.
        var rewardItemsExist = q.realCash > 0;

        UITools.EnableRecursive(diamondRewardParent, rewardItemsExist);

        if (rewardItemsParent != null)
        {
            var offsets = rewardItemsParent.GetComponentsInChildren<UIPositionOffset>(true);

            foreach (UIPositionOffset i in offsets)
            {
                i.Set(rewardItemsExist);
            }
        }

        if (diamondRewardDialog != null)
        {
            diamondRewardDialog.Text = q.realCash.ToString();
        }

        // configure the two buttons at the bottom middle of the dialog
        // reposition the OK button

            if (btnDialogOK != null && pq)
            {
                // Only random quests show the complete-now option, and the OK button moves to the
                // anchor that leaves room for it.
                if (!pq.IsQuestRandom(mCurrentQuest.ID))
                {
                    UITools.EnableRecursive(completeNowRoot, false);
                    btnDialogOK.transform.position = posBtnOkWithoutComplete.position;
                }
                else
                {
                    UITools.EnableRecursive(completeNowRoot, true);
                    btnDialogOK.transform.position = posBtnOkWithComplete.position;
                }
            }
        // make sure the dialogRoot is on
        if (dialogRoot != null)
        {
            // The dialog root is switched on after all its parts are configured.
            dialogRoot.SetActiveRecursively(true);
        }

        // Brings the NPC on screen in its talk animation. Before the Shopping stage, the OK button
        // then gets a sparkle and an arrow.
        MoveNPCtoScreen(false);
        
        // Sparkle Effect and Arrow if before 'Usher' tutorial stage
        if ((int)PlayerStats.Instance.tutorialStage < (int)PlayerStats.TutorialStage.Shopping)
            ShowTutorialItems(btnDialogOK, true);

    }

    // --------------------------------------------------------------------------
    // effect as object to sparkle.gameobject, show arrow only if you want to.
    void ShowTutorialItems(GameObject objToSparkle, bool showArrow)
    {
        // Runs only between the RegularHairAnim stage (inclusive) and the Completed stage
        // (exclusive), and only when a SparkleManager and a target exist. The callers narrow this
        // further to before Shopping for the dialog and up to Shopping for the completion screen.
        if (PlayerStats.Instance && (int)PlayerStats.Instance.tutorialStage >= (int)PlayerStats.TutorialStage.RegularHairAnim &&
            (int)PlayerStats.Instance.tutorialStage < (int)PlayerStats.TutorialStage.Completed &&
           SparkleManager.Instance && objToSparkle)
        {
            mCurrentSparkleParent = objToSparkle;

            // defaults for sizing. These generally apply to instances where these things are used.
            Vector3 scale = new Vector3(1f, 1f, 1f);
            // Local position, rotation and unit scale used for the sparkle unless a collider below
            // supplies a size.
            Vector3 pos = new Vector3(-65f, 6f, -15f);
            Quaternion rotation = Quaternion.AngleAxis(180f, Vector3.zero);

            // it needs to be the size of the button, so two possibible options here, we get the size from the box collider or default if missing
            BoxCollider bc = objToSparkle.GetComponentInChildren<BoxCollider>();
            // A child BoxCollider gives the button's size: one of 200 by 60, for example, makes a
            // sparkle scale of (100, 30, 1), attached to the collider's object instead of the
            // button.
            if (bc)
            {
                mCurrentSparkleParent = bc.gameObject;
                scale = new Vector3(bc.size.x * 0.5f, bc.size.y * 0.5f, 1f);
            }

            SparkleManager.Instance.CreateSparkleFromScratch(
                mCurrentSparkleParent,
                SparkleManager.SparklePrefab.Button,
                mCurrentSparkleParent.transform,
                pos,
                rotation,
                scale);

            // show the arrow if we want to
            if (showArrow)
            {
                if (TutorialController.Instance)
                {
                    // The arrow is a fresh copy of the tutorial controller's prefab, parented to
                    // the button itself rather than to the collider child.
                    mArrow = UnityEngine.Object.Instantiate(TutorialController.Instance.arrowPrefab) as GameObject;
                    if (mArrow)
                    {
                        mArrow.transform.parent = objToSparkle.transform;
                        // Sets a world position derived from the button's: x scaled by 0.9 plus
                        // 40, the same y, and z minus 30. A button at x 100 puts the arrow at x
                        // 130.
                        Vector3 arrowPos = new Vector3(
                            (objToSparkle.transform.position.x * 0.9f)+40.0f,
                            objToSparkle.transform.position.y,
                            objToSparkle.transform.position.z-30.0f);

                        mArrow.transform.position = arrowPos;
                        // Turns the arrow 270 degrees about the z axis and sets its sine movement
                        // to 15 along x.
                        mArrow.transform.rotation = Quaternion.AngleAxis(270f, new Vector3(0f, 0f, 1f));
                        SineMovement sineMovement = mArrow.GetComponent<SineMovement>();
                        if (sineMovement)
                        {
                            sineMovement.movement.x = 15.0f;
                        }
                    }
                }
            }
        }
    }

    // --------------------------------------------------------------------------
    void ShowIcon(UIWidget icon, bool show, int number)
    {
        // fade the alpha out instead of show/hide
        Color color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        if (icon != null)
        {
            // A hidden icon stays active and keeps its transform, but becomes white with zero
            // alpha and its renderers are disabled.
            icon.color = (show) ? Color.white : color;
            Renderer[] rends = icon.gameObject.GetComponentsInChildren<Renderer>();
            if (rends != null)
            {
                foreach (Renderer r in rends)
                {
                    r.enabled = show;
                }
            }

            // Includes inactive children, so every count label shows the number when the icon is
            // visible and is emptied when it is hidden.
            SpriteText[] texts = icon.GetComponentsInChildren<SpriteText>(true);
            foreach (SpriteText text in texts)
            {
                text.Text = ((show) ? number.ToString() : string.Empty);
            }
        }
    }

    // --------------------------------------------------------------------------
    void OnShowQuestComplete(Quest q)
    {
        npcLocation = npcLocationComplete;
        louise = louiseComplete;
        
        mQuestCompleted = true;

        // Display the outcome text
        if (completionTextCompleted != null)
            completionTextCompleted.Text = q.completionTextText;

        UIBonusHelper.PrepXPRewardForDisplay(xpRewardCompleted, q.xp, mOriginalTextColour);
        UIBonusHelper.PrepCoinRewardForDisplay(coinRewardCompleted, q.gameCash, mOriginalTextColour);
        int diamonds = q.realCash;
        // The counts sent for tracking are parsed back from the labels the helper just wrote.
        // Convert.ToInt32 throws on text that is not a plain integer and returns 0 for null.
        int coinsEarned = Convert.ToInt32(coinRewardCompleted.Text);
        int xpEarned = Convert.ToInt32(xpRewardCompleted.Text);

        if (diamondRewardCompleted != null)
        {
            diamondRewardCompleted.Text = q.realCash.ToString();
        }

        if (diamondRewardCompletedParent != null)
        {
            UITools.EnableRecursive(diamondRewardCompletedParent, q.realCash > 0);
        }

        // the quest may have no task; ignore stats in that case.
        if (q.task != null && PlayerStats.Instance != null && PlayerQuests.Instance != null)
        {
            // The event is sent only when the quest's title key is found in the guest_name list.
            // An index of -1 skips tracking.
            int index = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "guest_name", q.titleKey);
            if (index != -1)
            {
                FashionistaEventTracker.Instance.RegisterEvent("Quest Completed", Task.TaskTypeToBITID(q.task.taskType),
                                                               index, //find how the guest name turns out from questList
                                                               q.secondsPassedSinceStarted,
                                                               PlayerQuests.Instance.IsQuestRandom(q.ID)? 1:0,
                                                                diamonds,
                                                                coinsEarned,
                                                                xpEarned
                                                            );
            }
        }

        if (title1completed != null)
            title1completed.Text = q.titleText;

        // override the quest title for special events only
        if (q.isEventQuest)
        {
            // Event quests take their second title from a different localization key than ordinary
            // quests.
            if (title2completed != null)
                title2completed.Text = LocalizationText.GetText("EXTRA_TEXT_006");
        }
        else
        {
            if (title2completed != null)
                title2completed.Text = LocalizationText.GetText("QUEST_COMPLETE");
        }

        // show the screen
        if (completedRoot != null)
        {
            // The flag is raised and the fanfare played only when the completion root exists.
            s_isCompleteScreenUp = true;
            completedRoot.SetActiveRecursively(true);
            PlaySound( completedQuestFanfareString );
        }
        
        // Sparkle Effect up to the 'Usher' tutorial stage
        if ((int)PlayerStats.Instance.tutorialStage <= (int)PlayerStats.TutorialStage.Shopping)
            ShowTutorialItems(btnCompletedOK, false);

        // Track tutorial event at very end
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.FlirtingCompleted)
        {
            // At the FlirtingCompleted stage, completing this screen records the tutorial as
            // finished and sets the stage to Completed. This comes after the sparkle check above,
            // so that check still saw the earlier stage.
            TrackTutorialEvent(true);
            PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
        }

        // Plays the congratulations animation. If movedNPC were still true from an earlier screen,
        // MoveNPCtoScreen would return without changing the animation.
        MoveNPCtoScreen(true);
    }

    // --------------------------------------------------------------------------
    public override void Hide()
    {
        // Undoes everything the screens set up: NPC, blog panel, both roots, the completion flag
        // and the tutorial arrow. The Instance getter also calls it right after creation.
        if (movedNPC)
            MoveNPCBackToWorld();

        if (blogPanel)
            blogPanel.Dismiss();

        if (dialogRoot)
        {
            dialogRoot.SetActiveRecursively(false);
        }

        if (completedRoot)
        {
            s_isCompleteScreenUp = false;
            completedRoot.SetActiveRecursively(false);
        }
        
        if (mArrow)
            GameObject.DestroyImmediate(mArrow);
    }
    #endregion

    #region EVENTS
    // --------------------------------------------------------------------------
    void OnCompleteQuest()
    {
        // The price is 1 diamond for a random quest and 2 for others. It stays 0 when PlayerQuests
        // or the quest is missing.
        int diamonds = 0;
        PlayerStats ps = PlayerStats.Instance;

        if (ps != null)
        {
            PlayerQuests pq = PlayerQuests.Instance;
            if (pq != null && mCurrentQuest != null)
            {
                if (pq.IsQuestRandom(mCurrentQuest.ID))
                {
                    diamonds = 1;
                }
                else
                {
                    diamonds = 2;
                }
            }

            // If the spend fails, the method returns with the dialog still open and the quest
            // incomplete. With no PlayerStats, nothing is spent and completion goes ahead.
            if (!ps.SpendDiamonds(diamonds))
            {
                return;
            }
        }

        // Closes before tracking and completing; the static mCurrentQuest is still readable
        // afterwards.
        Close();

        // track the paid completion
        if (mCurrentQuest != null && mCurrentQuest.task && PlayerQuests.Instance && PlayerStats.Instance)
        {
            int index = -1;
            index = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "guest_name", mCurrentQuest.titleKey);

            // A quest found in the guest_name list is tracked as a diamond completion. Otherwise
            // the active social event, if any, is looked up in the party_name list and tracked as
            // a paid party skip.
            if(index >= 0)
                FashionistaEventTracker.Instance.RegisterEvent("Complete Quest with Diamonds", Task.TaskTypeToBITID(mCurrentQuest.task.taskType),
                                                               index, //find how the guest name turns out from questList
                                                               PlayerQuests.Instance.IsQuestRandom(mCurrentQuest.ID) ? 1 : 0, //questIsrandom
                                                                diamonds);
            else if (index == -1 && EventsManager.Instance)
            {
                EventsManager.SocialEvent se = EventsManager.Instance.mActiveEvent;
                if (se != null)
                {
                    index = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "party_name", se.eventNameKey);
                    // The tracked coin and XP values are the quest rewards passed through the
                    // PlayerStats bonus calculations.
                    int gameCash = PlayerStats.Instance.CalculateCoinRewardWithBonuses(mCurrentQuest.gameCash);
                    int xp = PlayerStats.Instance.CalculateXPRewardWithBonuses(mCurrentQuest.xp);

                    if (index >= 0)
                        FashionistaEventTracker.Instance.RegisterEvent("Pay to skip a party", (int)se.GetStyleType(),
                                                                       index, //find the party name
                                                                       se.GetExclusiveTypeBiTIndex(),                                               
                                                                       EventsManager.Instance.IsRandomEvent(se) ? 1 : 0,
                                                                       LoadingScreen.lastStreetBITID,
                                                                       gameCash, xp, 
                                                                        diamonds);
                    
                }
            }
        }

        // Completion goes through the PlayerQuests component on the Player object. It is skipped
        // if either that component or the quest is missing.
        PlayerQuests questManager = Player.Instance.GetComponent<PlayerQuests>();
        if (questManager != null && mCurrentQuest != null)
            questManager.CompleteQuest(mCurrentQuest.ID);


    }

    // --------------------------------------------------------------------------
    // Act of accepting a quest. Must be called from the places where the Quests are initially displayed.
    void AcceptQuest()
    {
        // get the questmanager
        PlayerQuests questManager = Player.Instance.GetComponent<PlayerQuests>();
        // Adds the current quest to the Player's PlayerQuests component, passing false as the
        // second argument. It is called from OnShowQuestDialog only after mCurrentQuest is set.
        if (questManager != null)
            questManager.AddQuest(mCurrentQuest.ID, false);

    }

    // --------------------------------------------------------------------------
    void OnClickGoNow()
    {
        //move away sparkle
        if (SparkleManager.Instance && mCurrentSparkleParent)
        {
            // Only the stored sparkle parent is cleared here; the arrow goes with Hide.
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
        }
        
        // The dialog closes before any target UI opens or scene loads, and everything below reads
        // the static mCurrentQuest.
        Close();
        // ACTION OR VIEW QUEST - this is where the quest does some action, such as increasing some store or taking a picture
        
        Task task = mCurrentQuest.task;
        if (task.taskGroup == Task.Group.Shopping)
        {
            // The quests with IDs 66 and 67 send the player to a fixed shop scene, loading it only
            // if it is not already the current level. All other Shopping quests open the shop
            // list.
            if (mCurrentQuest.ID == 66)
            {
                if (LoadingScreen.currentLevel != "INT_BEO")
                {
                    LoadingScreen.Load("INT_BEO");
                }
            }
            else if (mCurrentQuest.ID == 67)
            {
                // check if the DLC is installed
                if (!LoadingScreen.Instance.CanEnterShopWithName("INT_L'ENFANT"))
                {
                    // The quest with ID 67 shows the DLC warning instead of loading its shop when
                    // that shop cannot be entered.
                    DLCDownloader.ShowDLCWarning();
                }
                else if (LoadingScreen.currentLevel != "INT_L'ENFANT")
                {
                    LoadingScreen.Load("INT_L'ENFANT");
                }
            }
            else
            {
                // open the shop UI
                ShopListingController slc = ShopListingController.Instance;
                if (slc)
                {
                    // The shop list is opened with its VIP store highlight suppressed.
                    slc.supressVIPStoreHighlight = true;
                    slc.Show();
                }
            }
        }

        // Celebrity and Partying tasks open the events list. Runway tasks open the runway view
        // further down.
        if (task.taskGroup == Task.Group.Celebrity || task.taskGroup == Task.Group.Partying)
        {
            // open the events UI
            EventListingsController elc = EventListingsController.Instance;
            if (elc)
                elc.DisplayEvents();
        }

        if (task.taskType == Task.TaskType.DoXJobs)
        {
            // open the job UI
            JobListingsController jlc = JobListingsController.Instance;
            if (jlc)
                jlc.Show();
        }

        // The quest with ID 6 skips this blog step and is handled by the quest ID branch further
        // down.
        if (task.taskType == Task.TaskType.EditBlogStatusLine || task.taskType == Task.TaskType.ShareMessageOnFacebook)
        {
            // go to the player's blog, leaving the party first if needed
            if (mCurrentQuest.ID != 6)
            {
                // The blog opens from LoadBlogCallBack after the leave-party warning. Without an
                // EventsManager, nothing opens.
                if(EventsManager.Instance)
                    EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(LoadBlogCallBack));
            }
        }

        if (task.taskType == Task.TaskType.LoginToSocialNetwork)
        {
            // Access the social UI
            SocialUI socialUI = SocialUI.Instance;
            if (socialUI != null)
                socialUI.Show();
        }

        // Following, social network login, gifting and blog visits all open the same social UI.
        if (task.taskType == Task.TaskType.IncreaseFollowersByX)
        {
            // Access the social UI
            SocialUI socialUI = SocialUI.Instance;
            if (socialUI != null)
                socialUI.Show();
            
        }

        // Goes through LoadScene, so the salon loads only after the leave-party warning calls
        // back.
        if (task.taskType == Task.TaskType.ChangeAppearance)
        {
            // go to the salon
            LoadScene("Salon");
        }

        if (task.taskType == Task.TaskType.GiveXGifts || task.taskType == Task.TaskType.VisitXFollowersBlog)
        {
            // Access the social UI
            SocialUI socialUI = SocialUI.Instance;
            if (socialUI != null)
                socialUI.Show(); 
        }

        // The quest with ID 77 loads the fixed fashion week shop. Other rack quests go to
        // whichever scene has a stocked rack, and a warning pop-up appears when none does.
        if (task.taskType == Task.TaskType.SearchMagazineRack)
        {
            // go to the fashion week shop if it is the fashion week rack quest
            if (mCurrentQuest.ID == 77)
            {
                if (LoadingScreen.currentLevel != "INT_FASHION_WEEK")
                {
                    LoadingScreen.Load("INT_FASHION_WEEK");
                }
            }
            else
            {
                string sceneName = MagazineRackManager.Instance.GetSceneWithStockedRack();
                if (!string.IsNullOrEmpty(sceneName))
                {
                    LoadScene(sceneName);
                }
                else
                {
                    //Open Global Stores Coming Soon
                    WarningPopUp.ShowOneButton(LocalizationText.GetText("NEWFEATURES_TEXT_21"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
                }
            }
        }

        // Runway entry and judging tasks open the event listings on the runway view.
        if (task.taskType == Task.TaskType.JudgeRunwayCompetition || task.taskType == Task.TaskType.EnterRunwayCompetition || task.taskType == Task.TaskType.EnterRunwayCompetitionWithClothes)
        {
            // open the events UI - at runway.
            EventListingsController elc = EventListingsController.Instance;
            if (elc)
                elc.DisplayRunway();
        }

        // Check if player logged in with facebook in case of Take A Picture quest
        if (TutorialManager.Instance && task.taskType == Task.TaskType.TakeAPicture && !SocialPlugin.SNS_IsLoggedIn(SocialPlugin.SNS.FACEBOOK) )
        {
            // A picture quest while Facebook is not logged in only shows this warning, and every
            // tutorial step in the else branch is skipped.
            WarningPopUp.ShowOneButton(LocalizationText.GetText("EVO_CONNECT_TO_FACEBOOK"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
        }
        else 
        {
            if (TutorialManager.Instance)
            {
                // These three task types hand the click to the TutorialManager, using the
                // during-event entry point when an event is active.
                if (task.taskType == Task.TaskType.SpinLotteryWheel ||
                     task.taskType == Task.TaskType.TakeAPicture ||
                     task.taskType == Task.TaskType.MergeItems)
                {
                    // Must have a separate entry point if player is in a Sim Room. The sparkle effects are in different locations.
                    if(EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
                        TutorialManager.Instance.GoNowClickedDuringEvent(task.taskType);
                    else
                        TutorialManager.Instance.GoNowClicked(task.taskType);
                }
            }

            // Match on quest ID here instead of task type.
            if (TutorialManager.Instance)
            {
                // Quests with IDs 73, 74 and 6 are matched by ID and passed to GoNowClicked with
                // their ID.
                if (mCurrentQuest.ID == 73 ||
                    mCurrentQuest.ID == 74 ||
                    mCurrentQuest.ID == 6
                    )
                {
                    // For the quest with ID 73, the shop list that the Shopping branch above may
                    // have opened is hidden again.
                    if (mCurrentQuest.ID == 73)
                    {
                        // Just hide, don't need to update the has-seen code for shop
                        ShopListingController.Instance.Hide();
                    }
                    // For the quest with ID 74, the event listings are hidden only while the
                    // fashion week runway tutorial is not yet completed.
                    if (mCurrentQuest.ID == 74 && !TutorialManager.Instance.FashionWeekRunawayTutorialCompleted)
                    {
                        EventListingsController eli = EventListingsController.Instance;
                        // Just hide, don't need to update the has-seen code for events
                        if (eli)
                            eli.Hide();
                    }
                    TutorialManager.Instance.GoNowClicked(mCurrentQuest.ID);
                }
            }

            // if we are in social and pressed go now for social NPC task, we check to see if we finished loading the players followers from FB
            if(TutorialManager.Instance && task.taskType == Task.TaskType.SocialNPC)
            {
                // The follower count is read while holding CharacterLoadController's lock, so the
                // check cannot interleave with any other code that takes the same lock.
                lock (CharacterLoadController.FollowerCharacterInfoLock)
                {
                    ICollection<CharacterInformation> followers = CharacterLoadController.FollowerCharacterInfo.Values;   
                    // The tutorial continues only once at least one follower is loaded; otherwise
                    // a loading warning appears and the click does nothing more.
                    if(followers.Count > 0)
                        TutorialManager.Instance.GoNowClicked(mCurrentQuest.ID);
                    else
                        WarningPopUp.ShowOneButton(LocalizationText.GetText("UPDATE_3_LOADING_FOLLOWERS_DESC"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
                }
            }

            if(TutorialManager.Instance && task.taskType == Task.TaskType.FriendsLeaderboard)
            {
                lock (CharacterLoadController.FollowerLeaderboardLock)
                {
                    // Same rule for the leaderboard task: the tutorial continues only once the
                    // follower leaderboard has entries.
                    if(CharacterLoadController.mFollowerLeaderboard.Count > 0)
                        TutorialManager.Instance.GoNowClicked(mCurrentQuest.ID);
                    else
                        WarningPopUp.ShowOneButton(LocalizationText.GetText("UPDATE_3_LOADING_FOLLOWERS_DESC"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
                }
            }
        }
        
    }

    // --------------------------------------------------------------------------
    void LoadScene(string sceneName)
    {
        // The scene name is stored because the callback cannot take it as an argument.
        mSceneName = sceneName;
        
        // Without an EventsManager, no warning appears and the scene is never loaded.
        if(EventsManager.Instance)
            EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(LoadSceneCallBack));
    }

    // --------------------------------------------------------------------------
    void LoadSceneCallBack()
    {        
            // Loads whichever scene the last LoadScene call stored.
            LoadingScreen.Load(mSceneName);
    }
    
    // --------------------------------------------------------------------------
    void LoadBlogCallBack()
    {        
        // Opens the player's own blog once the leave-party warning has called back.
        BlogUIController.GoToBlog(BlogUIController.BlogType.Player);
    }

    // --------------------------------------------------------------------------
    public override void OnClickBack()
    {
        // The back action behaves exactly like pressing OK.
        OnClickOkay();
    }

    // --------------------------------------------------------------------------
    void OnClickOkay()
    {
        // move away sparkle
        if (SparkleManager.Instance && mCurrentSparkleParent)
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
        }

        // !QUEST! 1ST QUEST, ADD A STYLE POINT AND MOVE AWAY THIS QUEST
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
        {
            // Moves the stage past AssignBattleQuest before Close. Close therefore no longer sees
            // that stage on this path and does not show the first quest sparkles.
            PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.AddBattleEvent);
        }

        if (TutorialManager.Instance)
        {
            // Resets the tutorial's alternate start index to -1.
            TutorialManager.Instance.mAlternateStartIndex = -1;
        }

        Close();

        // After closing, the quest is queued on the quest bar; mCurrentQuest is still set because
        // Close does not clear it.
        QuestBarUI questBarUI = QuestBarUI.Instance;
        if (questBarUI != null && mCurrentQuest != null)
            questBarUI.QueueQuest(mCurrentQuest);
    }

    // --------------------------------------------------------------------------
    public void TrackTutorialEvent(bool completed)
    {
        // Converts the flag to 1 or 0 for the tutorial interaction event.
        int completedInt = 0;

        if (completed == true)
        {
            completedInt = 1;
        }
        FashionistaEventTracker.Instance.RegisterEvent("Tutorial Interaction", completedInt);
    }
    #endregion
    // --------------------------------------------------------------------------
    public void Close()
    {
        // if there is still no level 1 task, get it ready to kick off
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
        {
            // Closing while the stage is still AssignBattleQuest advances it and shows the first
            // quest's sparkles.
            PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.AddBattleEvent);

            if (TutorialFirstQuest.Instance)
            {
                TutorialFirstQuest.Instance.ShowSparkles();
            }
        }

        if (movedNPC)
            MoveNPCBackToWorld();
        
        //complete the event if it's an event quest
        if (mQuestCompleted)
        {
            // This block runs only when the completion screen was shown.
            EventsManager em = EventsManager.Instance;
            if (em && mCurrentQuest.isEventQuest)
            {
                em.EndEvent(false); //was completed
            }
            //tutorial done and the first fashion week quest completed, so prompt for push notifications
            if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
            {
                // Once the tutorial is completed and quest ID 5 is among the completed quests, the
                // push notification prompt is shown.
                if(PlayerQuests.Instance != null && PlayerQuests.Instance.questsCompleted != null && PlayerQuests.Instance.questsCompleted.Contains(5))
                    RemotePushNotifications.DisplayPrompt();
            }
            
            PlayerStats ps = PlayerStats.Instance;
            if (ps != null &&
                PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping &&
                ps.tutorialStage == PlayerStats.TutorialStage.Shopping)
            {
                // Pays the reward that ShowQuestComplete held back during the Shopping stage.
                RewardQuestCompleted(mCurrentQuest);
            }

            QuestBarUI questBarUI = QuestBarUI.Instance;
            // Removes the finished quest from the quest bar.
            if (questBarUI != null)
                questBarUI.PopQuest(mCurrentQuest);
            
            mQuestCompleted = false;
        }

        // Pops one entry when there is one, then calls the base pop-up's Pop.
        if(mStack.Count > 0)
            mStack.Pop();

        Pop();
    }

    // --------------------------------------------------------------------------
    void MoveNPCtoScreen(bool questComplete)
    {
        // Runs at most once until MoveNPCBackToWorld clears the flag.
        if(movedNPC)
            return;

        movedNPC = true;

        louise.gameObject.SetActiveRecursively(false);
        if (mCurrentQuest != null)
        {
            if(mCurrentQuest.isTutorialQuest)
            {
                if (louise != null)
                    louise.gameObject.SetActiveRecursively(true);

                return;
            }
            else
            {                
                // Non-tutorial quests dress the dummy in the quest giver's appearance before it is
                // moved on screen.
                DressDummyAsNPC();
            }
        }
        
        // DUMMY NPC IS AN AVATAR USED BY THE INTERIOR SCREENS AS THE 'HOST'
        DummyNPC dummyNPC = DummyNPC.Instance;
        if(dummyNPC && dummyNPC.dummyNPC != null && !mCurrentQuest.isTutorialQuest)
        {
            // Adds a new CharacterToGUI to the dummy on each call and sends it to the current
            // screen's anchor. MoveNPCBackToWorld later looks it up with GetComponent and destroys
            // it.
            CharacterToGUI ctg = dummyNPC.dummyNPC.AddComponent<CharacterToGUI>();
            if (ctg)
                ctg.SendToGUI(npcLocation.transform, true);

            CharacterAnimation ca = dummyNPC.dummyNPC.GetComponentInChildren<CharacterAnimation>();

            if (ca != null)
            {
                // The completion screen plays the congratulations animation; the dialog plays the
                // talk animation.
                if (questComplete)
                    ca.Play(CharacterAnimation.Girl.QuestGiverCongratulations);
                else
                    ca.Play(CharacterAnimation.Common.Talk);
            }
        }
    }

    // --------------------------------------------------------------------------
    void MoveNPCBackToWorld()
    {
        // The flag is cleared before anything else, so even the tutorial early return below leaves
        // it false.
        movedNPC = false;

        DummyNPC dummyNPC = DummyNPC.Instance;

        if (dummyNPC)
        {
            if (mCurrentQuest != null)
            {
                if(mCurrentQuest.isTutorialQuest)
                {
                    if (louise != null)
                        louise.gameObject.SetActiveRecursively(false);

                    return;
                }

                if (dummyNPC.dummyNPC)
                {
                    // Moves the dummy to a fixed world position once it leaves the screen.
                    dummyNPC.dummyNPC.transform.position = new Vector3(1000.0f, 0.0f, 0.0f);
                }
            }

            // Removes the CharacterToGUI that MoveNPCtoScreen added and returns the dummy to its
            // idle animation. This runs even when no quest is set.
            if (dummyNPC.dummyNPC != null)
            {
                // REMOVE ADDED COMPONENTS
                CharacterToGUI ctg = dummyNPC.dummyNPC.GetComponent<CharacterToGUI>();
                if (ctg)
                    GameObject.DestroyImmediate(ctg);

                CharacterAnimation ca = dummyNPC.dummyNPC.GetComponentInChildren<CharacterAnimation>();



                if (ca != null)
                    ca.Play(CharacterAnimation.Common.Idle);
            }
        }
    }

    // --------------------------------------------------------------------------
    void DressDummyAsNPC()
    {
        DummyNPC dummyNPC = DummyNPC.Instance;
        if (dummyNPC)
        {
            // Passes the quest giver's clothes, skin tone, hair colour, lip colour and eye colour
            // from the current quest to the dummy.
            dummyNPC.DressDummy(
                mCurrentQuest.questGiverClothes,
                mCurrentQuest.skinToneID,
                mCurrentQuest.hairColorID,
                mCurrentQuest.lipColorID,
                mCurrentQuest.eyeColor
                );
        }
    }

    // --------------------------------------------------------------------------
    public void PlaySound(string sound)
    {
        // Plays at volume 1. When no GlobalAudioListener instance exists, nothing plays.
        if (GlobalAudioListener.instance != null)
            GlobalAudioListener.instance.Play(sound, 1f);
    }
}
