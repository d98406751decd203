/*
 * A pop-up that shows one page of a contest leaderboard in a fixed set of row objects, and
 * switches between an all-players view, a friends view and the player's own ranking. Choosing a
 * tab or a page clears the rows, starts a busy indicator and queries the leaderboard.
 * OnQueryResult then stops the indicator, reports any error and refills the rows through
 * RefreshLeaderboard. Selecting a row deserializes that row's contest entry into mActiveEntry,
 * which Update uses to total the entry's style scores and to bring an NPC dressed in its clothes
 * on screen. leaderboardType decides which header and columns are visible, so it is set before the
 * header and columns are rebuilt.
 */
using UnityEngine;

public class LeaderboardUI : PopUp
{	
	/// <summary>
	/// Failure reasons passed to OnQueryResult, whose switch picks the warning text and, for some
	/// codes, leaves this pop-up for another screen.
	/// </summary>
	public enum ErrorType
	{
		None,
		Unknown,		
		NotInContest,
		NotInSocialNetwork,
		DontHaveFollowers,
		FollowersNotLoadedYet,
		
	}
	
	/// <summary>
	/// Selects the column layout: CommonLeaderboard shows rank and name, FriendsLeaderboard shows
	/// friend rank, level, follower name, SNS icon and avatar.
	/// </summary>
	public enum LeaderboardType
	{
		CommonLeaderboard,
		FriendsLeaderboard,
	}
	
	/// <summary>
	/// Name prefixes of the SpriteText children that Tools.FindChildWithPrefix looks up inside each
	/// row object, so row prefabs need children with these prefixes.
	/// </summary>
	private const string NameTextField = "Text - Name";
	private const string RankTextField = "Text - Rank";
	private const string FriendRankTextField = "Text - FriendRank";
	private const string FriendLevelTextField = "Text - FriendLevel";
	private const string FollowerTextField = "Text - Follower";
	/// <summary>
	/// Board whose page is displayed. While it is null, Update picks the all-players board through
	/// OnClickAll.
	/// </summary>
	private LeaderboardManager.Leaderboard mActiveLeaderboard = null;
	/// <summary>
	/// True between Show and Hide. It gates NPC updates, hiding the character on selection, and
	/// page button updates.
	/// </summary>
	private bool mIsShown = false;
	private ContestManager.ContestEntry mActiveEntry = null;
	/// <summary>
	/// Avatar mover for the selected entry. When it is null, the next Update builds one if an entry
	/// is selected.
	/// </summary>
	private DummyNPC.NPCMover mNPCMover = null;
	/// <summary>
	/// Indicator held while a query is pending. StartBusyIndicator keeps at most one.
	/// </summary>
	private FullScreenBusyIndicator mBusyIndicator = null;
	
	public GameObject avatarPosition = null;
	public GameObject pageUpButton = null;
	public GameObject pageDownButton = null;
	/// <summary>
	/// One object per visible position. avatarRenderer, facebookIcons and gliveIcons are indexed by
	/// the same position, so they need at least as many elements as there are filled rows.
	/// </summary>
	public GameObject[] listEntries = null;
	public Transform busyIndicatorColliderTransform = null;
	public UIRadioButtonGroup currentEntry = null;
	public GameObject styleIcons;
	public SpriteText txtNighStyle;
	public SpriteText txtCasualStyle;
	public SpriteText txtFormalStyle;		
	
	public GameObject commonHeader;
	public GameObject followerHeader;
	public LeaderboardType leaderboardType = LeaderboardType.CommonLeaderboard;
	public MeshRenderer[] avatarRenderer;
	public GameObject[] facebookIcons;
	public GameObject[] gliveIcons;
	public Texture originalTexture;
	public override bool stopBGM
	{
		get { return true; }
	}

	public override bool destroyOnPop
	{
		get { return true; }
	}
	
	// Use this for initialization
	public void Awake() {
		// mActiveLeaderboard is already null here, so this call changes nothing, and the first
		// board is picked later in Update.
		SetActiveLeaderboard(null);
	}
	
