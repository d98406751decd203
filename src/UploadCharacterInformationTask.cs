/*
 * Serializes the current character information to JSON and stores it under the
 * character_information key, logging each attempt natively. After each success it uploads again on
 * a fixed period.
 */
using UnityEngine;

public class UploadCharacterInformationTask : FederationManager.AsyncTask
{
    public const string Key = "character_information";

    const float ResendInterval = 90f;

    /// <summary>
    /// Starts at 60 of the 90 s, so the first re-upload comes 30 s after the first success and
    /// later ones come 90 s apart.
    /// </summary>
    float mResendTimer = 60f;
    public int showdownIntervalInHours = 24;

    public UploadCharacterInformationTask(FederationPlugin.Account account) : base(account)
    {
        // Uploading is not so important, we can retry later in case of failure
        mRetryInterval = 30f;
    }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                // With no current character information, the task stays in None and checks again
                // next update.
                if (CharacterInformation.CurrentCharacterInformation != null)
                {
                    string jsonString = CharacterInformation.CurrentCharacterInformation.SerializeToJson();
                    NativeUtils.NativeLog("[Character information] Trying to upload information: .\n" + jsonString + "\n");
                    mState = State.InProgress;
                    FederationPlugin.PutData(mAccount, Key, jsonString, OnResult);
                }
                break;

            case State.Failed:
                if (CanRetry())
                {
                    mState = State.None;
                    NativeUtils.NativeLog("[Character information] Failed upload, retrying.\n");
                }
                break;

            case State.Succeeded:
                {
                    // Counts scaled deltaTime, so setting Time.timeScale to 0 also pauses
                    // re-uploading.
                    mResendTimer += Time.deltaTime;
                    if (mResendTimer >= ResendInterval)
                    {
                        NativeUtils.NativeLog("[Character information] Succeeded upload, resending.\n");
                        mResendTimer = 0f;
                        mState = State.None;
                    }
                }
                break;
        }
    }
}
