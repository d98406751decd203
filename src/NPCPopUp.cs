/*
 * Drives the info pop-up shown above a tapped character in the world, whether an NPC, a social
 * follower or the player. DisplayPopUp or DisplayPlayerPopUp fills the pop-up, pans the main
 * camera so it stays in view and renders a thumbnail. UpdatePopUpLocation keeps it pinned above
 * the character and ticks the reward dialog and countdowns. The Action methods then start
 * mini-games, the store, gifts, or a chain of social requests that ends in an external blog.
 * mCurrentCharacter is the shown character and the static mCurCharacter is its follower record;
 * Close releases the shown character before another is shown, and clicks elsewhere close the
 * pop-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[AddComponentMenu("Scripts/UI/NPC/NPCPopUp")]
public class NPCPopUp : MonoBehaviour
{
	/// <summary>
	/// Selects which message ShowErrorPopUp shows; None selects no message and leaves the message
	/// text null.
	/// </summary>
	public enum ErrorType
	{
		None = 0x0,
		ErrorMsgGet = 0x1,
		ErrorMsgAuthorization = 0x2,
	}
	public GameObject rootObject;
	public GameObject rootDefault;
	public UIInvokeWhenClicked btnAction;
	public UIInvokeWhenClicked btnClose;
	public GameObject followerButtonsRoot;
	public GameObject nonFollowerButtonsRoot;
	public GameObject iconsRootObject;
	public GameObject boyManlinessRoot;
	public GameObject[] manlinessStarOutlines;
	public GameObject[] manlinessStars;
	public UIWidget iconLevel;
	public UIWidget iconFormal;
	public UIWidget iconNightlife;
	public UIWidget iconCasual;
	public UIWidget iconHappiness;
	public UIWidget iconHappy;
	public UIWidget iconNeutral;
	public UIWidget iconSad;
	public SpriteText txtNameDefault;
	public SpriteText txtStatusDefault;
	public SpriteText txtActionButton;
	public SpriteText txtManlinessScore;
	public SpriteText txtManliness;
	public SimpleSprite thumbnailDefault;
	public GameObject mThumbnailRoot;
	public Transform mThumbnailLocationDefault;
	public Transform mThumbnailLocationShopOwner;
	public UIPositionOffset mPositionPopUpOffsetForBoy;
	public string popUpSoundString;
	public UITutorialOffset tutorialOffset;
	public MeshRenderer thumbnailRenderer;
	/// <summary>
	/// Set once the click handler is subscribed to MouseEventManager, so Update subscribes only
	/// once even though it keeps polling for the manager.
	/// </summary>
	private bool mMouseEventManagerLinked;
	/// <summary>
	/// True from the moment a pop-up is requested until Close runs; Close clears it even when the
	/// tutorial keeps the pop-up on screen.
	/// </summary>
	private bool mActive;
	/// <summary>
	/// The character the pop-up belongs to, or null when nothing is shown. DisplayPopUp compares
	/// against it to ignore repeat taps, and OnMouseClick uses it to keep the pop-up open on clicks
	/// at the character.
	/// </summary>
	private GameObject mCurrentCharacter;
	/// <summary>
	/// Static follower record matched to the shown NPC by unique name. Gift, battle and blog
	/// requests read its Sns and UId, and they are skipped when no record matched and this is null.
	/// </summary>
	private static CharacterInformation mCurCharacter;
	/// <summary>
	/// True while a step of the blog request chain waits on its callback. Each callback clears it
	/// and sets it again only when it issues the next request, and an error is shown only when it
	/// is still false.
	/// </summary>
	private bool mViewBlogInProgress = false;
	public GameObject blogButton;
	public GameObject giftButton;
	public GameObject showdownButton;
	public GameObject giftCountdown;
	public GameObject showdownCountdown;
	public GameObject busyBlogIndicator;
	public GameObject busyGiftIndicator;
	public GameObject rewardDialog;
	public GameObject facebookIcon;
	public GameObject gliveIcon;
	public SpriteText giftCountdownText;
	public SpriteText showdownCountdownText;
	public SpriteText giftRewardText;
	/// <summary>
	/// Identifier returned by the GetIPhoneID step, reused for the following authorization and the
	/// blog download.
	/// </summary>
	private string mIPhoneID = string.Empty;
	/// <summary>
	/// Gift and battle records for the shown follower, cleared on each DisplayPopUp and read by the
	/// countdown updaters.
	/// </summary>
	private GiftManager.GiftInfo sentGiftInfo;
	private StyleBattleManager.StyleBattleInfo battleInfo;
	/// <summary>
	/// GiftResult starts the reward dialog with this flag and mRewardTimeRemaining;
	/// UpdatePopUpLocation counts the time down and hides the dialog at zero.
	/// </summary>
	private bool mGiftPopUpShown;
	/// <summary>
	/// Enables the countdown refresh in UpdatePopUpLocation; set when a gift or showdown countdown
	/// is visible and cleared by Close.
	/// </summary>
	private bool mShownRemainTime;
	private float mSecondsToDisplayReward = 40f;
	private float mRewardTimeRemaining;
	/// <summary>
	/// Length of the gift and showdown waits, assigned in DisplayPopUp; it is a zero span until
	/// then.
	/// </summary>
	private TimeSpan mFullDay;
	public string mGiftTimerText;
	public string mShowdownTimerText;
	private SimpleSprite mThumbnail;
	private Color mStarOutlineColor = new Color(0.63f, 0.4f, 0.4f, 1f);
	private Color mStarColor = new Color(1f, 0.94f, 0f, 1f);
	/// <summary>
	/// Pop-up height in GUI units; half of it, converted to world units, lifts both the pop-up and
	/// the pan target above the character.
	/// </summary>
	private float mPopUpHeight = 150f;
	/// <summary>
	/// Assigned by the first Update rather than on creation, so Instance is null until this
	/// component has updated once.
	/// </summary>
	private static NPCPopUp mInstance = null;
	public static NPCPopUp Instance
	{
		get
		{
			return NPCPopUp.mInstance;
		}
	}
	public bool IsActive()
	{
		return this.mActive;
	}
	/// <summary>
	/// The first Update registers this component as the instance and closes the pop-up so it starts
	/// hidden. The click subscription is retried each frame until MouseEventManager exists.
	/// </summary>
	private void Update()
	{
		if (NPCPopUp.mInstance == null)
		{
			NPCPopUp.mInstance = this;
			this.Close();
		}
		if (!this.mMouseEventManagerLinked && MouseEventManager.Instance)
		{
			MouseEventManager.Instance.OnMouseClick += new MouseEventManager.MouseClicked(this.OnMouseClick);
			this.mMouseEventManagerLinked = true;
		}
	}
	private void OnAboutToLoadLevel()
	{
		this.Close();
	}
	/// <summary>
	/// Clears the instance only if it is this one, then unsubscribes with an equal delegate so the
	/// manager drops this handler.
	/// </summary>
	private void OnDestroy()
	{
		if (NPCPopUp.mInstance == this)
		{
			NPCPopUp.mInstance = null;
		}
		if (MouseEventManager.Instance)
		{
			MouseEventManager.Instance.OnMouseClick -= new MouseEventManager.MouseClicked(this.OnMouseClick);
		}
	}
	/// <summary>
	/// Keeps the pop-up open when the click hits the pop-up itself or the shown character, and
	/// closes it for anything else. During the battle tutorial all clicks are ignored.
	/// </summary>
	private void OnMouseClick(GameObject mouseTarget)
	{
		PlayerStats playerStats = PlayerStats.Instance;
		if (playerStats && playerStats.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			return;
		}
		// GetComponentsInChildren includes rootObject's own transform, so a click on the root also
		// counts as inside.
		Transform[] componentsInChildren = this.rootObject.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			if (mouseTarget == transform.gameObject)
			{
				return;
			}
		}
		if (mouseTarget == this.mCurrentCharacter)
		{
			return;
		}
		this.Close();
	}
	/// <summary>
	/// Shows the pop-up for an NPC. A second tap on the same NPC does nothing, so the cached gift,
	/// battle and character data are reset only after that early return.
	/// </summary>
	public void DisplayPopUp(GameObject npc)
	{
		if (this.mCurrentCharacter == npc)
		{
			return;
		}
		// Lookups from the previous pop-up are dropped here. Close runs before mCurrentCharacter
		// is replaced, so the previous NPC, not the new one, receives Continue.
		NPCPopUp.mCurCharacter = null;
		this.sentGiftInfo = null;
		this.battleInfo = null;
		this.Close();
		this.mActive = true;
		this.PlaySound(this.popUpSoundString);
		if (this.rootDefault == null)
		{
			return;
		}
		if (npc != null)
		{
			this.mCurrentCharacter = npc;
			NPCClick component = npc.GetComponent<NPCClick>();
			bool isFollower = component.npcType == NPCClick.NPCType.Follower;
			// While the social NPC tutorial runs, only followers open a pop-up. mCurrentCharacter
			// is cleared so a later tap on the same NPC is not taken for a repeat, and at stage 0
			// the tap itself advances the tutorial.
			if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
			{
				if (!isFollower)
				{
					this.mCurrentCharacter = null;
					return;
				}
				if (TutorialManager.Instance.stageIndex == 0)
				{
					TutorialManager.Instance.ExecuteNextTutorialStage();
				}
			}
			this.PlaySound(this.popUpSoundString);
			if (component != null)
			{
				this.UpdatePopUpLocation(this.mCurrentCharacter);
				SpriteText nameText = null;
				SpriteText statusText = null;
				this.mThumbnail = this.thumbnailDefault;
				// Shows the default panel and the follower or non-follower button group, then
				// hides the busy indicators, countdowns, reward dialog and network badges; the
				// lookups below re-show only what applies.
				this.rootDefault.SetActiveRecursively(true);
				this.followerButtonsRoot.SetActiveRecursively(isFollower);
				this.nonFollowerButtonsRoot.SetActiveRecursively(!isFollower);
				this.busyBlogIndicator.SetActiveRecursively(false);
				this.busyGiftIndicator.SetActiveRecursively(false);
				this.giftCountdown.SetActiveRecursively(false);
				this.showdownCountdown.SetActiveRecursively(false);
				this.rewardDialog.SetActiveRecursively(false);
				this.gliveIcon.SetActiveRecursively(false);
				this.facebookIcon.SetActiveRecursively(false);
				// The follower table is read under its lock. The scan does not stop at a match, so
				// with duplicate unique names the last matching record wins; with none,
				// mCurCharacter stays null and the gift and battle sections below are skipped.
				object followerCharacterInfoLock = CharacterLoadController.FollowerCharacterInfoLock;
				lock (followerCharacterInfoLock)
				{
					Dictionary<string, CharacterInformation>.ValueCollection values = CharacterLoadController.FollowerCharacterInfo.Values;
					foreach (CharacterInformation current in values)
					{
						if (current.UniqueName == component.stats.uniqueName)
						{
							NPCPopUp.mCurCharacter = current;
						}
					}
				}
				this.mFullDay = new TimeSpan(24, 0, 0);
				this.mGiftTimerText = LocalizationText.GetText("UPDATE_3_BUTTON_TIMER_GIFT");
				this.mShowdownTimerText = LocalizationText.GetText("UPDATE_3_BUTTON_TIMER_SHOWDOWN");
				GiftManager giftManager = GiftManager.Instance;
				// A sent gift replaces the gift button with its countdown and turns on
				// mShownRemainTime so UpdatePopUpLocation keeps the text current.
				if (giftManager != null && NPCPopUp.mCurCharacter != null)
				{
					this.sentGiftInfo = giftManager.GetSentGiftInfo(NPCPopUp.mCurCharacter.Sns, NPCPopUp.mCurCharacter.UId);
					if (this.sentGiftInfo != null)
					{
						bool giftSent = this.sentGiftInfo.state == GiftManager.GiftInfo.State.Sent;
						if (isFollower && giftSent)
						{
							this.mShownRemainTime = true;
							this.giftButton.SetActiveRecursively(false);
							this.giftCountdown.SetActiveRecursively(true);
							this.UpdateGiftCountdownTimer();
						}
					}
				}
				StyleBattleManager battleManager = StyleBattleManager.Instance;
				if (battleManager != null && NPCPopUp.mCurCharacter != null)
				{
					// The showdown countdown replaces the button only while a recorded battle
					// exists and StyleBattleManager reports its time as not yet elapsed.
					this.battleInfo = battleManager.GetBattleInfo(NPCPopUp.mCurCharacter.Sns, NPCPopUp.mCurCharacter.UId);
					bool battleTimeElapsed = battleManager.IsBattleTimeElapsed(NPCPopUp.mCurCharacter.Sns, NPCPopUp.mCurCharacter.UId);
					if (isFollower && this.battleInfo != null && !battleTimeElapsed)
					{
						this.mShownRemainTime = true;
						this.showdownButton.SetActiveRecursively(false);
						this.showdownCountdown.SetActiveRecursively(true);
						this.UpdateShowdownCountdownTimer();
					}
				}
				nameText = this.txtNameDefault;
				statusText = this.txtStatusDefault;
				// The thumbnail is repositioned only when all three references are set; store
				// owners use their own anchor.
				if (this.mThumbnailRoot != null && this.mThumbnailLocationDefault != null && this.mThumbnailLocationShopOwner != null)
				{
					if (component.npcType == NPCClick.NPCType.StoreOwner)
					{
						this.mThumbnailRoot.transform.localPosition = this.mThumbnailLocationShopOwner.transform.localPosition;
					}
					else
					{
						this.mThumbnailRoot.transform.localPosition = this.mThumbnailLocationDefault.transform.localPosition;
					}
				}
				if (nameText != null)
				{
					nameText.Text = component.GetLocalizedName();
				}
				this.DisplayIcons(component.npcType);
				bool isBoy = false;
				// Fills the status line and action button label per NPC type. Boy and Boyfriend
				// set isBoy, which later switches the boy position offset.
				switch (component.npcType)
				{
				case NPCClick.NPCType.StyleBattler:
					if (statusText != null)
					{
						statusText.Text = LocalizationText.GetText("STYLEBATTLE_OPPONENT");
					}
					if (this.txtActionButton != null)
					{
						this.txtActionButton.Text = LocalizationText.GetText("STYLEBATTLE_SHOWDOWN");
					}
					break;
				case NPCClick.NPCType.StoreOwner:
					if (statusText != null)
					{
						statusText.Text = LocalizationText.GetText("SHOPPING_STOREOWNER_TITLE");
					}
					if (this.txtActionButton != null)
					{
						this.txtActionButton.Text = LocalizationText.GetText("SHOPPING_STOREOWNER_OPTION_OK");
					}
					break;
				case NPCClick.NPCType.Boyfriend:
					isBoy = true;
					if (statusText != null)
					{
						statusText.Text = LocalizationText.GetText("BOY_MANAGEMENT_BOYFRIEND");
					}
					if (this.txtActionButton != null)
					{
						this.txtActionButton.Text = LocalizationText.GetText("BOY_MANAGEMENT_OPTION_OK");
					}
					break;
				case NPCClick.NPCType.Boy:
				{
					isBoy = true;
					if (statusText != null)
					{
						statusText.Text = component.GetProfessionAsString();
					}
					if (this.txtActionButton != null)
					{
						this.txtActionButton.Text = LocalizationText.GetText("FLIRTING_FLIRT");
					}
					Clothing clothing = npc.GetComponent<Clothing>();
					if (clothing)
					{
						clothing.GetEquippedItems(component.GetClothing());
					}
					break;
				}
				case NPCClick.NPCType.Follower:
					if (statusText != null)
					{
						// Followers linked to a network with a user id show their network user
						// name; otherwise a fixed localized text is used.
						if (component.stats.sns != SocialPlugin.SNS.NONE && !string.IsNullOrEmpty(component.stats.uId))
						{
							statusText.Text = SocialPlugin.SNS_GetUserName(component.stats.sns, component.stats.uId);
						}
						else
						{
							statusText.Text = LocalizationText.GetText("RUNWAY_TEXT_38");
						}
					}
					if (this.txtActionButton != null)
					{
						this.txtActionButton.Text = LocalizationText.GetText("STYLEBATTLE_SHOWDOWN");
					}
					// Only FACEBOOK and LANVONO followers get a network badge; both badges were
					// hidden above.
					if (component.stats.sns == SocialPlugin.SNS.FACEBOOK)
					{
						this.facebookIcon.SetActiveRecursively(true);
					}
					else if (component.stats.sns == SocialPlugin.SNS.LANVONO)
					{
						this.gliveIcon.SetActiveRecursively(true);
					}
					break;
				}
				if (this.mPositionPopUpOffsetForBoy)
				{
					this.mPositionPopUpOffsetForBoy.Set(isBoy);
				}
				// Pans the camera and renders the character's thumbnail. mThumbnail was assigned
				// above, so the thumbnail material receives the texture.
				this.PanCameraTowardsPopUp(this.mCurrentCharacter.transform.position);
				if (component.npcType == NPCClick.NPCType.Follower)
				{
					// The avatar is used only if its texture is already available right after this
					// Update call; FACEBOOK followers request the high-resolution version.
					bool viewHighRes = component.stats.sns == SocialPlugin.SNS.FACEBOOK;
					SocialAvatar socialAvatar = new SocialAvatar();
					socialAvatar.Update(true, component.stats.sns, component.stats.uId, viewHighRes);
					if (this.thumbnailRenderer && socialAvatar.state == SocialAvatar.State.TextureAvailable)
					{
						this.thumbnailRenderer.material.mainTexture = socialAvatar.texture;
					}
				}
				// During the battle tutorial the action button is tinted purple through the
				// UIButtonColor on its parent.
				if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
				{
					UIButtonColor buttonColor = this.btnAction.transform.parent.GetComponent<UIButtonColor>();
					if (buttonColor)
					{
						buttonColor.SetColor(UIButtonColor.ColorType.Purple);
					}
				}
			}
		}
	}
	public void DisplayPlayerPopUp()
	{
		// The player pop-up is refused during the social NPC tutorial and ignored when the player
		// is already shown.
		if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
		{
			return;
		}
		NPCPopUp.mCurCharacter = null;
		Player currentPlayer = Player.Instance;
		if (currentPlayer && this.mCurrentCharacter == currentPlayer.gameObject)
		{
			return;
		}
		this.Close();
		this.mActive = true;
		Player player = Player.Instance;
		PlayerStats playerStats = PlayerStats.Instance;
		if (player)
		{
			this.PlaySound(this.popUpSoundString);
			this.mCurrentCharacter = player.gameObject;
			this.UpdatePopUpLocation(this.mCurrentCharacter);
			if (this.txtNameDefault != null)
			{
				this.txtNameDefault.Text = player.name;
			}
			if (playerStats && this.txtStatusDefault != null)
			{
				this.txtStatusDefault.Text = playerStats.levelRank;
			}
			if (this.txtActionButton != null)
			{
				this.txtActionButton.Text = LocalizationText.GetText("LIFESTYLE_MENU_OPTION_MYSTUFF");
			}
			// The player uses the default thumbnail anchor and the non-boy offset.
			if (this.mThumbnailRoot != null && this.mThumbnailLocationDefault != null && this.mThumbnailLocationShopOwner != null)
			{
				this.mThumbnailRoot.transform.localPosition = this.mThumbnailLocationDefault.transform.localPosition;
			}
			if (this.mPositionPopUpOffsetForBoy)
			{
				this.mPositionPopUpOffsetForBoy.Set(false);
			}
			this.PanCameraTowardsPopUp(player.gameObject.transform.position);
			PlayerClothes playerClothes = PlayerClothes.Instance;
			// Panel contents are refreshed only when both PlayerStats and PlayerClothes exist. The
			// follower buttons stay hidden, and only the level and the player's strongest style
			// are shown.
			if (playerStats && playerClothes)
			{
				if (this.rootDefault)
				{
					this.rootDefault.SetActiveRecursively(true);
				}
				this.followerButtonsRoot.SetActiveRecursively(false);
				this.busyBlogIndicator.SetActiveRecursively(false);
				this.busyGiftIndicator.SetActiveRecursively(false);
				this.giftCountdown.SetActiveRecursively(false);
				this.showdownCountdown.SetActiveRecursively(false);
				this.rewardDialog.SetActiveRecursively(false);
				this.gliveIcon.SetActiveRecursively(false);
				this.facebookIcon.SetActiveRecursively(false);
				this.HideAllIcons();
				this.DisplayIcon(this.iconLevel, true, playerStats.level);
				// Only the icon for GetMaxStyle is shown, with the score from CalculateStyleScore.
				// Its number turns blue when the player's buff for that style is positive and
				// black otherwise; a style outside these three cases leaves only the level icon.
				Clothing.StyleType maxStyle = playerClothes.GetMaxStyle();
				switch (maxStyle)
				{
				case Clothing.StyleType.Casual:
					if (playerClothes.clothing.buffCasual > 0)
					{
						this.iconCasual.GetComponentInChildren<SpriteText>().color = Color.blue;
					}
					else
					{
						this.iconCasual.GetComponentInChildren<SpriteText>().color = Color.black;
					}
					this.DisplayIcon(this.iconCasual, true, playerClothes.CalculateStyleScore());
					break;
				case Clothing.StyleType.Formal:
					if (playerClothes.clothing.buffFormal > 0)
					{
						this.iconFormal.GetComponentInChildren<SpriteText>().color = Color.blue;
					}
					else
					{
						this.iconFormal.GetComponentInChildren<SpriteText>().color = Color.black;
					}
					this.DisplayIcon(this.iconFormal, true, playerClothes.CalculateStyleScore());
					break;
				case Clothing.StyleType.Nightlife:
					if (playerClothes.clothing.buffNightlife > 0)
					{
						this.iconNightlife.GetComponentInChildren<SpriteText>().color = Color.blue;
					}
					else
					{
						this.iconNightlife.GetComponentInChildren<SpriteText>().color = Color.black;
					}
					this.DisplayIcon(this.iconNightlife, true, playerClothes.CalculateStyleScore());
					break;
				}
			}
		}
	}
	/// <summary>
	/// Starts the chain of social requests that ends in the follower's external blog. Friend
	/// authorization calls OnAuthorizeSocialResult, which leads to OnDownloadIPhoneIDResult,
	/// OnAuthorizeIPhoneResult and OnDownloadBlogResult, each issuing the next request from its
	/// callback.
	/// </summary>
	private void ActionBlogButton()
	{
		if (this.mCurrentCharacter != null)
		{
			NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
			// During the social NPC tutorial, taps on a follower's blog button do nothing.
			if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC && component && component.npcType == NPCClick.NPCType.Follower)
			{
				return;
			}
			if (this.busyBlogIndicator != null)
			{
				this.busyBlogIndicator.SetActiveRecursively(true);
				this.blogButton.SetActiveRecursively(false);
			}
			if (!this.CheckForSNLogin(component.stats.sns))
			{
				return;
			}
			// The flag is set only if the first request is issued; if no request could start, the
			// pop-up closes with the retrieval error.
			this.mViewBlogInProgress = false;
			if (component && component.npcType == NPCClick.NPCType.Follower && FederationManager.Instance != null && NPCPopUp.mCurCharacter != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(NPCPopUp.mCurCharacter.Sns);
				if (socialAccount != null)
				{
					this.mViewBlogInProgress = true;
					socialAccount.AuthorizeWithFriend(FederationPlugin.ToCredential(NPCPopUp.mCurCharacter.Sns), NPCPopUp.mCurCharacter.UId, new FederationPlugin.OnRequestResult(this.OnAuthorizeSocialResult));
				}
			}
			if (!this.mViewBlogInProgress)
			{
				this.Close();
				this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgGet);
			}
		}
	}
	/// <summary>
	/// Sends a random gift to the shown follower after the login check; GiftResult receives the
	/// outcome and updates the pop-up.
	/// </summary>
	private void ActionGiftButton()
	{
		if (this.mCurrentCharacter != null)
		{
			NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
			if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC && component && component.npcType == NPCClick.NPCType.Follower)
			{
				return;
			}
			if (this.busyGiftIndicator != null)
			{
				this.busyGiftIndicator.SetActiveRecursively(true);
				this.giftButton.SetActiveRecursively(false);
			}
			if (!this.CheckForSNLogin(component.stats.sns))
			{
				return;
			}
			if (component && component.npcType == NPCClick.NPCType.Follower && NPCPopUp.mCurCharacter != null)
			{
				GiftManager giftManager = GiftManager.Instance;
				if (giftManager != null)
				{
					giftManager.SendRandomGift(NPCPopUp.mCurCharacter.Sns, NPCPopUp.mCurCharacter.UId, new GiftManager.GiftResultDelegate(this.GiftResult));
				}
			}
		}
	}
	private void ActionShowdownButton()
	{
		if (this.mCurrentCharacter != null)
		{
			NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
			// With quest 75 active and the tutorial not yet started (stageIndex below 0), the
			// social NPC tutorial starts and advances two stages, skipping the login check. With
			// the quest active and the tutorial started, the check is skipped too; otherwise a
			// failed login check ends here.
			if (PlayerQuests.Instance != null && TutorialManager.Instance != null && PlayerQuests.Instance.IsQuestActive(75) && TutorialManager.Instance.stageIndex < 0)
			{
				TutorialManager.Instance.StartTutorial(TutorialManager.FeatureTutorialType.SocialNPC);
				TutorialManager.Instance.ExecuteNextTutorialStage();
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
			else if (!(PlayerQuests.Instance != null && TutorialManager.Instance != null && PlayerQuests.Instance.IsQuestActive(75) && TutorialManager.Instance.stageIndex >= 0) && !this.CheckForSNLogin(component.stats.sns))
			{
				return;
			}
			if (component && component.npcType == NPCClick.NPCType.Follower && StyleBattle.Instance != null)
			{
				// Inside the tutorial the battle costs no confidence and advances a tutorial
				// stage. Outside it, the flirting cost is spent first, and the battle is abandoned
				// if the player cannot afford it.
				if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
				{
					if (component && component.npcType == NPCClick.NPCType.Follower)
					{
						TutorialManager.Instance.ExecuteNextTutorialStage();
					}
				}
				else if (PlayerStats.Instance != null && !PlayerStats.Instance.SpendConfidence(StyleBattle.Instance.styleBattleFlirtingCost))
				{
					return;
				}
				StyleBattle.Instance.BeginMiniGame(this.mCurrentCharacter, StyleBattle.MiniGameType.Battle, false);
				// Recording the battle here is what later makes DisplayPopUp show the showdown
				// countdown for this follower.
				if (StyleBattleManager.Instance)
				{
					StyleBattleManager.Instance.AddBattleInfo(NPCPopUp.mCurCharacter.Sns, NPCPopUp.mCurCharacter.UId);
				}
				if (FashionistaEventTracker.Instance != null)
				{
					if (NPCPopUp.mCurCharacter.Sns == SocialPlugin.SNS.LANVONO)
					{
						// The event argument identifies the network: 0 for LANVONO and 1 for
						// FACEBOOK.
						FashionistaEventTracker.Instance.RegisterEvent("Style Battle Started - With SNS Friend", new object[]
						{
							0
						});
					}
					else if (NPCPopUp.mCurCharacter.Sns == SocialPlugin.SNS.FACEBOOK)
					{
						FashionistaEventTracker.Instance.RegisterEvent("Style Battle Started - With SNS Friend", new object[]
						{
							1
						});
					}
				}
			}
			// The pop-up closes after a started battle, and also for non-followers, for whom
			// nothing else happens.
			this.Close();
		}
	}
	/// <summary>
	/// Runs the main action for the shown character's NPC type, then closes the pop-up. A failed
	/// confidence payment returns before Close, leaving the pop-up open.
	/// </summary>
	private void ActionButton()
	{
		if (this.mCurrentCharacter != null)
		{
			NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
			if (component)
			{
				NPCClick.NPCType npcType = component.npcType;
				switch (npcType)
				{
				case NPCClick.NPCType.Boy:
					if (StyleBattle.Instance != null)
					{
						if (PlayerStats.Instance != null && !PlayerStats.Instance.SpendConfidence(StyleBattle.Instance.styleBattleFlirtingCost))
						{
							return;
						}
						StyleBattle.Instance.BeginMiniGame(this.mCurrentCharacter, StyleBattle.MiniGameType.Flirting, false);
					}
					break;
				case NPCClick.NPCType.StyleBattler:
					if (StyleBattle.Instance != null)
					{
						if (PlayerStats.Instance != null && !PlayerStats.Instance.SpendConfidence(StyleBattle.Instance.styleBattleFlirtingCost))
						{
							return;
						}
						StyleBattle.Instance.BeginMiniGame(this.mCurrentCharacter, StyleBattle.MiniGameType.Battle, false);
					}
					break;
				case NPCClick.NPCType.Boyfriend:
				{
					BFGUI boyfriendGUI = BFGUI.Instance;
					if (boyfriendGUI != null)
					{
						BFGUI.Instance.Show();
					}
					FashionistaEventTracker.Instance.RegisterEvent("Clicks", new object[]
					{
						52
					});
					break;
				}
				case NPCClick.NPCType.StoreOwner:
					if (Store.Instance)
					{
						Store.Instance.LoadStoreCollection();
						// The store location falls back to QuartierLatin when GridOfClothes has
						// none.
						int store = (int)((GridOfClothes.storeLocation != StoreID.StoreLocation.None) ? GridOfClothes.storeLocation : StoreID.StoreLocation.QuartierLatin);
						int storeIndex = -1;
						// The tracked store index is the store name's position in the tracker's
						// lists. An unknown name gives 16, which becomes 17 while
						// OfflinePricingManager.clothingSaleOn is set; origin is 9 when
						// Store.arrivedFromNotEnoughStyle is set, else 7.
						storeIndex = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "store_name", GridOfClothes.StoreName);
						if (storeIndex == -1)
						{
							storeIndex = 16;
						}
						int entryCount = 1;
						int origin = 7;
						if (Store.arrivedFromNotEnoughStyle)
						{
							origin = 9;
						}
						if (storeIndex == 16 && OfflinePricingManager.clothingSaleOn)
						{
							storeIndex = 17;
						}
						FashionistaEventTracker.Instance.RegisterEvent("Shopping Started", new object[]
						{
							store,
							storeIndex,
							entryCount,
							origin
						});
					}
					break;
				}
			}
			// The player's own pop-up opens the consumables menu; this check runs after the type
			// switch regardless of what it did.
			Player player = Player.Instance;
			if (player && player.gameObject == this.mCurrentCharacter)
			{
				ConsumableMenuController consumableMenu = ConsumableMenuController.Instance;
				if (consumableMenu)
				{
					consumableMenu.Show();
				}
			}
			this.Close();
		}
	}
	/// <summary>
	/// Hides the pop-up and releases the shown character. mActive is cleared first, but during the
	/// social NPC tutorial below stage 2 the method stops there, leaving the pop-up visible and
	/// mCurrentCharacter set.
	/// </summary>
	public void Close()
	{
		this.mActive = false;
		if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC && TutorialManager.Instance.stageIndex < 2)
		{
			return;
		}
		this.mShownRemainTime = false;
		if (this.thumbnailRenderer)
		{
			this.thumbnailRenderer.enabled = false;
		}
		if (this.mCurrentCharacter != null)
		{
			// The character being released is told to Continue, which is why DisplayPopUp calls
			// Close before switching characters.
			NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
			if (component != null)
			{
				component.Continue();
			}
		}
		NPCThumbnailCamera thumbnailCamera = NPCThumbnailCamera.Instance;
		if (thumbnailCamera != null)
		{
			thumbnailCamera.Reset();
		}
		if (this.rootObject)
		{
			this.rootObject.SetActiveRecursively(false);
		}
		this.mCurrentCharacter = null;
	}
	public void OnClickExit()
	{
		this.Close();
	}
	/// <summary>
	/// Hides every icon, then shows the set for the NPC type. The NPCClick is read from
	/// mCurrentCharacter, so that must be assigned first.
	/// </summary>
	private void DisplayIcons(NPCClick.NPCType npcType)
	{
		this.HideAllIcons();
		NPCClick component = this.mCurrentCharacter.GetComponent<NPCClick>();
		if (component)
		{
			switch (npcType)
			{
			case NPCClick.NPCType.Boy:
				// Boys show the manliness group and star rating; a negative score leaves the
				// number blank.
				this.DisplayIcon(this.boyManlinessRoot, true);
				this.DisplayStarRating(true, component.manlinessScore);
				if (this.txtManlinessScore)
				{
					if (component.manlinessScore >= 0)
					{
						this.txtManlinessScore.Text = component.manlinessScore.ToString();
					}
					else
					{
						this.txtManlinessScore.Text = string.Empty;
					}
				}
				break;
			case NPCClick.NPCType.Boyfriend:
			{
				BFManager boyfriendManager = BFManager.Instance;
				if (boyfriendManager != null)
				{
					// Happiness is a fraction scaled to a percentage and truncated. For example,
					// 0.695 gives 69, below 70 but at least 40, so the neutral face shows; 0.75
					// gives 75 and the happy face.
					int happiness = (int)(boyfriendManager.GetHappiness() * 100f);
					this.DisplayIcon(this.iconHappiness, true, happiness);
					if ((float)happiness >= 70f)
					{
						this.DisplayIcon(this.iconHappy, true, -1);
					}
					else if ((float)happiness >= 40f)
					{
						this.DisplayIcon(this.iconNeutral, true, -1);
					}
					else
					{
						this.DisplayIcon(this.iconSad, true, -1);
					}
					Renderer renderer = null;
					// Turns the manliness label and score renderers on for the boyfriend, with the
					// score blank when GetManliness is negative.
					if (this.txtManliness)
					{
						renderer = this.txtManliness.GetComponent<Renderer>();
					}
					if (renderer)
					{
						renderer.enabled = true;
					}
					if (this.txtManlinessScore)
					{
						if (boyfriendManager.GetManliness() >= 0)
						{
							this.txtManlinessScore.Text = boyfriendManager.GetManliness().ToString();
						}
						else
						{
							this.txtManlinessScore.Text = string.Empty;
						}
						renderer = this.txtManlinessScore.GetComponent<Renderer>();
					}
					if (renderer)
					{
						renderer.enabled = true;
					}
				}
				break;
			}
			case NPCClick.NPCType.StoreOwner:
				break;
			case NPCClick.NPCType.StyleBattler:
			case NPCClick.NPCType.Follower:
				// Style battlers and followers show their level and one style icon with black
				// text, chosen by their style type.
				this.DisplayIcon(this.iconLevel, true, component.stats.level);
				switch (component.stats.styleType)
				{
				case Clothing.StyleType.Casual:
					this.iconCasual.GetComponentInChildren<SpriteText>().color = Color.black;
					this.DisplayIcon(this.iconCasual, true, component.stats.style);
					break;
				case Clothing.StyleType.Formal:
					this.iconFormal.GetComponentInChildren<SpriteText>().color = Color.black;
					this.DisplayIcon(this.iconFormal, true, component.stats.style);
					break;
				case Clothing.StyleType.Nightlife:
					this.iconNightlife.GetComponentInChildren<SpriteText>().color = Color.black;
					this.DisplayIcon(this.iconNightlife, true, component.stats.style);
					break;
				}
				break;
			}
		}
	}
	/// <summary>
	/// Shows or hides one icon; hidden means white with zero alpha and every child renderer off. A
	/// score of -1 clears the icon's text instead of printing a number.
	/// </summary>
	private void DisplayIcon(UIWidget icon, bool show, int score)
	{
		Color color = new Color(1f, 1f, 1f, 0f);
		if (icon != null)
		{
			icon.color = ((!show) ? color : Color.white);
			Renderer[] renderers = icon.gameObject.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				foreach (Renderer renderer in renderers)
				{
					renderer.enabled = show;
				}
			}
			SpriteText componentInChildren = icon.GetComponentInChildren<SpriteText>();
			if (componentInChildren != null)
			{
				componentInChildren.Text = ((score != -1) ? score.ToString() : string.Empty);
			}
		}
	}
	/// <summary>
	/// Same show and hide as the widget overload, applied to every widget under root, with no text
	/// change.
	/// </summary>
	private void DisplayIcon(GameObject root, bool show)
	{
		Color color = new Color(1f, 1f, 1f, 0f);
		if (root != null)
		{
			UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
			if (widgets != null)
			{
				foreach (UIWidget uIWidget in widgets)
				{
					uIWidget.color = ((!show) ? color : Color.white);
				}
			}
			Renderer[] renderers = root.gameObject.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				foreach (Renderer renderer in renderers)
				{
					renderer.enabled = show;
				}
			}
		}
	}
	/// <summary>
	/// Outline stars take the outline colour when shown. All filled stars are first made
	/// transparent, then the first starRating are coloured; with a rating of 3, stars 0 to 2 fill.
	/// starRating comes from BFManager, is 0 without one, and must not exceed manlinessStars'
	/// length since the loop indexes it directly.
	/// </summary>
	private void DisplayStarRating(bool show, int manlinessScore)
	{
		Color color = new Color(1f, 1f, 1f, 0f);
		if (this.manlinessStarOutlines != null)
		{
			foreach (GameObject starOutline in this.manlinessStarOutlines)
			{
				UIWidget outlineWidget = starOutline.GetComponent<UIWidget>();
				if (outlineWidget)
				{
					outlineWidget.color = ((!show) ? color : this.mStarOutlineColor);
				}
			}
		}
		int starRating = 0;
		BFManager boyfriendManager = BFManager.Instance;
		if (boyfriendManager)
		{
			starRating = boyfriendManager.GetStarRating();
		}
		if (this.manlinessStars != null)
		{
			foreach (GameObject star in this.manlinessStars)
			{
				UIWidget starWidget = star.GetComponent<UIWidget>();
				if (starWidget)
				{
					starWidget.color = color;
				}
			}
			for (int k = 0; k < starRating; k++)
			{
				UIWidget filledStarWidget = this.manlinessStars[k].GetComponent<UIWidget>();
				if (filledStarWidget)
				{
					filledStarWidget.color = ((!show) ? color : this.mStarColor);
				}
			}
		}
	}
	/// <summary>
	/// Makes every widget under iconsRootObject transparent and disables its renderers; callers
	/// then re-show only what they need.
	/// </summary>
	private void HideAllIcons()
	{
		if (this.iconsRootObject)
		{
			UIWidget[] widgets = this.iconsRootObject.GetComponentsInChildren<UIWidget>();
			if (widgets != null)
			{
				foreach (UIWidget uIWidget in widgets)
				{
					uIWidget.color = new Color(1f, 1f, 1f, 0f);
				}
			}
			Renderer[] renderers = this.iconsRootObject.gameObject.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				foreach (Renderer renderer in renderers)
				{
					renderer.enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Pans the main camera unless the battle tutorial is active, then renders the current
	/// character into the thumbnail texture. Both happen only when the main camera has a PanCamera.
	/// </summary>
	private void PanCameraTowardsPopUp(Vector3 characterPosition)
	{
		if (Camera.main != null)
		{
			PanCamera component = Camera.main.GetComponent<PanCamera>();
			if (component != null)
			{
				if (PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Battle)
				{
					component.ManualPan(this.CalculatePan(characterPosition));
				}
				NPCThumbnailCamera thumbnailCamera = NPCThumbnailCamera.Instance;
				if (thumbnailCamera != null)
				{
					thumbnailCamera.GenerateThumbnail(this.mCurrentCharacter);
					if (this.mThumbnail != null)
					{
						Material material = this.mThumbnail.renderer.material;
						if (material != null)
						{
							material.mainTexture = thumbnailCamera.GetTexture();
						}
					}
					if (this.thumbnailRenderer)
					{
						this.thumbnailRenderer.enabled = true;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns a camera position that keeps the pop-up anchor inside a small box around the view
	/// centre. With orthographic size 5 on a 16:9 screen, the box is 5*1.78*2*0.15*1.78 ≈ 4.74 wide
	/// and 5*2*0.22 = 2.2 tall. Inside the box the pan equals the camera position; an anchor 3
	/// units past the right edge moves the pan 3 units right. z stays 0.
	/// </summary>
	private Vector3 CalculatePan(Vector3 characterPosition)
	{
		Vector3 pan = default(Vector3);
		Vector3 position = characterPosition;
		Vector3 clamped = default(Vector3);
		Vector3 cameraPosition = Camera.main.transform.position;
		float orthographicSize = Camera.main.orthographicSize;
		Vector2 area = default(Vector2);
		float aspect = (float)Screen.width / (float)Screen.height;
		area.x = orthographicSize * aspect * 2f;
		area.y = orthographicSize * 2f;
		area.x *= 0.15f * aspect;
		area.y *= 0.22f;
		position.y += 1.1f;
		Rect rect = new Rect(cameraPosition.x - area.x / 2f, cameraPosition.y - area.y / 2f, area.x, area.y);
		position.y += this.ConvertGUItoWorldSize(this.mPopUpHeight / 2f);
		clamped.x = Mathf.Clamp(position.x, rect.xMin, rect.xMax);
		clamped.y = Mathf.Clamp(position.y, rect.yMin, rect.yMax);
		pan.x = cameraPosition.x - (clamped.x - position.x);
		pan.y = cameraPosition.y - (clamped.y - position.y);
		return pan;
	}
	/// <summary>
	/// Each call also ticks the reward dialog by Time.deltaTime and refreshes the countdowns.
	/// During the battle tutorial it enables tutorialOffset and leaves the position alone;
	/// otherwise it places rootObject above the given character, only if that character is the one
	/// shown.
	/// </summary>
	public void UpdatePopUpLocation(GameObject character)
	{
		if (this.mGiftPopUpShown)
		{
			if (this.mRewardTimeRemaining > 0f)
			{
				this.mRewardTimeRemaining = Mathf.Max(this.mRewardTimeRemaining - Time.deltaTime, 0f);
			}
			else
			{
				this.mGiftPopUpShown = false;
				this.rewardDialog.SetActiveRecursively(false);
			}
		}
		if (this.mShownRemainTime)
		{
			this.UpdateGiftCountdownTimer();
			this.UpdateShowdownCountdownTimer();
		}
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			if (this.tutorialOffset)
			{
				this.tutorialOffset.enabled = true;
			}
			return;
		}
		if (this.tutorialOffset)
		{
			this.tutorialOffset.enabled = false;
		}
		if (this.mCurrentCharacter == character && this.rootObject != null)
		{
			Transform transform = this.rootObject.transform;
			// The lift is half the pop-up height in world units plus 1.1, the same as in
			// CalculatePan, so the pan and the placement agree. z is fixed at -700 and passes
			// through to the GUI position.
			float offset = this.ConvertGUItoWorldSize(this.mPopUpHeight / 2f);
			offset += 1.1f;
			Vector3 position = character.transform.position;
			Vector3 worldPos = new Vector3(position.x, position.y + offset, -700f);
			transform.position = NPCPopUp.TranslateWorldToGUI(worldPos);
		}
	}
	/// <summary>
	/// Scales a GUI size into world units by the ratio of the two orthographic sizes; 75 GUI units
	/// with a main size of 5 and a GUI size of 300 give 1.25. Returns -1 when either camera is
	/// missing.
	/// </summary>
	private float ConvertGUItoWorldSize(float x)
	{
		Camera main = Camera.main;
		if (main != null)
		{
			float orthographicSize = main.orthographicSize;
			GUICamera guiCamera = GUICamera.Instance;
			if (guiCamera)
			{
				Camera component = guiCamera.GetComponent<Camera>();
				if (component)
				{
					float guiOrthographicSize = component.orthographicSize;
					return x * (orthographicSize / guiOrthographicSize);
				}
			}
		}
		return -1f;
	}
	/// <summary>
	/// Maps a world point to GUI coordinates relative to the main camera, scaled by GUI size over
	/// main size with x negated. With sizes 300 and 5, a point 2 right of and 1 above the camera
	/// gives (-120, 60), with z unchanged. Returns the zero vector when a camera is missing.
	/// </summary>
	public static Vector3 TranslateWorldToGUI(Vector3 worldPos)
	{
		Camera main = Camera.main;
		if (main != null)
		{
			Vector3 position = main.transform.position;
			float orthographicSize = main.orthographicSize;
			GUICamera guiCamera = GUICamera.Instance;
			if (guiCamera)
			{
				Camera component = guiCamera.GetComponent<Camera>();
				if (component)
				{
					float guiOrthographicSize = component.orthographicSize;
					return new Vector3(guiOrthographicSize / orthographicSize * -(worldPos.x - position.x), guiOrthographicSize / orthographicSize * (worldPos.y - position.y), worldPos.z);
				}
			}
		}
		return new Vector3(0f, 0f, 0f);
	}
	public void PlaySound(string sound)
	{
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1f);
		}
	}
	/// <summary>
	/// First callback of the blog chain. On success it requests the follower's ID; a missing
	/// manager or follower record shows the retrieval error, and a failed authorization shows the
	/// authorization error.
	/// </summary>
	public void OnAuthorizeSocialResult(FederationPlugin.RequestResult result)
	{
		this.mViewBlogInProgress = false;
		if (result.succeeded)
		{
			if (FederationManager.Instance != null && NPCPopUp.mCurCharacter != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(NPCPopUp.mCurCharacter.Sns);
				if (socialAccount != null)
				{
					NativeUtils.NativeLog("[Follower info]: OnAuthorizeSocialResult succeeded\n");
					this.mViewBlogInProgress = true;
					socialAccount.GetIPhoneID(FederationPlugin.ToCredential(NPCPopUp.mCurCharacter.Sns), NPCPopUp.mCurCharacter.UId, new FederationPlugin.OnRequestResult(this.OnDownloadIPhoneIDResult));
				}
			}
			else if (!this.mViewBlogInProgress)
			{
				this.Close();
				this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgGet);
			}
		}
		else if (!this.mViewBlogInProgress)
		{
			this.Close();
			this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgAuthorization);
		}
	}
	/// <summary>
	/// Stores the returned ID in mIPhoneID and authorizes against it with the fixed credential; a
	/// failure shows the retrieval error.
	/// </summary>
	public void OnDownloadIPhoneIDResult(FederationPlugin.RequestResult result)
	{
		this.mViewBlogInProgress = false;
		if (result.succeeded && FederationManager.Instance != null && NPCPopUp.mCurCharacter != null)
		{
			FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(NPCPopUp.mCurCharacter.Sns);
			if (socialAccount != null)
			{
				NativeUtils.NativeLog("[Follower info]: OnDownloadIPhoneIDResult succeeded\n");
				this.mViewBlogInProgress = true;
				this.mIPhoneID = result.data;
				socialAccount.AuthorizeWithFriend(FederationPlugin.Credential.iPhone, this.mIPhoneID, new FederationPlugin.OnRequestResult(this.OnAuthorizeIPhoneResult));
			}
		}
		else if (!this.mViewBlogInProgress)
		{
			this.Close();
			this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgGet);
		}
	}
	/// <summary>
	/// On success it starts the blog download for mIPhoneID and returns; otherwise the
	/// authorization error shows.
	/// </summary>
	public void OnAuthorizeIPhoneResult(FederationPlugin.RequestResult result)
	{
		this.mViewBlogInProgress = false;
		if (result.succeeded && FederationManager.Instance != null && NPCPopUp.mCurCharacter != null)
		{
			FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(NPCPopUp.mCurCharacter.Sns);
			if (socialAccount != null)
			{
				NativeUtils.NativeLog("[Follower info]: OnAuthorizeIPhoneResult succeeded\n");
				this.mViewBlogInProgress = true;
				socialAccount.DownloadBlog(FederationPlugin.Credential.iPhone, this.mIPhoneID, new FederationPlugin.OnRequestResult(this.OnDownloadBlogResult));
				return;
			}
		}
		if (!this.mViewBlogInProgress)
		{
			this.Close();
			this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgAuthorization);
		}
	}
	/// <summary>
	/// Loads the downloaded data into ExternalBlog. If it parses, the pop-up closes and the
	/// external blog opens; any failure closes the pop-up with the retrieval error.
	/// </summary>
	public void OnDownloadBlogResult(FederationPlugin.RequestResult result)
	{
		if (result.succeeded && ExternalBlog.Instance != null)
		{
			string serializedObjectString = result.data;
			if (ExternalBlog.Instance.SerializeFromString(ref serializedObjectString))
			{
				NativeUtils.NativeLog("[Follower info]: OnDownloadBlogResult data " + result.data + "\n");
				this.Close();
				BlogUIController.GoToBlog(BlogUIController.BlogType.External);
				return;
			}
		}
		this.Close();
		this.ShowErrorPopUp(NPCPopUp.ErrorType.ErrorMsgGet);
	}
	/// <summary>
	/// Hides SocialUI, then shows a one-button warning. The local title holds the message chosen by
	/// type and description holds the shared title text; they are passed in the same order
	/// GiftResult uses for its error message and title.
	/// </summary>
	private void ShowErrorPopUp(NPCPopUp.ErrorType errorType)
	{
		if (SocialUI.Instance != null)
		{
			SocialUI.Instance.Hide();
			string title = null;
			string description = SocialUI.Instance.viewBlogErrorTitle.text;
			switch (errorType)
			{
			case NPCPopUp.ErrorType.ErrorMsgGet:
				title = SocialUI.Instance.viewBlogErrorMsgGet.text;
				break;
			case NPCPopUp.ErrorType.ErrorMsgAuthorization:
				title = SocialUI.Instance.viewBlogErrorMsgAuthorization.text;
				break;
			}
			WarningPopUp.ShowOneButton(title, description, LocalizationText.GetText("GLOBAL_OK"));
		}
	}
	/// <summary>
	/// Shows the time left of the 24-hour wait, mFullDay minus the time since sending. A gift sent
	/// 3 h 20 min 5 s ago shows 20:39:55; the parts are not zero-padded, so 2 h 5 min 9 s left
	/// reads 2:5:9.
	/// </summary>
	private void UpdateGiftCountdownTimer()
	{
		if (this.sentGiftInfo != null)
		{
			DateTime currentTime = Tools.GetCurrentTime();
			DateTime time = this.sentGiftInfo.time;
			TimeSpan timeSpan = currentTime - time;
			timeSpan = this.mFullDay - timeSpan;
			this.giftCountdownText.Text = string.Concat(new string[]
			{
				timeSpan.Hours.ToString(),
				":",
				timeSpan.Minutes.ToString(),
				":",
				timeSpan.Seconds.ToString()
			});
		}
	}
	/// <summary>
	/// Same countdown as the gift timer, measured from the recorded battle time.
	/// </summary>
	private void UpdateShowdownCountdownTimer()
	{
		if (this.battleInfo != null)
		{
			DateTime currentTime = Tools.GetCurrentTime();
			DateTime time = this.battleInfo.time;
			TimeSpan timeSpan = currentTime - time;
			timeSpan = this.mFullDay - timeSpan;
			this.showdownCountdownText.Text = string.Concat(new string[]
			{
				timeSpan.Hours.ToString(),
				":",
				timeSpan.Minutes.ToString(),
				":",
				timeSpan.Seconds.ToString()
			});
		}
	}
	/// <summary>
	/// On success, swaps the busy indicator for the countdown and shows the reward dialog with the
	/// coin count for mSecondsToDisplayReward seconds, 40 by default, counted down by
	/// UpdatePopUpLocation. On failure, shows the manager's error text for errorCode and closes.
	/// </summary>
	private void GiftResult(bool succeeded, int numCoinsRewarded, int errorCode)
	{
		if (succeeded)
		{
			this.UpdateGiftCountdownTimer();
			this.busyGiftIndicator.SetActiveRecursively(false);
			this.giftCountdown.SetActiveRecursively(true);
			this.rewardDialog.SetActiveRecursively(true);
			this.mRewardTimeRemaining = this.mSecondsToDisplayReward;
			this.mGiftPopUpShown = true;
			this.giftRewardText.Text = numCoinsRewarded.ToString();
			this.PlaySound(SocialGiftUI.giftSentString);
		}
		else
		{
			if (GiftManager.Instance != null)
			{
				WarningPopUp.ShowOneButton(GiftManager.Instance.GetSendGiftError(errorCode), GiftManager.Instance.sendGiftErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			}
			this.Close();
		}
	}
	/// <summary>
	/// Only FACEBOOK and LANVONO can pass this check. Any other network, NONE included, shows the
	/// login warning and returns false.
	/// </summary>
	private bool CheckForSNLogin(SocialPlugin.SNS sns)
	{
		bool result = false;
		if ((sns == SocialPlugin.SNS.FACEBOOK && FacebookNetwork.Instance.IsLoggedIn()) || (sns == SocialPlugin.SNS.LANVONO && LanvoNoNetwork.Instance.IsLoggedIn()))
		{
			result = true;
		}
		if (!result)
		{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("UPDATE_3_WARRNING_SN_LOGIN_2"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
		}
		return result;
	}
}
