/*
 * Uploads the player blog string under the Blog key and keeps it in sync. After a success it
 * compares the current string with the last uploaded one every 2 s. On a change it waits a 30 s
 * cool-down, then returns to None to upload again. Failed returns to None when CanRetry allows.
 */
using UnityEngine;

public class UploadBlogTask : FederationManager.AsyncTask
{
    public const string Key = "Blog";

    const float ResendInterval = 30f;
    const float CheckInterval = 2f;

    float mResendTimer = 0f;
    bool mResending = false;
    string mLastBlogString = string.Empty;
    float mCheckTimer = CheckInterval;

    public UploadBlogTask(FederationPlugin.Account account) : base(account) { }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                if (PlayerBlog.Instance != null)
                {
                    string blogString = string.Empty;
                    // When no upload string is available, the task stays in None and asks again
                    // next update.
                    if (PlayerBlog.Instance.GetUploadString(ref blogString))
                    {
                        mLastBlogString = blogString;
                        mState = State.InProgress;
                        FederationPlugin.PutData(mAccount, Key, blogString, OnResult);
                    }
                }
                break;

            case State.Failed:
                if (CanRetry())
                {
                    mState = State.None;
                }
                break;

            case State.Succeeded:
                UpdateSucceededState();
                break;
        }
    }

    // Check for local changes while uploading, then reupload
    void UpdateSucceededState()
    {
        UpdateTimer(ref mCheckTimer);
        UpdateTimer(ref mResendTimer);

        // If not currently process resend changes, otherwise cool down
        if (!mResending && mCheckTimer == 0f)
        {
            ResetTimer(ref mCheckTimer, CheckInterval);
            string uploadBlog = string.Empty;
            if (PlayerBlog.Instance.GetUploadString(ref uploadBlog) && !string.Equals(uploadBlog, mLastBlogString))
            {
                mResending = true;
                ResetTimer(ref mResendTimer, ResendInterval);
            }
        }
        else if (mResending && mResendTimer == 0f)
        {
            mResending = false;
            mState = State.None;
        }
    }

    void UpdateTimer(ref float timer)
    {
        if (timer > 0f)
        {
            timer = Mathf.Max(timer - Time.deltaTime, 0f);
        }
    }

    /// <summary>
    /// Refills only a timer that has run down to zero, which holds at both call sites in
    /// UpdateSucceededState.
    /// </summary>
    void ResetTimer(ref float timer, float timerInterval)
    {
        if (timer == 0f)
        {
            timer = timerInterval;
        }
    }
}
