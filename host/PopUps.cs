// What the popup manager's inspector holds, built in code since prefabs are not written: the warning popup and the Louise popup,
// the gift popup, the full-screen busy indicator, and the runway contest's popups (leaderboard, status, reward, judge's reward,
// about the contest, Fashion Week prizes).
using System.Linq;
using UnityEngine;
using static Host.Screens;

namespace Host
{
	public static class PopUps
	{
		/// <summary>
		/// Gives the popup manager its two message-box prefabs: a root with the title, the message (plain and beside an icon) and three
		/// buttons plus an exit button, each button a clickable with its label; and its other eight popups, each with the parts its
		/// code looks up and a button per tap handler.
		/// </summary>
		public static void Build(GameObject manager)
		{
			PopUpManager popUps = manager.GetComponent<PopUpManager>();
			popUps.warningPopUpPrefab = MessageBox<WarningPopUp>("PopUps/WarningPopUp");
			popUps.warningPopUpPrefab.diamondCost = Child(popUps.warningPopUpPrefab.root, "Cost", typeof(SpriteText)).GetComponent<SpriteText>();
			popUps.louisePopUpPrefab = MessageBox<LouisePopUpUI>("PopUps/LouisePopUp");

			// The gift popup: its main panel (texts, icons and their layout slots, the busy indicator, the external controls with their OK,
			// the internal ones with their OK and send-back buttons) and its reward panel (the amount and its OK).
			SocialGiftUI gift = popUps.socialGiftUIPrefab = Screen<SocialGiftUI>("PopUps/SocialGiftUI", "OnClickRewardOK");
			gift.titleSingular = new LocalizationKey("GIFT_TITLE");
			gift.titlePlural = new LocalizationKey("GIFTS_TITLE");
			gift.message1Giver = new LocalizationKey("GIFT_FROMBOYFRIEND");
			gift.message2Givers = new LocalizationKey("GIFT_FROM2GIVERS");
			gift.message3Givers = new LocalizationKey("GIFT_FROM3GIVERS");
			gift.messageGreaterThan3Givers = new LocalizationKey("GIFT_FROMMOREGIVERS");
			foreach (Transform[] layout in new[] { gift.layout1Icon, gift.layout2Icons, gift.layout3Icons })
				for (int i = 0; i < layout.Length; i++) layout[i] = Quests.Child(gift.gameObject, "Layout" + layout.Length + "Icon" + i).transform;
			Quests.Button(gift.internalOKButton, gift, "OnClickOK");
			Quests.Buttons(gift.externalGiftControls, gift, "OnClickOK");	// the external panel's own OK
			Quests.Button(gift.internalSendGiftButton, gift, "OnClickSendAGiftBack");
			Under(gift.rewardPanel, "rewardAmount", "OnClickRewardOK");
			Under(gift.internalGiftControls, "internalOKButton", "internalSendGiftButton");
			Under(gift.mainPanel);
			gift.rewardPanel.transform.parent = gift.transform;

			// The busy indicator (private fields): the spinner, the connecting panel, the collider that blocks taps, the overlay.
			FullScreenBusyIndicator busy = popUps.fullScreenBusyIndicator = Screen<FullScreenBusyIndicator>("PopUps/FullScreenBusyIndicator");
			GameObject spinner = Quests.Child(busy.gameObject, "Spinner");
			spinner.AddComponent<UISprite>();
			Set(busy, "busyIndicator", spinner.AddComponent<BusyIndicator>());
			Set(busy, "connectingPanel", Quests.Child(busy.gameObject, "Connecting"));
			Set(busy, "backgroundCollider", Quests.Child(busy.gameObject, "Background").AddComponent<BoxCollider>());
			Set(busy, "overlay", Quests.Child(busy.gameObject, "Overlay").AddComponent<UISprite>());

			// The leaderboard: a row per entry button (its five texts, the avatar and the network icons), the page buttons, the tabs.
			LeaderboardUI board = popUps.leaderboardUI = Screen<LeaderboardUI>("PopUps/LeaderboardUI", new[] { "OnClickExit", "OnClickAll", "OnClickFriends", "OnClickMe" }.Concat(Enumerable.Range(1, 6).Select(i => "OnClickEntry" + i)).ToArray());
			Quests.Button(board.pageUpButton, board, "OnClickPageUp");
			Quests.Button(board.pageDownButton, board, "OnClickPageDown");
			board.listEntries = new GameObject[6];
			board.avatarRenderer = new MeshRenderer[6];
			board.facebookIcons = new GameObject[6];
			board.gliveIcons = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				GameObject row = board.listEntries[i] = board.transform.Find("OnClickEntry" + (i + 1)).gameObject;
				foreach (string text in new[] { "Text - Name", "Text - Rank", "Text - FriendRank", "Text - FriendLevel", "Text - Follower" })
					Quests.Child(row, text).AddComponent<SpriteText>();
				board.avatarRenderer[i] = Quests.Child(row, "Avatar").AddComponent<MeshRenderer>();
				board.avatarRenderer[i].sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
				board.facebookIcons[i] = Quests.Child(row, "Facebook");
				board.gliveIcons[i] = Quests.Child(row, "LanvoNo");
			}
			Quests.Child(board.gameObject, "Symbol");	// found by name when the friends tab opens

