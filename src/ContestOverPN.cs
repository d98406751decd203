/*
 * Queues one local notification for the time the player's entered contest is expected to finish,
 * and records that time in the profile under the notification type's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ContestOverPN : LocalPushNotification 
{
	public override Type type{ get { return Type.ContestOver; } }
	public override Settings.Options setting{ get { return Settings.Options.AlertDaily; } }
	
	#region Schedule notification following the rules of this instance
    			    
    // Adds the notification to a queue so that it can be assigned ids
    public override void Schedule(Profile profile, List<QueuedNotification> notifications)
    {
        AlertPrompt prompt = this.randomAlertPrompt;
        // Every check must pass: a prompt with body and action, a contest in the Entered state,
        // and a finish time still ahead of now; otherwise nothing is queued or recorded.
        if(prompt != null && prompt.body != null && prompt.action != null && ContestManager.Instance != null 
            && ContestManager.Instance.enteredContest != null && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.Entered
            && ContestManager.Instance.enteredContest.contestFinish != null && ContestManager.Instance.enteredContest.contestFinish.estimatedLocalTime > Tools.GetCurrentTime() )
        {
            DateTime time = ContestManager.Instance.enteredContest.contestFinish.estimatedLocalTime;
            this.QueueNotification(notifications, time, prompt.body.text, prompt.action.text, this.type.ToString(), 0);
            // The time is stored as day-first, invariant-culture text, so it reads the same
            // whatever the device locale.
            profile.Set(this.type.ToString(), time.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }
    }    
    
    #endregion
}
