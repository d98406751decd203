/*
 * Runs one friend row's invite control with a three-state machine: None shows the invite button,
 * Inviting shows the busy indicator, and Invited shows the invite text. Update copies that state
 * to the widgets every frame. A click moves the state to Inviting, and the friend's invite
 * callback then moves it to Invited or back to None.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Social/FriendListItemController")]
public class FriendListItemController : BaseFriendListItemController
{
	private enum InviteState
	{
		None,
		Inviting,
		Invited
	}

	public GameObject inviteButton;

	public SpriteText inviteText;

	public BusyIndicator inviteBusyIndicator;

	/// <summary>
	/// Starts at None, so a new row shows the invite button.
	/// </summary>
	private InviteState mInviteState;

	private void Awake()
	{
		base.Awake();
		if (inviteBusyIndicator)
		{
			inviteBusyIndicator.isBusy = false;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (inviteText != null)
		{
			// Hides the invited text until Update applies the current state.
			inviteText.gameObject.SetActiveRecursively(false);
		}
	}

	protected void Update()
	{
		base.Update();
		UpdateButtonAndText();
	}

	private void UpdateButtonAndText()
	{
		// With no friend set, the widgets keep whatever state they had last.
		if (mFriend != null)
		{
			if (inviteText != null)
			{
				inviteText.gameObject.SetActiveRecursively(mInviteState == InviteState.Invited);
			}
			if (inviteButton != null)
			{
				inviteButton.SetActiveRecursively(mInviteState == InviteState.None);
			}
			if (inviteBusyIndicator != null)
			{
				inviteBusyIndicator.isBusy = (mInviteState == InviteState.Inviting);
			}
		}
	}

	private void OnClickInvite()
	{
		if (mFriend != null)
		{
			mInviteState = InviteState.Inviting;
			// Refreshes straight away so the button disappears in the same frame, before the
			// invite request is made.
			UpdateButtonAndText();
			mFriend.OnClickInvite(mSocialNetwork, OnInviteResult);
		}
	}

	private void OnInviteResult(SocialPlugin.RequestResult result)
	{
		if (result.succeeded)
		{
			mInviteState = InviteState.Invited;
		}
		else
		{
			// Going back to None brings the invite button back so the user can try again.
			mInviteState = InviteState.None;
			// A dismissed dialog or a "none" error code goes back to None without a warning; only
			// other errors show one.
			if (result.errorCode != (int)SocialPlugin.SNSErrorCode.SNS_ERROR_DIALOG_DISMISSED && result.errorCode != (int)SocialPlugin.SNSErrorCode.SNS_ERROR_NONE)
			{
				WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_180"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
			}
		}
	}
}
