using UnityEngine;
using System.Collections.Generic;

public class SocialGiftUI : PopUp
{
	public SpriteText title;
	public SpriteText message;

	public LocalizationKey titleSingular;
	public LocalizationKey titlePlural;

	public LocalizationKey message1Giver;
	public LocalizationKey message2Givers;
	public LocalizationKey message3Givers;
	public LocalizationKey messageGreaterThan3Givers;

	public GameObject iconParentCoin;
	public SpriteText coinText;

	public GameObject iconParentDiamond;
	public SpriteText diamondText;

	public GameObject iconParentConfidence;
	public SpriteText confidenceText;

	public GameObject iconParentEnergy;
	public SpriteText energyText;
	
	public Transform[] layout1Icon = new Transform[1];
	public Transform[] layout2Icons = new Transform[2];
	public Transform[] layout3Icons = new Transform[3];

	public GameObject mainPanel;
	public BusyIndicator busyIndicator;
	
	public GameObject externalGiftControls;
	public GameObject internalGiftControls;
	public GameObject internalSendGiftButton;
	public GameObject internalOKButton;
	public GameObject rewardPanel;
	public SpriteText rewardAmount;

	public static string giftSentString;
	public static string giftReceivedString;

	private List<string> mGiverUIDs;
	private List<string> mGiverNames;
	private List<string> mSendGiftUIDs;

	private SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
	private string mMessage = string.Empty;

	private uint mNumCoins;
	private uint mNumDiamonds;	
	private uint mNumConfidenceGifts;
	private uint mNumEnergyGifts;

	private int mNextSendGiftIndex;
	private int mNumCoinsRewarded;

	private Panel mActivePanel;

	private enum Panel
	{
		InternalGift,
		ExternalGift,
		Reward
	};

	public override bool destroyOnPop
	{
		 get { return true; }
	}

	private void Awake()
	{
		// The pop-up starts hidden until Push calls Show with the state set by PushGifts.
		Hide();
	}

	/// <summary>
	/// Will create a brand new SocialGiftUI.
	/// </summary>
	static private SocialGiftUI Create() 
	{
		SocialGiftUI ui = null;

		PopUpManager manager = PopUpManager.Instance;

		if (manager != null)
		{
			ui = manager.CreatePopUp<SocialGiftUI>(manager.socialGiftUIPrefab);
		}
		else
		{
			Debug.LogError("NULL PopUpManager");
		}

		return ui;
	}	

	/// <summary>
	/// Displays a new SocialGiftUI using the passed in parameters.
	/// </summary>
	/// <param name="sns">SNS.</param>
	/// <param name="isExternal">If true, treated as a message sent from this game, and the second givers is not displayed.</param>
	/// <param name="message">Message to display.</param>
	/// <param name="giverUIDs">Gift giver UIDs.</param>
	/// <param name="giverNames">Gift giver names.</param>
	/// <param name="numCoins">Num coins.</param>
	/// <param name="numConfidenceGifts">Num consumable gifts.</param>
	/// <param name="numEnergyGifts">Num energy gifts.</param>
	/// <param name="numDiamonds">Num diamonds.</param>
	static public void DisplayGifts(SocialPlugin.SNS sns, bool isExternal, string message, List<string> giverUIDs, List<string> giverNames, uint numCoins, uint numConfidenceGifts, uint numEnergyGifts, uint numDiamonds) 
	{
		SocialGiftUI ui = Create();

		if (ui != null)
		{
			ui.PushGifts(sns, isExternal, message, giverUIDs, giverNames, numCoins, numConfidenceGifts, numEnergyGifts, numDiamonds);
		}
	}

