// The blog screen (the player's and a follower's), its theme colours and status line, the "blog posted" popup, sharing and
// invitations while signed out, and friends' characters and avatars on the federation game server's stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class BlogTests
{
	/// <summary>A created, named character on the street past the tutorial.</summary>
	static void StartCreated()
	{
		TestGame.StartCreated();
	}

	static GameObject ListItem(string name, params string[] parts)
	{
		GameObject item = new GameObject(name, typeof(UIListItemContainer));
		item.active = false;
		foreach (string part in parts)
		{
			string[] p = part.Split(':');
			Child(item, p[0], Type.GetType(p[1] + ", Game") ?? Type.GetType(p[1] + ", Plugins"));
		}
		return item;
	}

	/// <summary>
	/// Goes to the blog as the game does, then puts up the blog screen the "BlogUI" level holds: its list (with the slider it
	/// hides), the header (status line, theme buttons), entry and footer prefabs, the headline and follower labels, and the
	/// blog's theme colours.
	/// </summary>
	static BlogUIController OpenBlog(BlogUIController.BlogType type)
	{
		BlogUIController.GoToBlog(type);
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName == "BlogUI", 600) && Host.Program.RunUntilLevelLoaded());
		BlogResources resources = new GameObject("BlogResources", typeof(BlogResources)).GetComponent<BlogResources>();
		for (int i = 0; i < 3; i++)
			resources.themes[i] = new BlogResources.Theme { background = new Color(0.1f * i, 0, 0), entryTitleText = new Color(0, 0.1f * i, 0) };
		GameObject go = new GameObject("BlogUI");
		go.active = false;
		BlogUIController blog = go.AddComponent<BlogUIController>();
		blog.headline = new LocalizationKey("BLOG_HEADLINE");
		blog.scrollList = Child(go, "List", typeof(UIScrollList)).GetComponent<UIScrollList>();
		Child(blog.scrollList.gameObject, "Slider", typeof(UIEZSlider));
		blog.headerPrefab = ListItem("Header", "Status:UIEZInput", "Themes:UIRadioButtonGroup");
		blog.itemPrefab = ListItem("Entry", "Entry:BlogEntryController", "TxtEntry:SpriteText", "TxtTitle:SpriteText", "Icon:UIStateToggle", "Share:SpriteText");
		blog.itemPrefab.GetComponentsInChildren<BlogEntryController>(true)[0].shareButtonRoot = blog.itemPrefab.transform.Find("Share").gameObject;
		blog.footerPrefab = ListItem("Footer", "Paging:PagingController");
		blog.followersButtonRoot = Child(go, "Followers");
		blog.lblFollowers = Child(blog.followersButtonRoot, "Count", typeof(SpriteText)).GetComponent<SpriteText>();
		blog.lblHeadline = Child(go, "Headline", typeof(SpriteText)).GetComponent<SpriteText>();
		go.active = true;
		PlayerLoop.Run(2);
		return blog;
	}

	static GameObject Row(BlogUIController blog, int index)
	{
		return blog.scrollList.GetItem(index).gameObject;
	}

	static string Text(GameObject row, string part)
	{
		return row.transform.Find(part).GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void TheBlogScreenPagesTheEntriesSavesAnEditedStatusOnceAndColoursTheChosenTheme()
	{
		StartCreated();
		// A quest to edit the status line twice (its task as the quest prefab holds it).
		GameObject task = Host.StartScene.Prefab("Quests/900/EditBlogStatusLine", typeof(EditBlogStatusLine));
		task.GetComponent<EditBlogStatusLine>().quantity = 2;
		QuestDatabase.Instance.AddQuest(new Quest { ID = 900, prefab = task });
		EditBlogStatusLine edit = (EditBlogStatusLine)PlayerQuests.Instance.AddQuest(900, false).task;
		PlayerBlog.Instance.entries.Clear();
		for (int level = 2; level <= 8; level++)
			PlayerBlog.Instance.BlogLevelUp(level);

		BlogUIController blog = OpenBlog(BlogUIController.BlogType.Player);
		// The first page: the header, the five newest entries, then the paging footer.
		Xunit.Assert.Equal(7, blog.scrollList.Count);
		Xunit.Assert.Equal(PlayerStats.Instance.name + "'s Blog", blog.lblHeadline.Text);
		UIEZInput status = Row(blog, 0).GetComponentInChildren<UIEZInput>();
		Xunit.Assert.Equal("What are you up to?", status.text);
		Xunit.Assert.Equal(PlayerBlog.Instance.entries[0].GetText(Blog.Entry.Location.Blog), Text(Row(blog, 1), "TxtEntry"));
		Xunit.Assert.StartsWith("I reached level 8", Text(Row(blog, 1), "TxtEntry"));
		Row(blog, 6).GetComponentInChildren<PagingController>().SendMessage("OnGotoNextPage");
		Xunit.Assert.Equal(3, blog.scrollList.Count);
		Xunit.Assert.StartsWith("I reached level 3", Text(Row(blog, 0), "TxtEntry"));
		Row(blog, 2).GetComponentInChildren<PagingController>().SendMessage("OnGotoFirstPage");

		// The keyboard's text loses what the game's font cannot show; the same text again saves nothing more.
		status = Row(blog, 0).GetComponentInChildren<UIEZInput>();
		status.EditText("Off to Paris \u2708", true);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal("Off to Paris ", PlayerBlog.Instance.status);
		Xunit.Assert.Equal(1, edit.quantity);
		status.EditText("Off to Paris ", true);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(1, edit.quantity);

		// The theme buttons set the blog's theme, which its coloured parts follow.
		SpriteText background = new GameObject("Background", typeof(SpriteText), typeof(UIBlogColor)).GetComponent<SpriteText>();
		UIBlogColor title = new GameObject("Title", typeof(SpriteText), typeof(UIBlogColor)).GetComponent<UIBlogColor>();
		title.mode = UIBlogColor.Mode.UseSpecifiedTheme;
		title.specifiedThemeID = 1;
		title.themeColor = BlogResources.Theme.ThemeColor.EntryTitleText;
		Row(blog, 0).GetComponentInChildren<UIRadioButtonGroup>().selection = 2;
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(2, PlayerBlog.Instance.themeID);
		Xunit.Assert.Equal(new Color(0.2f, 0, 0), background.color);
		Xunit.Assert.Equal(new Color(0, 0.1f, 0), title.GetComponent<SpriteText>().color);

		// An entry's Share button: nobody is signed in, so the share screen asks for a network.
		Row(blog, 1).GetComponentInChildren<BlogEntryController>().SendMessage("OnClickShare");
		Xunit.Assert.True(ShareUI.Instance.IsActive() && ShareUI.Instance.gameObject.active);

		TestGame.Restart();
		Xunit.Assert.Equal(2, PlayerBlog.Instance.themeID);
		Xunit.Assert.Equal("Off to Paris ", PlayerBlog.Instance.status);
	}

	[Fact]
	public void AStatusWithABarKeepsTheRestOfTheBlogAcrossARestart()
	{
		StartCreated();
		PlayerBlog.Instance.BlogLevelUp(2);
		PlayerBlog.Instance.themeID = 2;
		PlayerBlog.Instance.status = "Paris | Rome";
		int entries = PlayerBlog.Instance.entries.Count;

		TestGame.Restart();
		Xunit.Assert.Equal(2, PlayerBlog.Instance.themeID);
		Xunit.Assert.Equal(entries, PlayerBlog.Instance.entries.Count);
		Xunit.Assert.StartsWith("Paris ", PlayerBlog.Instance.status);
	}

	[Fact]
	public void AFollowersBlogReadFromItsUploadIsShownWithoutEditingOrSharing()
	{
		StartCreated();
		PlayerBlog.Instance.BlogLevelUp(2);
		PlayerBlog.Instance.status = "Hello from me";
		string upload = string.Empty;
		Xunit.Assert.True(PlayerBlog.Instance.GetUploadString(ref upload));
		Xunit.Assert.True(ExternalBlog.Instance.SerializeFromString(ref upload));
		PlayerBlog.Instance.status = "Mine";

		BlogUIController blog = OpenBlog(BlogUIController.BlogType.External);
		Xunit.Assert.Same(ExternalBlog.Instance, blog.currentBlog);
		Xunit.Assert.Equal(PlayerStats.Instance.name + "'s Blog", blog.lblHeadline.Text);
		Xunit.Assert.False(blog.followersButtonRoot.active);
		UIEZInput status = Row(blog, 0).GetComponentInChildren<UIEZInput>();
		Xunit.Assert.Equal("Hello from me", status.text);
		Xunit.Assert.False(status.enabled);
		Xunit.Assert.Equal(PlayerBlog.Instance.entries.Count, ExternalBlog.Instance.entries.Count);
		Xunit.Assert.False(Row(blog, 1).transform.Find("Share").gameObject.active);
		status.EditText("Changed", true);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal("Hello from me", ExternalBlog.Instance.status);
		Xunit.Assert.Equal("Mine", PlayerBlog.Instance.status);
	}

	/// <summary>The NPC screen's message box as its prefab holds it: a root, a title, and two buttons with their labels.</summary>
	static MessageBox NpcMessageBox()
	{
		GameObject go = new GameObject("MessagePopUp");
		go.active = false;
		MessageBox box = go.AddComponent<MessageBox>();
		box.root = Child(go, "Root");
		box.txtTitle = Child(box.root, "Title", typeof(SpriteText)).GetComponent<SpriteText>();
		box.btn1 = Child(box.root, "Btn1");
		Child(box.btn1, "Label", typeof(SpriteText));
		box.btn2 = Child(box.root, "Btn2");
		Child(box.btn2, "Label", typeof(SpriteText));
		go.active = true;
		return box;
	}

	[Fact]
	public void AQuestPostOnTheBlogOffersToShareItAndSharingWhileSignedOutAsksForANetwork()
	{
		StartCreated();
		NPC_UIController npc = new GameObject("NPC_UI", typeof(NPC_UIController)).GetComponent<NPC_UIController>();
		npc.messagePopUp = NpcMessageBox();
		PlayerLoop.Run(2);
		Quest quest = new Quest { titleKey = "QUEST_JOBS_01_TITLE" };
		PlayerBlog.Instance.BlogQuestResult(quest, new LocalizationKey("QUEST_JOBS_01_BLOG1"));
		Xunit.Assert.Equal("Hard work pays off!", PlayerBlog.Instance.entries[0].GetText(Blog.Entry.Location.Blog));
		Xunit.Assert.Equal(Blog.EntryType.Event, PlayerBlog.Instance.entries[0].type);
		Xunit.Assert.True(npc.messagePopUp.root.active);
		Xunit.Assert.Equal("New blog post!", npc.messagePopUp.txtTitle.Text);
		Xunit.Assert.Equal("Share", npc.messagePopUp.btn2.GetComponentInChildren<SpriteText>().Text);

		// Share: nobody is signed in, so the share screen shows the networks to choose from.
		npc.messagePopUp.SendMessage("OnClickBtn2");
		PlayerLoop.Run(3);
		Xunit.Assert.True(ShareUI.Instance.IsActive() && ShareUI.Instance.gameObject.active);
	}

	[Fact]
	public void SharingThroughLanvoNoAsksForTheLoginWhichIsRefusedAndTheTimelineIsNotPosted()
	{
		StartCreated();
		ShareUI.Instance.Share("My outfit", Blog.EntryType.Cash.ToString(), null, ShareUI.ShareLocations.MyBlog);
		PlayerLoop.Run(3);
		TapButton(ShareUI.Instance, "LanvoNo");
		LanvoNoLoginUI login = LanvoNoLoginUI.Instance;
		Xunit.Assert.True(login.gameObject.active);
		// A login without a name is refused by the dialog itself.
		TapButton(login, "Login");
		Xunit.Assert.Equal("Please enter your user name.", WarningPopUp.Instance.txtMessage.Text);
		WarningPopUp.Instance.Close();
		PlayerLoop.Run(2);
		// The native layer refuses the sign-in: the game says so and stays logged out.
		login.username.text = "ann";
		login.password.text = "secret";
		TapButton(login, "Login");
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(new[] { "No network connection.", "Error" }, new[] { WarningPopUp.Instance.txtMessage.Text, WarningPopUp.Instance.txtTitle.Text });
		Xunit.Assert.False(LanvoNoNetwork.Instance.IsLoggedIn());

		// The timeline post is only made for a Facebook session.
		OpengraphManager.PostTimeline(OpengraphManager.Types.Level, new[] { "5" });
		Xunit.Assert.Null(OpengraphManager.tempGraph1);
	}

	[Fact]
	public void InvitingAFriendWhileSignedOutFailsWithAMessageAndOffersTheButtonAgain()
	{
		StartCreated();
		// The social screen (under the player UI's screen centre) opens on its friends panel.
		Child(new GameObject("PlayerUI"), "EZScreenCenter");
		new GameObject("Invite", typeof(InviteFriendsButton)).GetComponent<InviteFriendsButton>().OnClickInviteFriends();
		Xunit.Assert.True(SocialUI.Instance.friendsPanel.gameObject.active);
		Xunit.Assert.False(SocialUI.Instance.followersPanel.gameObject.active);

		FriendListItemController row = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("GUI/SocialFriendRow"))).GetComponent<FriendListItemController>();
		row.visible = true; // as its list shows it
		row.Initialize(FacebookNetwork.Instance, new Friend("friend-1", SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance));
		TapButton(row, "inviteButton");
		Xunit.Assert.True(PlayerLoop.Run(() => WarningPopUp.Instance != null, 300), "no error");
		Xunit.Assert.Equal("Something went wrong. Please try again.", WarningPopUp.Instance.txtMessage.Text);
		PlayerLoop.Run(2);
		Xunit.Assert.True(row.inviteButton.active);
		Xunit.Assert.False(row.inviteText.gameObject.active);
	}

	[Fact]
	public void AFollowersBlogCannotBeOpenedWithoutTheirPermissionAndTheirCharacterIsNotLoaded()
	{
		StartCreated();
		Child(new GameObject("PlayerUI"), "EZScreenCenter");
		Follower follower = new Follower("friend-1", SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance);
		FollowerListItemController row = new GameObject("Follower", typeof(FollowerListItemController)).GetComponent<FollowerListItemController>();
		row.Initialize(FacebookNetwork.Instance, follower);
		row.SendMessage("OnClickViewBlog");
		// The server refuses to let this login read the friend's data (the friend never gave it).
		Xunit.Assert.True(PlayerLoop.Run(() => WarningPopUp.Instance != null, 300), "no error");
		Xunit.Assert.Equal(new[] { "This blog can only be seen with its owner's permission.", "Error" }, new[] { WarningPopUp.Instance.txtMessage.Text, WarningPopUp.Instance.txtTitle.Text });
		Xunit.Assert.Equal("LatinQuarter", Application.loadedLevelName);

		// The loader goes through the followers in turn and keeps none whose character it cannot read.
		lock (FacebookNetwork.Instance.FollowerLock)
			FacebookNetwork.Instance.followers.Add(follower);
		CharacterLoadController.ReUpdateFollowersList();
		PlayerLoop.Run(200);
		lock (CharacterLoadController.FollowerCharacterInfoLock)
			Xunit.Assert.Empty(CharacterLoadController.FollowerCharacterInfo);
		Xunit.Assert.Empty(PlayerLoop.Exceptions.Where(e => e.ToString().Contains("CharacterLoadController")));
	}

	[Fact]
	public void AvatarsAreAskedOneAtATimeAndOnceUnavailableAreNotAskedAgain()
	{
		TestGame.StartFresh();
		AvatarManager avatars = AvatarManager.Instance;
		var friends = new List<Friend> { new Friend("f1", SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance), new Friend("f2", SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance) };
		avatars.SetVisibleAvatars(friends);
		Xunit.Assert.True(avatars.IsBusy());
		PlayerLoop.Step();
		Xunit.Assert.Equal(AvatarManager.Avatar.State.TextureRequested, avatars.FindAvatar(SocialPlugin.SNS.FACEBOOK, "f1").state);
		Xunit.Assert.Equal(AvatarManager.Avatar.State.TextureNotRequested, avatars.FindAvatar(SocialPlugin.SNS.FACEBOOK, "f2").state);
		Xunit.Assert.True(PlayerLoop.Run(() => !avatars.IsBusy(), 100));
		Xunit.Assert.Equal(AvatarManager.Avatar.State.TextureNotAvailable, avatars.FindAvatar(SocialPlugin.SNS.FACEBOOK, "f2").state);
		Xunit.Assert.Null(avatars.FindAvatar(SocialPlugin.SNS.FACEBOOK, "f1").texture);
		avatars.SetVisibleAvatars(friends);
		Xunit.Assert.False(avatars.IsBusy());
		// More friends than the pool holds: none is asked for, the old ones stay pooled.
		avatars.SetVisibleAvatars(Enumerable.Range(0, 51).Select(i => new Friend("g" + i, SocialPlugin.SNS.FACEBOOK, FacebookNetwork.Instance)).ToList());
		Xunit.Assert.False(avatars.IsBusy());
		Xunit.Assert.NotNull(avatars.FindAvatar(SocialPlugin.SNS.FACEBOOK, "f1"));
	}

	[Fact]
	public void APhotoWhileSignedOutAsksToConnectFacebookAndOpensTheSocialScreen()
	{
		StartCreated();
		Child(new GameObject("PlayerUI"), "EZScreenCenter");
		GameObject photo = new GameObject("FacebookPhoto");
		photo.active = false;
		photo.AddComponent<FacebookPhotoGuiController>().Show(); // the camera button
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_CONNECT_TO_FACEBOOK"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.True(SocialUI.Instance.socialPanel.gameObject.active);
		Xunit.Assert.False(photo.active); // no photo is taken
	}
}
