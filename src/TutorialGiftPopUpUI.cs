/*
 * Shows a one-time tutorial gift popup and stores in the profile whether the gift was taken. Start
 * loads that flag and subscribes Save to the profile's save event. DisplayGift does nothing once
 * the flag is set; otherwise it adds a sparkle to the okay button, pushes the popup and queues a
 * quest. OnClickOkay grants the items, sets the flag and, in the flirting tutorial stage, ends the
 * tutorial battle.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/PopUps/Tutorial Gift PopUp UI")]
public class TutorialGiftPopUpUI : PopUp 
{
	public GameObject root;
	private bool mPlayerReceivedReward = false;	
	public bool isTutorialGiftPopUp = false;
	BoxCollider okayBtn = null;
	#region Instace
	
	private static TutorialGiftPopUpUI mInstance = null;
	public static TutorialGiftPopUpUI Instance 
	{
		get { return mInstance;}
	}
	
	/// <summary>
	/// Unsubscribing here keeps the static save event from calling Save on a destroyed popup.
	/// </summary>
	void OnDestroy ()
	{
		if(this == mInstance)
		{
			mInstance = null;		
		}
		Profile.onAboutToSave -= Save;
	}
	#endregion
	void Start()
	{
		Profile.onAboutToSave += Save;
		Profile profile = Profile.Instance;
		if(profile)
		{
			// The stored int reads as false for 0 and as true for any other value.
			mPlayerReceivedReward = System.Convert.ToBoolean(profile.GetInt("PlayerReceivedBattleTutorialReward"));
		}
	}
	void Update()
	{
		if(mInstance == null)
		{
			mInstance = this;
			Hide();
		}
	}
	public void DisplayGift()
	{
		// If the player already got the reward, we don't need the box
		if(mPlayerReceivedReward == true)
		{
			return;
		}
		isTutorialGiftPopUp = true;
		// Find the OKAY button
		BoxCollider[] btns = null;
		if(root)
		{
			btns = root.GetComponentsInChildren<BoxCollider> (true);
		}
		if(btns != null)
		{
			foreach(BoxCollider btn in btns)
			{
				// The okay button is the child collider named "Normal"; if several match, the last
				// one found is kept.
				if(string.Equals(btn.gameObject.name, "Normal"))
				{
					okayBtn = btn;
				}
			}
		}
		// Add sparkle to the OKAY button
		if(okayBtn)
		{
			GameObject soundBtn = okayBtn.gameObject;
			if(SparkleManager.Instance)
			{
				Vector3 SparkleScale = new Vector3 (1.0f, 1.0f, 1.0f);
				// The sparkle is half the collider's size: a 200 by 60 collider gives 100 by 30.
				SparkleScale = new Vector3(okayBtn.size.x * .5f, okayBtn.size.y * .5f, 1.0f); 
				SparkleManager.Instance.CreateSparkleFromScratch (soundBtn, SparkleManager.SparklePrefab.Button, soundBtn.transform, new Vector3 (-85.0f, 0, -5),
				                                                  Quaternion.AngleAxis(180.0f, Vector3.zero), SparkleScale);
			}
		}
		
		Push ();
		
		
		QuestBarUI.Instance.QueueQuest(PlayerQuests.Instance.AddQuest(3,false));
	}
	
	public override void Show ()
	{
		if(root)
		{
			root.SetActiveRecursively(true);
		}
	}
	
	public override void Hide ()
	{
		if(root)
		{
			root.SetActiveRecursively(false);
		}
	}	
	
	public void OnClickOkay()
	{
		isTutorialGiftPopUp = false;
		Pop ();
		
		// Remove sparkle
		if(okayBtn)
		{			
			SparkleManager.Instance.RemoveSparkleFromObject(okayBtn.gameObject);
		}
		
		if(ConsumableDatabase.Instance)
		{
			ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 1);
			ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.MediumConfidence, 1);			
			// The flag is only set when the database exists, so without a database the gift can be
			// offered again.
			mPlayerReceivedReward = true;
		}
		
		///////////////////////////////////////////////////////////////////
		// Tutorial Stuff
		if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
		{
			// Tue function turn the clicktomove back on for us
			LoadClub();
		}
	}
	/**** Stop Tutorial Battle ****/
	void LoadClub()
	{
		// The tutorial battle is closed only in the flirting stage, and the player's ClickToMove
		// is then turned back on.
		if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting
		   && TutorialBattleController.Instance)
		{
			TutorialBattleController.Instance.CloseTutorial();
		}

		// Restart click to move
		ClickToMove move = Player.Instance.GetComponent<ClickToMove>();
		if(move)
		{
			move.enabled = true;
		}
	}
	private void Save(Profile pro)
	{
		if(pro != null)
		{
			pro.Set("PlayerReceivedBattleTutorialReward", System.Convert.ToInt32(mPlayerReceivedReward));
		}
	}
}
