/*
 * Keeps one account authorized for one scope through an update-driven state machine. In None it
 * starts a request once the service location is known. Facebook and LanvoNo requests need a
 * logged-in social network, and iPhone requests use the manager's iPhone login. Failed returns to
 * None when CanRetry allows, and Succeeded marks the task authorized. After each switch,
 * UpdateAuthorizationState re-checks an authorized task and sends it back to None in three cases:
 * the plugin no longer reports the scope authorized, the social uid changed or logged out, or the
 * re-authorization deadline passed.
 */
using UnityEngine;

public class AuthorizationTask : FederationManager.AsyncTask
{
    const float SecondsPerHour = 3600f;
    const float ReAuthorizeInterval = 12600f; // 3.5hr
    protected FederationManager mFederationManager = null;
    protected FederationPlugin.Service mServiceType = FederationPlugin.Service.Auth; // Url to re-autorize with
    protected FederationPlugin.Service mScopeType = FederationPlugin.Service.Auth; // Actual auth scope needed
    /// <summary>
    /// Deadline on the realtimeSinceStartup clock, so it ignores Time.timeScale; 0 means no
    /// deadline is set.
    /// </summary>
    float mReAuthorizeTime = 0f;
    bool mIsAuthorized = false;
    /// <summary>
    /// Uid of the social account used for the last SNS request, compared later to detect account
    /// switching or logging out.
    /// </summary>
    string mLastUID = string.Empty;

    public AuthorizationTask(FederationManager federationManager, FederationPlugin.Account account, FederationPlugin.Service serviceType, FederationPlugin.Service scopeType) : base(account)
    {
        mFederationManager = federationManager;
        mServiceType = serviceType;
        mScopeType = scopeType;
    }

    public bool isAuthorized
    {
        get { return mIsAuthorized; }
    }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                // Nothing starts until the service location is known; the task stays in None and
                // tries again next update.
                if (FederationPlugin.IsLocated(mServiceType))
                {
                    switch (mAccount)
                    {
                        case FederationPlugin.Account.Facebook: AuthorizeSNS(SocialPlugin.SNS.FACEBOOK); break;
                        case FederationPlugin.Account.LanvoNo: AuthorizeSNS(SocialPlugin.SNS.LANVONO); break;

                        case FederationPlugin.Account.iPhone:
                            if (mFederationManager != null)
                            {
                                FederationPlugin.Login login = mFederationManager.iPhoneLogin;
                                // InProgress is set before the request, and the switch has no
                                // InProgress case, so later updates wait instead of sending a
                                // second request.
                                mState = State.InProgress;
                                FederationPlugin.Authorize(mAccount, FederationPlugin.Credential.iPhone, mScopeType, login.username, login.password, OnResult);
                            }
                            break;
                    }
                }
                break;

            case State.Failed:
                // Cleared at once on failure, so isAuthorized reads false while retries wait.
                mIsAuthorized = false;
                if (CanRetry())
                {
                    mState = State.None;
                }
                break;

            case State.Succeeded:
                mIsAuthorized = true;
                break;
        }

        // Runs after the switch on every update, so a task that just entered Succeeded is checked
        // in the same frame.
        UpdateAuthorizationState();
    }

    void UpdateAuthorizationState()
    {
        // Requesting or already Authorized
        if (mState == State.None || mState == State.Succeeded)
        {
            // This leaves SNS and skips token detection
            if (mIsAuthorized)
            {
                // Local proofing (if was success before)
                if (!FederationPlugin.IsAuthorized(mAccount, mScopeType))
                {
                    // Returning to None starts a fresh request on a later update, and the return
                    // skips the uid and expiry checks.
                    mIsAuthorized = false;
                    mState = State.None;
                    return;
                }

                // Checks local uid against current SNS uid (to detect account switching / logging out)
                // If player is logged out, the sns uid will be empty and won't match
                switch (mAccount)
                {
                    case FederationPlugin.Account.Facebook:
                        if (!IsLoggedIn(SocialPlugin.SNS.FACEBOOK, mLastUID))
                        {
                            mIsAuthorized = false;
                            mState = State.None;
                            return;
                        }
                        break;

                    case FederationPlugin.Account.LanvoNo:
                        if (!IsLoggedIn(SocialPlugin.SNS.LANVONO, mLastUID))
                        {
                            mIsAuthorized = false;
                            mState = State.None;
                            return;
                        }
                        break;
                }

                // Periodic check for auth expiry
                if (mState == State.Succeeded)
                {
                    // Example: a success seen at 100 s of real time sets the deadline to 12700 s.
                    // The first update at or past 12700 s sends the task back to None, and
                    // isAuthorized stays true while it re-authorizes.
                    if (mReAuthorizeTime == 0f)
                    {
                        mReAuthorizeTime = Time.realtimeSinceStartup + ReAuthorizeInterval;
                    }
                    else if (Time.realtimeSinceStartup >= mReAuthorizeTime) // For verification purposes (This shouldnt really happen)
                    {
                        mState = State.None;
                        // Cleared so the next success sets a fresh deadline.
                        mReAuthorizeTime = 0f;

                        Debug.Log("Need to reauthorize.  Account:" + mAccount.ToString() + " Scope: " + mScopeType.ToString());
                    }
                }
            } // if authorize
        }
    }

    bool IsLoggedIn(SocialPlugin.SNS sns, string uid)
    {
        bool isLoggedIn = false;

        SocialNetwork socialNetwork = SocialNetwork.GetNetwork(sns);
        // A null network, a logged-out network or any uid difference, including an empty uid after
        // logout, counts as not logged in.
        if (socialNetwork != null && socialNetwork.IsLoggedIn() && uid == socialNetwork.uid)
        {
            isLoggedIn = true;
        }

        return isLoggedIn;
    }

    void AuthorizeSNS(SocialPlugin.SNS sns)
    {
        SocialNetwork socialNetwork = SocialNetwork.GetNetwork(sns);
        // Requires a logged-in network with a non-empty uid; otherwise nothing is sent and the
        // task stays in None, trying again each update.
        if (socialNetwork != null && socialNetwork.IsLoggedIn() && !string.IsNullOrEmpty(socialNetwork.uid))
        {
            mLastUID = socialNetwork.uid;
            mState = State.InProgress;
            FederationPlugin.Authorize(mAccount, FederationPlugin.ToCredential(sns), mScopeType, string.Empty, string.Empty, OnResult);
        }
    }
}
