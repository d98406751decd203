/*
 * Shows the job list as a virtualised grid. PopulateList records a JobInfoContainer with a
 * position for each job but attaches no object. OnDraggedVertical then gives an icon transform
 * only to the containers within the visible band, taking it from a free list or instantiating one,
 * and returns icons that leave the band to that list. Job data lives in a static list that
 * SetupList rebuilds on Awake, merging progress saved on the Profile. Save writes that progress
 * back when the Profile is about to save. Refresh waits until the sliding window has panned into
 * place.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridOfJobs : GridOfIcons 
{
    public UIDrag dragToCopy;

    public bool debug = false;		//just for debugging

	public bool refresh = false;
	
	public Camera scrollViewCamera;
	public UISlidingWindow slidingWindow;

    public UIMouse cameraInput;

	public Vector3 mCamInitialPosition;

    private bool mListLoaded;
	
	private bool mWindowFinishedPanning;
	
	private bool m_isDragEventRegistered;

    /// <summary>
    /// One container per job, in list order, holding each job's cell position whether or not an
    /// icon is attached.
    /// </summary>
    private List<JobInfoContainer> m_iconInfoList = new List<JobInfoContainer>();
    
    private List<JobInfoContainer> m_iconsWaitingForRender = new List<JobInfoContainer>();
    
    /// <summary>
    /// Icon transforms that have been deactivated and are waiting to be reused by the next
    /// container that becomes visible.
    /// </summary>
    private List<Transform> m_freeIconTransforms = new List<Transform>();

    private Transform GetFreeIconTransform()
    {
        // Reuses the oldest freed transform and reactivates it. A freshly instantiated icon gets
        // the dragToCopy settings once, and a reused one keeps the settings it already has.
        if (m_freeIconTransforms.Count > 0)
        {
            Transform freeIconTransform = m_freeIconTransforms[0];
            m_freeIconTransforms.RemoveAt(0);

            if (freeIconTransform != null)
            {
                freeIconTransform.gameObject.SetActiveRecursively(true);
            }

            return freeIconTransform;
        }
        else
        {
            GameObject child = Instantiate(prefab) as GameObject;
            
            CopyDrag(child.transform);
            
            return child.transform;
        }
    }
    
    private void CopyDrag(Transform t)
    {
        UIDrag jobItemUIDrag = t.GetComponentInChildren<UIDrag>();
        if (jobItemUIDrag != null && dragToCopy != null)
        {
            jobItemUIDrag.scale = dragToCopy.scale;
            jobItemUIDrag.target = dragToCopy.target;
            jobItemUIDrag.padding = dragToCopy.padding;
            jobItemUIDrag.horizontalSlider = dragToCopy.horizontalSlider;
            jobItemUIDrag.verticalSlider = dragToCopy.verticalSlider;
            jobItemUIDrag.rootForBounds = dragToCopy.rootForBounds;
        }
    }

    private void Awake()
    {
        if (scrollViewCamera)
        {
            mCamInitialPosition = scrollViewCamera.transform.localPosition;
        }
        
        // Only the first instance becomes Instance and subscribes Save, so the Profile saves the
        // data through that one grid.
        if (mInstance == null)
        {
            mInstance = this;
            Profile.onAboutToSave += Save;
        }
        
        // Rebuilds the static job table and reloads saved progress each time a grid wakes.
        SetupList();
    }

    public static GridOfJobs Instance
    {
        get
        {
            return mInstance;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
        // Unsubscribing runs for every instance. For the instances that never subscribed it has no
        // effect.
        Profile.onAboutToSave -= Save;
    }

    private static GridOfJobs mInstance = null;

    private static List<JobItem.JobData> mJobDataList = new List<JobItem.JobData>();

	void Update () 
    {
		// The rebuild is held back until the sliding window has reached its active position.
		if(refresh == true && mWindowFinishedPanning == true)
		{
			this.Refresh();
			
			if (scrollViewCamera)
			{
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
				scrollViewCamera.enabled = true;		
			}
            refresh = false;
            mListLoaded = true;
		}
		
		if(scrollViewCamera != null && slidingWindow != null)
		{
			Transform window = slidingWindow.transform;
			
			if(mWindowFinishedPanning == false)
			{
				// The window counts as arrived once its squared distance to activePos is at most
				// 0.25, which means within 0.5 units.
				if(((window.localPosition.x - slidingWindow.activePos.x) * (window.localPosition.x - slidingWindow.activePos.x) +
					(window.localPosition.y - slidingWindow.activePos.y) * (window.localPosition.y - slidingWindow.activePos.y)) <= (0.5f * 0.5f))
				{
					mWindowFinishedPanning = true;
				}
			}
		}

        if (PopUpManager.Instance && scrollViewCamera && cameraInput)
        {
            // The list is hidden from input while a popup is active. It comes back only once the
            // list has finished loading.
            if (PopUpManager.Instance.Active())
            {
                scrollViewCamera.enabled = false;
                cameraInput.enabled = false;
            }
            else if (mListLoaded)
            {
                scrollViewCamera.enabled = true;
                cameraInput.enabled = true;
            }
        }
    }

    void OnEnable()
    {
        // The camera and input stay off until Update has done the delayed refresh and set
        // mListLoaded.
        if (scrollViewCamera != null)
        {
            scrollViewCamera.enabled = false;
        }

        if (cameraInput != null)
        {
            cameraInput.enabled = false;
        }

        gameObject.SetActiveRecursively(true);

		mListLoaded = false;
		refresh = true;
		mWindowFinishedPanning = false;
        
        // The flag keeps the handler from being added twice when the grid is enabled more than
        // once.
        if (!m_isDragEventRegistered)
        {
            UIDrag.k_verticalSliderEvent += OnDraggedVertical;
            m_isDragEventRegistered = true;
        }
    }

    void OnDisable()
    {
        if (scrollViewCamera != null)
        {
            scrollViewCamera.enabled = false;
        }

        if (cameraInput != null)
        {
            cameraInput.enabled = false;
        }

        transform.gameObject.SetActiveRecursively(false);
		
        if (m_isDragEventRegistered)
        {
            UIDrag.k_verticalSliderEvent -= OnDraggedVertical;
            m_isDragEventRegistered = false;
        }
    }
    
    void OnDraggedVertical(object sender, float offset)
    {
        // The camera's offset from where it started is used as the scroll position within the
        // grid's local layout.
        Vector3 localPosition = scrollViewCamera.transform.localPosition - mCamInitialPosition;

        if (scrollViewCamera.aspect == 0.0f)
        {
            return;
        }
        // The visible band runs from 850 units below the scroll offset to 50 above it. Example
        // with cellSize.y 100 at offset 0: a cell is shown if its y is greater than -850 and less
        // than 150, so rows at 0 down to -800 are shown and the row at -900 is not.
        float screenSizeY = 850.0f;

        foreach (JobInfoContainer iconInfo in m_iconInfoList)
        {
            bool isVisible = (iconInfo.m_localPosition.y > localPosition.y - screenSizeY) && ((iconInfo.m_localPosition.y - cellSize.y) < (localPosition.y + 50));

            if (isVisible && !iconInfo.m_isVisible)
            {
                iconInfo.m_isVisible = true;
                
                // A container entering the band with no icon gets one from the free list or a new
                // instance. UpdateTransform then places it and fills in the job data.
                if (iconInfo.m_iconTransform == null)
                {
                    iconInfo.m_iconTransform = GetFreeIconTransform();
                    iconInfo.UpdateTransform();
                }
                else
                {
                    if (m_iconsWaitingForRender.Contains(iconInfo))
                    {
                        m_iconsWaitingForRender.Remove(iconInfo);
                    }
                    else
                    {
                        iconInfo.m_isVisible = false;
                    }
                }
            }
            else if (!isVisible && iconInfo.m_isVisible)
            {
                // A container leaving the band gives its icon back to the free list, so the number
                // of live icons stays close to the number of visible rows.
                iconInfo.m_isVisible = false;

                if (iconInfo.m_iconTransform != null)
                {
                    RegisterFreeIconTransform(iconInfo);
                }
            }
        }
    }

    protected override void PopulateList(Transform root)
    {
        // Both lists are emptied, and the inherited cursor carries on from its current value.
        m_iconInfoList.Clear();
        m_freeIconTransforms.Clear();
		
        foreach (JobItem.JobData jobData in mJobDataList)
        {
            JobInfoContainer newContainer = AddIcon(root);
			
			if (newContainer == null)
			{
				break;
			}
            
            if (newContainer.m_iconTransform != null)
            {
                CopyDrag(newContainer.m_iconTransform);
            }

            newContainer.m_jobData = jobData;
            
            if (newContainer.m_iconTransform != null)
            {
                newContainer.UpdateTransform();
            }
        }
        if (dragToCopy != null)
        {
            dragToCopy.UpdateTargetPosition();
        }
        
        // A pass at the current scroll offset attaches icons to the containers that are visible
        // right away.
        OnDraggedVertical(this, 0.0f);
    }
    
    protected JobInfoContainer AddIcon(Transform root)
    {
        if (prefab == null)
        {
            return null;
        }

        // Every container has to share one root. A different root is reported as an error, and
        // m_root keeps the first one.
        if (m_root != null && m_root != root)
        {
            Debug.LogError("ERROR - Icons should be attached to the same root");
        }
        else
        {
            m_root = root;
        }

        Transform t = null;

        JobInfoContainer ret = new JobInfoContainer();
        ret.m_indexInList = m_iconInfoList.Count;
        m_iconInfoList.Add(ret);

        // The same layout as the base AddIcon. This version has no upper bound, so every job gets
        // a cell.
        if (maxColumns > maxRows)
        {
            if (y + 1 > maxRows)
            {
                y = 0;
                x++;
            }
        }
        else
        {
            if (x + 1 > maxColumns)
            {
                x = 0;
                y++;
            }
        }

        ret.m_parent = root;

        if (t != null)
        {
            t.parent = root;
        }
        ret.m_localPosition = new Vector3(cellSize.x * x, -cellSize.y * y, 0.0f);
        ret.m_name = x + " " + y;
        // No transform is attached here. t is null at this point, and icons are attached later by
        // OnDraggedVertical.
        ret.m_iconTransform = t;

        if (maxColumns > maxRows)
        {
            y++;
        }
        else
        {
            x++;
        }
        m_numberOfItems++;
        
        return ret;
    }
    
    private void RegisterFreeIconTransform(JobInfoContainer iconInfo)
    {
        m_freeIconTransforms.Add(iconInfo.m_iconTransform);
        
        iconInfo.m_iconTransform.gameObject.SetActiveRecursively(false);
        iconInfo.m_iconTransform = null;
        iconInfo.m_isVisible = false;
    }
    
    /// <summary>
    /// A record of one grid slot: where its icon goes, its name and its job data. It stays in place
    /// while icon transforms come and go.
    /// </summary>
    public class JobInfoContainer 
    {
        public Transform m_iconTransform = null;
        public Transform m_parent = null;
        public Vector3 m_localPosition = Vector3.zero;

        public JobItem m_jobItem = null;
        public string m_name;
        public int m_indexInList = 0;
        public JobItem.JobData m_jobData = null;
        
        public bool m_isVisible = false;

        public void UpdateTransform()
        {
            if (m_iconTransform != null)
            {
                m_iconTransform.parent = m_parent;
                m_iconTransform.localPosition = m_localPosition;
                m_iconTransform.name = m_name;
                
                JobItem jobItem = m_iconTransform.GetComponentInChildren<JobItem>();
                // The job data is pushed into the reused icon's JobItem, so a recycled icon shows
                // the job of its new slot.
                jobItem.SetJobData(m_jobData);
            }
        }
    }

    public void SetupList()
    {
        // The job list is static, so clearing it here also clears it for every other instance.
        mJobDataList.Clear();

        // The arguments follow AddJob's parameter order.
        AddJob(1, 1, 3, 4, 5, 1, 1, "JOB_NAME_1", 32);
        AddJob(2, 3, 7, 10, 13, 2, 1, "JOB_NAME_2", 33);
        AddJob(3, 6, 11, 17, 23, 3, 1, "JOB_NAME_3", 34);

        AddJob(4, 9, 5, 6, 7, 1, 1, "JOB_NAME_4", 35);
        AddJob(5, 12, 11, 14, 17, 2, 1, "JOB_NAME_5", 36);
        AddJob(6, 15, 17, 23, 29, 3, 1, "JOB_NAME_6", 37);

        AddJob(7, 18, 8, 9, 10, 1, 1, "JOB_NAME_7", 38);
        AddJob(8, 21, 17, 20, 23, 2, 1, "JOB_NAME_8", 39);
        AddJob(9, 24, 26, 32, 38, 3, 1, "JOB_NAME_9", 40);

        AddJob(10, 27, 13, 14, 15, 1, 1, "JOB_NAME_10", 41);
        AddJob(11, 30, 27, 30, 33, 2, 1, "JOB_NAME_11", 42);
        AddJob(12, 33, 41, 47, 53, 3, 1, "JOB_NAME_12", 43);

        AddJob(13, 36, 18, 19, 20, 1, 1, "JOB_NAME_13", 44);
        AddJob(14, 39, 37, 40, 43, 2, 1, "JOB_NAME_14", 45);
        AddJob(15, 42, 56, 62, 68, 3, 1, "JOB_NAME_15", 46);

        AddJob(16, 45, 24, 25, 26, 1, 1, "JOB_NAME_16", 47);
        AddJob(17, 48, 49, 52, 55, 2, 1, "JOB_NAME_17", 48);
        AddJob(18, 51, 74, 80, 86, 3, 1, "JOB_NAME_18", 49);

        AddJob(20, 54, 31, 32, 33, 1, 1, "JOB_NAME_19", 50);
        AddJob(21, 57, 63, 66, 69, 2, 1, "JOB_NAME_20", 51);
        AddJob(22, 60, 95, 101, 107, 3, 1, "JOB_NAME_21", 52);
    }
    
    void AddJob(int jobID, int levelRequired, int coins0Ribbon, int coins1Ribbon, int coins2Ribbons, int energyRequired, int diamondReward, string jobNameLocKey, int bitIndex)
    {
        JobItem.JobData job = new JobItem.JobData();
        job.jobID = jobID;
        job.jobNameLocKey = jobNameLocKey;
        job.levelRequired = levelRequired;
        job.coinsEarned0Ribbon = coins0Ribbon;
        job.coinsEarned1Ribbon = coins1Ribbon;
        job.coinsEarned2Ribbons = coins2Ribbons;
        job.energyRequired = energyRequired;
        job.diamondReward = diamondReward;
        job.bitrackingIndex = bitIndex;

        if(mJobDataList != null)
        {
            mJobDataList.Add(job);
        }

        Profile p = Profile.Instance;
        if (p)
        {
            // Saved progress is a space-separated string under "JobData" plus the job ID. It is
            // applied only when it splits into exactly three tokens. Each token goes through
            // int.Parse.
            string data = p.GetString("JobData"+jobID);
            string[] values = data.Split(new char[]{' '}, System.StringSplitOptions.RemoveEmptyEntries);
            if (values.Length == 3)
            {
                LoadSaveData(ref job, int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));
            }
        }
    }

    public void Save(Profile pro)
    {
        // Writes the progress of the jobs held in containers from the last PopulateList. For
        // example, 120 xp, 2 ribbons and unlocked are saved as "120 2 1".
        foreach (JobInfoContainer container in m_iconInfoList)
        {
            Profile p = Profile.Instance;
            if (p)
            {
                string data = container.m_jobData.xpEarned + " " + container.m_jobData.numRibbonsEarned + " " + (container.m_jobData.unlocked == true ? 1 : 0);
                p.Set("JobData" + container.m_jobData.jobID, data);
            }
        }
    }
    
    public void  LoadSaveData(ref JobItem.JobData job, int xpEarned, int numRibbons, int unlocked)
    {
        // Only a stored 1 counts as unlocked. Any other number loads as locked.
        job.unlocked = (unlocked == 1) ? true : false;
        job.xpEarned = xpEarned;
        job.numRibbonsEarned = numRibbons;
    }

    public int DidUnlockJob(int level)
    {
        // Walks the whole list, so if several locked jobs need the given level, the last one's ID
        // is returned. If none do, the result is -1. The job's unlocked flag is not changed here.
        int id = -1;
        foreach (JobItem.JobData job in mJobDataList)
        {
            if (job.levelRequired == level && job.unlocked == false )
            {
                id = job.jobID;
            }
        }

        return id;
    }

    public int BiTrackingIndex(int jobID)
    {
        foreach(JobItem.JobData job in mJobDataList)
        {
            if(job.jobID == jobID)
            {
                // Returns the first job with a matching ID. The result is -1 when no job has that
                // ID.
                return job.bitrackingIndex;
            }
        }

        return -1;
    }
}
