/*
 * Popup announcing a job mastery gain, created on first access from a resource prefab.
 * DisplayMastery pushes the popup, plays its sound and fills the texts with either the maxed or
 * the increased variant. Show hides the HUD and moves the player character into the popup; Hide
 * restores both, and Okay pops the popup.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Jobs/MasteryNotification")]
public class MasteryNotification : PopUp 
{
	public GameObject root;
	public GameObject playerLocation;

	public SpriteText txtDialog;
	public SpriteText txtDialogJob;
	public GameObject diamondsRoot;
	public SpriteText txtDiamonds;
	public GameObject bar;
	public SpriteText txtReward;
	public SpriteText txtBanner;
	public string levelUPString;
	
	/// <summary>
	/// Set only when MovePlayerToScreen attached a CharacterToGUI; only then does Hide move the
	/// player back.
	/// </summary>
	bool mMovedPlayer = false;

	#region Common

	private static MasteryNotification sInstance = null;
	/// <summary>
	/// Loads, names and parents the prefab under PlayerUI/EZScreenCenter, then hides it. If loading
	/// fails, the getter returns null and tries again on the next access.
	/// </summary>
	public static MasteryNotification Instance 
	{ 
		get 
		{ 
			if ( sInstance == null )
			{
				GameObject obj = Instantiate ( Resources.Load ("GUI/MasteryNotification") ) as GameObject;
				
				if ( obj != null )
				{
					sInstance = obj.GetComponent<MasteryNotification>();
					obj.name = "MasteryNotification";
					Tools.ChangeParent ( obj, GameObject.Find("PlayerUI/EZScreenCenter"), true );
					sInstance.Hide();
				}
			}
			return sInstance;
		}
	}

	public override bool stopBGM { get { return true; } }	
	#endregion

	#region PopUp Commands
	/// <summary>
	/// Removes the HUD mode this popup set in Show.
	/// </summary>
	public override void Hide()
	{
		HUDController sInstance = HUDController.Instance;
		if (sInstance != null) 
		{
			sInstance.RemoveMode(this.gameObject);
		}

		if( root )
			root.SetActiveRecursively( false );
		
		if(mMovedPlayer)
		{
			MovePlayerBackToWorld();
		}
	}
	
	public override void Show()
	{
		HUDController sInstance = HUDController.Instance;
		if (sInstance != null) 
		{
			sInstance.SetMode(HUDController.Mode.Hidden, this.gameObject);
		}

		if( root )
			root.SetActiveRecursively( true );
		
		MovePlayerToScreen();
	}

	void PlaySound( string sound )
	{
		if(GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound);
		}
	}
	
	/// <summary>
	/// jobName is shown as given; diamondReward is displayed only in the maxed state.
	/// </summary>
	public void DisplayMastery( string jobName, bool masteryMaxed, int diamondReward )
	{
		Push();
		PlaySound(levelUPString);
		// The maxed state shows the bar, the reward and the diamond count. The increased state hides
		// them.
		if(masteryMaxed)
		{
			if(txtReward)
			{
				txtReward.gameObject.active = true;
			}
			if(txtDialog)
			{
				txtDialog.Text = LocalizationText.GetText("JOB_MASTERY_MAXED_DESCRIPTION");
			}
			if(txtDialogJob)
			{
				txtDialogJob.Text = jobName;
			}
			if(txtBanner)
			{
				txtBanner.Text = LocalizationText.GetText("JOB_MASTERY_MAXED_TITLE");
			}
			if(bar)
			{
				UITools.EnableRecursive(bar, true);
			}
			if(diamondsRoot)
			{
				UITools.EnableRecursive(diamondsRoot, true);
			}
			if(txtDiamonds)
			{
				txtDiamonds.Text = diamondReward.ToString();
			}
		}		
		else
		{
			if(txtDialog)
			{
				txtDialog.Text = LocalizationText.GetText("JOB_MASTERY_INCREASED_DESCRIPTION");
			}
			if(txtDialogJob)
			{
				txtDialogJob.Text = jobName;
			}
			if(txtBanner)
			{
				txtBanner.Text = LocalizationText.GetText("JOB_MASTERY_INCREASED_TITLE");
			}
			if(bar)
			{
				UITools.EnableRecursive(bar, false );
			}
			if(txtReward)
			{
				txtReward.gameObject.active = false;
			}
			if(diamondsRoot)
			{
				UITools.EnableRecursive(diamondsRoot, false);
			}
		}
	}

	/// <summary>
	/// Attaches the player to playerLocation through a new CharacterToGUI and plays the victory
	/// idle and jump animations.
	/// </summary>
	void MovePlayerToScreen()
	{
		Player player = Player.Instance;
		if(player != null && playerLocation != null)
		{
			GameObject playerWrapper = player.gameObject;
			CharacterToGUI charToGUI = playerWrapper.AddComponent<CharacterToGUI>();
			if(charToGUI)
			{
				charToGUI.SendToGUI(playerLocation.transform);
				mMovedPlayer = true;
			}
			CharacterAnimation anim = playerWrapper.GetComponentInChildren<CharacterAnimation>();
			if(anim != null)
			{
				anim.Play(CharacterAnimation.Girl.BattleVictoryIdle);
				PlayAnimationSequence.Play(anim.gameObject, PlayAnimationSequence.Sequence.BattleVictoryJump);
			}
			
		}
	}
	
	/// <summary>
	/// Destroys the CharacterToGUI added by MovePlayerToScreen and clears mMovedPlayer.
	/// </summary>
	void MovePlayerBackToWorld()
	{
		Player player = Player.Instance;
		if(player != null)
		{
			GameObject playerWrapper = player.gameObject;
			CharacterToGUI charToGUI = playerWrapper.GetComponent<CharacterToGUI>();
			
			if(charToGUI)
			{
				DestroyImmediate(charToGUI);
				mMovedPlayer = false;
			}
		}
	}
	
	void OnClickOkay()
	{
		Pop();
	}
	#endregion	
}