    /// <summary>
    /// Instantiates the prefab held by PopUpManager. Returns null and logs an error when no manager
    /// exists.
    /// </summary>
    private static LeaderboardUI Create()
    {
        LeaderboardUI popup = null;

        PopUpManager popUpManager = PopUpManager.Instance;
        if (popUpManager != null)
        {
            popup = popUpManager.CreatePopUp<LeaderboardUI>(popUpManager.leaderboardUI); 
        }
        else
        {
			Debug.LogError("NULL PopUpManager"); 
	    }
        return popup;
    }
    public static void Display()
    {
        LeaderboardUI popup = Create();
        if (popup != null)
        {
            popup.PushPopUp();
        }
    }
    private void PushPopUp()
    {
    	// Ensure we have a leaderboard amount for the contest
		if(ContestManager.Instance != null && listEntries != null)
			ContestManager.Instance.ResetLeardboards(listEntries.Length);
		
        Push();
		// Only the layout is set here. The board itself is chosen by Update, because
		// mActiveLeaderboard is still null.
		SetLeaderboardType(LeaderboardType.CommonLeaderboard);
		ChangeHeaderType();
    }
	
	/// <summary>
	/// Row i shows list[i] of the active page. Rows past list.Count, and all rows when
	/// clearLeaderboard is true or there is no data, are deactivated. For example, with 6 rows and
	/// a 4-item list, rows 0 to 3 are filled and rows 4 and 5 are hidden. entryToSelect defaults to
	/// 0. On the own-ranking board it becomes the row whose entry name matches the player's current
	/// entry. The header and columns are then rebuilt, and that row is selected.
	/// </summary>
	public void RefreshLeaderboard(bool clearLeaderboard) {
		int entryToSelect = 0;
		if(listEntries != null) {
			// Textures are reset first, so a row that has no avatar this time does not keep a
			// previous user's picture.
			foreach(MeshRenderer renderer in avatarRenderer) {
				renderer.material.mainTexture = originalTexture;
			}
			int count = 0;
			string entryName = string.Empty;
			// Clear the current entry name when playing your own leaderboard since that might
			// change when new entries are added
			if(mActiveLeaderboard != null && mActiveLeaderboard == ContestManager.Instance.leaderboardMe) {
				// A freshly built contest entry for the player gives the name to search for among
				// the rows.
				ContestManager.ContestEntry currentContestEntry = ContestManager.CreateContestEntry();
				if(currentContestEntry != null)
					entryName = currentContestEntry.entryName;
			}
			foreach(GameObject entryObject in listEntries) {
				if(entryObject != null) {
					// when clear is false, that means the leaderboard is loaded and ok, so set the sel entry on the leaderboard you have open, 
					if(!clearLeaderboard && mActiveLeaderboard != null && mActiveLeaderboard.list != null) {
						if(count >= 0 && count < mActiveLeaderboard.list.Count) {
							// The row's customData is deserialized into a contest entry, which
							// feeds the level column in the friends layout.
							LeaderboardManager.LeaderboardRow row = mActiveLeaderboard.list[count] as LeaderboardManager.LeaderboardRow;
							string customData = row.customData;
							
							ContestManager.ContestEntry contestEntry = null;
							Blog.BlogSerializer.SerializeFromString(ref customData, ref contestEntry);
							
							if(row != null) {
								entryObject.SetActiveRecursively(true);
								SpriteText txtName = Tools.FindChildWithPrefix<SpriteText>(entryObject, NameTextField);
								SpriteText txtRank = Tools.FindChildWithPrefix<SpriteText>(entryObject, RankTextField);
								SpriteText txtFriendRank = Tools.FindChildWithPrefix<SpriteText>(entryObject, FriendRankTextField);
								SpriteText txtFriendLevel = Tools.FindChildWithPrefix<SpriteText>(entryObject, FriendLevelTextField);
								SpriteText txtFollower = Tools.FindChildWithPrefix<SpriteText>(entryObject, FollowerTextField);
								if (leaderboardType == LeaderboardType.CommonLeaderboard) {
									if(txtRank != null)
										txtRank.Text = row.rank.ToString();
									else
										Debug.LogError(string.Format("Expected to find child named {0} Check: {1}", RankTextField, Tools.GetHierarchy(entryObject)));
									if(txtName != null)
										txtName.Text = row.displayName;
									else
										Debug.LogError(string.Format("Expected to find child named {0} Check: {1}", NameTextField, Tools.GetHierarchy(entryObject)));
									// The common layout hides this row's SNS icons and avatar.
									facebookIcons[count].SetActiveRecursively(false);
									gliveIcons[count].SetActiveRecursively(false);
									avatarRenderer[count].enabled = false;
								} else {
									// At most one icon shows, chosen by the row's SNS. Any other
									// SNS value shows neither.
									bool showFacebookIcon = false, showGliveIcon = false;
									if(row.sns == SocialPlugin.SNS.FACEBOOK) {
										showFacebookIcon = true;
									} else if(row.sns == SocialPlugin.SNS.LANVONO) {
										showGliveIcon = true;
									}
									facebookIcons[count].SetActiveRecursively(showFacebookIcon);
									gliveIcons[count].SetActiveRecursively(showGliveIcon);
									if(row.sns == SocialPlugin.SNS.NONE) {
										avatarRenderer[count].enabled = false;
									} else {
										// The avatar is requested once. Its texture is applied
										// only if it is already available; otherwise the original
										// texture set above stays.
										SocialAvatar socialAvatar = new SocialAvatar();
										socialAvatar.Update(true, row.sns, row.uId, false);
										avatarRenderer[count].enabled = true;
										if(avatarRenderer[count] && socialAvatar.state == SocialAvatar.State.TextureAvailable)
											avatarRenderer[count].material.mainTexture = socialAvatar.texture;
									}
									
									// A rank of 0 is shown as a dash.
									if(row.rank == 0)
										txtFriendRank.Text = "-";
									else
										txtFriendRank.Text = row.rank.ToString();
									
									// show name depending on sns						
									if(row.sns != SocialPlugin.SNS.NONE && !string.IsNullOrEmpty(row.uId)) {								
										string userName = SocialPlugin.SNS_GetUserName(row.sns, row.uId);										
										if(!string.IsNullOrEmpty(userName)) {
											string str_username = userName;
											// Names over 11 characters are cut to their first 11.
											// A 14-character name loses its last 3. An empty
											// lookup leaves the field's previous text.
											if(userName.Length > 11 ) {
												str_username = userName.Remove(11);
											}											
											txtFollower.Text = str_username;
										}
									} else {
										// Rows without an SNS identity show the local player's
										// name.
										Player player = Player.Instance;
										txtFollower.Text = player.name;
									}
									if(contestEntry != null)
										txtFriendLevel.Text = contestEntry.level.ToString();
								}
								// when opening a leaderboard, select the current user and show their clothes
								if(!string.IsNullOrEmpty(entryName)) {
									ContestManager.ContestEntry rowEntry = null;
									string stringEntryname = row.customData;
					                Blog.BlogSerializer.SerializeFromString<ContestManager.ContestEntry>(ref stringEntryname, ref rowEntry);
					            
									// Only the first match is taken, because entryName is cleared
									// once it is found.
									if(rowEntry != null && rowEntry.entryName == entryName) {
										entryName = string.Empty;
										entryToSelect = count;
									}
								}
							}
						} else {
							entryObject.SetActiveRecursively(false);
						}
					} else {
						entryObject.SetActiveRecursively(false);		
					}
				}
				// count advances for every slot, including null ones, so it stays aligned with the
				// list and with the parallel icon and renderer arrays.
				count++;
			}
			ChangeHeaderType();
			ChangeColumnType();
		}
		// Selection runs even when listEntries is null. With clearLeaderboard true it only resets
		// the selection state and the radio group.
		OnClickEntry(entryToSelect, clearLeaderboard);
	}
	
