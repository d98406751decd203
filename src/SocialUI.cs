using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Screen controller for sign-in, followers and friends panels. Only one of the three panels is
/// shown at a time, and mActivePanel records which one the per-frame list updates act on.
/// </summary>
[AddComponentMenu("Scripts/UI/Social/SocialUI")]
public class SocialUI : MenuController
{

    public enum Channel
    {
        LanvoNo,
        Facebook,
        CustomerCare,
        None
    }


    private enum Panel
    {
        Social,
        Friends,
        Followers
    }

    /// <summary>
    /// This constant is not read in this class; page sizes are passed straight to PagingInfo below.
    /// </summary>
    public const int NumRowsPerPage = 4; // how many rows per paging page
    public static bool isSocialUI = false; // used to change the lighting on the balloons so they aren't hidden


    public UIPanel socialPanel;
    public UIPanel friendsPanel;
    public UIPanel followersPanel;
    public UIPanel smsButtonPanel;

    public FriendScrollListGrid scrollListGrid;

    public FriendScrollListGrid followersScrollListGrid;

    public GameObject lanvoNoFriendsButtonLighting;          // to pass/ACTIVATE from in editor lighting (mesh renderer on/off)
    public GameObject facebookFriendsButtonLighting;        // to pass/ACTIVATE from in editor lighting (mesh renderer on/off)

    public LocalizationKey viewBlogErrorTitle;
    public LocalizationKey viewBlogErrorMsgAuthorization;
    public LocalizationKey viewBlogErrorMsgGet;

    private SocialNetwork mSocialNetwork = null;
    private PagingInfo mPagingInfo = null;

    // We don't have a paging controller when there are no items.
    private PagingController mFooter = null; // is there to be able to do clear events

    private Panel mActivePanel = Panel.Social;

    // We will likely use the busy indicator when logging in or receiving friends.
    private FullScreenBusyIndicator mBusyIndicator = null;

    private bool backButtonShouldClose = false;

    // For mNumFramesBeforeResetList: a cheap way to make sure that two frames happen before we reset the lists.  On Android it seems to not always finish all of its stuff in a single frame, even if that stuff is just setting four pip panels to active or false.
    const int RESET_FRAMES_TO_WAIT = 2; // this is how many frames we want to wait, keep in mind it will resume count back to 0 for mNumFramesBeforeResetList if another reset occurs.
    /// <summary>
    /// -1 means no reset is pending. Each active list panel counts it down by one per frame, and
    /// the reset happens only when it reaches exactly 0, which then sets it back to -1.
    /// </summary>
    private int mNumFramesBeforeResetList = -1; // when this value hits 0, the scroll list will reset itself.  Otherwise it will keep counting down towards 0.

