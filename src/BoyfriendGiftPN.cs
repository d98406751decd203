using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoyfriendGiftPN : LocalPushNotification 
{
	public override Type type{ get { return Type.BoyfriendGift; } }
	/// <summary>
	/// Shares the AlertBoyfriend setting with BoyfriendHappinessPN.
	/// </summary>
	public override Settings.Options setting{ get { return Settings.Options.AlertBoyfriend; } }
	
	#region Schedule notification following the rules of this instance
    			    
    // Adds the notification to a queue so that it can be assigned ids
    public override void Schedule(Profile profile, List<QueuedNotification> notifications)
    {
        // Instances for use 
        BFManager bfManager = BFManager.Instance;
        AlertPrompt prompt = this.randomAlertPrompt;
        // The warning also covers a missing prompt, body or action, not just a missing BFManager.
        if(bfManager != null && prompt != null && prompt.body != null && prompt.action != null)
        {
            // The name may be empty if the player is entering the game for the first time
            string name = bfManager.GetName();
            if (!string.IsNullOrEmpty(name))
            {
                DateTime? time = bfManager.nextGiftTime;
                // No notification is queued when there is no next gift time.
                if(time != null)
                {
                    this.QueueNotification(notifications, (DateTime)time,
                        string.Format(prompt.body.text, name),
                        prompt.action.text,
                        this.type.ToString(),
                        0);
                    // Stores the scheduled time under the type's name, in the same format Profile
                    // uses for dates.
                    profile.Set(this.type.ToString(), ((DateTime)time).ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
            }            
        }
        else
        {
            Debug.LogWarning("BoyfriendGiftPN: NULL BFManager");
        }        
    }
    
    #endregion
}