	/// <summary>
	/// Marks the pop-up as shown before refreshing, so the page buttons and the selection logic see
	/// it as visible.
	/// </summary>
	public override void Show() {
		mIsShown = true;
		InitNPCMover();
		gameObject.SetActiveRecursively(true);
		RefreshLeaderboard(false);
		UpdateButtonVisibility();
	}
	
	/// <summary>
	/// Sends the avatar off screen before the pop-up is deactivated.
	/// </summary>
	public override void Hide() {
		mIsShown = false;
		HideCharacter();
		gameObject.SetActiveRecursively(false);
	}
	
	private void HideCharacter() {
		if(mNPCMover != null) {
			mNPCMover.MoveFromScreen();
			mNPCMover = null;
		}
	}
	
	/// <summary>
	/// Ends any pending busy indicator before popping, so the indicator is not left behind.
	/// </summary>
	private void Exit() {
		StopBusyIndicator();
		Pop();
	}
	
	/// <summary>
	/// Unlike OnClickExit, this also reopens the event listings when that controller exists.
	/// </summary>
	public void OnClickBack() {
		Exit();
		if (EventListingsController.Instance)
            EventListingsController.Instance.Show();
	}
	
	public void OnClickExit() {
		Exit();
	}
	
	public void OnClickAll() {
		if(ContestManager.Instance != null && ContestManager.Instance.leaderboardAll != null) {
			SetLeaderboardType(LeaderboardType.CommonLeaderboard);
			ChangeHeaderType();
			SetActiveLeaderboard(ContestManager.Instance.leaderboardAll);
		}
	}
	
