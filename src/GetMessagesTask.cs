/*
 * Fetches the account's messages from the secure or default inbox and fetches them again on a
 * timer after each success. The timer is 90 s for Secure and 300 s for Default, counted in scaled
 * deltaTime. Failed returns to None when CanRetry allows.
 */
using UnityEngine;


public class GetMessagesTask : FederationManager.AsyncTask
{
	public enum Inbox
	{
		Default,
		Secure,
	}
	
	const float DefaultCheckInterval	= 300f; // seconds
	const float SecureCheckInterval		= 90f;  // seconds
	
	bool mRecheckMessages			= false;
	float mCheckTimer 				= DefaultCheckInterval;
	Inbox mInbox					= Inbox.Default;
	
	public GetMessagesTask (FederationPlugin.Account account, Inbox inbox) : base (account)
	{
		mInbox				= inbox;
		// Set here because the field initializer cannot see the inbox; without it a Secure task
		// would wait 300 s.
		mCheckTimer			= GetCheckInterval();
	}
	
	protected override void OnUpdate ()
	{
		switch (mState)
		{
			case State.None:
				mState = State.InProgress;
				if (mInbox == Inbox.Secure)
				{
					FederationPlugin.GetMessagesSecure (mAccount, OnResult);
				}
				else
				{
					FederationPlugin.GetMessages (mAccount, OnResult);
				}
				break;
				
			case State.Failed:
				if (CanRetry())
				{
					mState = State.None;
				}
				break;
				
			case State.Succeeded:	
				if (mCheckTimer > 0f)
				{
					mCheckTimer = Mathf.Max (mCheckTimer - Time.deltaTime, 0f);
				}
				
				if (mCheckTimer <= 0f)
				{
					mRecheckMessages = true;
				}
				
				if (mRecheckMessages)
				{
					mCheckTimer 		= GetCheckInterval ();
					mRecheckMessages 	= false;
					mState 				= State.None;
				}
				break;
		}
	}
	
	public void RecheckMessages ()
	{
		// In None or Failed a fetch is already coming, so the flag is skipped. If it is set during
		// InProgress, the next Succeeded update fetches again at once and restarts the timer.
		if (mState != State.None && mState != State.Failed)
		{
			mRecheckMessages = true;
		}
	}
	
	float GetCheckInterval ()
	{
		float interval = DefaultCheckInterval;
		if (mInbox == Inbox.Secure)
		{
			interval = SecureCheckInterval;
		}
		return interval;
	}
}
