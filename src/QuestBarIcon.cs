/*
 * Drives one quest-bar icon in Unity: it picks which icon art to keep for a quest, slides and
 * fades a banner, moves the icon between two positions, and opens the right quest screen on click.
 * Awake caches the child icons and banner text and parks the banner. AnimateBanner starts a
 * two-phase banner run that Update advances each frame: first a slide, then a fade with a sideways
 * wobble. At the end of the fade it calls ResetBanner, which puts the banner back at its start
 * point with full alpha. SetupQuestIcon reads the quest for questID and calls one of the SetIcon
 * overloads, which destroy every icon object that is not needed.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/UI/QuestBar/QuestBar Icon Controller")]
public class QuestBarIcon : MonoBehaviour
{
	public GameObject randomQuestIconsRoot;
	public GameObject celebrityQuestIconsRoot;
	public GameObject bannerRoot;
	/// <summary>
	/// Key passed to PlayerQuests.GetQuest when choosing the icon and when the icon is clicked.
	/// </summary>
	public int questID = -1;

	private SpriteText mBannerText;
	/// <summary>
	/// The banner starts each run at x = 400 and Update eases it toward x = 59.
	/// </summary>
	private Vector3 mBannerInitialPos = new Vector3(400.0f, 0.0f, 0.0f);
	private Vector3 mBannerFinalPos = new Vector3(59.0f, 0.0f, 0.0f);
	/// <summary>
	/// Start and end points for Animate; both stay at zero until SetUpAnimation records them.
	/// </summary>
	private Vector3 mInitialPos = new Vector3();
	private Vector3 mFinalPos = new Vector3();
	private float mBannerMovingDuration = 2.0f;
	private Vector3 mBannerVelocity = Vector3.zero;
	private float mBannerFadingDuration = 2.0f;
	private float mBannerBounceDuration = 0.7f;
	private BannerType mCurrentBannerType;
	private float mBannerMovingValue = 0.0f;
	private bool mBannerMoving = false;
	private bool mBannerFading = false;
	private float mBannerFadingValue = 0.0f;
	private bool mBannerBouncingLeft = false;
	private float mBannerBounceValue = 0.0f;
	private CelebrityQuestIcon[] mListCelebIcons;

	/// <summary>
	/// SetIcon(AlternateCelebrityIcon) keeps the child of randomQuestIconsRoot whose object name
	/// equals the value's name, so these names must match the child object names exactly.
	/// </summary>
	public enum AlternateCelebrityIcon
	{
		None,
		VisitFollowersBlog,
		BlogEdit,
		Makeover,
		DoJob,
		EnterRunway,
		SNSLogin,
		Judge,
		SearchRack,
		Banquet,
		Club,
		Park,
		Wine,
		Battle,
		Boyfriend,
		Blog,
		ClosetPercent,
		ClosetSearch,
		CurrentEvent,
		Event,
		Event2,
		FindClothes,
		Followers,
		Gift,
		Locale,
		Shoes,
		Shopping,
		Social,
		Louise,
	}

	public enum BannerType
	{
		NewQuest,
		Progress,
	}

	//--------------------------------------------------
	// Startup
	void Awake()
	{
		// The celebrity icons are cached here once, so SetIcon(CelebrityNames) only looks at icons
		// that existed when Awake ran.
		mListCelebIcons = GetComponentsInChildren<CelebrityQuestIcon>();
		mBannerText = bannerRoot.GetComponentInChildren<SpriteText>();
		// mBannerText must already be set at this point, because ResetBanner writes its alpha.
		ResetBanner();
	}
	void Update()
	{
		if (mBannerMoving)
		{
			mBannerMovingValue += Time.deltaTime;
			// After 2 seconds of sliding, the fade phase starts in this frame and the slide stops.
			if (mBannerMovingValue > mBannerMovingDuration)
			{
				mBannerFadingValue = 0.0f;
				mBannerMoving = false;
				mBannerFading = true;
			}
			// SmoothDamp with a 0.6 s smooth time keeps its velocity in mBannerVelocity from frame
			// to frame, so the motion eases out and does not jump.
			bannerRoot.transform.localPosition = Vector3.SmoothDamp(bannerRoot.transform.localPosition, mBannerFinalPos, ref mBannerVelocity, 0.6f);
		}

		if (mBannerFading)
		{
			mBannerFadingValue += Time.deltaTime;
			if (mBannerFadingValue > mBannerFadingDuration)
			{
				mBannerFading = false;
				// Setting the value to 1 makes the lines below write alpha 2 - 1 = 1 in this same
				// frame, which matches the reset.
				mBannerFadingValue = 1.0f;
				ResetBanner();
			}

			UISprite[] sprites = bannerRoot.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
			{
				// The fade value runs from 0 to 2, so alpha stays at 1 or above for the first
				// second and then drops to 0. For example, at 1.5 s the alpha is 0.5.
				sprite.color.a = 2.0f - mBannerFadingValue;
			}
			mBannerText.color.a = 2.0f - mBannerFadingValue;

			SetBannerText(mCurrentBannerType);

			mBannerBounceValue += Time.deltaTime;
			if (mBannerBounceValue > mBannerBounceDuration)
			{
				mBannerBounceValue = 0.0f;
				mBannerBouncingLeft = !mBannerBouncingLeft;
			}

			// One full sine period takes 0.7 s. Up to 0.5 units is added to the position every
			// frame, so the wobble builds on the current position instead of a fixed base.
			float osc = Mathf.Sin((mBannerBounceValue / mBannerBounceDuration) * Mathf.PI * 2.0f * 1.0f);
			float offset = 0.5f;
			bannerRoot.transform.localPosition += new Vector3(offset * osc, 0.0f, 0.0f);
		}
	}
	void ResetBanner()
	{
		// If no banner is assigned, the reset does nothing and also leaves the moving and fading
		// flags as they are.
		if (bannerRoot)
		{
			bannerRoot.transform.localPosition = mBannerInitialPos;

			UISprite[] sprites = bannerRoot.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
			{
				sprite.color.a = 1.0f;
			}
			mBannerText.color.a = 1.0f;

			mBannerFading = false;
			mBannerMoving = false;
			mBannerBounceValue = 0.0f;
			mBannerBouncingLeft = false;
		}
	}
	//--------------------------------------------------

	//--------------------------------------------------
	// Call to start the banner animation
	public void AnimateBanner(BannerType bannerType)
	{
		// Resetting first lets a new call start over cleanly when a banner is already moving or
		// fading.
		ResetBanner();
		mCurrentBannerType = bannerType;
		SetBannerText(bannerType);
		mBannerMoving = true;
		mBannerMovingValue = 0.0f;
	}
	//--------------------------------------------------

	//--------------------------------------------------
	// Call to setup the animation
	public void SetUpAnimation(Vector3 offset)
	{
		// Call this before Animate. It captures the icon's current position, so calling it again
		// after the icon has moved shifts both end points.
		mInitialPos = gameObject.transform.localPosition;
		mFinalPos = mInitialPos + offset;
	}
	//--------------------------------------------------

	//--------------------------------------------------
	// Set the position between the values
	public void Animate(float val)
	{
		// val is clamped to 0..1. For example, with offset (0,-50,0), val 0.5 puts the icon at its
		// start position plus (0,-25,0).
		gameObject.transform.localPosition = Vector3.Lerp(mInitialPos, mFinalPos, Mathf.Clamp01(val));
	}

	public void Hide()
	{
		// The true argument also reaches inactive children, so sprites and colliders on disabled
		// objects get hidden as well. The SpriteText lookup below does not include inactive
		// children.
		UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
		foreach (UISprite sprite in sprites)
		{
			sprite.enabled = false;
		}

		SpriteText spriteText = GetComponentInChildren<SpriteText>();
		if (spriteText != null)
		{
			Renderer textRenderer = spriteText.gameObject.GetComponent<Renderer>();
			if(textRenderer) 
			{
				textRenderer.enabled = false;
			}
		}
		BoxCollider[] boxColliders = GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider boxCollider in boxColliders)
		{
			boxCollider.enabled = false;
		}

		// Hiding also stops any banner animation that is running.
		ResetBanner();
	}

	public void Show()
	{
		UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
		foreach (UISprite sprite in sprites)
		{
			sprite.enabled = true;
		}

		SpriteText spriteText = GetComponentInChildren<SpriteText>();
		if (spriteText != null)
		{
			Renderer textRenderer = spriteText.gameObject.GetComponent<Renderer>();
			if (textRenderer) 
			{
				textRenderer.enabled = true;
			}
		}

		BoxCollider[] boxColliders = GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider boxCollider in boxColliders)
		{
			boxCollider.enabled = true;
		}
	}
	//--------------------------------------------------

	//--------------------------------------------------
	// Set the banner text for the given banner type
	void SetBannerText(BannerType bannerType)
	{
		if (bannerType == BannerType.NewQuest)
		{
			mBannerText.Text = LocalizationText.GetText("QUEST_HUD_NEW");
		}
		else if (bannerType == BannerType.Progress)
		{
			mBannerText.Text = LocalizationText.GetText("QUEST_HUD_PROGRESS");
		}
	}
	//--------------------------------------------------
	
	//--------------------------------------------------
	// Called when icon is clicked
	void OnClickIcon()
	{
		// The first-quest tutorial closes on any click, even when the battle-tutorial check below
		// then stops the click from doing anything else.
		if (TutorialFirstQuest.Instance)
		{
			TutorialFirstQuest.Instance.Close();
		}

		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			return;
		}

		PlayerQuests playerQuests = PlayerQuests.Instance;
		QuestUIController questController = QuestUIController.Instance;
		MissionUIController missionController = MissionUIController.Instance;

		if (playerQuests != null && questController != null && missionController)
		{
			Quest quest = playerQuests.GetQuest(questID);
			if (quest != null)
			{
				bool dlcAvailable = true;
				if (dlcAvailable)
				{
					// A story quest opens the mission screen on its first click. Both branches set
					// the flag, so every later click opens the quest screen instead.
					if (!quest.missionScreenShowed && !playerQuests.IsQuestRandom(quest.ID))
					{
						missionController.ShowQuest(quest);
						quest.missionScreenShowed = true;
					}
					else
					{
						questController.ShowQuest(quest);
						quest.missionScreenShowed = true;
					}
				}
				else
				{
					DLCDownloader.ShowDLCWarning();
				}
			}
		}
	}
	//--------------------------------------------------

	// Set the icon to the celebrity/task associated with the quest
	public void SetupQuestIcon()
	{
		// Get the quest associated with this quest
		PlayerQuests playerQuests = PlayerQuests.Instance;

		// no quests ready yet
		if (playerQuests == null)
		{
			// If PlayerQuests is not available yet, the icon keeps whatever art it already has.
			return;
		}

		Quest quest = playerQuests.GetQuest(questID);

		// Choose which icon to show
		if (playerQuests.IsQuestRandom(quest.ID))
		{
			// Use the special icon for the task
			Task task = quest.task;
			if (task != null)
			{
				switch (task.taskType)
				{
					// Any task type that has no case below shows the Banquet icon.
					default:
						SetIcon(AlternateCelebrityIcon.Banquet);
						break;
					case Task.TaskType.BuyXItems:
						SetIcon(AlternateCelebrityIcon.Shopping);
						break;
					case Task.TaskType.BuySpecifiedItems:
						SetIcon(AlternateCelebrityIcon.Shopping);
						break;
					case Task.TaskType.BuyXConsumables:
						SetIcon(AlternateCelebrityIcon.Shopping);
						break;
					case Task.TaskType.SearchAllRacks:
						SetIcon(AlternateCelebrityIcon.ClosetSearch);
						break;
					case Task.TaskType.WinXStyleBattles:
						// An event quest picks its icon by comparing its destination string to the
						// location names. A destination that matches none of the four sets no
						// icon.
						if (quest.isEventQuest)
						{
							if (string.Equals(quest.destination, EventsManager.EventLocation.Banquet.ToString()))
							{
								SetIcon(AlternateCelebrityIcon.Banquet);
							}
							else if (string.Equals(quest.destination, EventsManager.EventLocation.WineCellar.ToString()))
							{
								SetIcon(AlternateCelebrityIcon.Wine);
							}
							else if (string.Equals(quest.destination, EventsManager.EventLocation.NightClub.ToString()))
							{
								SetIcon(AlternateCelebrityIcon.Club);
							}
							else if (string.Equals(quest.destination, EventsManager.EventLocation.Park.ToString()))
							{
								SetIcon(AlternateCelebrityIcon.Park);
							}
						}
						else
						{
							SetIcon(AlternateCelebrityIcon.Battle);
						}
						break;
					case Task.TaskType.FlirtWithBoyOfXManliness:
						SetIcon(AlternateCelebrityIcon.Boyfriend);
						break;
					case Task.TaskType.Celebrity:
						SetIcon(AlternateCelebrityIcon.Event);
						break;
					case Task.TaskType.IncreaseClosetSize:
						SetIcon(AlternateCelebrityIcon.ClosetPercent);
						break;
					case Task.TaskType.CompleteXEvents:
						SetIcon(AlternateCelebrityIcon.Event);
						break;
					case Task.TaskType.BuyItemsInAllRegions:
						SetIcon(AlternateCelebrityIcon.Locale);
						break;
					case Task.TaskType.FindXItems:
						SetIcon(AlternateCelebrityIcon.FindClothes);
						break;
					case Task.TaskType.GiveXGifts:
						SetIcon(AlternateCelebrityIcon.Gift);
						break;
					case Task.TaskType.IncreaseFollowersByX:
						SetIcon(AlternateCelebrityIcon.Followers);
						break;
					case Task.TaskType.ShareMessageOnFacebook:
						SetIcon(AlternateCelebrityIcon.Social);
						break;
					case Task.TaskType.VisitXFollowersBlog:
						SetIcon(AlternateCelebrityIcon.VisitFollowersBlog);
						break;
					case Task.TaskType.EnterRunwayCompetition:
						SetIcon(AlternateCelebrityIcon.EnterRunway);
						break;
					case Task.TaskType.EnterRunwayCompetitionWithClothes:
						SetIcon(AlternateCelebrityIcon.EnterRunway);
						break;
					case Task.TaskType.JudgeRunwayCompetition:
						SetIcon(AlternateCelebrityIcon.Judge);
						break;
				}	
			}
		}
		else
		{
			// Check if we have special alternate icons for this quest
			if (quest.alternateStoryQuestIcon != AlternateCelebrityIcon.None)
			{
				SetIcon(quest.alternateStoryQuestIcon);
			}
			else
			{
				SetIcon(quest.storyQuestCelebrity);
			}
		}
	}

	// Show the icon for given celebrity, Set to celebrity
	public void SetIcon(EventsManager.CelebrityNames celebrity)
	{
		// The other icon set is destroyed along with every celebrity icon that does not match.
		// This cannot be undone, so a second call cannot bring back icons removed by the first.
		DestroyImmediate(randomQuestIconsRoot);
		
		foreach (CelebrityQuestIcon icon in mListCelebIcons)
		{
			if (icon.celebrity == celebrity)
			{
				icon.Show();
			}
			else
			{
				DestroyImmediate(icon.gameObject);
			}
		}
	}

	// Show the random quest icon for given task, Set to alternateIcon
	public void SetIcon(AlternateCelebrityIcon alternateIcon)
	{
		DestroyImmediate(celebrityQuestIconsRoot);

		if (randomQuestIconsRoot)
		{
			Transform[] frames = randomQuestIconsRoot.GetComponentsInChildren<Transform>(true);
			foreach (Transform frame in frames)
			{
				// The lookup includes the root itself, so the root is skipped here. Only children
				// named "Sparkles" or named after the chosen icon survive.
				if (frame != randomQuestIconsRoot.transform && frame.name != "Sparkles" && frame.name != alternateIcon.ToString())
				{
					DestroyImmediate(frame.gameObject);
				}
			}
		}
	}

	// Spring
	public float spring(float time, float start, float delta, float duration)
	{
		// Time is turned into a 0..1 fraction of the duration, so values past the end hold the
		// final value.
		float normTime = time / duration;
		normTime = Mathf.Clamp01(normTime);

		// At normTime 0 the result is 0, and at normTime 1 the sine term is multiplied by 0, which
		// gives exactly 1. In between, a damped sine adds overshoot that fades out, so the return
		// value runs from start to start + delta.
		float ss = ((Mathf.Sin(normTime * (Mathf.PI) * (0.2f + 2.5f * normTime * normTime * normTime)) * Mathf.Pow(1.0f - normTime, 2.2f) + normTime) * (1.0f + (1.2f * (1.0f - normTime))));
		return start + (delta * ss);
	}

	void DisplaySprites(GameObject go, bool show)
	{
		// Only active widgets are found here, because no includeInactive argument is passed.
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		
		foreach (UIWidget w in widgets)
		{
			w.enabled = show;
		}
	}
}
