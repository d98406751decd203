/*
 * Keeps the stack of shown popups and a queue of those held back by priority. Push hides the
 * current top if both popups allow it, places the new popup 50 units further in z per stack level,
 * positions the HUD, shows the popup, sets the HUD mode and may pause the music. Remove takes a
 * popup out from anywhere in the stack, then re-shows the new top, or removes that too if it
 * closes on hide, and undoes the HUD mode and music. Setting minimumPriorityLevelEnabled pushes
 * any queued popups that now qualify.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Pop Up Manager")]
public class PopUpManager : MonoBehaviour
{
    public enum PriorityLevel
    {
        Low,
        Medium
    }

    /// <summary>
    /// Wraps one push of a popup, so the same popup pushed twice gets two entries. mShown keeps
    /// Show and Hide from repeating, so re-showing a top entry that is already shown does nothing.
    /// </summary>
    private class Entry
    {
        private PopUp mPopUp;
        private bool mShown = false;

        public Entry(PopUp popUp)
        {
            mPopUp = popUp;
        }

        public PopUp popUp
        {
            get
            {
                return mPopUp;
            }
        }

        public void Show()
        {
            if (!mShown)
            {
                mShown = true;

                mPopUp.Show();

                // Past the shopping tutorial stage, showing any popup turns the HUD's
                // super-fullscreen on; Hide turns it off only when the HUD mode is not Menu.
                if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Shopping && HUDController.Instance)
                {
                    HUDController.Instance.ShowHideSuperFullscreen(true);
                }
            }
        }

        public void Hide()
        {
            if (mShown)
            {
                mShown = false;

                mPopUp.Hide();
                
                if (HUDController.Instance && HUDController.Instance.GetMode() != HUDController.Mode.Menu)
                {
                    HUDController.Instance.ShowHideSuperFullscreen(false);
                }
            }
        }
    }

	#region Singleton
	private static PopUpManager mInstance = null;
    public static PopUpManager Instance
    {
        get {
            return mInstance;
        }
    }
	#endregion

    /// <summary>
    /// Popups with a lower priority than this wait in mQueuedPopUps; the default Medium lets Medium
    /// popups through and queues Low ones.
    /// </summary>
    private PriorityLevel mMinimumPriorityLevelEnabled = PriorityLevel.Medium;
	public PriorityLevel minimumPriorityLevelEnabled
	{
		get
		{
			return mMinimumPriorityLevelEnabled;
		}
		
		set
		{
			mMinimumPriorityLevelEnabled = value;
			// Setting the level, even to its current value, re-checks the queue at once.
			PushQueuedPopUps();
		}
	}
	
    private Stack<PopUpManager.Entry> mPopUps = new Stack<PopUpManager.Entry>();
    private List<PopUp> mQueuedPopUps = new List<PopUp>();
    
	public LouisePopUpUI louisePopUpPrefab;
    public SocialGiftUI socialGiftUIPrefab;
    public FullScreenBusyIndicator fullScreenBusyIndicator;
    public LeaderboardUI leaderboardUI;
    public ContestStatusUI contestStatusUI;
    public ContestRewardUI contestRewardUI;
    public JudgeRewardUI judgeRewardUI;
    public AboutContestUI aboutContestUI;
    public WarningPopUp warningPopUpPrefab;
    public FashionWeekRewardsContestUI fwRewardsContestUI;

	void Start()
	{
        if (mInstance == null)
        {
			mInstance = this;
		}
	}
	
    void OnDestroy()
    {
        if (mInstance == this)
        {
        	mInstance = null;
        }
    }
	
	private void PushQueuedPopUps()
	{
		// Walks backward so RemoveAt does not shift indexes still to be visited; queued popups are
		// therefore pushed newest first, leaving the oldest on top.
		for (int ctr = mQueuedPopUps.Count - 1; ctr >= 0; ctr--)
		{
			if (mQueuedPopUps[ctr].priorityLevel >= minimumPriorityLevelEnabled)
			{
				Push(mQueuedPopUps[ctr]);
				mQueuedPopUps.RemoveAt(ctr);
			}
		}
	}

    public void OnClickBack()
    {
        // Requires at least one pushed popup, since Stack.Peek throws on an empty stack; the top
        // popup decides what back means.
        mPopUps.Peek().popUp.OnClickBack();
    }

    public void Push(PopUp popup) 
	{
        if ((mPopUps == null) || (popup == null))
        {
            return;
        }

        if (popup.priorityLevel < minimumPriorityLevelEnabled)
        {
            mQueuedPopUps.Add(popup);
            return;
        }

        // Only the current top is hidden; entries deeper down were hidden when they were covered,
        // unless they were not hiddenByOtherPopUps.
        if (popup.hideOtherPopUps && mPopUps.Count > 0)
        {
            Entry entry = mPopUps.Peek();
            if ((entry != null) && (entry.popUp != null) && entry.popUp.hiddenByOtherPopUps)
            {
                entry.Hide();
            }
        }
        
		Entry newEntry = new Entry(popup);
        mPopUps.Push(newEntry);
        
		// Depth grows with the stack: one popup gives -720 + 1 * -50 = -770 and two give -820. The
		// HUD is then placed at the popup's z minus 50, e.g. -820 for a single popup.
		float depth = -720.0f + (mPopUps.Count * -50);
		popup.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, depth);

        HUDController hudController = HUDController.Instance;
        if (hudController)
        {
            hudController.ShowHUDAbovePopUp(popup.hudOnTop, popup.gameObject.transform.localPosition.z - 50.0f);
        }

        newEntry.Show();

        // HUD mode changes are skipped in the Customization level, both here and in Remove.
        if(popup.autoSetHudMode && string.Equals(LoadingScreen.currentLevel, "Customization") == false)
        {
            if (HUDController.Instance)
            {
                HUDController.Instance.SetMode(popup.hudMode, popup.gameObject);
            }
        }

        if(popup.stopBGM)
	    {
	        Music music = Music.FindBackgroundMusic();
	        if (music)
	        {
	            // The popup is passed to Pause, and Remove later passes the same popup to UnPause.
	            music.Pause(popup);
            }
	    }

    }
	
    public void Remove(PopUp popup)
	{
        if ((mPopUps == null) || (popup == null))
        {
            return;
        }

        // Hides the removed entry first; the HUD is then reset to not-on-top until a new top is
        // found.
        RemoveFromStack(popup);
        
        HUDController hudController = HUDController.Instance;
        if(hudController)
        {
            hudController.ShowHUDAbovePopUp(false, 0.0f);
        }
		
		// Show the "top" pop up
		if (mPopUps.Count > 0)
		{
			PopUp top = mPopUps.Peek().popUp;
			// A closeOnHide top is removed recursively, so a run of such popups is cleared until
			// one that stays is found or the stack empties.
			if (top.closeOnHide)
			{
				Remove(top);
			}
			else
			{
				// Entry.Show acts only if the entry was hidden, so a top that stayed shown is not
				// shown twice.
				mPopUps.Peek().Show();
				if (hudController)
				{
                    hudController.ShowHUDAbovePopUp(top.hudOnTop, top.gameObject.transform.localPosition.z - 50.0f);
			    }
			}
		}

		// The HUD mode and music are undone for the removed popup even if it was not found in the
		// stack.
		if (popup.autoSetHudMode && string.Equals(LoadingScreen.currentLevel, "Customization") == false)
        {
            if (HUDController.Instance)
            {
                HUDController.Instance.RemoveMode(popup.gameObject);
            }
        }

        if(popup.stopBGM)
	    {
	        Music music = Music.FindBackgroundMusic();
	        if (music)
	        {
	            music.UnPause(popup);
            }
	    }
    }

    /// <summary>
    /// Scans every entry, not just the top.
    /// </summary>
    public bool IsPushed(PopUp popup)
    {
        if ((mPopUps == null) || (popup == null))
        {
            return false;
        }
        
        foreach(Entry entry in mPopUps) 
        {
            if((entry != null) && (entry.popUp == popup)) 
            {
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Empties the stack into temp top-first, hides and drops the topmost entry for the popup, then
    /// reverses temp and pushes it back to restore the original order. Only one entry goes per
    /// call, and the break right after temp.Remove ends the loop before the list is enumerated
    /// again.
    /// </summary>
    private void RemoveFromStack(PopUp popUp)
    {
        List<Entry> temp = new List<Entry>();

        while (mPopUps.Count > 0)
        {
            temp.Add(mPopUps.Pop());
        }

		foreach (Entry entry in temp)
        {
            if (entry.popUp == popUp)
            {
                entry.Hide();
                temp.Remove(entry);
                break;
            }
        }

        temp.Reverse();
        foreach (Entry entry in temp)
        {
            mPopUps.Push(entry);
        }
    }
    
    /// <summary>
    /// Instantiates the prefab's GameObject, takes the first T found in the copy, and parents the
    /// copy under this manager. On failure it logs and returns null, destroying a copy that has no
    /// T. The new popup is not pushed.
    /// </summary>
    public T CreatePopUp<T>(T componentPrefab) where T : PopUp
    {
        T componentNew = default(T);
        
        if (componentPrefab != null)
        {
            GameObject prefab = componentPrefab.gameObject;
            if(prefab != null)
            {
                GameObject newGO = Instantiate(prefab) as GameObject;
                if(newGO != null)
                {
                    componentNew = Tools.FindFirstChild<T>(newGO);
                    if (componentNew != null)
                    {
                        Tools.ChangeParent(newGO, gameObject, true);
                    }
                    else
                    {
                        Debug.LogError("Expected to find PopUp component.  Check: " + Tools.GetHierarchy(prefab));
                        Destroy(newGO);
                    }
                }
            }
            else
            {
                Debug.LogError("NULL componentPrefab.gameObject");
            }
        }
        else
        {
            Debug.LogError("NULL componentPrefab");
        }
        
        return componentNew;
    }

    /// <summary>
    /// True while any popup is in the stack; queued popups do not count.
    /// </summary>
    public bool Active()
    {
        return mPopUps.Count > 0;
    }
}