	public void OnClickFriends() {
		if(ContestManager.Instance != null && ContestManager.Instance.leaderboardFriends != null) {
			SetLeaderboardType(LeaderboardType.FriendsLeaderboard);
			ChangeHeaderType();
			SetActiveLeaderboard(ContestManager.Instance.leaderboardFriends);						
		}
		GameObject.Find("Symbol").SetActiveRecursively(true);
	}
	
	public void OnClickMe() {
		if(ContestManager.Instance != null && ContestManager.Instance.leaderboardMe != null) {
			SetLeaderboardType(LeaderboardType.CommonLeaderboard);
			ChangeHeaderType();
			SetActiveLeaderboard(ContestManager.Instance.leaderboardMe);
		}		
	}	
	
	/// <summary>
	/// Does nothing when the board is already active, so clicking the current tab does not query
	/// again. Rows are cleared while the old board is still active, and then the new board is
	/// queried with OnQueryResult as its callback.
	/// </summary>
	private void SetActiveLeaderboard(LeaderboardManager.Leaderboard leaderboard) {
		if(mActiveLeaderboard != leaderboard) {
			// Refresh our leaderboard display to remove the previous information.
			// Force clear, so it doesnt try to set the entry we are actually on
			RefreshLeaderboard(true);
			
			mActiveLeaderboard = leaderboard;
			if(mActiveLeaderboard != null) {
				StartBusyIndicator();
				mActiveLeaderboard.Query(new LeaderboardManager.Leaderboard.OnQueryResult(OnQueryResult));
				UpdateButtonVisibility();
			}
		}
	}
	
	/// <summary>
	/// Paging clears the rows and queries the previous page. Results arrive in OnQueryResult, the
	/// same as for a tab change.
	/// </summary>
	private void OnClickPageUp() {
		RefreshLeaderboard(true);
		if(mActiveLeaderboard != null) {
			StartBusyIndicator();
			mActiveLeaderboard.QueryPageUp(new LeaderboardManager.Leaderboard.OnQueryResult(OnQueryResult));
		}
	}
	
	private void OnClickPageDown() {
		RefreshLeaderboard(true);
		if(mActiveLeaderboard != null) {
			StartBusyIndicator();
			mActiveLeaderboard.QueryPageDown(new LeaderboardManager.Leaderboard.OnQueryResult(OnQueryResult));
		}
	}	
	
	/// <summary>
	/// Row handlers 1 to 6 map to zero-based indexes 0 to 5.
	/// </summary>
	private void OnClickEntry1() {
		OnClickEntry(0, false);
	}
	
	private void OnClickEntry2() {
		OnClickEntry(1, false);
	}
	
	private void OnClickEntry3() {
		OnClickEntry(2, false);
	}
	
	private void OnClickEntry4() {
		OnClickEntry(3, false);
	}
	
	private void OnClickEntry5() {
		OnClickEntry(4, false);
	}
	
	private void OnClickEntry6() {
		OnClickEntry(5, false);
	}
	
	/// <summary>
	/// Clears the selection. For a valid index on a loaded page, it deserializes that row's contest
	/// entry into mActiveEntry. The radio group is moved to the index even when no entry was
	/// loaded. For example, index 5 on a 4-row page leaves mActiveEntry null but still sets
	/// selection 5.
	/// </summary>
	private void OnClickEntry(int zeroBasedIndex, bool isClearingLeaderboard) {
		if(mIsShown) {
			HideCharacter();
			styleIcons.SetActiveRecursively(false);
		}
		mActiveEntry = null;		
		if(!isClearingLeaderboard && // Dont get double requests when clearing the leaderboard to stop double selection
			mActiveLeaderboard != null && 
			mActiveLeaderboard.list != null &&
			zeroBasedIndex >= 0 && 
			zeroBasedIndex < mActiveLeaderboard.list.Count) {
			LeaderboardManager.LeaderboardRow leaderboard = mActiveLeaderboard.list[zeroBasedIndex];
			if(leaderboard != null) {
				string customData = leaderboard.customData;
                Blog.BlogSerializer.SerializeFromString<ContestManager.ContestEntry>(ref customData, ref mActiveEntry);
            
				// Show the styles if viewing friends
				if(mActiveLeaderboard == ContestManager.Instance.leaderboardFriends) {
					styleIcons.SetActiveRecursively(true);
				}
			}
		}
		if(currentEntry != null && currentEntry.selection != zeroBasedIndex)
			currentEntry.selection = zeroBasedIndex;		
	}
	
