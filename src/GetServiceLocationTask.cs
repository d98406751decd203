using UnityEngine;

/// <summary>
/// Looks up the location of one service for the Shared account and looks it up again whenever it is
/// no longer located.
/// </summary>
public class GetServiceLocationTask : FederationManager.AsyncTask
{
    protected FederationPlugin.Service mServiceType = FederationPlugin.Service.Auth;

    public GetServiceLocationTask(FederationPlugin.Service serviceType) : base(FederationPlugin.Account.Shared)
    {
        mServiceType = serviceType;
        ResetRetryTimer();          // Required for the first check to succeed

        // Forces an update at the first Update
        // Use None if another service is awaiting
        // Task made the first at the manager for sequentiality
        mState = State.Failed;
    }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                // If the service is already located the task stays in None and makes no request.
                if (!FederationPlugin.IsLocated(mServiceType))
                {
                    mState = State.InProgress;
                    FederationPlugin.GetServiceLocation(mServiceType, OnResult);
                }
                break;

            case State.Failed:
                if (CanRetry())
                {
                    mState = State.None;
                }
                break;

            case State.Succeeded:
                // Falling back to None starts a new lookup once the location is lost.
                if (!FederationPlugin.IsLocated(mServiceType))
                {
                    mState = State.None;
                }
                break;
        }
    }
}
