/*
 * Fills one event row from an EventsManager.SocialEvent: it sets the name, XP, coin, style and
 * follower texts, switches the criteria and location icons, and places the one to three criteria
 * groups at the positions of matching layout template transforms. SetEventData stores the event,
 * and OnClickAction later passes it to GetDressed and closes the EventListingsController. On
 * Start, during the AddBattleEvent or Battle tutorial stages, a sparkle and a moving arrow are
 * attached to the action button. OnDestroy removes both.
 */
using System.Collections.Generic;



using UnityEngine;



[AddComponentMenu("Scripts/UI/Events/EventItem")]
public class EventItem : MonoBehaviour 
{
	
	/// <summary>
	/// Anchors the tutorial sparkle and arrow. Its gameObject is also the key used to remove the
	/// sparkle in OnDestroy and OnClickAction.
	/// </summary>
	public BoxCollider	actionButton;
	public SpriteText	eventName;
	public SpriteText	xpRewarded;
	public SpriteText	coinsRewarded;
	public SpriteText	stylePointsRequired;
	public SpriteText	followersRequired;
	public UISprite		followersIcon;
	
	/// <summary>
	/// Overwritten from the event data on every SetEventData call, so any value set in the
	/// inspector is replaced.
	/// </summary>
	public BFManager.JobCategory	exclusiveType;
	
	// Style Criteria Icons
	public UISprite		formalIcon;
	public UISprite		casualIcon;
	public UISprite		nightlifeIcon;
	
	// Special Criteria Icons
	public UISprite		movieIcon;
	public UISprite		mediaIcon;
	public UISprite		fashionIcon;
	public UISprite		musicIcon;
	
	// Location Criteria Icons
	public UISprite		banquetIcon;
	public UISprite		parkIcon;
	public UISprite		wineIcon;
	public UISprite		clubIcon;
	public UISprite		premiumIcon;
	public UISprite		celebIcon;
	
	/// <summary>
	/// Only the localPosition of these template transforms is read. SetEventData checks each
	/// array's Length and null slots before using it, because the inspector can resize them.
	/// </summary>
	public Transform[]	layout1Icon = new Transform[1];
	public Transform[]	layout2Icons = new Transform[2];
	public Transform[]	layout3Icons = new Transform[3];
	
	public GameObject	styleParent;
	public GameObject	followersParent;
	public GameObject	boyfriendJobParent;
	
	public UIBorderedSprite background;
	
