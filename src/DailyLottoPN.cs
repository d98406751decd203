/*
 * Queues a local notification for when the next free casino spin should come, counted as one day
 * after the last free spin, and records that time in the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DailyLottoPN : LocalPushNotification 
{
	public override Type type{ get { return Type.DailyLotto; } }
	public override Settings.Options setting{ get { return Settings.Options.AlertDaily; } }
	
	#region Schedule notification following the rules of this instance
    			    
    // Adds the notification to a queue so that it can be assigned ids
    public override void Schedule(Profile profile, List<QueuedNotification> notifications)
    {
        AlertPrompt prompt = this.randomAlertPrompt;
        // Skipped while a free spin is already available, since there is nothing to wait for.
        if(prompt != null && prompt.body != null && prompt.action != null && !Casino.HasFreeSpin())
        {
            DateTime? time = Casino.GetLastFreeSpinDate();
            // With no recorded last spin, no time can be derived, so nothing is queued.
            if(time != null)
            {
                // For example, a last spin at 09:15 gives 09:15 on the following day.
                time = ((DateTime)time).AddDays(1.0);
                this.QueueNotification(notifications, (DateTime)time, prompt.body.text, prompt.action.text, this.type.ToString(), 0);
				profile.Set(this.type.ToString(), ((DateTime)time).ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }    
    
    #endregion
}
