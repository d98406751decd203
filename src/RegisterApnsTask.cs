/*
 * Registers the push device and locale with the federation service for one account. Succeeded has
 * no case, so after a success it never registers again.
 */
using UnityEngine;

public class RegisterApnsTask : FederationManager.AsyncTask
{
    public RegisterApnsTask(FederationPlugin.Account account) : base(account) { }

    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:

                // Waits in None, checking each update, until the push plugin exists and reports
                // both a device and a locale.
                if (PushNotificationPlugin.Instance != null && !string.IsNullOrEmpty(PushNotificationPlugin.Instance.registeredDevice) && !string.IsNullOrEmpty(PushNotificationPlugin.Instance.registeredLocale))
                {
                    mState = State.InProgress;
                    FederationPlugin.RegisterApnsEndpoint(mAccount, PushNotificationPlugin.Instance.registeredDevice, PushNotificationPlugin.Instance.registeredLocale, OnResult);
                }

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