	/// <summary>
	/// Created in ShowTutorialItems as a child of actionButton and destroyed in OnDestroy.
	/// </summary>
	private GameObject	mArrow;
	/// <summary>
	/// Stays null until SetEventData runs. While it is null, a click only removes the sparkle.
	/// </summary>
	private EventsManager.SocialEvent	mCurrentEvent;
	
	
	//----------------------------------------
	// SetEventData
	//----------------------------------------
	public void SetEventData(EventsManager.SocialEvent data)
	{	
		// The order of groups added to the icon list decides which layout slot each one takes:
		// style first, followers second, boyfriend job last.
		mCurrentEvent = data;
		
		if(eventName)
			eventName.Text = data.GetLocalizedEventName();
		if (xpRewarded)
			xpRewarded.Text = data.XP.ToString();
		if (coinsRewarded)
			coinsRewarded.Text = data.coins.ToString();
		
		// Setup the icons (1 to 3 icons). The next few lines will store the scene objects in a list in the correct order.  The list will then be
		// iterated to set the correct positions of the icons.
		List<Transform> iconsList = new List<Transform>();
		
		// Style icon/text always appears
		iconsList.Add(styleParent.transform);
		if(stylePointsRequired)
			stylePointsRequired.Text = data.style.ToString();
		
		// Follower criteria icon/text may or may not appear
		int numFollowers = data.following;
		
		// A follower count of zero or less hides both the count text and the icon. The followers
		// group is only added to the layout when followersRequired is assigned.
		if(numFollowers > 0)
		{
			if(followersRequired)
			{
				followersRequired.Hide(false);
				followersRequired.Text = numFollowers.ToString();
				iconsList.Add(followersParent.transform);
			}
			
			if(followersIcon) followersIcon.enabled = true;
		}
		else
		{
			if(followersRequired)	followersRequired.gameObject.SetActiveRecursively(false);
			if(followersIcon) followersIcon.enabled = false;
			if(followersRequired)	followersRequired.Hide(true);
		}
		
		// All four job icons are turned off first, so a reused row drops the previous event's
		// icon. A category other than the four checked adds no job group.
		exclusiveType = data.exclusiveType;
		if(movieIcon) movieIcon.enabled = false;
		if(mediaIcon) mediaIcon.enabled = false;
		if(fashionIcon) fashionIcon.enabled = false;
		if(musicIcon) musicIcon.enabled = false;
		
		// Categories are compared by their enum names.
		if(exclusiveType.ToString() == BFManager.JobCategory.Movies.ToString())
		{
			if(movieIcon) movieIcon.enabled = true;
			iconsList.Add(boyfriendJobParent.transform);
		}
		else if(exclusiveType.ToString() == BFManager.JobCategory.Music.ToString())
		{
			if(musicIcon) musicIcon.enabled = true;
			iconsList.Add(boyfriendJobParent.transform);
		}
		else if(exclusiveType.ToString() == BFManager.JobCategory.Media.ToString())
		{
			if(mediaIcon) mediaIcon.enabled = true;
			iconsList.Add(boyfriendJobParent.transform);
		}
		else if(exclusiveType.ToString() == BFManager.JobCategory.Fashion.ToString())
		{
			if(fashionIcon) fashionIcon.enabled = true;
			iconsList.Add(boyfriendJobParent.transform);
		}
		
		// The flags are checked in order formal, casual, night, so if several are true the later
		// one wins. If none is true, the three icons keep their previous state.
		if(data.formal == true)
		{
			if(formalIcon) formalIcon.enabled = true;
			if(casualIcon) casualIcon.enabled = false;
			if(nightlifeIcon) nightlifeIcon.enabled = false;
		}
		
		if(data.casual == true)
		{
			if(formalIcon) formalIcon.enabled = false;
			if(casualIcon) casualIcon.enabled = true;
			if(nightlifeIcon) nightlifeIcon.enabled = false;
		}
		
		if(data.night == true)
		{
			if(formalIcon) formalIcon.enabled = false;
			if(casualIcon) casualIcon.enabled = false;
			if(nightlifeIcon) nightlifeIcon.enabled = true;
		}
		
		// Assign descriptive criteria icons based on the # of criteria icons to show
		if(iconsList.Count == 3 && layout3Icons != null && layout3Icons.Length == 3 && layout3Icons[0] != null && layout3Icons[1] != null && layout3Icons[2] != null)
		{
			// Three groups happen only when followers and a job both apply. Style without
			// followers but with a Music job gives two groups: style takes layout2Icons[0] and the
			// job takes layout2Icons[1].
			iconsList[0].localPosition = layout3Icons[0].localPosition;
			iconsList[1].localPosition = layout3Icons[1].localPosition;
			iconsList[2].localPosition = layout3Icons[2].localPosition;
		}
		else if(iconsList.Count == 2 && layout2Icons != null && layout2Icons.Length == 2 && layout2Icons[0] != null && layout2Icons[1] != null)
		{
			iconsList[0].localPosition = layout2Icons[0].localPosition;
			iconsList[1].localPosition = layout2Icons[1].localPosition;
		}
		else if(iconsList.Count == 1 && layout1Icon != null && layout1Icon.Length == 1 && layout1Icon[0] != null)
		{
			iconsList[0].localPosition = layout1Icon[0].localPosition;
		}
		else
		{
			// Reached when the group count has no matching, fully assigned layout array. Positions
			// are then left unchanged and the object's hierarchy path is logged.
			Debug.LogError("Invalid icon layout.  Check: " + Tools.GetHierarchy(gameObject));
		}
		
		// Location criteria must always be there.  If this section throws an error must be a bad setup in prefab or generic item template
		switch(data.location)
		{
		// Each case enables its own icon and disables the rest. Tutorial shows both premium and
		// celeb, and any other location leaves the icons untouched.
		case EventsManager.EventLocation.Banquet:
			if(banquetIcon) banquetIcon.enabled = true;
			if(parkIcon) parkIcon.enabled = false;
			if(wineIcon) wineIcon.enabled = false;
			if(clubIcon) clubIcon.enabled = false;
			if(premiumIcon) premiumIcon.enabled = false;
			if(celebIcon) celebIcon.enabled = false;
			break;
		case EventsManager.EventLocation.Park:
			if(parkIcon) parkIcon.enabled = true;
			if(banquetIcon) banquetIcon.enabled = false;
			if(wineIcon) wineIcon.enabled = false;
			if(clubIcon) clubIcon.enabled = false;
			if(premiumIcon) premiumIcon.enabled = false;
			if(celebIcon) celebIcon.enabled = false;
			break;
		case EventsManager.EventLocation.WineCellar:
			if(wineIcon) wineIcon.enabled = true;
			if(parkIcon) parkIcon.enabled = false;
			if(banquetIcon) banquetIcon.enabled = false;
			if(clubIcon) clubIcon.enabled = false;
			if(premiumIcon) premiumIcon.enabled = false;
			if(celebIcon) celebIcon.enabled = false;
			break;
		case EventsManager.EventLocation.NightClub:
			if(clubIcon) clubIcon.enabled = true;
			if(parkIcon) parkIcon.enabled = false;
			if(wineIcon) wineIcon.enabled = false;
			if(banquetIcon) banquetIcon.enabled = false;
			if(premiumIcon) premiumIcon.enabled = false;
			if(celebIcon) celebIcon.enabled = false;
			break;
		case EventsManager.EventLocation.Tutorial:
			if(clubIcon) clubIcon.enabled = false;
			if(parkIcon) parkIcon.enabled = false;
			if(wineIcon) wineIcon.enabled = false;
			if(banquetIcon) banquetIcon.enabled = false;
			if(premiumIcon) premiumIcon.enabled = true;
			if(celebIcon) celebIcon.enabled = true;
			break;
		}
	}
	
