/*
 * Runs the blog scene. A static blog type, set by GoToBlog before the scene loads, decides whether
 * the player's own blog or an external one is shown. Start resolves that blog, fills the followers
 * label and headline, and builds paging state. It then fills the scroll list with a header on the
 * first page, the current page's entries and, when there are several pages, a footer holding the
 * pager. The header's status box and theme buttons write back to the blog, and status edits pass a
 * banned-word check first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Blog/BlogUIController")]
public class BlogUIController : MonoBehaviour
{
	/// <summary>
	/// Set by the first Start that runs and not cleared anywhere in this class, so a later
	/// controller leaves Instance pointing at the first one.
	/// </summary>
	private static BlogUIController mInstance;

	public enum BlogType
	{
		Player,
		External,
	};
	/// <summary>
	/// Static so the value survives the scene load that GoToBlog starts; FindCurrentBlog reads it
	/// in the new scene's Start.
	/// </summary>
	public static BlogType blogType = BlogType.Player;

	[HideInInspector]
	public Blog currentBlog;
	
	public static BlogUIController Instance { get { return mInstance; } }

	/// <summary>
	/// Status text as currently shown, either the blog's status or a localized default when that is
	/// empty; OnEditStatus compares edits against it and puts it back after a banned word.
	/// </summary>
	private string mDisplayedBlogStatus = string.Empty;
	
	public LocalizationKey headline;
	public LocalizationKey defaultStatus;
	
	public UIScrollList scrollList;
	public GameObject headerPrefab;
	public GameObject footerPrefab;
	public GameObject itemPrefab;
	
	public GameObject followersButtonRoot;
	public SpriteText lblFollowers;
	public SpriteText lblHeadline;

	private UIEZInput mTxtStatus;
	private UIRadioButtonGroup mCurrentTheme;
	
	public int maxDisplayItems = 5;
	private PagingInfo mPagingInfo;
	
	private HUDController mHudController;
	private FullScreenBusyIndicator mBusyIndicator;
	
	public static void GoToBlog(BlogType theBlogType)
	{
		blogType = theBlogType;
		LoadingScreen.Load("BlogUI");
	}
	
	private void ResetPagingInfo()
	{
		if (currentBlog != null && currentBlog.entries != null)
		{
			
			// Page size and total entry count go to PagingInfo with ResetScrollList as its
			// callback; when the blog or its entry list is null, mPagingInfo stays null and
			// ResetScrollList builds nothing.
			mPagingInfo = new PagingInfo(maxDisplayItems, currentBlog.entries.Count, ResetScrollList);
		}
	}
	
	private void ResetScrollList()
	{
		if (scrollList != null && itemPrefab != null && mPagingInfo != null && currentBlog != null && currentBlog.entries != null)
		{
			// The list is rebuilt from scratch each time, and clearing first stops the previous
			// page's rows, header or footer from staying in it.
			scrollList.ClearList(true);
			
			// Only the first page carries the header with the status box and theme buttons.
			if (mPagingInfo.pageIndex == 0)
			{
				AddHeader();
			}
			
			
			int itemCount = 0;
			
			// The range is inclusive at both ends and must lie wholly inside the entry list;
			// otherwise no rows are made and only the header and footer can appear.
			if (currentBlog.entries.Count > 0 && mPagingInfo.minRangeIndex >= 0 && mPagingInfo.maxRangeIndex < currentBlog.entries.Count)
			{
				for (int displayIndex = mPagingInfo.minRangeIndex; displayIndex <= mPagingInfo.maxRangeIndex; displayIndex++)
				{
					itemCount++;
					
					Blog.Entry entry = currentBlog.entries[displayIndex];
					
					UIListItemContainer container = (UIListItemContainer)scrollList.CreateItem(itemPrefab);
						
					BlogEntryController theBlogEntryController = Tools.FindFirstChild<BlogEntryController>(container.gameObject);
					if (theBlogEntryController)
					{
						// The entry controller gets the absolute index into currentBlog.entries,
						// not the row's position on the page.
						theBlogEntryController.InitBlogEntry(this, displayIndex);
					}
					else
					{
						Debug.LogWarning("Could not find BlogEntryController");
					}
						
					SpriteText theSpriteText = Tools.FindChildWithPrefix<SpriteText>(container.gameObject, "TxtEntry");
					if (theSpriteText)
					{
						theSpriteText.Text = entry.GetText(Blog.Entry.Location.Blog);
					}
					else
					{
						Debug.LogWarning("Could not find blog entry text");
					}
					
					SpriteText theSpriteText2 = Tools.FindChildWithPrefix<SpriteText>(container.gameObject, "TxtTitle");
					if (theSpriteText2)
					{
						theSpriteText2.Text = entry.title;
					}
					else
					{
						Debug.LogWarning("Could not find blog entry title");
					}
					
					UIStateToggle theStateToggle = Tools.FindChildWithPrefix<UIStateToggle>(container.gameObject, "Icon");
					if (theStateToggle)
					{
						// The icon state is looked up by the enum member name of entry.type, so
						// renaming a member changes which state is requested.
						theStateToggle.SetState(entry.type.ToString());
					}
					else
					{
						Debug.LogWarning("Could not find blog entry icon");
					}
				}
			}

			UIEZSlider theSlider = Tools.FindFirstChild<UIEZSlider>(scrollList.gameObject);
			if (theSlider != null)
			{
				// The scroll list's slider is switched off on every rebuild.
				theSlider.gameObject.SetActiveRecursively(false);
			}
			else
			{
				Debug.LogError("NULL slider.  Check: " + Tools.GetHierarchy(gameObject));
			}

			// The footer with the pager is added only when there is more than one page.
			if (mPagingInfo.numPages > 1)
			{
				AddFooter();
			}
		}
	}
	
	private void AddHeader()
	{
		if (scrollList && headerPrefab && currentBlog)
		{
			UIListItemContainer container = (UIListItemContainer)scrollList.CreateItem(headerPrefab);
			
			if (container)
			{
				// The status box and theme group are found again on each header creation because
				// ClearList replaced the previous header, and the handlers are attached to the new
				// instances.
				mTxtStatus = Tools.FindFirstChild<UIEZInput>(container.gameObject);
				if (mTxtStatus)
				{
					mTxtStatus.onEdit += OnEditStatus;
					// mDisplayedBlogStatus must already be set here, which is why Start calls
					// SetHeadlineAndStatus before ResetScrollList.
					mTxtStatus.text = mDisplayedBlogStatus;

					// This compares references with the player's singleton, and for any other blog
					// the status box is disabled so it cannot be edited.
					if (currentBlog != PlayerBlog.Instance)
					{
						mTxtStatus.enabled = false;
					}
				}
				else
				{
					Debug.LogError("NULL UIEZInput.  Check: " + Tools.GetHierarchy(container.gameObject));
				}
				
				mCurrentTheme = Tools.FindFirstChild<UIRadioButtonGroup>(container.gameObject);
				if (mCurrentTheme)
				{
					mCurrentTheme.onSelectionChanged += OnClickTheme;
					// The selection starts at the blog's stored theme, and OnClickTheme writes the
					// user's changes back to currentBlog.themeID.
					mCurrentTheme.selection = currentBlog.themeID;
				}
				else
				{
					Debug.LogError("NULL UIRadioButtonGroup.  Check: " + Tools.GetHierarchy(container.gameObject));
				}
			}
		}
	}
	
	private void OnClickTheme(int themeID)
	{
		if (currentBlog != null)
		{
			currentBlog.themeID = themeID;
		}
	}
	
	private void AddFooter()
	{
		if (scrollList && footerPrefab)
		{
			UIListItemContainer container = (UIListItemContainer)scrollList.CreateItem(footerPrefab);
			
			if (container)
			{
				PagingController theController = Tools.FindFirstChild<PagingController>(container.gameObject);
				if (theController != null)
				{
					// The pager receives the same PagingInfo instance whose callback rebuilds this
					// list.
					theController.SetPagingInfo(mPagingInfo);
				}
				else
				{
					Debug.LogError("NULL pagingController.  Check: " + Tools.GetHierarchy(container.gameObject));
				}
			}
		}
	}
	
	private void SetFollowersButton()
	{
		// The follower count applies only to the player's own blog and shows 0 while PlayerStats
		// is missing; for any other blog the whole button root is hidden.
		if (currentBlog == PlayerBlog.Instance)
		{
			int followers = 0;
			
			if (PlayerStats.Instance != null)
			{
				followers = PlayerStats.Instance.followers;
			}
			
			if (lblFollowers != null)
			{
				lblFollowers.Text = followers.ToString();
			}
		}
		else if (followersButtonRoot != null)
		{
			followersButtonRoot.SetActiveRecursively(false);
		}
	}
	
	private void SetHeadlineAndStatus()
	{
		if (currentBlog != null)
		{
			if (lblHeadline != null)
			{
				// headline.text serves as a format string whose {0} receives the blog's username.
				lblHeadline.Text = string.Format(headline.text, currentBlog.username);
			}
			else
			{
				Debug.LogError("NULL lblHeadline.  Check: " + Tools.GetHierarchy(gameObject));
			}

			// A null or empty status falls back to a localized default text.
			mDisplayedBlogStatus = currentBlog.status;
			if (string.IsNullOrEmpty(mDisplayedBlogStatus))
				mDisplayedBlogStatus = LocalizationText.GetText("BLOG_DEFAULT_STATUS_2");
			m_PreviousText = mDisplayedBlogStatus;
		}
		else
		{
			Debug.LogError("NULL currentBlog.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}

	private void Start()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
		
		// Order matters here: every step below needs currentBlog, and the paging info must exist
		// before the list is built.
		currentBlog = FindCurrentBlog();
		
		SetFollowersButton();
		SetHeadlineAndStatus();
		ResetPagingInfo();
		ResetScrollList();
		
		// Arriving in the blog during the TakingPictures tutorial resets that tutorial.
		if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures)
		{
			TutorialManager.Instance.ResetTutorial();
		}
		
		// Only visits to an external blog are reported to PlayerQuests.
		if (blogType == BlogType.External && PlayerQuests.Instance)
		{
			PlayerQuests.Instance.UpdateFollowerBlogVisited();
		}
	}
	
	public static Blog FindCurrentBlog()
	{
		if (blogType == BlogType.Player)
		{
			return PlayerBlog.Instance;
		}
		else
		{
			return ExternalBlog.Instance;
		}
	}
	
	private void Update()
	{
		// The HUDController may not exist yet, so the lookup is retried each frame; once it is
		// found, the HUD is hidden once and not looked up again.
		if (mHudController == null)
		{
			mHudController = HUDController.Instance;
			if (mHudController != null)
			{
				mHudController.SetMode(HUDController.Mode.Hidden, gameObject);
			}
		}
		// Enter acts as back, but only while no touches are active and the loading screen is in
		// its Ready stage; an open popup is closed instead of leaving the scene.
		if (message_reciver_h.getKeyState((int)KeyAction.REWARDKEYS.ENTER_KEY))
		{
			if (Input.touchCount <= 0 && LoadingScreen.Instance.GetLoadingStage() == (int)LoadingScreen.Stage.Ready)
			{
				if (PopUpManager.Instance.Active() == false)
					OnClickBack();
				else
				{
					// A warning popup is closed directly; otherwise the popup manager handles the
					// back action.
					if(WarningPopUp.Instance)
						WarningPopUp.Instance.Close();
					else 
						PopUpManager.Instance.OnClickBack();
				}
			}
		}
		
		
		// This is checked every frame, and once a banned word is flagged, the check coroutines
		// started by name are stopped.
		if (BannedWords.badWordFound) {
			StopCoroutine("CheckBadWords");
			StopCoroutine("BannedWords.ContainsBannedWord");
		}

		// Once quest 6 is completed, tutorial elements are cleared on every frame.
		if ((PlayerQuests.Instance && PlayerQuests.Instance.IsQuestCompleted(6)) && TutorialManager.Instance) {
			TutorialManager.Instance.ClearTutorialElements();
		}
		
		// Any menu that becomes active while the blog is up is hidden on the next frame.
		if(MenuController.IsAnyMenuActive())
		{
			Debug.Log("Active Menu");
			MenuController.currentMenu.Hide();
		}
	}
	
	private void StartBusyIndicator()
	{
		// Ending any previous indicator first means that at most one is held in mBusyIndicator.
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(false, true, true, true);
	}
	
	private void StopBusyIndicator()
	{
		if (mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	/// <summary>
	/// Shows a busy indicator while BannedWords.ContainsBannedWord runs; callers read the outcome
	/// from BannedWords.badWordFound afterward.
	/// </summary>
	public IEnumerator CheckBadWords(string text) {
		StartBusyIndicator();
		yield return StartCoroutine(BannedWords.ContainsBannedWord(text));
		StopBusyIndicator();
	}
	private string m_PreviousText = string.Empty;	
	private IEnumerator OnEditStatus(string text, bool isKeyboardDone)
	{
		// Acts only on the player's own blog and only once the keyboard reports that it is done,
		// so partial typing is not checked or saved.
		if (currentBlog == PlayerBlog.Instance && isKeyboardDone)
		{
			
			yield return StartCoroutine (CheckBadWords(text));
			
			// A banned word puts the old status back in the box and saves nothing.
			if (BannedWords.badWordFound)
			{
				mTxtStatus.text = mDisplayedBlogStatus;
			}
			else if (mDisplayedBlogStatus != text)
			{
				// Only a changed status is saved, and the displayed copy, the player's blog and
				// the quest progress are updated together.
				mDisplayedBlogStatus = text;
				PlayerBlog.Instance.status = text;
				
				if (PlayerQuests.Instance)
				{
					PlayerQuests.Instance.UpdateBlogStatusLine();
				}
			}
			// The flag is reset after every finished edit, whether or not a banned word was found.
			BannedWords.s_badWordFound = false;
			StopCoroutine("CheckBadWords");
			StopCoroutine("BannedWords.ContainsBannedWord");

		}
	}
	
	private void OnClickFollowers()
	{
		// When a previous menu would be restored, it is told not to remain and is hidden before
		// the scene is left for the social screen.
		if (MenuController.ShowLastMenu())
		{
			MenuController.MenuShouldRemain(false);
			MenuController.lastMenu.Hide();
		}
		// GotoSocialUI runs once the previous scene is ready and opens SocialUI there.
		Exit(new GotoSocialUI());
	}
	
	private void OnClickBack()
	{
		// Back restores the last menu when there is one, then returns to the previous scene with
		// no extra setup.
		if (MenuController.ShowLastMenu())
			MenuController.lastMenu.Show();
		Exit(null);
	}
	
	private void Exit(LoadingScreen.SceneSetup sceneSetup)
	{
		LoadingScreen.LoadPrevious(sceneSetup);
	}
	
	private class GotoSocialUI : LoadingScreen.SceneSetup
	{
		public override void OnSceneReady(string sceneName)
		{
			SocialUI theSocialUI = SocialUI.Instance;
			if (theSocialUI != null)
			{
				theSocialUI.Show();
			}
		}
	}
	
	private void OnClickEdit()
	{
	}
	
	public void OnClickShare(int entryIndex)
	{
		// With no network reachable, a one-button warning is shown and nothing is shared.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			//no internet connection
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_180"),
														 LocalizationText.GetText("EXTRA_TEXT_035"),
														 LocalizationText.GetText("GLOBAL_OK"));
			return;
		}
		ShareUI theShareUI = ShareUI.Instance;
		if (theShareUI != null && currentBlog != null && currentBlog.entries != null)
		{
			// An out-of-range index shares nothing.
			if (entryIndex >= 0 && entryIndex < currentBlog.entries.Count)
			{
				Blog.Entry entry = currentBlog.entries[entryIndex];
				// The share uses the entry's share-location text, its type name and MyBlog as the
				// share location.
				theShareUI.Share(entry.GetText(Blog.Entry.Location.Share), entry.type.ToString(), null, ShareUI.ShareLocations.MyBlog);
			}
		}
	}
}
