using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoyfriendHappinessPN : LocalPushNotification 
{
	public override Type type{ get { return Type.BoyfriendHappiness; } }
	public override Settings.Options setting{ get { return Settings.Options.AlertBoyfriend; } }
	
	/// <summary>
	/// Happiness at or below this value triggers the opt-in question.
	/// </summary>
	public float thresholdForAsking = 0.4f;
	/// <summary>
	/// The notification is set for when happiness crosses this level.
	/// </summary>
	public float thresholdForNotification = 0.1f;
	
	#region Initialization
    
    /// <summary>
    /// Static, so the question is asked at most once per session even if several instances exist.
    /// </summary>
    static bool sPromptedThisSession = false;
	
	// Initialize listeners
    protected override void OnInitialize()
    {
        // The subscription is never removed, so the handler stays attached for as long as
        // BFManager keeps the event.
        BFManager.onHappinessUpdated += this.OnHappinessUpdated;
    }
    
    #endregion
    
    #region Schedule notification following the rules of this instance
    			    
    // Adds the notification to a queue so that it can be assigned ids
    public override void Schedule(Profile profile, List<QueuedNotification> notifications)
    {
        // Instances for use 
        BFManager bfManager = BFManager.Instance;
        RegeneratePlayerStats regen = RegeneratePlayerStats.Instance;
        AlertPrompt prompt = this.randomAlertPrompt;
        if(bfManager != null && prompt != null && prompt.body != null && prompt.action != null && regen != null && regen.boyfriendHappinessRegen != null)
        {
            // If the player's dumped the boy, there's no reason to do this
            if(bfManager.GetRelationshipStatus())
            {
                // The name may be empty if the player is entering the game for the first time
                string name = bfManager.GetName();
                if (!string.IsNullOrEmpty(name))
                {
                    // Only the amount above the notification threshold is passed to the regen
                    // timing. Example: happiness 0.5 gives 0.4.
                    float delta = bfManager.GetHappiness() - thresholdForNotification;
                    // If happiness is already at or below the threshold, nothing is queued.
                    if(delta > 0f)
                    {
                        float minutes = regen.boyfriendHappinessRegen.GetMinutesToRegenerateRange(delta);
                        // The time is counted from now, not from the last happiness change.
                        DateTime time = DateTime.Now.AddMinutes( (double)minutes );
                        this.QueueNotification(notifications, time,
                            string.Format(prompt.body.text, name),
                            prompt.action.text,
                            this.type.ToString(),
                            0);
                        profile.Set(this.type.ToString(), time.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("BoyfriendHappinessPN: NULL BFManager/RegeneratePlayerStats");
        }        
    }
    
    #endregion
    
    #region Happiness notifications 
    
    // Test the threshold and how many times we've asked them
    public void OnHappinessUpdated(float value)
    {
        // Instances for use 
        BFManager bfManager = BFManager.Instance;
        PlayerStats stats = PlayerStats.Instance;
        SceneRoot sceneRoot = SceneRoot.instance;

        // If the chance presents itself... Also the init scene has extra popups possibly, stacking popups doesn't work yet so we only ask when the scene root allows the welcome screen
        if(this.enabled && bfManager != null && bfManager.GetRelationshipStatus() && !sPromptedThisSession && sceneRoot != null && 
            sceneRoot.allowWelcomeScreen && stats != null && stats.askForBoyfriendPN && !Settings.GetOption(this.setting) && value <= this.thresholdForAsking) 
        {
            sPromptedThisSession = true;
            LouisePopUpUI.Show(LocalizationText.GetText("EXTRA_TEXT_025"),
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
        if(stats != null)
            stats.askForBoyfriendPN = false; // Don't ask more often, this moment is a chance for them to now cancel whatever setting they've chosen regarding that habit or whether they want this at all
        
        Settings.SetOption(this.setting, false);
        Settings.TrackLocalPNStatus(this.setting, LocalPushNotification.PNStatus.Off, LocalPushNotification.PNChangedLocation.Gameplay);
    }
    
    private void OnClickLater()
    {
        // Only records the choice. The setting is unchanged, and the question can come back in a
        // later session.
        FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", (int)this.type, 2, 0);
    }
    
    private void OnClickOK()
    {
        Settings.SetOption(this.setting, true);
        Settings.TrackLocalPNStatus(this.setting, LocalPushNotification.PNStatus.On, LocalPushNotification.PNChangedLocation.Gameplay);
    }
    
    #endregion
}