	/// <summary>
	/// Callback for every query. On failure it shows a warning whose text depends on the code. Some
	/// codes also open another screen and pop this one, and the warning, refresh and tutorial steps
	/// below still run afterwards.
	/// </summary>
	private void OnQueryResult(bool succeeded, ErrorType errorCode) {
		StopBusyIndicator();
		if(!succeeded) {
			string errorMsg = null;
			// The title always comes from ContestManager; only the message varies by code.
			string titleMsg = ContestManager.Instance.errorLeaderboardTitle.text;
			switch(errorCode) {
				case ErrorType.Unknown:
					errorMsg = ContestManager.Instance.errorLeaderboardMsg.text;
					break;
				case ErrorType.NotInContest:
					errorMsg = LocalizationText.GetText("UPDATE_3_RUNWAY_REGISTER_DESC");
					
					if (EventListingsController.Instance) {
	                    EventListingsController.Instance.DisplayRunway();
						Exit();
					}
					
					break;				
				case ErrorType.NotInSocialNetwork:
					errorMsg = LocalizationText.GetText("Update_3_warrning_SN_login");
					if (SocialUI.Instance) {
	                    SocialUI.Instance.ShowWithBackAsExit();
						Exit();
					}
					break;
				case ErrorType.DontHaveFollowers:
					errorMsg = LocalizationText.GetText("Update_3_warrning_followers");
					if (SocialUI.Instance) {
	                    SocialUI.Instance.ShowWithBackAsExit();
						Exit();
					}
					break;
				case ErrorType.FollowersNotLoadedYet:
					errorMsg = LocalizationText.GetText("UPDATE_3_LOADING_FOLLOWERS_DESC");
					Exit();
					break;				
			}
			
			WarningPopUp.ShowOneButton(errorMsg, titleMsg, LocalizationText.GetText("GLOBAL_OK"));
		}
		// Runs on success and failure alike, so a failed query still rebuilds the rows from
		// whatever list the board holds.
		RefreshLeaderboard(false);
		UpdateButtonVisibility();
		
		// The tutorial stage and the leaderboard quest advance only when the friends tutorial is
		// active and the friends layout is set.
		if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FriendsLeaderboard
			&& leaderboardType == LeaderboardType.FriendsLeaderboard)
		{				
			TutorialManager.Instance.ExecuteNextTutorialStage();
			if (PlayerQuests.Instance)
				PlayerQuests.Instance.FinishLeaderboardQuest();			
		}
	}
	
	/// <summary>
	/// Called from Show and from every Update. It acts only when there is no mover, an entry is
	/// selected and an avatar position exists. The effective formal, casual and nightlife values of
	/// all equipped items are summed for the style labels before the mover is built. For example,
	/// two items with formal values 3 and 5 show 8.
	/// </summary>
	private void InitNPCMover() {
		if(mNPCMover == null && mActiveEntry != null && avatarPosition != null) {
			Clothing.ClothingDescription clothingDescription = mActiveEntry.clothingDescription;
			
			if(clothingDescription != null) {
				 
				{
					var total_formal = 0;
					var total_casual = 0;
					var total_nightlife = 0;
					
					foreach( var itemid in clothingDescription.equippedItems )
					{
						var item = Database.Instance.GetItem(itemid);
						
						total_formal += item.effectiveFormal;
						total_casual += item.effectiveCasual;
						total_nightlife += item.effectiveNightlife;
					}
					
					txtNighStyle.Text = total_nightlife.ToString();
					txtCasualStyle.Text = total_casual.ToString();
					txtFormalStyle.Text = total_formal.ToString();
				}
				
				InitNPCMover(avatarPosition.transform, clothingDescription);
			}
		}
	}
	
	/// <summary>
	/// Builds a mover from DummyNPC.Instance and moves it to the avatar transform wearing the given
	/// clothing.
	/// </summary>
	private void InitNPCMover(Transform avatarTransform, Clothing.ClothingDescription clothingDescription) {
		if(mNPCMover == null && avatarTransform != null && clothingDescription != null) {
			// Create our mover
			mNPCMover = new DummyNPC.NPCMover(DummyNPC.Instance);
			
			if(mNPCMover != null)
				mNPCMover.MoveToScreen(avatarTransform, clothingDescription);
				
		}
	}		

	/// <summary>
	/// The blocker and the loader both follow ContestManager.sShowBusyIndicators. The last argument
	/// tells Push whether a collider transform is assigned.
	/// </summary>
	private void StartBusyIndicator() {
		// Check if we already have a busy indicator showing
		if(mBusyIndicator == null) {
			StopBusyIndicator();
		
			bool showFullScreenBlocker = ContestManager.sShowBusyIndicators;
			bool showFullScreenLoader = ContestManager.sShowBusyIndicators;
			mBusyIndicator = FullScreenBusyIndicator.Push(showFullScreenBlocker, true, showFullScreenLoader, busyIndicatorColliderTransform != null);
		}
	}
	
	private void StopBusyIndicator() {
		if(mBusyIndicator != null) {
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	// Update is called once per frame
	void Update() {
		if(mActiveLeaderboard == null) {
			OnClickAll();
		}
		if(mActiveLeaderboard != null && mActiveLeaderboard == ContestManager.Instance.leaderboardFriends) {
			mActiveLeaderboard.Update();
		}
		InitNPCMover();
		if(mIsShown && mNPCMover != null) {
			mNPCMover.Update();
		}
	}
	
	/// <summary>
	/// Page buttons follow the active board's paging availability and are hidden when there is no
	/// board. Nothing changes while hidden, so Show calls this again.
	/// </summary>
	private void UpdateButtonVisibility() {
    	if(mIsShown && pageUpButton != null && pageDownButton != null) {
			if(mActiveLeaderboard != null) {
				pageUpButton.SetActiveRecursively(mActiveLeaderboard.IsPageUpAvailable());
				pageDownButton.SetActiveRecursively(mActiveLeaderboard.IsPageDownAvailable());
			} else {
				pageUpButton.SetActiveRecursively(false);
				pageDownButton.SetActiveRecursively(false);
			}
    	}
	}		
	
	// Change the active header to match the currently selected leaderboard
	private void ChangeHeaderType() {
		// Style icons are hidden in both layouts. OnClickEntry shows them when a row is selected
		// on the friends board.
		if (leaderboardType == LeaderboardType.CommonLeaderboard) {
			commonHeader.SetActiveRecursively(true);
			followerHeader.SetActiveRecursively(false);
			styleIcons.SetActiveRecursively(false);
		} else {
			commonHeader.SetActiveRecursively(false);
			followerHeader.SetActiveRecursively(true);
			styleIcons.SetActiveRecursively(false); // change Style icon
		}
	}
	
	// Change the active entry columns to match the currently leaderboard
	private void ChangeColumnType() {
		foreach (GameObject entryObject in listEntries) {
			if(entryObject != null) {
				SpriteText txtName = Tools.FindChildWithPrefix<SpriteText>(entryObject, NameTextField);
				SpriteText txtRank = Tools.FindChildWithPrefix<SpriteText>(entryObject, RankTextField);
				SpriteText txtFriendRank = Tools.FindChildWithPrefix<SpriteText>(entryObject, FriendRankTextField);
				SpriteText txtFriendLevel = Tools.FindChildWithPrefix<SpriteText>(entryObject, FriendLevelTextField);
				SpriteText txtFollower = Tools.FindChildWithPrefix<SpriteText>(entryObject, FollowerTextField);
				
				// Only active rows have their columns switched. Inactive rows keep their state
				// until the next refresh.
				if (entryObject.active)
				{
					if (leaderboardType == LeaderboardType.CommonLeaderboard) {
						txtName.gameObject.SetActiveRecursively(true);
						txtRank.gameObject.SetActiveRecursively(true);
						
						txtFriendRank.gameObject.SetActiveRecursively(false);
						txtFriendLevel.gameObject.SetActiveRecursively(false);
						txtFollower.gameObject.SetActiveRecursively(false);
					} else {
						txtName.gameObject.SetActiveRecursively(false);
						txtRank.gameObject.SetActiveRecursively(false);
						
						txtFriendRank.gameObject.SetActiveRecursively(true);
						txtFriendLevel.gameObject.SetActiveRecursively(true);
						txtFollower.gameObject.SetActiveRecursively(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the layout only. Callers follow it with ChangeHeaderType and a refresh to apply it.
	/// </summary>
	private void SetLeaderboardType(LeaderboardType type) {
		leaderboardType = type;
	}
}
