// The blog, gifts, social sign-in and sharing, and the server sync on the federation game server's stand-in (Facebook and LanvoNo never sign in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
	/// <summary>Starts with a created, named character on the street, so that the profile is kept by the next start (the level load saves it).</summary>
	static void StartCreated()
	{
		TestGame.StartCreated();
	}

	/// <summary>A created character, with the GUI root that the social screen is put under: the social screen.</summary>
	static SocialUI SocialScreen()
	{
		TestGame.StartCreated();
		TestGame.Child(new GameObject("PlayerUI"), "EZScreenCenter");
		return SocialUI.Instance;
	}

	/// <summary>What the server holds under the key for the game's login, asked every second until it holds what is wanted.</summary>
	static bool WaitForData(string key, Func<string, bool> wanted, int seconds)
	{
		for (int i = 0; i < seconds; i++)
		{
			FederationPlugin.RequestResult answer = GetData(key);
			if (answer.succeeded && wanted(answer.data)) return true;
			PlayerLoop.Run(30);
		}
		return false;
	}

	static FederationPlugin.RequestResult GetData(string key)
	{
		FederationPlugin.RequestResult? answer = null;
		FederationPlugin.GetData(FederationPlugin.Account.iPhone, key, r => answer = r);
		Xunit.Assert.True(PlayerLoop.Run(() => answer != null, 300));
		return answer.Value;
	}

	[Fact]
	public void LevelUpsPostNewestFirstKeepTwentyAndSurviveARestart()
	{
		StartCreated();
		PlayerBlog blog = PlayerBlog.Instance;
		int before = blog.entries.Count;
		for (int level = 2; level <= 26; level++)
			Xunit.Assert.NotNull(blog.BlogLevelUp(level));
		Xunit.Assert.Equal(20, blog.entries.Count);
		Xunit.Assert.Equal("26", blog.entries[0].mTextArgs[0].value);
		Xunit.Assert.Equal("7", blog.entries[19].mTextArgs[0].value);
		// A level without a rank (level 1 is index 0) posts nothing.
		Xunit.Assert.Null(blog.BlogLevelUp(1));
		blog.status = "Off to Paris";

		TestGame.Restart();
		blog = PlayerBlog.Instance;
		Xunit.Assert.Equal(20, blog.entries.Count);
		Xunit.Assert.Equal("26", blog.entries[0].mTextArgs[0].value);
		Xunit.Assert.Equal("Off to Paris", blog.status);
		// Every entry posted advanced the Gossip Girl achievement, the trimmed ones too.
		Xunit.Assert.Equal(before + 25, Profile.Instance.GetInt("ACGossipGirl"));
	}

	[Fact]
	public void TheGameUploadsItsBlogAndCharacterUnderItsOwnLogin()
	{
		// The profile's save on the level load takes the character information to upload.
		StartCreated();
		Xunit.Assert.True(PlayerLoop.Run(() => GameObject.Find("_FederationManager") != null && FederationPlugin.IsAuthorized(FederationPlugin.Account.iPhone, FederationPlugin.Service.Storage), 3000), "not authorized");
		// The character information goes up a minute after the start, the blog at once.
		Xunit.Assert.True(WaitForData("character_information", data => data.Contains("Ann"), 90), "no character upload");
		string expected = string.Empty;
		Xunit.Assert.True(PlayerBlog.Instance.GetUploadString(ref expected));
		Xunit.Assert.Equal(expected, GetData("Blog").data);

		// A changed blog goes up again within the resend time.
		PlayerBlog.Instance.status = "New status";
		Xunit.Assert.True(WaitForData("Blog", data => data.Contains("New status"), 40), "changed blog not uploaded");
	}

	[Fact]
	public void ServerTimeComesFromTheServerClock()
	{
		TestGame.StartFresh();
		ServerTime.Time time = null;
		ServerTime.Instance.RequestServerTime((t, error) => time = t);
		Xunit.Assert.True(PlayerLoop.Run(() => time != null, 300));
		Xunit.Assert.InRange((time.serverTime - DateTime.UtcNow).TotalMinutes, -1, 1);
	}

	[Fact]
	public void AGiftFromAFollowerRowWhileNotSignedInIsRefusedPaysNothingAndKeepsNoCooldown()
	{
		TestGame.StartFresh();
		PlayerLoop.Run(200);
		int coins = PlayerStats.Instance.coins;
		FollowerListItemController row = new GameObject("Follower", typeof(FollowerListItemController)).GetComponent<FollowerListItemController>();
		row.Initialize(FacebookNetwork.Instance, new Follower("friend-1", SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance));
		row.SendMessage("OnClickSendGift");
		// The server refuses a gift from an account that never signed in (401): the error popup shows.
		Xunit.Assert.True(PlayerLoop.Run(() => WarningPopUp.Instance != null, 300), "no error popup");
		Xunit.Assert.Equal(LocalizationText.GetText("GIFT_SEND_ERROR_MSG"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
		Xunit.Assert.True(GiftManager.Instance.CanSendGift(SocialPlugin.SNS.FACEBOOK, "friend-1"));
	}

	[Fact]
	public void SentGiftsPayTheSenderAtMostTenTimesADayAcrossARestart()
	{
		StartCreated();
		var ok = new FederationPlugin.RequestResult { succeeded = true };
		int coins = PlayerStats.Instance.coins;
		int paid = 0;
		for (int i = 0; i < 6; i++)
			new GiftManager.GiftInfo(SocialPlugin.SNS.FACEBOOK, "f" + i, DateTime.Now, (s, n, e) => paid += n).OnRequestResult(ok);
		TestGame.Restart();
		for (int i = 6; i < 12; i++)
			new GiftManager.GiftInfo(SocialPlugin.SNS.FACEBOOK, "f" + i, DateTime.Now, (s, n, e) => paid += n).OnRequestResult(ok);
		Xunit.Assert.Equal(10 * GiftManager.Instance.numCoinsToReward, paid);
		Xunit.Assert.Equal(coins + paid, PlayerStats.Instance.coins);
	}

	[Fact]
	public void ReceivedGiftsAddCoinsDiamondsAndDrinksAndShowTheGiftPopUp()
	{
		TestGame.StartFresh();
		int coins = PlayerStats.Instance.coins, diamonds = PlayerStats.Instance.diamonds;
		Consumable energy = ConsumableDatabase.Instance.GetConsumable(GiftManager.Instance.energyConsumableItemID);
		int drinks = energy.ownedAmount;
		Xunit.Assert.True(GiftManager.Instance.ApplyGifts(SocialPlugin.SNS.FACEBOOK, false, "", new List<string> { "f1" }, new List<string> { "Ann" }, 2, 0, 3, 1));
		Xunit.Assert.Equal(coins + 2 * GiftManager.Instance.numCoinsToGift, PlayerStats.Instance.coins);
		Xunit.Assert.Equal(diamonds + 1, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(drinks + 3, energy.ownedAmount);
		// The popup offers to send a gift back to the giver.
		SocialGiftUI shown = PopUpManager.Instance.GetComponentsInChildren<SocialGiftUI>(true).Single();
		Xunit.Assert.True(shown.mainPanel.active);
		Xunit.Assert.True(shown.internalSendGiftButton.active);
	}

	[Fact]
	public void SignInIsRefusedAndTheNetworksStayLoggedOut()
	{
		TestGame.StartFresh();
		PlayerLoop.Run(200);
		FacebookNetwork.Instance.LogIn(null);
		PlayerLoop.Run(60);
		Xunit.Assert.False(FacebookNetwork.Instance.IsLoggedIn());
		Xunit.Assert.False(FederationPlugin.IsAuthorized(FederationPlugin.Account.Facebook, FederationPlugin.Service.Message));
	}

	[Fact]
	public void SharingWhileLoggedOutShowsTheNetworkChoice()
	{
		TestGame.StartFresh();
		PlayerLoop.Run(200);
		bool exited = false;
		ShareUI.Instance.Share("My outfit", Blog.EntryType.Cash.ToString(), () => exited = true, ShareUI.ShareLocations.MyBlog);
		PlayerLoop.Run(5);
		Xunit.Assert.True(ShareUI.Instance.IsActive());
		Xunit.Assert.True(ShareUI.Instance.gameObject.active);
		TestGame.TapButton(ShareUI.Instance, "Facebook");
		PlayerLoop.Run(60);
		Xunit.Assert.False(FacebookNetwork.Instance.IsLoggedIn());
		Xunit.Assert.False(exited);
	}

	[Fact]
	public void TheTestNetworkSignsInAndInvitesAtOnceButNeverAnswersAShare()
	{
		TestGame.StartFresh();
		TestSocialNetwork.CreateInstance();
		bool? loggedIn = null, invited = null, shared = null;
		TestSocialNetwork.Instance.LogIn((ok, code) => loggedIn = ok);
		TestSocialNetwork.Instance.InviteFriend("friend-1", r => invited = r.succeeded);
		TestSocialNetwork.Instance.Share("Hello", r => shared = r.succeeded);
		PlayerLoop.Run(30);
		Xunit.Assert.True(loggedIn);
		Xunit.Assert.True(invited);
		Xunit.Assert.Null(shared);
	}

	[Fact]
	public void TheCheatsTestNetworkFillsTheSocialScreensFriendRowsAndItsFollowersAfterTheInviteRow()
	{
		SocialUI social = SocialScreen();
		social.UseTestSocialNetwork(3); // the cheat menu's Use Test Social Network
		new GameObject("Invite", typeof(InviteFriendsButton)).GetComponent<InviteFriendsButton>().OnClickInviteFriends();
		Xunit.Assert.True(TestGame.Wait(() => social.scrollListGrid.numItems == 3), "no rows");
		Xunit.Assert.Equal(new[] { "Fake Friend 0", "Fake Friend 1", "Fake Friend 2" }, social.scrollListGrid.GetComponentsInChildren<FriendListItemController>().Select(r => r.userName.Text));

		TestGame.TapButton(social, "OnClickFriendsPanelBack");
		Xunit.Assert.True(TestGame.Wait(() => social.followersScrollListGrid.numItems == 3), "no follower rows");
		Xunit.Assert.Equal("Invite", social.followersScrollListGrid.GetComponentInChildren<UIButton>().name);
		Xunit.Assert.Equal(3, social.followersScrollListGrid.GetComponentsInChildren<FollowerListItemController>().Length);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void SignedOutTheSocialScreenShowsItsSignInPanelWithItsOwnButtonsOnlyWhichTheAdBannerSees()
	{
		SocialUI social = SocialScreen();
		social.Show();
		PlayerLoop.Run(2);
		Xunit.Assert.NotNull(GameObject.Find("SocialPanel")); // the phone and the ad server keep the banner off
		string[] shown = social.GetComponentsInChildren<UIButton>().Select(b => b.name).OrderBy(n => n).ToArray();
		Xunit.Assert.Equal(new[] { "OnClickExit", "OnClickFacebook", "OnClickIxtarexLive", "OnClickSocialPanelBack" }, shown); // no SMS: unsupported
	}

	[Fact]
	public void TheFriendsListsFooterGoesToTheSecondPageAndBack()
	{
		SocialUI social = SocialScreen();
		social.UseTestSocialNetwork(23); // 20 a page
		new GameObject("Invite", typeof(InviteFriendsButton)).GetComponent<InviteFriendsButton>().OnClickInviteFriends();
		Func<string> first = () => social.scrollListGrid.GetComponentInChildren<FriendListItemController>()?.userName.Text;
		Xunit.Assert.True(TestGame.Wait(() => first() == "Fake Friend 0"), "no rows");

		TestGame.TapButton(social.scrollListGrid, "btnNextPage");
		Xunit.Assert.True(TestGame.Wait(() => first() == "Fake Friend 20"), "not on the second page");
		Xunit.Assert.Equal(3, social.scrollListGrid.GetComponentsInChildren<FriendListItemController>().Length);
		TestGame.TapButton(social.scrollListGrid, "btnPreviousPage");
		Xunit.Assert.True(TestGame.Wait(() => first() == "Fake Friend 0"), "not back on the first page");
		TestGame.TapButton(social.scrollListGrid, "btnLastPage");
		Xunit.Assert.True(TestGame.Wait(() => first() == "Fake Friend 20"), "not on the last page");
		TestGame.TapButton(social.scrollListGrid, "btnFirstPage");
		Xunit.Assert.True(TestGame.Wait(() => first() == "Fake Friend 0"), "not on the first page");
	}

	[Fact]
	public void SendingAGiftBackWhileSignedOutShowsTheErrorPaysNothingAndClosesThePopUp()
	{
		TestGame.StartFresh();
		PlayerLoop.Run(200);
		GiftManager.Instance.ApplyGifts(SocialPlugin.SNS.FACEBOOK, false, "", new List<string> { "f1" }, new List<string> { "Ann" }, 1, 0, 0, 0);
		PlayerLoop.Run(5);
		SocialGiftUI shown = PopUpManager.Instance.GetComponentsInChildren<SocialGiftUI>(true).Single();
		int coins = PlayerStats.Instance.coins;

		TestGame.TapButton(shown, "internalSendGiftButton");
		// The server refuses a gift from an account that never signed in: the error shows and the popup closes.
		Xunit.Assert.True(PlayerLoop.Run(() => WarningPopUp.Instance != null, 300), "no error popup");
		Xunit.Assert.Equal(LocalizationText.GetText("GIFT_SEND_ERROR_MSG"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
		Xunit.Assert.False(shown.busyIndicator.isBusy);
		Xunit.Assert.False(shown != null && shown.IsPushed());
	}
}