	/// <summary>
	/// Pushs the gifts.  
	/// In the situation that the gifts are being sent from this game, UI only.  
	/// For cases of receiving gift from a companion game, or a third party, first set up the player's profile, then call DisplayGifts().
	/// </summary>
	/// <param name="sns">SNS.</param>
	/// <param name="isExternal">If true, treated as a message sent from this game, and the second givers is not displayed.</param>
	/// <param name="message">Message to display.</param>
	/// <param name="giverUIDs">Gift giver UIDs.</param>
	/// <param name="giverNames">Gift giver names.</param>
	/// <param name="numCoins">Num coins.</param>
	/// <param name="numConfidenceGifts">Num consumable gifts.</param>
	/// <param name="numEnergyGifts">Num energy gifts.</param>
	/// <param name="numDiamonds">Num diamonds.</param>
	private void PushGifts(SocialPlugin.SNS sns, bool isExternal, string message, List<string> giverUIDs, List<string> giverNames, uint numCoins, uint numConfidenceGifts, uint numEnergyGifts, uint numDiamonds) 
	{
		mSNS = sns;
		mMessage = message;

		// Copies are taken so later changes to the caller's lists do not alter what this pop-up
		// shows or whom it sends gifts back to.
		mGiverUIDs = giverUIDs != null ? new List<string>(giverUIDs) : null;
		mGiverNames = giverNames != null ? new List<string>(giverNames) : null;

		InitSendGiftUIDs(sns, mGiverUIDs);

		mNumCoins = numCoins;
		mNumDiamonds = numDiamonds;
		mNumConfidenceGifts = numConfidenceGifts;
		mNumEnergyGifts = numEnergyGifts;
		
		mActivePanel = isExternal ? Panel.ExternalGift : Panel.InternalGift;

		if (busyIndicator)
		{
			busyIndicator.isBusy = false;		
			busyIndicator.FinishAnimation();
		}
		
		// Play is skipped when there is no global audio listener.
		PlaySound(giftReceivedString);
		
		Push();
	}

	/// <summary>
	/// Initializes the send gift user IDs via global GiftManager with the given sns and giverUIDs.
	/// </summary>
	private void InitSendGiftUIDs(SocialPlugin.SNS sns, List<string> giverUIDs)
	{
		// The list always exists after this call, so callers may test its Count without a null
		// check; it stays empty when there are no givers or no GiftManager.
		mSendGiftUIDs = new List<string>();

		if (mSendGiftUIDs != null && giverUIDs != null && GiftManager.Instance != null)
		{
			foreach (string uid in giverUIDs)
			{
				// Only givers that GiftManager allows a gift to right now are kept, so the send
				// button and the send chain act on this filtered list, not on every giver.
				if (GiftManager.Instance.CanSendGift(sns, uid))
				{
					mSendGiftUIDs.Add(uid);
				}
			}
		}
	}

	private void SetText(List<string> givers)
	{
		// The external panel always uses the singular title and the given message, whatever the
		// number of givers.
		if (mActivePanel == Panel.ExternalGift)
		{
			title.Text = titleSingular.text;
			message.Text = mMessage;
		}
		else if (givers != null && givers.Count > 0 && title != null && message != null)
		{
			if (givers.Count > 1)
			{
				title.Text = titlePlural.text;
			}
			else
			{
				title.Text = titleSingular.text;
			}

			// Only the first four names are passed to the format, so the text for more than three
			// givers can show four names at most, however many sent gifts.
			if (givers.Count >= 4)
			{
				message.Text = string.Format(messageGreaterThan3Givers.text, givers[0], givers[1], givers[2], givers[3]);
			}
			else if (givers.Count >= 3)
			{
				message.Text = string.Format(message3Givers.text, givers[0], givers[1], givers[2]);
			}
			else if (givers.Count >= 2)
			{
				message.Text = string.Format(message2Givers.text, givers[0], givers[1]);
			}
			else
			{
				message.Text = string.Format(message1Giver.text, givers[0]);            
			}
		}
		else
		{
			Debug.LogError("NULL givers/tittle/message.  Check: " + Tools.GetHierarchy(gameObject));
		}		
	}

