/*
 * Uploads the id given at construction under the IPhoneID key for one account and retries from
 * None when CanRetry allows. Succeeded has no case, so a success ends the work.
 */
using UnityEngine;

public class UploadIPhoneIDTask : FederationManager.AsyncTask
{
    public const string Key = "IPhoneID";
    string mID = string.Empty;
    public UploadIPhoneIDTask(FederationPlugin.Account account, string id) : base(account)
    {
        mID = id;
    }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                mState = State.InProgress;
                FederationPlugin.PutData(mAccount, Key, mID, OnResult);
                break;

            case State.Failed:
                if (CanRetry())
                {
                    mState = State.None;
                }
                break;
        }
    }
}