			// The contest status: under its root, the question panel (the cost and its OK) and the result panel (the score and its OK).
			ContestStatusUI status = popUps.contestStatusUI = Screen<ContestStatusUI>("PopUps/ContestStatusUI", "OnClickExit", "OnClickQuestionOK", "OnClickResultOK");
			Under(status.questionPanel, "costText", "OnClickQuestionOK");
			Under(status.resultPanel, "resultText", "OnClickResultOK");
			Under(status.root);

			popUps.contestRewardUI = Screen<ContestRewardUI>("PopUps/ContestRewardUI", "OnClickClaimNow", "OnClickShare");
			popUps.judgeRewardUI = Screen<JudgeRewardUI>("PopUps/JudgeRewardUI", "OnClickOK");
			// The prize tables: a text per rank prize of the contest (five), and per Fashion Week prize (seven).
			popUps.aboutContestUI = Screen<AboutContestUI>("PopUps/AboutContestUI", "OnClickExit", "OnClickOK");
			popUps.aboutContestUI.placementRewardAmounts = Texts(popUps.aboutContestUI, 5);
			popUps.fwRewardsContestUI = Screen<FashionWeekRewardsContestUI>("PopUps/FashionWeekRewardsContestUI", "OnClickExit", "OnClickOK");
			popUps.fwRewardsContestUI.placementRewardAmounts = Texts(popUps.fwRewardsContestUI, 7);
		}

		/// <summary>A text per prize under the popup, in the order of its table.</summary>
		static SpriteText[] Texts(Component popup, int count)
		{
			return Enumerable.Range(0, count).Select(i => Quests.Child(popup.gameObject, "Amount" + i).AddComponent<SpriteText>()).ToArray();
		}

		static T MessageBox<T>(string path) where T : MessageBox
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.active = false;
			T box = go.AddComponent<T>();
			box.root = Child(go, "Root");
			box.txtTitle = Child(box.root, "Title", typeof(SpriteText)).GetComponent<SpriteText>();
			box.txtMessage = Child(box.root, "Message", typeof(SpriteText)).GetComponent<SpriteText>();
			box.txtMessageWithIcon = Child(box.root, "MessageWithIcon", typeof(SpriteText)).GetComponent<SpriteText>();
			box.btn1 = Button(box.root, "Button1");
			box.btn2 = Button(box.root, "Button2");
			box.btn3 = Button(box.root, "Button3");
			box.btnExit = Button(box.root, "Exit");
			PlayerLoop.RegisterResource(path, go);
			return box;
		}

		static GameObject Button(GameObject parent, string name)
		{
			GameObject button = Child(parent, name, typeof(UIButton), typeof(UIInvokeWhenClicked));
			Child(button, "Label", typeof(SpriteText));
			return button;
		}

		static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
