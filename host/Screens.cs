// The GUI screens' prefabs that the shop, party, runway, social and sharing jobs load from Resources ("GUI/..."), built in
// code since prefabs are not written: each controller with the parts that its code and its callers look up.
using System.Linq;
using UnityEngine;
using static Host.Quests;

namespace Host
{
	public static class Screens
	{
		/// <summary>
		/// Registers each screen as its prefab holds it (see Quests.Screen), with what the inspector names only through other
		/// objects: the widgets under a root, the texts found under an object, the row prefab, the buttons and their colliders.
		/// </summary>
		public static void Register()
		{
			EnterContestUI contest = Screen<EnterContestUI>("GUI/EnterContestUI", "OnClickExit");
			Under(contest.root);
			Button(Quests.Child(contest.root, "Enter"), contest, "OnClickEnter");
			Button(Quests.Child(contest.root, "Change"), contest, "OnClickChange");
			ShowDownResultUI result = Screen<ShowDownResultUI>("GUI/ShowDownResultUI");
			Under(result.rootObject);
			Button(Quests.Child(result.winButtons, "OK"), result, "OkButton");
			Button(Quests.Child(result.loseButtons, "OK"), result, "OkButton");
			Button(Quests.Child(result.loseButtons, "GetMoreStyle"), result, "GetMoreStyleButton");

			// Sharing: the choice of network, the post to the LanvoNo wall and the LanvoNo sign-in.
			ShareUI share = Screen<ShareUI>("GUI/ShareUI", "OnClickExit");
			Button(Quests.Child(share.gameObject, "Facebook"), share, "OnClickFacebook");
			Button(Quests.Child(share.gameObject, "LanvoNo"), share, "OnClickIxtarexLive");
			LanvoNoPostToWallUI post = Screen<LanvoNoPostToWallUI>("GUI/LanvoNoPostToWall", "OnClickExit");
			Button(Quests.Child(post.gameObject, "Share"), post, "OnClickShare");
			Button(Quests.Child(post.gameObject, "Cancel"), post, "OnClickCancel");
			// The sign-in is built by hand: its check box needs its widget before it (Quests.Screen would add it bare).
			LanvoNoLoginUI login = StartScene.Prefab("GUI/LanvoNoLogin", typeof(LanvoNoLoginUI)).GetComponent<LanvoNoLoginUI>();
			login.username = Quests.Child(login.gameObject, "username").AddComponent<UIEZInput>();
			login.password = Quests.Child(login.gameObject, "password").AddComponent<UIEZInput>();
			GameObject remember = Quests.Child(login.gameObject, "remember");
			remember.AddComponent<UISprite>();
			login.remember = remember.AddComponent<UICheckBox>();
			login.errorTitle = new LocalizationKey("LOGIN_ERROR");
			Button(Quests.Child(login.gameObject, "Login"), login, "OnClickLogin");
			Button(Quests.Child(login.gameObject, "Cancel"), login, "OnClickCancel");
			Buttons(login.gameObject, login, "OnClickBack", "OnClickCreateAccount", "OnClickForgotPassword");

			// The social screen: its panels, the gradient box its panels widen, and the two lists, each a scroll list with its
			// rows (one friend or follower in each, with its buttons), the followers' first row with the invite button, and the paging footer.
			SocialUI social = Screen<SocialUI>("GUI/SocialUI", "OnClickExit");
			social.socialPanel.name = "SocialPanel";
			Buttons(social.socialPanel.gameObject, social, "OnClickFacebook", "OnClickIxtarexLive", "OnClickSocialPanelBack");
			Buttons(social.smsButtonPanel.gameObject, social, "OnClickSMS");
			Buttons(social.friendsPanel.gameObject, social, "OnClickFacebookFriends", "OnClickIxtarexLiveFriends", "OnClickFriendsPanelBack");
			Buttons(social.followersPanel.gameObject, social, "OnClickFollowersPanelBack", "OnClickLogout");
			Quests.Child(social.gameObject, "RS_GradientBox");
			GameObject inviteRow = StartScene.Prefab("GUI/SocialInviteRow", typeof(UIListItemContainer), typeof(ScrollListRow));
			GameObject invite = Quests.Child(inviteRow, "Invite");
			Button(invite, invite.AddComponent<InviteFriendsButton>(), "OnClickInviteFriends");
			GameObject footer = StartScene.Prefab("GUI/SocialPagingFooter", typeof(UIListItemContainer), typeof(PagingController));
			PagingController paging = footer.GetComponent<PagingController>();
			foreach (string part in new[] { "btnNextPage", "btnPreviousPage", "btnFirstPage", "btnLastPage", "txtPageIndex" })
			{
				System.Reflection.FieldInfo field = typeof(PagingController).GetField(part, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				GameObject go = Quests.Child(footer, part);
				field.SetValue(paging, go.AddComponent(field.FieldType.IsAbstract ? typeof(UISprite) : field.FieldType));
				if (part.StartsWith("btn")) Button(go, paging, "OnGoto" + part.Substring("btn".Length));	// btnNextPage: OnGotoNextPage
			}
			FriendListItemController friend = ListRow<FriendListItemController>("GUI/SocialFriendRow");
			Button(friend.inviteButton, friend, "OnClickInvite");
			FollowerListItemController follower = ListRow<FollowerListItemController>("GUI/SocialFollowerRow");
			Button(follower.viewBlogButton, follower, "OnClickViewBlog");
			Button(follower.sendGiftButton, follower, "OnClickSendGift");
			foreach (FriendScrollListGrid grid in new[] { social.scrollListGrid, social.followersScrollListGrid })
			{
				grid.gameObject.AddComponent<UIScrollList>();
				grid.friendRowPrefab = friend.gameObject;
				grid.followerRowPrefab = follower.gameObject;
				grid.followerFirstRowPrefab = inviteRow;
				grid.footerPrefab = footer;
			}
			social.viewBlogErrorTitle = new LocalizationKey("LOGIN_ERROR");
			social.viewBlogErrorMsgAuthorization = new LocalizationKey("SOCIAL_VIEWBLOG_ERROR_AUTHORIZATION");
			social.viewBlogErrorMsgGet = new LocalizationKey("SOME_EXTRA_NETWORKING_TEXT_05");

			GetDressed();
			ShopListings();
		}

		/// <summary>
		/// The party's invitation: under its root, the follower counts' texts, a widget per boyfriend job under each job root
		/// (shown by name), the buttons with their colliders (the tutorial sparkles them), and the tutorial's message prefab.
		/// </summary>
		static void GetDressed()
		{
			GetDressed popup = Screen<GetDressed>("GUI/GetDressed");
			Under(popup.root);
			Quests.Child(popup.requiredFollowers, "Count").AddComponent<SpriteText>();
			Quests.Child(popup.playerFollowers, "Count").AddComponent<SpriteText>();
			foreach (string job in System.Enum.GetNames(typeof(BFManager.JobCategory)))
			{
				Quests.Child(popup.requiredJobRoot, job).AddComponent<UISprite>();
				Quests.Child(popup.playerJobRoot, job).AddComponent<UISprite>();
			}
			Button(popup.btnGoToParty, popup, "OnClickGoToParty");
			Button(popup.btnNotEnough, popup, "OnClickWarning");
			Button(popup.btnGetDressed, popup, "OnClickGetDressed");
			Button(Quests.Child(popup.root, "Back"), popup, "OnClickBack");
			Object.DestroyImmediate(popup.tutorialPrefab);
			TutorialMessage message = Screen<TutorialMessage>("GUI/GetDressedTutorial");
			message.arrows = new GameObject[0];
			Button(message.btnOkay, message, "OnClickOK");
			popup.tutorialPrefab = message.gameObject;
		}

		/// <summary>
		/// The shop directory: two rows that its cells go in, the cell prefab (also the phone grid's), and the three district
		/// tabs, which are its radio buttons and the tab colliders, the first one selected.
		/// </summary>
		static void ShopListings()
		{
			ShopListingController list = Screen<ShopListingController>("GUI/NEW_ShopListings", "OnClickBack");
			Object.DestroyImmediate(list.shopItemPrefab);
			ShopListItem cell = Screen<ShopListItem>("GUI/ShopListItem");
			Button(cell.actionButton.gameObject, cell, "OnClickGo");
			Under(cell.unlockedRoot, "actionButton");
			Buttons(cell.lockedRoot, cell, "OnClickUnlock");
			list.grid.prefab = list.shopItemPrefab = cell.gameObject;
			list.mCellSpacing = 100;
			BoxCollider[] tabs = { list.quartierLatinBtn, list.avenueMontaigneBtn, list.leMaraisBtn };
			list.radiobuttons = new UIRadioButton[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				ShopListTabBtn tab = tabs[i].gameObject.AddComponent<ShopListTabBtn>();
				tab.tab = (ShopListingController.ShopListTab)i;
				list.radiobuttons[i] = tab;
			}
			Object.DestroyImmediate(list.selectedRadioBtn.gameObject);
			Object.DestroyImmediate(list.currentSelectedRadioBtn.gameObject);
			list.selectedRadioBtn = list.currentSelectedRadioBtn = list.radiobuttons[0];
			list.radiobuttons[0].selected = true;
		}

		/// <summary>A screen's prefab from Quests.Screen, with a button for each tap handler given; the parts put under it later belong to the prefab too.</summary>
		internal static T Screen<T>(string path, params string[] handlers) where T : Component
		{
			return Quests.Screen(path, typeof(T), handlers).GetComponent<T>();
		}

		/// <summary>A scroll list's row prefab holding one friend: the list item, its row, and the item (see Quests.Screen), whose avatar has a blank material.</summary>
		static T ListRow<T>(string path) where T : BaseFriendListItemController
		{
			T row = Screen<T>(path);
			row.thumbnailRenderer.material = new Material(Shader.Find("Unlit/Transparent"));
			row.gameObject.AddComponent<UIListItemContainer>();
			row.gameObject.AddComponent<ScrollListRow>();
			return row;
		}

		/// <summary>Moves the screen's parts of those names (none named: all its other parts) under the root or panel, which the screen turns on and off.</summary>
		internal static void Under(GameObject root, params string[] parts)
		{
			foreach (Transform part in root.transform.parent.Cast<Transform>().ToArray())
				if (part != root.transform && (parts.Length == 0 || parts.Contains(part.name))) part.parent = root.transform;
		}

		/// <summary>Sets a private serialized field, as the inspector does.</summary>
		internal static void Set(Component target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