	private void SetIcons(uint numCoins, uint numConfidenceGifts, uint numEnergyGifts, uint numDiamonds)
	{
		if (iconParentCoin != null && coinText != null && iconParentDiamond != null && diamondText != null && iconParentConfidence != null && confidenceText != null && iconParentEnergy != null && energyText != null)
		{
			// Enables/disables icon parents.  When icons are active, pushes them onto list layout.
			List<Transform> trans = new List<Transform>();
			
			if (numCoins > 0)
			{   
				trans.Add(iconParentCoin.transform);
				
				// Avoid inconsistent font issue: getting the version on the prefab and using it as the default color, then reset it every time SetIcons is called.
				UIBonusHelper.PrepCoinRewardForDisplay(coinText, (int)numCoins, coinText.color);
			}
			else
			{
				iconParentCoin.SetActiveRecursively(false);
			}
			
			if (numConfidenceGifts > 0)
			{
				trans.Add(iconParentConfidence.transform);
				confidenceText.Text = numConfidenceGifts.ToString();
			}
			else
			{
				iconParentConfidence.SetActiveRecursively(false);
			}
			
			if (numEnergyGifts > 0)
			{
				trans.Add(iconParentEnergy.transform);
				energyText.Text = numEnergyGifts.ToString();
			}
			else
			{
				iconParentEnergy.SetActiveRecursively(false);
			}
			
			if (numDiamonds > 0)
			{
				trans.Add(iconParentDiamond.transform);
				diamondText.Text = numDiamonds.ToString(); 
			}
			else
			{
				iconParentDiamond.SetActiveRecursively(false);
			}
			
			// Icons take slots in the order coin, confidence, energy, diamond, skipping zero
			// counts. With all four counts above zero no layout matches and an error is logged.
			if (trans.Count == 3 && layout3Icons != null && layout3Icons.Length == 3 && layout3Icons[0] != null && layout3Icons[1] != null && layout3Icons[2] != null)
			{
				trans[0].localPosition = layout3Icons[0].localPosition;
				trans[1].localPosition = layout3Icons[1].localPosition;
				trans[2].localPosition = layout3Icons[2].localPosition;
			}
			else if (trans.Count == 2 && layout2Icons != null && layout2Icons.Length == 2 && layout2Icons[0] != null && layout2Icons[1] != null)
			{
				trans[0].localPosition = layout2Icons[0].localPosition;
				trans[1].localPosition = layout2Icons[1].localPosition;
			}
			else if (trans.Count == 1 && layout1Icon != null && layout1Icon.Length == 1 && layout1Icon[0] != null)
			{
				trans[0].localPosition = layout1Icon[0].localPosition;
			}
			else
			{
				Debug.LogError("Invalid icon layout.  Check: " + Tools.GetHierarchy(gameObject));
			}			
		}
		else
		{
			Debug.LogError("NULL iconParentCoin/coinText/iconParentConfidence/confidenceText/iconParentEnergy/energyText.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}

	public override void Show()
	{
		if (mainPanel != null && rewardPanel != null && internalGiftControls != null && internalOKButton != null && internalSendGiftButton != null && externalGiftControls != null)
		{
			if (mActivePanel == Panel.InternalGift)
			{
				mainPanel.SetActiveRecursively(true);
				
				internalGiftControls.SetActiveRecursively(true);
				externalGiftControls.SetActiveRecursively(false);
				rewardPanel.SetActiveRecursively(false);
				
				// If send gift button is not active, center OK button.
				if (mSendGiftUIDs != null && mSendGiftUIDs.Count > 0)
				{
					internalSendGiftButton.SetActiveRecursively(true);
				}
				else 
				{
					internalSendGiftButton.SetActiveRecursively(false);
					
					// Only x is reset, so the OK button centers horizontally and keeps its prefab
					// height and depth.
					Vector3 pos = internalOKButton.transform.localPosition;
					
					pos.x = 0;
					
					internalOKButton.transform.localPosition = pos;
				}
			}
			else if (mActivePanel == Panel.ExternalGift)
			{
				mainPanel.SetActiveRecursively(true);
				
				internalGiftControls.SetActiveRecursively(false);
				externalGiftControls.SetActiveRecursively(true);
				rewardPanel.SetActiveRecursively(false);
			}
			else
			{
				mainPanel.SetActiveRecursively(false);
				
				internalGiftControls.SetActiveRecursively(false);
				externalGiftControls.SetActiveRecursively(false);
				rewardPanel.SetActiveRecursively(true);
			}
		}
		else
		{
			Debug.LogError("NULL mainPanel/rewardPanel/internalGiftControls/externalGiftControls.  Check: " + Tools.GetHierarchy(gameObject));              
		}
		
		// Text and icons are set after the panels are enabled, as disabled icon parents are never
		// switched back on here.
		SetText(mGiverNames);	
		SetIcons(mNumCoins, mNumConfidenceGifts, mNumEnergyGifts, mNumDiamonds);
	}

	public override void Hide()
	{
		if (mainPanel != null && rewardPanel != null)
		{
			mainPanel.SetActiveRecursively(false);
			rewardPanel.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Handles the OK button clicking for the main panel.
	/// </summary>
	public void OnClickOK()
	{
		Pop();
	}

	/// <summary>
	/// Handles the OK button on the reward panel being clicked.
	/// </summary>
	public void OnClickRewardOK()
	{
		Pop();
	}

	/// <summary>
	/// Handles the send a gift back button being clicked.
	/// </summary>
	public void OnClickSendAGiftBack()
	{
		bool isHandled = true;

		if (busyIndicator != null && GiftManager.Instance != null)
		{
			// Left busy when nothing is sent, because the pop-up is popped below.
			busyIndicator.isBusy = true;

			if (mSendGiftUIDs != null && mSendGiftUIDs.Count > 0)
			{
				mNextSendGiftIndex = 0;
				mNumCoinsRewarded = 0;
				
				if (SendNextGift())
				{
					// The first gift is sent and the pop-up stays open until OnGiftResult ends the
					// chain; in every other case it closes at once.
					isHandled = false;
				}
			}
			else
			{
				Debug.LogWarning("No gift givers found.  Check: " + Tools.GetHierarchy(gameObject));
			}
		}
		else
		{
			Debug.LogWarning("NULL busyIndicator/GiftManager.Instance.  Check: " + Tools.GetHierarchy(gameObject));
		}

		if (isHandled)
		{
			Pop();
		}
	}

	private bool SendNextGift()
	{
		if (mSendGiftUIDs != null && mNextSendGiftIndex >= 0 && mNextSendGiftIndex < mSendGiftUIDs.Count)
		{
			// The index is advanced before the async call, so the callback sends to the next
			// giver. Example: three eligible givers send to indexes 0, 1 and 2, and the fourth
			// call returns false.
			GiftManager.Instance.SendRandomGift(mSNS, mSendGiftUIDs[mNextSendGiftIndex++], OnGiftResult);

			return true;
		}
		else
		{
			return false;
		}
	}

	private void OnGiftResult(bool succeeded, int numCoinsRewarded, int errorCode)
	{
		bool isHandled = false;

		if (succeeded)
		{
			PlaySound(giftSentString);
			mNumCoinsRewarded += numCoinsRewarded;

			// The chain ends when no giver is left; any success so far keeps adding coins until
			// then.
			isHandled = !SendNextGift();
		}
		else
		{
			// One failure stops the chain, but coins already earned still show on the reward panel
			// below.
			isHandled = true;

			if (GiftManager.Instance != null)
			{
				WarningPopUp.ShowOneButton(GiftManager.Instance.GetSendGiftError(errorCode), GiftManager.Instance.sendGiftErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			}
		}

		if (isHandled)
		{
			if (busyIndicator)
			{
				busyIndicator.isBusy = false;
			}

			// With zero coins earned the pop-up simply closes instead of showing a reward of 0.
			if (mNumCoinsRewarded > 0 && rewardPanel != null && mainPanel != null && rewardAmount != null)
			{
				mActivePanel = Panel.Reward;
				rewardAmount.Text = mNumCoinsRewarded.ToString();

				mainPanel.SetActiveRecursively(false);
				rewardPanel.SetActiveRecursively(true);
			}
			else
			{
				Pop();
			}
		}
	}

	private void PlaySound(string sound)
	{
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1.0f);
		}
	}

	/// <summary>
	/// Shows just the result of a send gif action.  Meant to be called from outside of SocialGiftUI, typically from GiftManager after sending a gift.
	/// </summary>
	static public void ShowGiftResult(bool succeeded, int numCoinsRewarded, int errorCode)
	{
		SocialGiftUI ui = Create();

		if (ui != null)
		{
			// This path skips PushGifts, so mActivePanel keeps its default InternalGift; only the
			// panels are switched directly. A failure still leaves the created pop-up with its
			// panels hidden by Awake.
			if (succeeded)
			{
				ui.PlaySound(giftSentString);
				ui.rewardAmount.text = numCoinsRewarded.ToString();
				
				ui.mainPanel.SetActiveRecursively(false);
				ui.rewardPanel.SetActiveRecursively(true);

			}
			else if (GiftManager.Instance != null)
			{
				WarningPopUp.ShowOneButton(GiftManager.Instance.GetSendGiftError(errorCode), GiftManager.Instance.sendGiftErrorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			}
		}
	}
	
}
