/*
 * Tracks a progress count against the thresholds in stages and stores it in Profile under keys
 * built from the runtime type name. Awake adds each instance to the static list and loads its
 * values, and OnAboutToSave writes them back when Profile raises onAboutToSave. Advance<T> hands
 * an amount to the virtual OnAdvance of every live instance of T. The two completion pop-ups read
 * the stage at mCurrentGoal, and their OK button leads to PostTimeline, which reads the stage at
 * mCurrentGoal - 1.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class uses the Profile class to store achievement values, as well as save them to the profile.
/// Example usage: Achievement.Advance<SomeAchievement>(amount)
/// </summary>

[AddComponentMenu("Internal/Achievement")]
public class Achievement : MonoBehaviour
{
	/// <summary>
	/// Used only as the sort key in SortAchievementByID; ties keep a zero compare result.
	/// </summary>
	public float id = -1;
	public UISprite sprite;
	
	public Item gift;
	public int[] giftIDs; 
	public int[] stagesWithGifts;
	/// <summary>
	/// Index into giftIDs for the next gift; it is saved under the type name plus "GIFT".
	/// </summary>
	protected int mCurrentGift = 0;
	
	/// <summary>
	/// Progress thresholds, one per ribbon, so totalRibbons is their count.
	/// </summary>
	public int[] stages;
	public int[] achievementIDs;
	protected string mTitle = "EXTRA_TEXT_061";  // Congratulations
	protected string mShortName;
	protected string mDescription;
	
	protected int mProgress = 0;
	/// <summary>
	/// Index into stages of the goal being worked on; it is saved under the type name plus "CG".
	/// </summary>
	protected int mCurrentGoal = 0;
	protected int BITrackingNameIndex = -1;
	
	public string shortName { get { return LocalizationText.GetText(mShortName); } }
	public string description { get { return LocalizationText.GetText(mDescription); } }
	public int totalRibbons { get { return (stages != null) ? stages.Length : 0; } }
	
	private TextureResource mThumb;
	
	/// <summary>
	/// How many ribbons are unlocked so far
	/// </summary>

	public virtual int earnedRibbons
	{
		// Scans from the last stage down and returns the 1-based position of the first threshold
		// met; with stages {10,50,100} and progress 60, 100 fails, 50 passes and the result is 2.
		get
		{
			if (stages != null)
			{
				int max = stages.Length;
				while (max > 0) { int val = stages[--max]; if (mProgress >= val) return max + 1; }
			}
			return 0;
		}
	}

	/// <summary>
	/// Percentage of the path towards the completion of the next ribbon
	/// </summary>

	public virtual float percentToNextRibbon
	{
		// Each passed threshold becomes the new start; with stages {10,50,100} and progress 30 the
		// result is (30-10)/(50-10) = 0.5. Progress at or past the last stage gives 1.
		get
		{
			if (stages == null || stages.Length == 0) return 0f;

			int start = 0;

			foreach (int val in stages)
			{
				if (mProgress < val) return Mathf.Clamp01((float)(mProgress - start) / (val - start));
				start = val;
			}
			return 1f;
		}
	}

	/// <summary>
	/// Once mCurrentGoal runs past the end, the last stage is returned.
	/// </summary>
	public virtual int NextRequirement()
	{
		if (mCurrentGoal < stages.Length)
			return stages[mCurrentGoal];
		return stages[stages.Length-1];
	}

	/// <summary>
	/// Holds every instance between Awake and OnDestroy, in Awake order until SortList runs.
	/// </summary>
	public static List<Achievement> list = new List<Achievement>();
	public static List<string> UnlockedLanvoNoList = new List<string>();

	public static void SortList () { list.Sort(SortAchievementByID); }

	static int SortAchievementByID(Achievement a, Achievement b)
	{
		if(a.id < b.id)
			return -1;
		else if(a.id > b.id)
			return 1;
		else 
			return 0;
	}

	private string mShareText;

	/// <summary>
	/// The three keys read here must match the ones OnAboutToSave writes, so renaming the class
	/// loses saved progress; with no Profile the fields keep their defaults.
	/// </summary>
	void Awake ()
	{
		list.Add(this);
		Profile.onAboutToSave += OnAboutToSave;

		Profile p = Profile.Instance;
		if (p != null)
		{
			mProgress = p.GetInt(GetType().ToString());
			string key = GetType().ToString() + "CG";
			mCurrentGoal = p.GetInt(key);
			key = GetType().ToString() + "GIFT";
			mCurrentGift = p.GetInt(key);
		}
	}
	
	protected virtual void Start()
	{
		// Appends the IDs of the first mCurrentGoal entries of achievementIDs, last to first, so
		// achievementIDs needs at least mCurrentGoal entries.
		for(var achievementToLoadLanvoNoIndex = mCurrentGoal; achievementToLoadLanvoNoIndex > 0; achievementToLoadLanvoNoIndex--)
			UnlockedLanvoNoList.Add(achievementIDs[achievementToLoadLanvoNoIndex-1].ToString());
	}

	void OnDestroy ()
	{
		list.Remove(this);
		// Unsubscribing stops the static event from calling into a destroyed instance.
		Profile.onAboutToSave -= OnAboutToSave;
	}

	void OnAboutToSave (Profile pro)
	{
		pro.Set(GetType().ToString(), mProgress);
		string key = GetType().ToString() + "CG"; // CG = "currentGoal"
		pro.Set(key, mCurrentGoal);
		key = GetType().ToString() + "GIFT";
		pro.Set(key, mCurrentGift);
	}

	/// <summary>
	/// The is test also matches subclasses of T, and every match is advanced, not just the first.
	/// </summary>
	public static void Advance<T> (int val = 1) where T : Achievement
	{
		foreach (Achievement ach in list)
		{
			if (ach is T)
			{
				if (ach.OnAdvance(val))
				{
					Debug.Log("Achievement levelled up: " + ach.GetType());
				}
			}
		}
	}
	
	/// <summary>
	/// The base type never levels up; derived types supply the logic.
	/// </summary>
	protected virtual bool OnAdvance (int val) { return false; }
	
	/// <summary>
	/// Popups
	/// </summary>
	protected class ClickOkayDelegate : GiftPopUpUI.GiftPopUpCallbacksDelegate
	{
		private Achievement m_Achievement;

		public ClickOkayDelegate(Achievement _Achievement)
		{
			m_Achievement = _Achievement;
		}

		/// <summary>
		/// Routes the gift pop-up's OK button to PostTimeline.
		/// </summary>
		public override void OnClickOkay()
		{
			m_Achievement.PostTimeline();
		}
	}

	/// <summary>
	/// Called by name from the warning pop-up built in ShowCompletionPopUp.
	/// </summary>
	void OnClickShare()
	{
		if (!string.IsNullOrEmpty(mShareText))
		{
			ShareUI shareUI = ShareUI.Instance;
			if (shareUI != null)
			{
				shareUI.Share(mShareText, Blog.EntryType.Cash.ToString(), null, ShareUI.ShareLocations.AchievementCompleted);
			}

			// The text is kept while offline, so sharing can be tried again.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				mShareText = null;
			}
		}
	}

	void OnClickOk()
	{
		PostTimeline();
	}
	
	protected virtual void PostTimeline()
	{
		// Post to opengraph
		string description = string.Format( LocalizationText.GetText(mDescription, true), LocalizationText.GetFormattedNumber(stages[mCurrentGoal != 0 ? mCurrentGoal - 1 : 0], false, false) );

		// The description uses the last goal reached: mCurrentGoal 2 formats stages[1], and a goal
		// of 0 falls back to stages[0].
		OpengraphManager.PostTimeline(OpengraphManager.Types.Achievement, new string[] {LocalizationText.GetText(mShortName, true), description, GetType().ToString()});

		// Unready any callbacks still waiting from when this achievement was unlocked, otherwise the achievements will pop up again on the next gift pop up
		if (GiftPopUpUI.Instance != null && GiftPopUpUI.Instance.CallbacksDelegate != null)
			GiftPopUpUI.Instance.CallbacksDelegate = null;
	}
	
	/// <summary>
	/// Reads stages[mCurrentGoal], so mCurrentGoal must still be a valid index when this runs.
	/// </summary>
	protected void ShowCompletionPopUp()
	{
		// The tracking event is skipped while the index keeps its default of -1.
		if(BITrackingNameIndex >= 0)
			FashionistaEventTracker.Instance.RegisterEvent("Achievement Unlocked Through Gameplay", new object[] {
				BITrackingNameIndex, 
				PlayerStats.LevelToLevelIndex(PlayerStats.Instance.level),
				22,
				0});
		
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);

		if (PlayerStats.Instance)
		{
			mShareText = string.Format( LocalizationText.GetText("FACEBOOK_POST_QUESTCOMPLETE"), PlayerStats.Instance.name, LocalizationText.GetText(mShortName));
		}

		string formattedGoal = LocalizationText.GetFormattedNumber(stages[mCurrentGoal], false, false);
		string theMessage = LocalizationText.GetText(mShortName) + "\n" + string.Format(LocalizationText.GetText(mDescription), formattedGoal);
		
		// The buttons invoke OnClickOk and OnClickShare on this component by method name.
		WarningPopUp.Show(theMessage, LocalizationText.GetText(mTitle), LocalizationText.GetText("GLOBAL_OK"), LocalizationText.GetText("GLOBAL_SHARE"), null,
			MessageBox.IconType.None, false, this, "OnClickOk", "OnClickShare", null, null, -1,
			UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue);
	}
	
	protected void ShowCompletionGiftPopUp()
	{
		GiftPopUpUI shareUI = GiftPopUpUI.Instance;
		// Without a GiftPopUpUI nothing is shown, played or tracked.
		if (shareUI)
		{
			PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);

			if (PlayerStats.Instance)
			{
				mShareText = string.Format( LocalizationText.GetText("FACEBOOK_POST_QUESTCOMPLETE"), PlayerStats.Instance.name, LocalizationText.GetText(mShortName));
			}
			
			string gMessage = string.Empty;
			if(gift != null)
				gMessage = LocalizationText.GetText("GIFT_FROMACHIEVEMENT") + "\n" + gift.name;
			else
				gMessage = LocalizationText.GetText("GIFT_FROMACHIEVEMENT");
			
			// PostTimeline later sets this delegate back to null.
			shareUI.CallbacksDelegate = new ClickOkayDelegate(this);
			shareUI.SetShareText(mShareText);

 			string formattedGoal = LocalizationText.GetFormattedNumber(stages[mCurrentGoal], false, false);
			string theMessage = LocalizationText.GetText(mShortName) + "\n" + string.Format(LocalizationText.GetText(mDescription), formattedGoal);

			// The gift shown is giftIDs[mCurrentGift], so that index must be in range.
			shareUI.DisplayGift(LocalizationText.GetText(mTitle), theMessage, GiftPopUpUI.IconType.None, giftIDs[mCurrentGift], gMessage);
			
			Database database = Database.Instance;
			// Tracking here needs both a Database and a non-negative index.
			if(database)
			{
				Item giftItem = database.GetItem(giftIDs[mCurrentGift]);
				if(BITrackingNameIndex >= 0)
					FashionistaEventTracker.Instance.RegisterEvent("Achievement Unlocked Through Gameplay", new object[] {
						BITrackingNameIndex, 
						PlayerStats.LevelToLevelIndex(PlayerStats.Instance.level),
						Limbs.GetSlotCategory(giftItem.slot),
						giftItem.bi_tracking_ID});
			}
		}
	}
}
