using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConfidenceRechargePN : LocalPushNotification 
{
	public override Type type{ get { return Type.ConfidenceRecharge; } }
	public override Settings.Options setting{ get { return Settings.Options.AlertConfidence; } }
	
	/// <summary>
	/// Confidence at or below this value triggers the opt-in question.
	/// </summary>
	public int thresholdForAsking = 30;
	
	#region Initialization
    
    /// <summary>
    /// Static, so the question is asked at most once per session across instances.
    /// </summary>
    static bool sPromptedThisSession = false;
	
	// Initialize listeners
    protected override void OnInitialize()
    {
        // The subscription is never removed, so the handler stays attached for as long as
        // PlayerStats keeps the event.
        PlayerStats.onConfidenceSpent += this.OnConfidenceSpent;
    }
    
    #endregion
    
    #region Schedule notification following the rules of this instance
    			    
    // Adds the notification to a queue so that it can be assigned ids
    public override void Schedule(Profile profile, List<QueuedNotification> notifications)
    {
        // Instances for use 
        PlayerStats stats = PlayerStats.Instance;
        RegeneratePlayerStats regen = RegeneratePlayerStats.Instance;
        AlertPrompt prompt = this.randomAlertPrompt;
        if(stats != null && prompt != null && prompt.body != null && prompt.action != null && regen != null && regen.confidenceRegen != null)
        {
            // Find how much we can change
            int delta = stats.maxConfidence - stats.confidence;
            // At full confidence there is nothing to remind about, so nothing is queued.
            if(delta > 0)
            {
                // Calculate while taking regeneration into account
                float minutes = regen.confidenceRegen.GetMinutesToRegenerateRange(delta);
                // The time is counted from now, so rescheduling after spending moves it later.
                DateTime time = DateTime.Now.AddMinutes( (double)minutes );
                
                this.QueueNotification(notifications, time, prompt.body.text, prompt.action.text, this.type.ToString(), 0);
                profile.Set(this.type.ToString(), time.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        else
        {
            Debug.LogWarning("ConfidenceRechargePN: PlayerStats or RegeneratePlayerStats is NULL");
        }        
    }
    
    #endregion
    
    #region Confidence notifications 
    
    // Test the threshold and how many times we've asked them
    public void OnConfidenceSpent(int value)
    {
        // Instances for use 
        PlayerStats stats = PlayerStats.Instance;

        // If the chance presents itself...
        if(this.enabled && !sPromptedThisSession && stats != null && stats.askForConfidencePN && !Settings.GetOption(this.setting) && value <= this.thresholdForAsking) 
        {
            sPromptedThisSession = true;
            LouisePopUpUI.Show(LocalizationText.GetText("PN_REQUEST_PN_OUTOFCONFIDENCE"),
                LocalizationText.GetText("GLOBAL_NO"), new LouisePopUpUI.OnButtonClick(this.OnClickNo),
                LocalizationText.GetText("GLOBAL_LATER"), new LouisePopUpUI.OnButtonClick(this.OnClickLater),
                LocalizationText.GetText("GLOBAL_YES"), new LouisePopUpUI.OnButtonClick(this.OnClickOK)
                );
        }
    }

    // Handling user input
    private void OnClickNo()
    {
        // Instances for use 
        PlayerStats stats = PlayerStats.Instance;
        // Declining stops future asks as well as turning the alert off.
        if(stats != null)
            stats.askForConfidencePN = false; // Don't ask more often, this moment is a chance for them to now cancel whatever setting they've chosen regarding that habit or whether they want this at all
        
        Settings.SetOption(this.setting, false);
        Settings.TrackLocalPNStatus(this.setting, LocalPushNotification.PNStatus.Off, LocalPushNotification.PNChangedLocation.Gameplay);
    }
    
    private void OnClickLater()
    {
        // Only records the choice. The setting is unchanged.
        FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", (int)this.type, 2, 0);
    }
    
    private void OnClickOK()
    {
        Settings.SetOption(this.setting, true);
        Settings.TrackLocalPNStatus(this.setting, LocalPushNotification.PNStatus.On, LocalPushNotification.PNChangedLocation.Gameplay);
    }
    
    #endregion
}
