/*
 * Shows one row per job category as a scrolling list that keeps live row objects only for rows
 * near the scroll camera's view. PopulateList runs only when a BFManager instance exists and
 * records a container for each category other than None. OnDraggedVertical, driven by UIDrag's
 * static vertical slider event, gives pooled or new row transforms to containers entering the
 * visible band and pools rows that leave it. Update waits for the sliding window to reach its
 * active position before calling Refresh, restores the camera, and runs UpdateList the frame after
 * updateListNextFrame is set. OnEnable and OnDisable reset the load flags, switch the camera and
 * its input off, and manage the event subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GridOfBoyfriends : GridOfIcons
{
    /// <summary>
    /// Template whose scale, target, padding, sliders and bounds root CopyDrag copies onto the
    /// UIDrag under each row; its target position is updated around the population pass.
    /// </summary>
    public UIDrag dragToCopy;
    public bool debug;
    /// <summary>
    /// Set by OnEnable and cleared in Update after Refresh has run, which happens only once the
    /// window has finished panning.
    /// </summary>
    public bool refresh;
    public Camera scrollViewCamera;
    public UISlidingWindow slidingWindow;
    public UIMouse cameraInput;
    /// <summary>
    /// Deferred request: Update clears it and calls UpdateList the next time it runs.
    /// </summary>
    public bool updateListNextFrame;

    /// <summary>
    /// Per-category record kept for every row whether or not it is on screen; m_iconTransform is
    /// non-null only while a pooled row object is assigned to it.
    /// </summary>
    public class BoyfriendRowContainer
    {
        public Transform m_iconTransform;

        public Transform m_parent;
        public Vector3 m_localPosition;

        public BoyfriendRow m_boyfriendRow;
        public string m_name;
        public int m_indexInList;

        public BFManager.JobCategory m_jobCategory;

        public bool m_isVisible;

        /// <summary>
        /// Applies the stored parent, position and name to the assigned row and hands it the job
        /// category through SetRowData; does nothing without an assigned row, and expects a
        /// BoyfriendRow under it.
        /// </summary>
        public void UpdateTransform()
        {
            if (m_iconTransform != null)
            {
                m_iconTransform.parent = m_parent;
                m_iconTransform.localPosition = m_localPosition;
                m_iconTransform.name = m_name;

                BoyfriendRow item = m_iconTransform.GetComponentInChildren<BoyfriendRow>();
                item.SetRowData(m_jobCategory);
            }
        }
    }

    /// <summary>
    /// Captured in Awake, before any Update or drag event; Update restores it after a refresh, and
    /// OnDraggedVertical measures the scroll offset from it.
    /// </summary>
    public Vector3 mCamInitialPosition;

    /// <summary>
    /// mListLoaded gates re-enabling the camera and input; mWindowFinishedPanning gates the
    /// refresh.
    /// </summary>
    bool mListLoaded = false;    
    bool mWindowFinishedPanning = false;
    /// <summary>
    /// Keeps OnDraggedVertical from being added to the static UIDrag event twice.
    /// </summary>
    bool m_isDragEventRegistered = false;

    List<BoyfriendRowContainer> m_iconInfoList = new List<BoyfriendRowContainer>();
    List<BoyfriendRowContainer> m_iconsWaitingForRender = new List<BoyfriendRowContainer>();
    /// <summary>
    /// Deactivated row transforms waiting for reuse, taken oldest first by GetFreeIconTransform.
    /// </summary>
    List<Transform> m_freeIconTransforms = new List<Transform>();

    #region Singleton

    /// <summary>
    /// Claimed in Update by the first grid that finds it empty; OnDestroy clears it only if this
    /// grid holds it.
    /// </summary>
    static GridOfBoyfriends mInstance = null;
    public static GridOfBoyfriends Instance { get { return mInstance; } }
    void Awake()
    {        
        // store initial position
        if (scrollViewCamera)
        {
            mCamInitialPosition = scrollViewCamera.transform.localPosition;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
    #endregion

    void Update()
    {
        if(!mInstance)
        {
            mInstance = this;
        }

        // OnEnable sets refresh, but the rebuild waits until the window is in place; clearing
        // refresh limits it to once per enable.
        if(refresh && mWindowFinishedPanning)
        {
            Refresh();

            // reset camera position once the list has been populated
            if(scrollViewCamera)
            {
                scrollViewCamera.transform.localPosition = mCamInitialPosition;
                scrollViewCamera.enabled = true;
            }

            refresh = false;
            mListLoaded = true;
        }

        // check whether the sliding window has reached its active position
        if(scrollViewCamera != null && slidingWindow != null)
        {
            Transform wind = slidingWindow.transform;
            // Squared x and y distance to the active position, so 0.25 means within 0.5 units.
            // Example: offsets of 0.4 and 0.2 give 0.2, so panning counts as finished until
            // OnEnable clears the flag.
            if( (wind.localPosition.x - slidingWindow.activePos.x)*(wind.localPosition.x - slidingWindow.activePos.x) +
                (wind.localPosition.y - slidingWindow.activePos.y)*(wind.localPosition.y - slidingWindow.activePos.y) <= 0.25f )
            {
                mWindowFinishedPanning = true;
            }
        }

        if (PopUpManager.Instance && scrollViewCamera && cameraInput)
        {
            // A visible popup always blocks scrolling; otherwise the camera and input return only
            // after the list has loaded.
            if(PopUpManager.Instance.Active())
            {
                scrollViewCamera.enabled = false;
                cameraInput.enabled = false;
            }
            // enable the camera only once the page has loaded
            else if (mListLoaded)
            {
                scrollViewCamera.enabled = true;
                cameraInput.enabled = true;
            }
        }

        // Checked after this frame's refresh and camera handling.
        if (updateListNextFrame)
        {
            updateListNextFrame = false;
            UpdateList();
        }
    }

    void OnEnable()
    {
        // disable the camera until the page has loaded
        if(scrollViewCamera != null) scrollViewCamera.enabled = false;
        if(cameraInput != null) cameraInput.enabled = false;

        // reactive children
        gameObject.SetActiveRecursively(true);

        // Reset so Update rebuilds the rows once the window has panned into place again.
        mListLoaded = false;
        refresh = true;
        mWindowFinishedPanning = false;

        if (m_isDragEventRegistered == false)
        {
            UIDrag.k_verticalSliderEvent += OnDraggedVertical;
            m_isDragEventRegistered = true;
        }
    }

    void OnDisable()
    {
        if(scrollViewCamera != null) scrollViewCamera.enabled = false;
        if(cameraInput != null) cameraInput.enabled = false;

        transform.gameObject.SetActiveRecursively(false);

        // Removing the handler keeps the static event from reaching a disabled grid; clearing the
        // flag lets OnEnable add it again.
        if (m_isDragEventRegistered)
        {
            UIDrag.k_verticalSliderEvent -= OnDraggedVertical;
            m_isDragEventRegistered = false;
        }
    }

    /// <summary>
    /// Calls UpdateRow on each BoyfriendRow under this grid; GetComponentsInChildren without
    /// arguments skips inactive objects, so pooled rows are not updated.
    /// </summary>
    public void UpdateList()
    {
        // update rows
        BoyfriendRow[] rows = GetComponentsInChildren<BoyfriendRow>();
        foreach (BoyfriendRow row in rows)
        {
            row.UpdateRow();
        }
    }

    /// <summary>
    /// Decides from the camera's real position, not offset, which containers lie in the visible
    /// band, and moves row objects between them and the pool.
    /// </summary>
    private void OnDraggedVertical(object sender, float offset)
    {
        //calculate local position of the camera
        var camLocalPos = scrollViewCamera.transform.localPosition - mCamInitialPosition;

        // With a zero aspect ratio the pass is skipped and all containers keep their state.
        if(scrollViewCamera.aspect == 0)
        {
            return;
        }

        float extra = 1200;

        foreach (BoyfriendRowContainer boyfriend in m_iconInfoList)
        {
            // The band spans 1200 units below the camera offset to 300 above it. Example with the
            // camera scrolled 500 down (camLocalPos.y -500) and cellSize.y 200: a row at y -1600
            // is in, since -1600 > -1700 and -1800 < -200, while one at y -1800 is out.
            bool IsVisible = boyfriend.m_localPosition.y > camLocalPos.y - extra && boyfriend.m_localPosition.y - cellSize.y < camLocalPos.y + 300;

            if (IsVisible && boyfriend.m_isVisible == false)
            {
                // make it visible
                boyfriend.m_isVisible = true;
                if (boyfriend.m_iconTransform == null)
                {
                    //get a free icon
                    boyfriend.m_iconTransform = GetFreeIconTransform();
                    boyfriend.UpdateTransform();
                }
                else
                {
                    if (m_iconsWaitingForRender.Contains(boyfriend))
                    {
                        m_iconsWaitingForRender.Remove(boyfriend);
                    }
                    else
                    {
                        boyfriend.m_isVisible = false;
                    }
                }
            }
            else if (!IsVisible && boyfriend.m_isVisible)
            {
                // make it unvisible
                boyfriend.m_isVisible = false;                

                // skip rows that have no icon assigned
                if (boyfriend.m_iconTransform == null)
                {
                    continue;
                }

                // Hands the row object back to the pool for the next container entering the band.
                RegisterFreeIconTransform(boyfriend);
            }
        }
    }

    /// <summary>
    /// The container must hold a row object; it is deactivated, detached and the container marked
    /// hidden.
    /// </summary>
    private void RegisterFreeIconTransform(BoyfriendRowContainer iconInfo)
    {
        m_freeIconTransforms.Add(iconInfo.m_iconTransform);
        iconInfo.m_iconTransform.gameObject.SetActiveRecursively(false);
        iconInfo.m_iconTransform = null;
        iconInfo.m_isVisible = false;
    }

    /// <summary>
    /// Does nothing when no BFManager instance exists. Enum.GetValues yields the categories ordered
    /// by underlying value, so the rows follow that order, and the closing OnDraggedVertical call
    /// assigns row objects to those in the band.
    /// </summary>
    protected override void PopulateList(Transform root)
    {
        BFManager bfm = BFManager.Instance;

        if (bfm)
        {
            //update the drag target to fit the length of the icons
            if (dragToCopy != null)
            {
                // Called again after the loop, once every container has been recorded.
                dragToCopy.UpdateTargetPosition();
            }

            m_iconInfoList.Clear();
            // Emptying the pool with the containers means row objects handed out afterwards come
            // from new instances.
            m_freeIconTransforms.Clear();

            foreach (BFManager.JobCategory jobCategory in Enum.GetValues(typeof(BFManager.JobCategory)))
            {
                // None gets no row.
                if (jobCategory == BFManager.JobCategory.None)
                {
                    continue;
                }

                BoyfriendRowContainer loc = AddIcon(root);
                if (loc == null)
                {
                    break;
                }

                if (loc.m_iconTransform != null)
                {
                    CopyDrag(loc.m_iconTransform);
                }

                loc.m_jobCategory = jobCategory;

                if (loc.m_iconTransform != null)
                {
                    loc.UpdateTransform();
                }
            }

            //update the drag target to fit the length of the icons
            if (dragToCopy != null)
            {
                dragToCopy.UpdateTargetPosition();
            }
            
            // Render the grid add the beginning
            OnDraggedVertical(this, 0);
        }
    }

    /// <summary>
    /// Records a container at the next grid cell without creating a row object; returns null only
    /// when no prefab is set. A root different from the first is logged but still used as the
    /// parent.
    /// </summary>
    protected BoyfriendRowContainer AddIcon(Transform root)
    {
        if (prefab == null)
        {
            return null;
        }

        if (m_root != null)
        {
            if (m_root != root)
            {
                Debug.LogError("ERROR - Icons should be attached to the same root");
            }
        }
        else
        {
            m_root = root;
        }

        Transform t = null;

        BoyfriendRowContainer item = new BoyfriendRowContainer();
        item.m_indexInList = m_iconInfoList.Count;

        m_iconInfoList.Add(item);

        // With maxColumns greater than maxRows the cursor fills down columns and wraps right;
        // otherwise it fills across rows and wraps down. Example with maxColumns 1, maxRows 20 and
        // x, y at 0: the first row sits at (0,0), and the next wraps to x 0, y 1 at (0,
        // -cellSize.y).
        if (maxColumns > maxRows)
        {                        
            if (y + 1 > maxRows)
            {
                y = 0;
                x++;
            }
        }
        else if (x + 1 > maxColumns)
        {
            x = 0;
            y++;
        }

        item.m_parent = root;
        if (t != null)
        {
            t.parent = root;
        }
        // y is negated so later rows sit lower; the name records column and row as "x y".
        item.m_localPosition = new Vector3(cellSize.x * x, -cellSize.y * y, 0.0f);
        item.m_name = x + " " + y;
        item.m_iconTransform = t;

        // Advances the cursor; wrapping is checked at the start of the next call.
        if (maxColumns > maxRows)
        {
            y++;
        }
        else
        {
            x++;
        }
        

        m_numberOfItems++;
        return item;
    }

    /// <summary>
    /// Reuses and reactivates the oldest pooled row, or instantiates the prefab and copies drag
    /// settings when the pool is empty; the caller's UpdateTransform then parents and places it.
    /// </summary>
    Transform GetFreeIconTransform()
    {
        if (m_freeIconTransforms.Count > 0)
        {
            Transform t = m_freeIconTransforms[0];
            m_freeIconTransforms.RemoveAt(0);

            if (t != null)
            {
                t.gameObject.SetActiveRecursively(true);                
            }
            return t;
        }
        else
        {
            GameObject go = (GameObject)Instantiate(prefab);
            CopyDrag(go.transform);
            return go.transform;
        }
    }

    /// <summary>
    /// Copies only when both the row's UIDrag and the template exist; otherwise the row keeps its
    /// prefab drag settings.
    /// </summary>
    void CopyDrag(Transform t)
    {
        UIDrag d = t.GetComponentInChildren<UIDrag>();
        if (d != null && dragToCopy != null)
        {
            d.scale = dragToCopy.scale;
            d.target = dragToCopy.target;
            d.padding = dragToCopy.padding;
            d.horizontalSlider = dragToCopy.horizontalSlider;
            d.verticalSlider = dragToCopy.verticalSlider;
            d.rootForBounds = dragToCopy.rootForBounds;
        }
    }
}
