/*
 * Drives one follower row in the social list: it shows a send-gift button, a countdown to when
 * another gift can be sent, and a view-blog button, and it plays a fading coin reward after a gift
 * succeeds. Update rebuilds the button and busy states every frame from GiftManager, the
 * follower's social account and the shared view-blog flag, then advances the reward fade. Viewing
 * a blog is a chain of callbacks: friend authorization, a DLC check, an ID lookup, a second
 * authorization and a blog download. Each step clears the flag first and sets it again only when
 * it starts the next request.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/UI/Social/FollowerListItemController")]
public class FollowerListItemController : BaseFriendListItemController
{
	public Transform rewardTransform;

	public GameObject rewardDialogRoot;

	public SpriteText rewardAmount;

	public float secondsToDisplayReward = 4f;

	public GameObject viewBlogButton;

	public GameObject sendGiftButton;

	public SpriteText sendGiftText;

	public BusyIndicator blogBusyIndicator;

	public BusyIndicator giftBusyIndicator;

	public string giftSentSFXString;

	private Follower mFollower;

	/// <summary>
	/// Seconds left in the reward display. Any value above zero means the reward is showing and
	/// fading; HideReward sets it back to zero.
	/// </summary>
	private float mRewardTimeRemaining;

	/// <summary>
	/// Collected in Awake, including inactive children, so the whole reward dialog can be faded by
	/// SetRewardAlpha.
	/// </summary>
	private UIWidget[] mRewardWidgetsToFade;

	private SpriteText[] mRewardTextToFade;

	/// <summary>
	/// Local position of the reward dialog captured in Awake; HideReward puts the dialog back here
	/// after ShowReward has moved it.
	/// </summary>
	private Vector3 mOriginalRewardPos;

	/// <summary>
	/// ID returned by GetIPhoneID in OnDownloadIPhoneIDResult; both the second authorization and
	/// the blog download use it.
	/// </summary>
	private string mIPhoneID = string.Empty;

	/// <summary>
	/// Static, so it is shared by every row. While any row has a blog request running, no row shows
	/// its view-blog button, and OnClickViewBlog ignores further clicks.
	/// </summary>
	public static bool mViewBlogInProgress = false;

	/// <summary>
	/// Length of the gift cooldown that the countdown text is measured against.
	/// </summary>
	private static TimeSpan mFullDay = new TimeSpan(24, 0, 0);

	/// <summary>
	/// Set in OnDestroy so that a late gift callback does not touch a destroyed row.
	/// </summary>
	private bool mDestroyed;

	/// <summary>
	/// Keeps the Follower-typed reference as well as passing it to the base class. The sns and uid
	/// fields used for gifts and blogs are read from it.
	/// </summary>
	public void Initialize(SocialNetwork socialNetwork, Follower follower)
	{
		base.Initialize(socialNetwork, follower);
		this.mFollower = follower;
	}

	private void Awake()
	{
		base.Awake();
		if (blogBusyIndicator)
		{
			blogBusyIndicator.isBusy = false;
		}
		if (giftBusyIndicator)
		{
			giftBusyIndicator.isBusy = false;
		}
		if (rewardDialogRoot)
		{
			// The true argument includes inactive children, which matters because the reward
			// dialog is normally hidden.
			mRewardWidgetsToFade = rewardDialogRoot.GetComponentsInChildren<UIWidget>(true);
			mRewardTextToFade = rewardDialogRoot.GetComponentsInChildren<SpriteText>(true);
			mOriginalRewardPos = rewardDialogRoot.transform.localPosition;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Clears any reward left over and hides all three controls until the next Update works out
		// which ones should show.
		HideReward();
		if (sendGiftText != null)
		{
			sendGiftText.gameObject.SetActiveRecursively(false);
		}
		if (sendGiftButton != null)
		{
			sendGiftButton.SetActiveRecursively(false);
		}
		if (viewBlogButton != null)
		{
			viewBlogButton.SetActiveRecursively(false);
		}
	}

	private void OnDisable()
	{
		// Hiding here also zeroes the timer, so a reward that is still playing is dropped when the
		// row is disabled.
		HideReward();
	}

	private void Update()
	{
		base.Update();
		UpdateButtonAndText();
		UpdateReward();
	}

	private void UpdateButtonAndText()
	{
		GiftManager instance = GiftManager.Instance;
		if (mFollower != null && instance != null)
		{
			// Looked up every frame, so the buttons follow GiftManager's state without needing a
			// notification.
			GiftManager.GiftInfo sentGiftInfo = instance.GetSentGiftInfo(mFollower.sns, mFollower.uid);
			bool giftSent = sentGiftInfo != null && sentGiftInfo.state == GiftManager.GiftInfo.State.Sent;
			bool giftSending = sentGiftInfo != null && sentGiftInfo.state == GiftManager.GiftInfo.State.Sending;
			if (sendGiftText != null)
			{
				sendGiftText.gameObject.SetActiveRecursively(giftSent);
				if (giftSent)
				{
					DateTime currentTime = Tools.GetCurrentTime();
					DateTime time = sentGiftInfo.time;
					TimeSpan timeSpan = currentTime - time;
					// Remaining cooldown is the full day minus the time elapsed since sending. For
					// example, a gift sent 1h 30m 15s ago gives 22:30:-style text of "22:29:45".
					timeSpan = mFullDay - timeSpan;
					sendGiftText.Text = timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
				}
			}
			// Both default to true, so when no federation manager or account exists, sending and
			// viewing are still offered.
			bool canSendGifts = true;
			bool canDownloadBlog = true;
			if (FederationManager.Instance != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(mFollower.sns);
				if (socialAccount != null)
				{
					canSendGifts = socialAccount.CanSendGifts();
					canDownloadBlog = socialAccount.CanDownloadBlog();
				}
			}
			// The send button shows only when no gift to this follower is sending or sent and the
			// account allows gifts.
			bool showSendGift = !giftSent && !giftSending && canSendGifts;
			if (sendGiftButton != null)
			{
				sendGiftButton.SetActiveRecursively(showSendGift);
			}
			bool showViewBlog = canDownloadBlog && !mViewBlogInProgress;
			if (viewBlogButton != null)
			{
				viewBlogButton.SetActiveRecursively(showViewBlog);
			}
			if (blogBusyIndicator != null)
			{
				// The blog spinner runs whenever the view button is hidden. That covers a request
				// in progress on any row, and also an account that cannot download blogs.
				blogBusyIndicator.isBusy = !showViewBlog;
			}
			if (giftBusyIndicator != null)
			{
				// Once a gift is sent, the countdown text replaces the spinner. Before that, the
				// spinner runs while sending or when gifts are not allowed.
				if (giftSent)
				{
					giftBusyIndicator.isBusy = false;
				}
				else
				{
					giftBusyIndicator.isBusy = (!canSendGifts || giftSending);
				}
			}
		}
	}

	private void UpdateReward()
	{
		bool showReward = false;
		float t = 1f;
		// The timer counts down, and InverseLerp maps it to 1..0. The sine then eases the fade so
		// it starts slowly and speeds up near the end. For example, with 4 seconds total and 2
		// remaining, t is 0.5 and the alpha is sin(π/4) ≈ 0.71.
		if (mRewardTimeRemaining > 0f)
		{
			mRewardTimeRemaining = Mathf.Max(mRewardTimeRemaining - Time.deltaTime, 0f);
			t = Mathf.InverseLerp(0f, secondsToDisplayReward, mRewardTimeRemaining);
			t = Mathf.Sin(t * Mathf.PI * 0.5f);
			showReward = true;
		}
		// On the frame the timer reaches zero, the reward is still shown at alpha 0. It is hidden
		// on the next frame.
		if (showReward)
		{
			ShowReward();
			SetRewardAlpha(t);
		}
		else
		{
			HideReward();
		}
	}

	private void OnClickViewBlog()
	{
		// With no network, a warning pops up and no request or flag change happens.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
		}
		else
		{
			if (mViewBlogInProgress)
			{
				return;
			}
			if (FederationManager.Instance != null && mFollower != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(mFollower.sns);
				if (socialAccount != null)
				{
					mViewBlogInProgress = true;
					// Starts the chain with the follower's own network credential and uid;
					// OnAuthorizeSocialResult continues it.
					socialAccount.AuthorizeWithFriend(FederationPlugin.ToCredential(mFollower.sns), mFollower.uid, OnAuthorizeSocialResult);
					// The full-screen busy indicator is ended only by this coroutine after a fixed
					// 12 seconds, not by any of the chain's callbacks.
					CoroutineManager.Add(EndBusyIndicator(FullScreenBusyIndicator.Push(true), 12f));
				}
			}
		}
	}

	/// <summary>
	/// Waits waitTime seconds and then ends the given indicator if it still exists.
	/// </summary>
	private IEnumerator EndBusyIndicator(FullScreenBusyIndicator busyIndicator, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (busyIndicator != null)
		{
			busyIndicator.End();
		}
	}

	/// <summary>
	/// Second step of the blog chain. On success it checks for new DLC before going on; in no-DLC
	/// mode it goes straight on as if no download were needed.
	/// </summary>
	public void OnAuthorizeSocialResult(FederationPlugin.RequestResult result)
	{
		mViewBlogInProgress = false;
		if (result.succeeded)
		{
			if (DLCDownloader.NoDLCMode)
			{
				OnCheckDLCFinish(false);
			}
			else
			{
				DLCDownloader.DoWeHaveNewDLCAsync(OnCheckDLCFinish);
			}
		}
		else if (!mViewBlogInProgress && SocialUI.Instance)
		{
			WarningPopUp.ShowOneButton(SocialUI.Instance.viewBlogErrorMsgAuthorization.text, SocialUI.Instance.viewBlogErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
		}
	}

	/// <summary>
	/// If a DLC download is needed, the chain stops with the DLC warning. Otherwise it asks the
	/// follower's account for the follower's iPhone ID.
	/// </summary>
	private void OnCheckDLCFinish(bool needDownload)
	{
		if (!needDownload)
		{
			if (FederationManager.Instance != null && mFollower != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(mFollower.sns);
				if (socialAccount != null)
				{
					mViewBlogInProgress = true;
					socialAccount.GetIPhoneID(FederationPlugin.ToCredential(mFollower.sns), mFollower.uid, OnDownloadIPhoneIDResult);
				}
			}
			else if (!mViewBlogInProgress && SocialUI.Instance)
			{
				WarningPopUp.ShowOneButton(SocialUI.Instance.viewBlogErrorMsgGet.text, SocialUI.Instance.viewBlogErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			}
		}
		else
		{
			DLCDownloader.ShowDLCWarning();
		}
	}

	/// <summary>
	/// Stores the returned ID and authorizes again, this time with the iPhone credential and that
	/// ID. On failure it shows the "get" error message.
	/// </summary>
	public void OnDownloadIPhoneIDResult(FederationPlugin.RequestResult result)
	{
		mViewBlogInProgress = false;
		if (result.succeeded && FederationManager.Instance != null && mFollower != null)
		{
			FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(mFollower.sns);
			if (socialAccount != null)
			{
				mViewBlogInProgress = true;
				mIPhoneID = result.data;
				socialAccount.AuthorizeWithFriend(FederationPlugin.Credential.iPhone, mIPhoneID, OnAuthorizeIPhoneResult);
			}
		}
		else if (!mViewBlogInProgress && SocialUI.Instance)
		{
			WarningPopUp.ShowOneButton(SocialUI.Instance.viewBlogErrorMsgGet.text, SocialUI.Instance.viewBlogErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
		}
	}

	/// <summary>
	/// When the iPhone authorization succeeds, it starts the blog download and returns before the
	/// error popup. Every other path falls through to the authorization error.
	/// </summary>
	public void OnAuthorizeIPhoneResult(FederationPlugin.RequestResult result)
	{
		mViewBlogInProgress = false;
		if (result.succeeded && FederationManager.Instance != null && mFollower != null)
		{
			FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(mFollower.sns);
			if (socialAccount != null)
			{
				mViewBlogInProgress = true;
				socialAccount.DownloadBlog(FederationPlugin.Credential.iPhone, mIPhoneID, OnDownloadBlogResult);
				return;
			}
		}
		if (!mViewBlogInProgress && SocialUI.Instance)
		{
			WarningPopUp.ShowOneButton(SocialUI.Instance.viewBlogErrorMsgAuthorization.text, SocialUI.Instance.viewBlogErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
		}
	}

	/// <summary>
	/// Last step: the flag stays cleared here. The downloaded text must both arrive and parse into
	/// ExternalBlog before the external blog screen opens; any failure shows the "get" error.
	/// </summary>
	public void OnDownloadBlogResult(FederationPlugin.RequestResult result)
	{
		mViewBlogInProgress = false;
		if (result.succeeded && ExternalBlog.Instance != null)
		{
			string text = result.data;
			if (ExternalBlog.Instance.SerializeFromString(ref text))
			{
				BlogUIController.GoToBlog(BlogUIController.BlogType.External);
				return;
			}
		}
		if (SocialUI.Instance)
		{
			WarningPopUp.ShowOneButton(SocialUI.Instance.viewBlogErrorMsgGet.text, SocialUI.Instance.viewBlogErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
		}
	}

	/// <summary>
	/// Gift click handler: it warns when offline, and otherwise sends a random gift.
	/// </summary>
	private void OnClickSendGift()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
		}
		else
		{
			SendGift();
			// Hides the button at once so it cannot be clicked twice before GiftManager reports
			// the gift as sending; after that, Update controls the button.
			if (sendGiftButton != null)
			{
				sendGiftButton.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Moves the dialog to the reward anchor's local position and activates it. Called every frame
	/// while the reward timer runs.
	/// </summary>
	private void ShowReward()
	{
		if (rewardDialogRoot)
		{
			if (rewardTransform)
			{
				rewardDialogRoot.transform.localPosition = rewardTransform.localPosition;
			}
			rewardDialogRoot.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// Sets only the alpha of each cached widget and text, so their colours stay as they are. Text
	/// goes through SetColor instead of assigning color.
	/// </summary>
	private void SetRewardAlpha(float alpha)
	{
		if (mRewardWidgetsToFade != null)
		{
			foreach (UIWidget widget in mRewardWidgetsToFade)
			{
				Color color = widget.color;
				color.a = alpha;
				widget.color = color;
			}
		}
		if (mRewardTextToFade != null)
		{
			foreach (SpriteText spriteText in mRewardTextToFade)
			{
				Color color2 = spriteText.color;
				color2.a = alpha;
				spriteText.SetColor(color2);
			}
		}
	}

	/// <summary>
	/// Stops the fade by zeroing the timer and puts the dialog back at its Awake position.
	/// </summary>
	private void HideReward()
	{
		mRewardTimeRemaining = 0f;
		if (rewardDialogRoot)
		{
			rewardDialogRoot.transform.localPosition = mOriginalRewardPos;
			rewardDialogRoot.SetActiveRecursively(false);
		}
	}

	private void SendGift()
	{
		if (mFollower != null)
		{
			GiftManager instance = GiftManager.Instance;
			if (instance != null)
			{
				// The result comes back later through OnSendGiftResult, which may be after this
				// row has been destroyed.
				instance.SendRandomGift(mFollower.sns, mFollower.uid, OnSendGiftResult);
			}
		}
	}

	private void OnDestroy()
	{
		mDestroyed = true;
	}

	private void OnSendGiftResult(bool succeeded, int numCoinsRewarded, int errorCode)
	{
		// A callback that arrives after destruction is only logged.
		if (!mDestroyed)
		{
			if (succeeded)
			{
				// The coin dialog only appears when coins were awarded; a successful gift with
				// zero coins only plays the sound.
				if (numCoinsRewarded > 0)
				{
					// Restarting the timer at the full duration makes UpdateReward fade from alpha
					// 1 back down to 0.
					mRewardTimeRemaining = secondsToDisplayReward;
					if (rewardAmount)
					{
						rewardAmount.Text = numCoinsRewarded + "!";
					}
					ShowReward();
				}
				PlaySound(giftSentSFXString);
			}
			else if (GiftManager.Instance != null)
			{
				WarningPopUp.ShowOneButton(GiftManager.Instance.GetSendGiftError(errorCode), GiftManager.Instance.sendGiftErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			}
		}
		else
		{
			Debug.Log("FollowerListItemController.OnSendGiftResult: Destroyed");
		}
	}

	/// <summary>
	/// Plays at volume 1; nothing plays if there is no global audio listener.
	/// </summary>
	private void PlaySound(string sound)
	{
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1f);
		}
	}
}
