/*
 * Turns a restock time into mm:ss countdown text each time the owner calls Update, and disables
 * itself once the time passes.
 */
using System;

public class RestockTimer
{
    public DateTime m_nextRestockTime;
    public bool timerEnabled;
    private string m_text = string.Empty;
    
    public void Update()
    {
        if(!timerEnabled)
        {
            return;
        }

        DateTime now = Tools.GetCurrentTime();
        TimeSpan timeDifference = m_nextRestockTime - now;
        
        if (timeDifference.Ticks < 0)
        {
            this.m_text = "00:00";
            timerEnabled = false;
        }
        else
        {
            // The span's ticks are formatted as a time of day, so only the minutes and seconds
            // within the hour show: 65 minutes 10 seconds reads 05:10.
            DateTime time = new DateTime(timeDifference.Ticks);
            this.m_text = time.ToString("mm:ss");
        }
    }

    public string Text
    {
        get
        {
            return m_text;
        }
    }
}