	//----------------------------------------
	// Tutorial Items
	//----------------------------------------
	void OnDestroy()
	{
		// Removes the tutorial sparkle keyed by the button object, then destroys the arrow
		// immediately.
		if(SparkleManager.Instance && actionButton)
        		SparkleManager.Instance.RemoveSparkleFromObject(actionButton.gameObject);
		
		if(mArrow)
		{
			DestroyImmediate(mArrow);
		}
	}
	
	void Start()
	{
		ShowTutorialItems();
	}
	
	void ShowTutorialItems()
	{
		// Checked once from Start, so only items created during these two tutorial stages get the
		// sparkle and arrow.
		if(PlayerStats.Instance && (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent || PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle))
		{
			if(SparkleManager.Instance && actionButton)
			{
				SparkleManager.Instance.CreateSparkleFromScratch(actionButton.gameObject, SparkleManager.SparklePrefab.Button, actionButton.transform, new Vector3(0f,0f,-5f), 
					Quaternion.AngleAxis(180f, Vector3.zero), new Vector3(1f,1f,1f));
			
				if(TutorialController.Instance)
				{
					// The cast yields null if the prefab is not a GameObject, and the following
					// check skips the setup.
					mArrow = Instantiate(TutorialController.Instance.arrowPrefab) as GameObject;
					if(mArrow)
					{
						mArrow.transform.parent = actionButton.transform;
						
						// The position is set in world space from the button's world scale. A
						// button at x 0, y 0 with lossyScale (2,1) puts the arrow at x 3.76, y
						// -0.5, with z 10 less than the button.
						Vector3 pos = new Vector3(actionButton.transform.position.x + (actionButton.transform.lossyScale.x * 1.88f), actionButton.transform.position.y - (actionButton.transform.lossyScale.y * 0.5f), actionButton.transform.position.z - 10f);
						Vector3 arrowScale = new Vector3(2f, 1f, 1f);
						mArrow.transform.position = pos;
						// Rotated 270 degrees about z and stretched to twice its width.
						// SineMovement is then given an x-only amplitude of 0.2.
						mArrow.transform.rotation = Quaternion.AngleAxis(270f, new Vector3(0f, 0f, 1f));
						mArrow.transform.localScale = arrowScale;
				
						SineMovement sineMovement = mArrow.GetComponent<SineMovement>();
						if(sineMovement) sineMovement.movement = new Vector3(0.2f, 0f, 0f);
					}
				}
			}
		}
	}
	
	private void OnClickAction()
	{
		// The event is shown only when GetDressed exists and an event was stored, and the listing
		// is closed after it. The sparkle is removed in every case.
		GetDressed gd = GetDressed.Instance;
		
		if(gd && mCurrentEvent != null)
		{
			gd.DisplayEvent(mCurrentEvent);
			
			// Close the listing
			if(EventListingsController.Instance)
			{
				EventListingsController.Instance.Close();
			}
		}
		
		if(SparkleManager.Instance && actionButton)
        		SparkleManager.Instance.RemoveSparkleFromObject(actionButton.gameObject);
	}
	
	
	//----------------------------------------
	// HideGameObject
	//----------------------------------------
	private void HideGameObject(GameObject go)
	{
		// Null-tolerant helper that deactivates the object and its children; ResetGameObject does
		// the reverse.
		if (go)
			go.SetActiveRecursively(false);
	}
	
	
	//----------------------------------------
	// ResetGameObject
	//----------------------------------------
	private void ResetGameObject(GameObject go)
	{
		if (go)
			go.SetActiveRecursively(true);
	}
	
}
