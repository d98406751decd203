using UnityEngine;

/// <summary>
/// Quest-intro popup that puts the quest giver, or Louise in the tutorial, on screen next to the
/// quest text.
/// </summary>
public class MissionUIController : PopUp
{
	public GameObject npcLocation;
	/// <summary>
	/// Guards against moving the NPC twice and tells Hide whether it has to be moved back.
	/// </summary>
	private bool movedNPC = false;
	
	public GameObject louise;

	public SpriteText missionTitle;
	public SpriteText missionDescription;
	public GameObject btnOkay;
	
	// Internal pointers
	private GameObject mCurrentSparkleParent = null;
	private Quest mCurrentQuest = null;
	private bool mActive = false;
	
	private static MissionUIController mInstance = null;
	public static MissionUIController Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	public override bool stopBGM
	{
		get
		{
			return true;
		}
	}
	
	public bool IsActive()
	{
		return mActive;
	}
	
	// Should only happen once, so we don't need the FindWithTag systems in each instance
    void Update()
    {
		// The first instance to update becomes the shared instance and starts hidden.
		if (mInstance == null)
		{
			mInstance = this;
			Hide();
		}
    }
	
	// Takes in a quest struct and displays the information in it on the screen.
	public void ShowQuest(Quest quest)
	{
		mActive = true;
		mCurrentQuest = quest;
		// Push is expected to call Show, which needs mCurrentQuest set first.
		Push();
	}
	
	private void MoveNPCtoScreen()
	{
		if (movedNPC)
		{
			return;
		}
		movedNPC = true;
		
		
		// Tutorial quest uses Louise in the NPC's place
		if (louise != null)
		{
			// Louise is turned off first so she only shows for the tutorial quest.
			louise.gameObject.SetActiveRecursively(false);
		}
		if (mCurrentQuest != null && mCurrentQuest.isTutorialQuest)
		{
			if (louise != null)
			{
				louise.gameObject.SetActiveRecursively(true);
			}
			return;
		}
		DressDummyAsNPC();
		
		
		DummyNPC dummy = DummyNPC.Instance;
		// Reads mCurrentQuest with no null check, so a quest must be set before this runs.
		if (dummy && dummy.dummyNPC != null && !mCurrentQuest.isTutorialQuest)
		{
			CharacterToGUI guiComponent = dummy.dummyNPC.AddComponent<CharacterToGUI>();

			if (guiComponent)
			{
				guiComponent.SendToGUI(npcLocation.transform, true);
			}
			
			CharacterAnimation theAnim = dummy.dummyNPC.GetComponentInChildren<CharacterAnimation>();
			if(theAnim != null)
			{
				theAnim.Play(CharacterAnimation.Common.Talk);
			}
		}
	}
	
	private void MoveNPCBackToWorld()
	{
		movedNPC = false;
		
		// Tutorial quest uses Louise in the NPC's place
		if (mCurrentQuest != null && mCurrentQuest.isTutorialQuest)
		{
			if (louise != null)
			{
				louise.gameObject.SetActiveRecursively(false);
			}
			return;
		}
		
		DummyNPC dummy = DummyNPC.Instance;
		if (dummy && dummy.dummyNPC)
		{
			// Moved far off to the side instead of being deactivated, so the dummy stays ready for
			// the next quest.
			dummy.dummyNPC.transform.position = new Vector3(1000.0f, 0.0f, 0.0f);
			CharacterToGUI theComponent = dummy.dummyNPC.GetComponent<CharacterToGUI>();
			if(theComponent)
			{
				// Removed at once so the next MoveNPCtoScreen can add a fresh component without a
				// leftover one.
				DestroyImmediate(theComponent);
			}
			
			CharacterAnimation theAnim = dummy.dummyNPC.GetComponentInChildren<CharacterAnimation>();
			if(theAnim != null)
			{
				theAnim.Play(CharacterAnimation.Common.Idle);
			}		
		}
	}
	
	private void DressDummyAsNPC()
	{
		DummyNPC dummy = DummyNPC.Instance;
		if (dummy)
		{
			dummy.DressDummy(
				mCurrentQuest.questGiverClothes,
				mCurrentQuest.skinToneID,
				mCurrentQuest.hairColorID,
				mCurrentQuest.lipColorID,
				mCurrentQuest.eyeColor);
		}
	}

	public override void OnClickBack()
	{
		OnClickOkayButton();
	}
	
	// Called when the player has read the quest information and wants to accept it to work on it later
	private void OnClickOkayButton()
	{
		// Hide comes before Pop so the NPC goes back before the next menu shows; the quest passes
		// on to the quest UI.
		Hide();
		Pop();
		
		// Create and show the quest UI!
		QuestUIController questUI = QuestUIController.Instance;
		if (questUI && mCurrentQuest != null)
		{
			questUI.ShowQuest(mCurrentQuest);
		}
	}
	
	// We want to show our mission, obviously. But we also want to move our NPC onscreen
	public override void Show()
	{
		// First set our data fields
		if (missionTitle != null)
		{
			// Needs mCurrentQuest, so ShowQuest has to be the way in.
			missionTitle.Text = mCurrentQuest.titleText;
		}
		if (missionDescription != null)
		{
			missionDescription.Text = mCurrentQuest.introDescriptionText;
		}
		
		// Then show ourselves
		base.gameObject.SetActiveRecursively(true);
		
		// Move the NPC to our layer
		MoveNPCtoScreen();
		
		// Create a sparkle, if needed
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Completed && btnOkay && SparkleManager.Instance)
		{
			mCurrentSparkleParent = btnOkay;
			BoxCollider okayCollider = btnOkay.GetComponentInChildren<BoxCollider>();
			
			// If there is no collider, the sparkle uses unit scale; otherwise half the collider
			// size, e.g. 130 by 40 gives 65 by 20.
			Vector3 sparkleScale = new Vector3(1.0f, 1.0f, 1.0f);
			if (okayCollider)
			{
				mCurrentSparkleParent = okayCollider.gameObject;
				sparkleScale = new Vector3(okayCollider.size.x * 0.5f, okayCollider.size.y * 0.5f, 1.0f);
			}
			
			SparkleManager.Instance.CreateSparkleFromScratch(mCurrentSparkleParent, SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, new Vector3(-65.0f, 10.0f, -5.0f), Quaternion.AngleAxis(180.0f, new Vector3(0.0f, 0.0f, 0.0f)), sparkleScale);
		}
	}
	
	// We want to hide our window, obviously. But we also want to move our NPC back to where he usually is.
	public override void Hide()
	{
		mActive = false;
		if (movedNPC)
		{
			MoveNPCBackToWorld();
		}
		
		base.gameObject.SetActiveRecursively(false);
		
		// Remove our sparkle if it needs removing
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Completed && mCurrentSparkleParent && SparkleManager.Instance)
		{
			// Uses the same tutorial condition as Show, so a sparkle made during the tutorial
			// stays put if the tutorial ends while the popup is open.
			SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
		}	
	}
}