    // Singleton instance
    private static SocialUI sInstance = null;
    /// <summary>
    /// Created on first access by instantiating the GUI/SocialUI resource under
    /// PlayerUI/EZScreenCenter. If the resource fails to load, this returns null and a later access
    /// tries again.
    /// </summary>
    public static SocialUI Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject socialUIResource = UnityEngine.Object.Instantiate(Resources.Load("GUI/SocialUI")) as GameObject;
                if (socialUIResource != null)
                {
                    sInstance = socialUIResource.GetComponentInChildren<SocialUI>();
                    socialUIResource.name = "SocialUI";
                    Tools.ChangeParent(socialUIResource, GameObject.Find("PlayerUI/EZScreenCenter"),true);
                }
            }
            return sInstance;
        }
    }

    void Update()
    {
        UpdateFriendsPanel();
        UpdateFollowersPanel();
    }

    void UpdateFriendsPanel()
    {
        if (friendsPanel != null && friendsPanel.gameObject.active == true)
        {
        	// Both update methods decrement the shared counter, so if both panels were active the
        	// wait would be halved. The Show and Hide methods keep at most one of them active.
        	if (mNumFramesBeforeResetList > 0)
			{
				// wait
				mNumFramesBeforeResetList--;
			}

            // continue busy indicator
            UpdateFriends();
            UpdateBusyIndicator();
        }
    }

    void UpdateFollowersPanel()
    {
        if (followersPanel != null && followersPanel.gameObject.active == true)
        {
        	if (mNumFramesBeforeResetList > 0)
			{
				// wait
				mNumFramesBeforeResetList--;
			}

            // continue busy indicator
            UpdateFollowers();
            UpdateBusyIndicator();
        }
    }

    void StartBusyIndicator()
    {
        StopBusyIndicator();
        mBusyIndicator = FullScreenBusyIndicator.Push(true, true);
    }

    void StopBusyIndicator()
    {
        if (mBusyIndicator != null)
        {
            mBusyIndicator.End();
            mBusyIndicator = null;
        }
    }

    /// <summary>
    /// Keeps the busy indicator in sync with the network state. With no internet connection, it
    /// drops the indicator, closes the screen and warns the user. Otherwise it shows the indicator
    /// only while the network is logged in, not failed, and still initializing or downloading
    /// avatars.
    /// </summary>
    void UpdateBusyIndicator()
    {


        // Handle No net
        if (mBusyIndicator != null && Application.internetReachability == NetworkReachability.NotReachable)
        {
            StopBusyIndicator();

            // This call closes the whole screen, not just the current panel, so the user is never
            // left on an empty list with no network.
            OnClickSocialPanelBack();

            WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), /// Oops!
												LocalizationText.GetText("EXTRA_TEXT_035"), /// No Network Connection
												LocalizationText.GetText("GLOBAL_OK")); /// Ok

        }else if (mSocialNetwork != null && AvatarManager.Instance != null)
        {
            bool shouldHaveBusyIndicator = (mSocialNetwork.IsInitialized() == false || AvatarManager.Instance.IsBusy() == true) && mSocialNetwork.IsFailed() == false && mSocialNetwork.IsLoggedIn() == true;

            bool hasBusyIndicator = mBusyIndicator != null;

            if (shouldHaveBusyIndicator != hasBusyIndicator)
            {
                if (shouldHaveBusyIndicator == true)
                {
                    StartBusyIndicator();
                }
                else
                {
                    StopBusyIndicator();


                    NativeUtils.NativeLog("StopBusyIndicator " + shouldHaveBusyIndicator);

                    // The failure popup appears only when the indicator is being removed, so a
                    // network that has already failed does not show it again every frame.
                    if (mSocialNetwork.IsFailed() == true)
                    {
                        WarningPopUp.ShowOneButton(LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_05"), //Failed to Login
												LocalizationText.GetText("LOGIN_ERROR"), // Error
												LocalizationText.GetText("GLOBAL_OK")); // Ok
                    }
                }
            }
        }
    }

    public void ShowWithBackAsExit()
    {
        Show();
        // This must be set after Show(), because Show() resets it to false.
        backButtonShouldClose = true;
    }

    /// <summary>
    /// A logged-in user goes straight to the merged followers list, and anyone else sees the
    /// sign-in panel. If the user is logged in but offline, the screen returns to the smartphone UI
    /// before any panel is shown.
    /// </summary>
    public override void Show()
    {
        isSocialUI = true;

        backButtonShouldClose = false;

        base.Show();

        bool isLoggedIn = IsLoggedInAnySNS();

        if (isLoggedIn == true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), //Oops!
													LocalizationText.GetText("EXTRA_TEXT_035"), //No Network Connection
													LocalizationText.GetText("GLOBAL_OK")); //Ok

                SmartphoneUIController.Instance.Show();
                return;
            }

            ShowFollowersPanel();
        }
        else
        {
            ShowSocialPanel();
        }

        if (FacebookNetwork.Instance.IsLoggedIn() || LanvoNoNetwork.Instance.IsLoggedIn())
        {
            if (PlayerQuests.Instance != null)
            {
                PlayerQuests.Instance.UpdateLoginToSocialNetwork();
            }
        }
    }

    /// <summary>
    /// Sets mSocialNetwork as a side effect. LanvoNo wins when both networks are logged in.
    /// </summary>
    private bool IsLoggedInAnySNS()
    {
        if (LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.IsLoggedIn() == true)
        {
            mSocialNetwork = LanvoNoNetwork.Instance;
            return true;
        }
        else if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsLoggedIn() == true)
        {
            mSocialNetwork = FacebookNetwork.Instance;
            return true;
        }

        return false;
    }

    public void ShowSocialPanel()
    {
        mActivePanel = Panel.Social;
        HideFriendsPanel();
        HideFollwersPanel();
        if (socialPanel)
        {
            socialPanel.gameObject.SetActiveRecursively(true);
            if (smsButtonPanel != null)
            {
                if (SocialPlugin.SNS_IsSnsSupported(SocialPlugin.SNS.SMS) == true)
                {
                    smsButtonPanel.BringIn();
                }
                else
                {
                    smsButtonPanel.Dismiss();
                }
            }
        }
    }

    public void UseTestSocialNetwork(int numFriends)
    {
        TestSocialNetwork.CreateInstance();

        mSocialNetwork = TestSocialNetwork.Instance;
        if (mSocialNetwork != null)
        {
            mSocialNetwork.CreateFakeFriends(numFriends);
        }
    }

    public void ShowFriendsPanel()
    {
        ClearScrollList();

        mActivePanel = Panel.Friends;
        HideSocialPanel();
        HideFollwersPanel();
        if (friendsPanel)
        {
            friendsPanel.gameObject.SetActiveRecursively(true);
            // This scale is undone by OnClickExit; the two values have to stay paired.
            GameObject.Find("RS_GradientBox").transform.localScale = new Vector3(1.2f, 1f, 1f);
            HighlightNetworkButton();
        }
    }

    bool m_IsCanShowFollowerBlog = false;
    /// <summary>
    /// The blog flag is true only while the followers panel is showing, and HideFollwersPanel
    /// clears it.
    /// </summary>
    public void ShowFollowersPanel()
    {
        m_IsCanShowFollowerBlog = true;
        ClearScrollList();

        mActivePanel = Panel.Followers;
        HideSocialPanel();
        HideFriendsPanel();
        if (followersPanel)
        {
            followersPanel.gameObject.SetActiveRecursively(true);
            GameObject.Find("RS_GradientBox").transform.localScale = new Vector3(1.2f, 1f, 1f);
        }
    }

    /// <summary>
    /// After logging out of the current network, the screen switches to the other network if it is
    /// still logged in. If neither is logged in, it falls back to the sign-in panel.
    /// </summary>
    void OnClickLogout()
    {
        if (mSocialNetwork != null)
        {
            bool logoutFacebook = false;

            if (mSocialNetwork == FacebookNetwork.Instance)
            {
                FacebookLogout();
                logoutFacebook = true;
            }
            else if (mSocialNetwork == LanvoNoNetwork.Instance)
            {
                IxtarexLiveLogout();
                logoutFacebook = false;
            }

            if (logoutFacebook == false && FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsLoggedIn())
            {
                mSocialNetwork = FacebookNetwork.Instance;
            }
            else if (logoutFacebook == true && LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.IsLoggedIn())
            {
                mSocialNetwork = LanvoNoNetwork.Instance;
            }
            else
            {
                // not logged into either social network.
                ShowSocialPanel();
            }
        }
    }

    void FacebookLogout()
    {
        FacebookNetwork facebookNetwork = FacebookNetwork.Instance;

        if (facebookNetwork != null && facebookNetwork.IsLoggedIn() == true)
        {
            facebookNetwork.LogOut(OnLogoutResult);

            ClearScrollList();
        }
    }

    void IxtarexLiveLogout()
    {
        LanvoNoNetwork ixtarexLive = LanvoNoNetwork.Instance;

        if (ixtarexLive != null && ixtarexLive.IsLoggedIn() == true)
        {
            ixtarexLive.LogOut(OnLogoutResult);

            ClearScrollList();
        }
    }

    void OnLogoutResult(SocialPlugin.RequestResult result)
    {
    }

    /// <summary>
    /// Both login buttons land on the followers panel, not the friends panel. A failed login leaves
    /// the current panel unchanged.
    /// </summary>
    void OnContinueToFriends(bool succeeded,int errorCode)
    {
        if (succeeded == true)
        {
            //now move on to show the friends panel.
            ShowFollowersPanel();
        }
    }

    void OnClickSMS()
    {
        if (PlayerStats.Instance != null)
        {
            SocialPlugin.SNS_SendSMS(String.Format(LocalizationText.GetText("FACEBOOK_POST_CALLTOACTION_SMS"), PlayerStats.Instance.name, "http://invite.example/app"));
        }
    }

    /// <summary>
    /// Selecting a network only changes mSocialNetwork; the friends list rebuilds on a later frame
    /// once the paging info changes. If the network is not ready, this starts a login instead.
    /// </summary>
    void OnClickFacebookFriends()
    {
        if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsInitialized() && FacebookNetwork.Instance.IsLoggedIn())
        {
            mSocialNetwork = FacebookNetwork.Instance;
        }
        else
        {
            OnClickFacebook();
        }
    }

    void OnClickIxtarexLiveFriends()
    {
        if (LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.IsInitialized() && LanvoNoNetwork.Instance.IsLoggedIn())
        {
            mSocialNetwork = LanvoNoNetwork.Instance;
        }
        else
        {
            OnClickIxtarexLive();
        }
    }

    void OnClickFacebook()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), //Oops!
														LocalizationText.GetText("EXTRA_TEXT_035"), //No Network Connection
														LocalizationText.GetText("GLOBAL_OK")); //Ok

            return;
        }

        mSocialNetwork = FacebookNetwork.Instance;
        mSocialNetwork.LogIn(OnContinueToFriends);
    }

    void OnClickIxtarexLive()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), //Oops!
														LocalizationText.GetText("EXTRA_TEXT_035"), //No Network Connection
														LocalizationText.GetText("GLOBAL_OK")); //Ok
            return;
        }

        mSocialNetwork = LanvoNoNetwork.Instance;
        mSocialNetwork.LogIn(OnContinueToFriends);
    }

    void OnClickFriendsPanelBack()
    {
        Debug.Log("OnClickFriendsPanelBack: " + Application.loadedLevelName);
        ShowFollowersPanel();

    }

    void OnClickFollowersPanelBack()
    {
        Debug.Log("OnClickFollowersPanelBack: " + Application.loadedLevelName);
        ShowSocialPanel();
    }

    /// <summary>
    /// Both grids share one mPagingInfo, so clearing either list discards the paging state. The
    /// next Update then rebuilds it.
    /// </summary>
    void ClearScrollList()
    {
        if (scrollListGrid != null)
        {
            scrollListGrid.ClearList();
            mPagingInfo = null;
        }
        if (followersScrollListGrid != null)
        {
            followersScrollListGrid.ClearList();
            mPagingInfo = null;
        }
    }


    void AddScrollListFooterToFriends()
    {
        if (scrollListGrid != null && mPagingInfo != null)
        {
            GameObject footer = scrollListGrid.CreateFooter();
            if (footer != null)
            {
                mFooter = Tools.FindFirstChild<PagingController>(footer);
                if (mFooter != null)
                {
                    mFooter.SetPagingInfo(mPagingInfo);
                }
            }
        }
    }

    void AddScrollListFooterToFollowers()
    {
        if (followersScrollListGrid != null && mPagingInfo != null)
        {
            GameObject footer = followersScrollListGrid.CreateFooter();
            if (footer != null)
            {
                mFooter = Tools.FindFirstChild<PagingController>(footer);
                if (mFooter != null)
                {
                    mFooter.SetPagingInfo(mPagingInfo);
                }
            }
        }
    }


    /// <summary>
    /// Sends AvatarManager only the friends on the current page. For example, with page indices 20
    /// to 38, only those 19 are downloaded. It also clears both grids and starts the two-frame wait
    /// before the rows are rebuilt.
    /// </summary>
    void UpdateVisibleAvatars<T>(List<T> friends) where T : Friend //the <T> is a generic class type that needs to extend from the class friend, or have friend has its base class
    {
        mNumFramesBeforeResetList = RESET_FRAMES_TO_WAIT;		// resets the delay counter, because this is so we don't do the glitch the first time we see the fb and register into the list, we set the delay for 2 frames

        if (scrollListGrid != null)
        {
            scrollListGrid.ClearList();
        }
        if (followersScrollListGrid != null)
        {
            followersScrollListGrid.ClearList();
        }

        if (mPagingInfo != null && AvatarManager.Instance != null && friends != null)
        {
            // Create list of friends that are visible and need their avatars downloaded.
            List<Friend> visibleFriends = new List<Friend>();

            if (visibleFriends != null)
            {
                for (int i = 0; i < friends.Count; ++i)
                {
                    Friend friend = friends[i] as Friend;
                    if (friend != null)
                    {
                        if (i >= mPagingInfo.minRangeIndex && i <= mPagingInfo.maxRangeIndex)
                        {
                            visibleFriends.Add(friend);
                        }
                    }
                }

                // Tell AvatarManager to download given the list of visible friends.
                AvatarManager.Instance.SetVisibleAvatars(visibleFriends);
            }
        }
    }

    void UpdateVisibleFriends()
    {
        if (mSocialNetwork != null)
        {
            if (mSocialNetwork.friends != null)
            {
                this.UpdateVisibleAvatars(mSocialNetwork.friends);
            }
        }
    }

    void UpdateVisibleFollowers()
    {
        if (mSocialNetwork != null)
        {
            List<Follower> currentFollowersToUi = CreateListOfFollowersFromBothSNS(); // we get both of the GLL and FB here

            if (currentFollowersToUi != null)
            {
                this.UpdateVisibleAvatars(currentFollowersToUi);
            }
        }
    }

    /// <summary>
    /// Paging is rebuilt only when the merged follower count changes, at 19 rows per page. Page
    /// changes come back through UpdateVisibleFollowers.
    /// </summary>
    void UpdateFollowers()
    {
        if (mActivePanel == Panel.Followers && mSocialNetwork != null && mSocialNetwork.IsInitialized())
        {
            int numFollowersFromCurrentSocialNetwork = CountFollowersFromBothSNS();

            // If the paging info is different, it means the number of items changed so we have to recompute the paging info.
            if (mPagingInfo == null || mPagingInfo.numItems != numFollowersFromCurrentSocialNetwork)
            {
                mPagingInfo = new PagingInfo(19, numFollowersFromCurrentSocialNetwork, new PagingInfo.OnPageChanged(UpdateVisibleFollowers));
                UpdateVisibleFollowers();
            }

            if (mNumFramesBeforeResetList == 0)
            {
                ResetFollowersList();
            }
        }
    }

    /// <summary>
    /// The total must match the length of CreateListOfFollowersFromBothSNS, because the page
    /// indices taken from this count are used to index that list.
    /// </summary>
    int CountFollowersFromBothSNS()
    {
        int numFollowers = mSocialNetwork.followers.Count; // starts off as a copy

        // NOW ADD THE PIPS FROM THE OTHER INVITEABLE SNS FRIENDS LIST
        if (mSocialNetwork == FacebookNetwork.Instance) // if we are currently in the FB SNS
        {
            if (LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.IsInitialized() && LanvoNoNetwork.Instance.IsLoggedIn()) // if GLL inst is good and logged in
            {
                // add on the gll
                numFollowers += LanvoNoNetwork.Instance.followers.Count;
            }
        }
        else if (mSocialNetwork == LanvoNoNetwork.Instance) // if we are currently in the LanvoNo SNS
        {
            if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsInitialized() && FacebookNetwork.Instance.IsLoggedIn()) // if fb inst is good and logged in
            {
                // add on the fb
                numFollowers += FacebookNetwork.Instance.followers.Count;
            }
        }

        return numFollowers;
    }


    /// <summary>
    /// Friends come only from the current network, at 20 per page, unlike followers, which merge
    /// both networks.
    /// </summary>
    void UpdateFriends()
    {
        if (mActivePanel == Panel.Friends && mSocialNetwork != null && mSocialNetwork.IsInitialized())
        {
            // If the paging info is different, it means the number of items changed so we have to recompute the paging info.
            if (mPagingInfo == null || mPagingInfo.numItems != mSocialNetwork.friends.Count)
            {
                mPagingInfo = new PagingInfo(20, mSocialNetwork.friends.Count, new PagingInfo.OnPageChanged(UpdateVisibleFriends));
                UpdateVisibleFriends();
            }

            if (mNumFramesBeforeResetList == 0)
            {
                ResetFriendsList();
            }
        }
    }

    /// <summary>
    /// Runs only once avatar downloads are idle. Before adding any follower rows, it adds the
    /// invite row. Each follower row is given the network its follower came from, so a merged list
    /// can mix both networks.
    /// </summary>
    void ResetFollowersList()
    {
        if (mActivePanel == Panel.Followers && mSocialNetwork != null && followersScrollListGrid != null && AvatarManager.Instance != null && AvatarManager.Instance.IsBusy() == false)	// Grabs from the downloaded friends
        {
            mNumFramesBeforeResetList = -1;		// double checks to make sure that this only happens once

            // Nuke the whole list so that we can recreate it.
            followersScrollListGrid.ClearList();

            followersScrollListGrid.CreateFollowerRowWithInviteFriendsButton(); // adds a widened copy of a follower, a box, and a body invite text field that has the 3 text fields

            if (mPagingInfo != null)
            {
                int sizeOfPage = CountFollowersFromBothSNS();

                // If the page range falls outside the current count, for example when the list
                // shrank between frames, only the invite row is drawn.
                if (sizeOfPage > 0 && mPagingInfo.minRangeIndex >= 0 && mPagingInfo.maxRangeIndex < sizeOfPage)
                {
                    List<Follower> currentFollowersToUi = CreateListOfFollowersFromBothSNS();

                    // Add a list of friends
                    for (int i = mPagingInfo.minRangeIndex; i <= mPagingInfo.maxRangeIndex; ++i)
                    {
                        // Index in the list of friends.
                        Follower currentFriend = currentFollowersToUi[i];

                        // Create a grid to hold the items.
                        GameObject item;
                        item = followersScrollListGrid.CreateFollower();
                        if (item != null)
                        {
                            FollowerListItemController followerSlot = Tools.FindFirstChild<FollowerListItemController>(item);
                            if (followerSlot)
                            {
                                if (currentFriend.sns == SocialPlugin.SNS.FACEBOOK)         // if its fb follower, then pass the fb network
                                {
                                    followerSlot.Initialize(FacebookNetwork.Instance, currentFriend);
                                }
                                else if (currentFriend.sns == SocialPlugin.SNS.LANVONO)      // if its gll follower, then pass the gll network
                                {
                                    followerSlot.Initialize(LanvoNoNetwork.Instance, currentFriend);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("Prefab is missing a FollowerListItemController.  Check: " + Tools.GetHierarchy(gameObject));
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Error adding item. " + Tools.GetHierarchy(gameObject));
                        }
                    }

                    // Scroll list paging
                    if (mPagingInfo.numPages > 1)
                    {
                        AddScrollListFooterToFollowers();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a new list that starts with the current network's followers. If the other network is
    /// logged in and has followers, their followers are appended and the whole list is sorted by
    /// name. Otherwise the list keeps the network's own order.
    /// </summary>
    List<Follower> CreateListOfFollowersFromBothSNS()
    {
        List<Follower> creationOfDoubleListOfFollowers = new List<Follower>();

        // PART ONE : POPULATE STARTING LIST WITH THE CURRENT SNS LIST
        foreach (Follower doesKeyExist in mSocialNetwork.followers)
        {
            creationOfDoubleListOfFollowers.Add(doesKeyExist);
        }

        // PART TWO : NOW ADD THE PIPS FROM THE OTHER INVITEABLE SNS FRIENDS LIST
        if (mSocialNetwork == FacebookNetwork.Instance) // if we are currently in the FB SNS
        {
            if (LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.IsInitialized() && LanvoNoNetwork.Instance.IsLoggedIn() && LanvoNoNetwork.Instance.followers.Count > 0) // if GLL inst is good and logged in
            {
                foreach (Follower doesKeyExist in LanvoNoNetwork.Instance.followers)
                {
                    creationOfDoubleListOfFollowers.Add(doesKeyExist);
                }

                creationOfDoubleListOfFollowers.Sort(Friend.SortByName); // sort by name
            }
        }
        else if (mSocialNetwork == LanvoNoNetwork.Instance) // if we are currently in the LanvoNo SNS
        {
            if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsInitialized() && FacebookNetwork.Instance.IsLoggedIn() && FacebookNetwork.Instance.followers.Count > 0) // if fb inst is good and logged in
            {
                foreach (Follower doesKeyExist in FacebookNetwork.Instance.followers)
                {
                    creationOfDoubleListOfFollowers.Add(doesKeyExist);
                }

                creationOfDoubleListOfFollowers.Sort(Friend.SortByName); // sort by name
            }
        }

        return creationOfDoubleListOfFollowers;
    }

    void ResetFriendsList()
    {
        if (mActivePanel == Panel.Friends && mSocialNetwork != null && scrollListGrid != null && AvatarManager.Instance != null && AvatarManager.Instance.IsBusy() == false)
        {
            HighlightNetworkButton();

            mNumFramesBeforeResetList = -1;		// double checks to make sure that this only happens once

            // Nuke the whole list so that we can recreate it.
            scrollListGrid.ClearList();

            // If there are no friends, or the page range is stale, the grid is left empty.
            if (mPagingInfo != null && mSocialNetwork.friends.Count > 0 && mPagingInfo.minRangeIndex >= 0 && mPagingInfo.maxRangeIndex < mSocialNetwork.friends.Count)
            {
                // Add a list of friends
                for (int i = mPagingInfo.minRangeIndex; i <= mPagingInfo.maxRangeIndex; ++i)
                {
                    // Index in the list of friends.
                    Friend currentFriend = mSocialNetwork.friends[i];

                    // Create a grid to hold the items.
                    GameObject item = scrollListGrid.CreateFriend();
                    if (item)
                    {
                        FriendListItemController friendSlot = Tools.FindFirstChild<FriendListItemController>(item);
                        if (friendSlot)
                        {
                            friendSlot.Initialize(mSocialNetwork, currentFriend);
                        }
                        else
                        {
                            Debug.LogWarning("Prefab is missing a FriendListItemController.  Check: " + Tools.GetHierarchy(gameObject));
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Error adding item. " + Tools.GetHierarchy(gameObject));
                    }
                }

                // Scroll list paging
                if (mPagingInfo.numPages > 1)
                {
                    AddScrollListFooterToFriends();
                }
            }
        }
    }

    /// <summary>
    /// Both button lightings must be assigned in the editor, because they are used without null
    /// checks.
    /// </summary>
    void HighlightNetworkButton()
    {
        lanvoNoFriendsButtonLighting.SetActiveRecursively(false);
        facebookFriendsButtonLighting.SetActiveRecursively(false);
        if (mSocialNetwork == LanvoNoNetwork.Instance)
        {
            lanvoNoFriendsButtonLighting.SetActiveRecursively(true);
        }
        else if (mSocialNetwork == FacebookNetwork.Instance)
        {
            facebookFriendsButtonLighting.SetActiveRecursively(true);
        }
    }

    public void OnClickSocialPanelBack()
    {
        // The screen is closed before the back-as-exit check, so it always closes; the flag only
        // skips returning to the smartphone UI and clearing isSocialUI.
        OnClickExit(); // always do this first before they press the button

        if (backButtonShouldClose == true)
        {
            return;
        }
        SmartphoneUIController smartphoneUIController = SmartphoneUIController.Instance;
        if (smartphoneUIController)
        {
            smartphoneUIController.Show();
        }

        isSocialUI = false;
    }

    private void OnClickExit()
    {
        StopBusyIndicator();
        mActivePanel = Panel.Social;
        Close();

        if (GameObject.Find("RS_GradientBox"))
        {
            // This restores the gradient box's size from before ShowFriendsPanel or
            // ShowFollowersPanel widened it.
            GameObject.Find("RS_GradientBox").transform.localScale = new Vector3(0.008f, 0.01333333f, 1f);
        }

        if (MenuController.currentMenu != null)
        {
            MenuController.currentMenu = null;
        }
    }

    public override void Hide()
    {
        base.Hide();
        HideSocialPanel();
        HideFriendsPanel();
        HideFollwersPanel();
    }

    void HideSocialPanel()
    {
        if (socialPanel)
        {
            socialPanel.gameObject.SetActiveRecursively(false);
        }
    }

    void HideFriendsPanel()
    {
        ClearScrollList();
        if (friendsPanel)
        {
            friendsPanel.gameObject.SetActiveRecursively(false);
        }
    }

    void HideFollwersPanel()
    {
        m_IsCanShowFollowerBlog = false;
        ClearScrollList();
        if (followersPanel)
        {
            followersPanel.gameObject.SetActiveRecursively(false);
        }
    }

    public bool IsCanShowFollowerBlog()
    {
        return m_IsCanShowFollowerBlog;
    }
}
