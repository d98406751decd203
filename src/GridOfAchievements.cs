/*
 * Shows the achievement list as a scrolling grid that keeps live icon objects only for entries
 * near the scroll camera's view. PopulateList records one lightweight container per achievement
 * with its grid position. OnDraggedVertical, fired by UIDrag's static vertical slider event, gives
 * pooled or newly instantiated icon transforms to containers entering the visible band and returns
 * icons leaving it to the pool. Update waits until the sliding window reaches its active position
 * before calling Refresh, then restores the camera to its stored start and marks the list loaded.
 * OnEnable and OnDisable reset those flags, switch the camera and its input off, and add or remove
 * the drag handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GridOfAchievements : GridOfIcons
{
    /// <summary>
    /// Template drag component: CopyDrag copies its scale, target, padding, sliders and bounds root
    /// onto the UIDrag under each icon, and its target position is updated after the list is laid
    /// out.
    /// </summary>
    public UIDrag dragToCopy;
    public bool debug;
    /// <summary>
    /// Set by OnEnable and cleared in Update after Refresh has run; it takes effect only once the
    /// sliding window has finished panning.
    /// </summary>
    public bool refresh;
    public Camera scrollViewCamera;
    public UISlidingWindow slidingWindow;
    public UIMouse cameraInput;

    /// <summary>
    /// Record kept for every achievement whether or not it is on screen; m_iconTransform is
    /// non-null only while an icon from the pool is assigned to it.
    /// </summary>
    public class AchievementItemContainer
    {
        public Transform m_iconTransform;

        public Transform m_parent;
        public Vector3 m_localPosition;

        public AchievementMenuItem m_achievementItem;
        public string m_name;
        public int m_indexInList;

        public Achievement m_achievementData;

        public bool m_isVisible;

        /// <summary>
        /// Applies the stored parent, position and name to the assigned icon and passes the
        /// achievement data to its AchievementMenuItem; does nothing when no icon is assigned, and
        /// expects an AchievementMenuItem somewhere under the icon.
        /// </summary>
        public void UpdateTransform()
        {
            if (m_iconTransform != null)
            {
                m_iconTransform.parent = m_parent;
                m_iconTransform.localPosition = m_localPosition;
                m_iconTransform.name = m_name;

                AchievementMenuItem item = m_iconTransform.GetComponentInChildren<AchievementMenuItem>();
                item.SetData(m_achievementData);
            }
        }
    }

    /// <summary>
    /// Camera local position captured in Start; Update restores it after a refresh, and
    /// OnDraggedVertical measures the scroll offset from it.
    /// </summary>
    public Vector3 mCamInitialPosition;

    /// <summary>
    /// mListLoaded gates re-enabling the camera and input in Update; mWindowFinishedPanning gates
    /// the refresh.
    /// </summary>
    bool mListLoaded = false;
    bool mWindowFinishedPanning = false;
    /// <summary>
    /// Keeps OnDraggedVertical from being added to the static UIDrag event more than once.
    /// </summary>
    bool m_isDragEventRegistered = false;

    List<AchievementItemContainer> m_iconInfoList = new List<AchievementItemContainer>();
    List<AchievementItemContainer> m_iconsWaitingForRender = new List<AchievementItemContainer>();
    /// <summary>
    /// Inactive icon transforms released by RegisterFreeIconTransform, reused oldest first by
    /// GetFreeIconTransform.
    /// </summary>
    List<Transform> m_freeIconTransforms = new List<Transform>();

    #region Singleton

    /// <summary>
    /// Claimed in Update by the first grid that finds it empty; OnDestroy clears it only if this
    /// grid holds it.
    /// </summary>
    static GridOfAchievements mInstance = null;
    public static GridOfAchievements Instance { get { return mInstance; } }
    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
    #endregion
    /// <summary>
    /// Reuses and reactivates the oldest pooled icon, or instantiates the prefab and copies the
    /// drag settings when the pool is empty. The returned transform is not yet parented or placed;
    /// the caller's UpdateTransform does that.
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

    protected override void Start()
    {
        // store initial position
        if (scrollViewCamera)
        {
            mCamInitialPosition = scrollViewCamera.transform.localPosition;
        }

        base.Start();
    }

    void Update()
    {
        if(!mInstance)
        {
            mInstance = this;
        }

        // Both conditions are required: OnEnable sets refresh, but the rebuild waits for the
        // window to be in place. Clearing refresh makes it run once per enable.
        if (refresh && mWindowFinishedPanning)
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
            // Squared x and y distance between the window and its active position, so 0.25 means
            // within 0.5 units. Example: offsets of 0.3 and 0.3 give 0.18, and panning counts as
            // finished. The flag stays set until OnEnable clears it.
            if( (wind.localPosition.x - slidingWindow.activePos.x)*(wind.localPosition.x - slidingWindow.activePos.x) +
                (wind.localPosition.y - slidingWindow.activePos.y)*(wind.localPosition.y - slidingWindow.activePos.y) <= 0.25f )
            {
                mWindowFinishedPanning = true;
            }
        }

        if (PopUpManager.Instance && scrollViewCamera && cameraInput)
        {
            // An open popup always disables scrolling; otherwise the camera and input come back
            // only after the list has loaded.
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
    }

    void OnEnable()
    {
        // disable the camera until the page has loaded
        if(scrollViewCamera != null) scrollViewCamera.enabled = false;
        if(cameraInput != null) cameraInput.enabled = false;

        // reactive children
        gameObject.SetActiveRecursively(true);

        // Reset so Update rebuilds the list once the window has panned into place again.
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
    /// Recomputes which containers fall in the visible band from the camera's actual position, so
    /// offset is not used, and moves icons between containers and the pool.
    /// </summary>
    private void OnDraggedVertical(object sender, float offset)
    {
        //calculate local position of the camera
        var camLocalPos = scrollViewCamera.transform.localPosition - mCamInitialPosition;

        // With a zero aspect ratio the pass is skipped and every container keeps its state.
        if(scrollViewCamera.aspect == 0)
        {
            return;
        }

        float extra = 1200;

        foreach (AchievementItemContainer boyfriend in m_iconInfoList)
        {
            // The band runs from 1200 units below the camera offset to 300 above it, tested on
            // each cell's top and bottom edges. Example with the camera at its start and
            // cellSize.y 200: a cell at y -1000 is in, and one at y -1200 is out because -1200 is
            // not greater than -1200.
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

                // skip items that have no icon assigned
                if (boyfriend.m_iconTransform == null)
                {
                    continue;
                }

                // Returns the icon to the pool so a container entering the band can reuse it.
                RegisterFreeIconTransform(boyfriend);
            }
        }
    }

    /// <summary>
    /// The container must hold an icon; the icon is deactivated, detached from the container, and
    /// the container is marked hidden.
    /// </summary>
    private void RegisterFreeIconTransform(AchievementItemContainer iconInfo)
    {
        m_freeIconTransforms.Add(iconInfo.m_iconTransform);
        iconInfo.m_iconTransform.gameObject.SetActiveRecursively(false);
        iconInfo.m_iconTransform = null;
        iconInfo.m_isVisible = false;
    }

    /// <summary>
    /// Rebuilds the containers from Achievement.list after sorting it, and stops at the first entry
    /// AddIcon refuses. Only positions and data are stored here; the closing OnDraggedVertical call
    /// assigns icons to the entries in the band.
    /// </summary>
    protected override void PopulateList(Transform root)
    {
        //Sort
        Achievement.SortList();

        m_iconInfoList.Clear();
        // The pool is emptied with the containers, so icons handed out afterwards come from new
        // instances.
        m_freeIconTransforms.Clear();

        foreach (Achievement achievement in Achievement.list)
        {
            AchievementItemContainer loc = AddIcon(root);
            if (loc == null)
            {
                break;
            }

            if (loc.m_iconTransform != null)
            {
                CopyDrag(loc.m_iconTransform);
            }

            loc.m_achievementData = achievement;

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

    /// <summary>
    /// Records a container at the next grid cell without creating an icon; returns null only when
    /// no prefab is set. A root different from the first is logged but still used as the parent.
    /// </summary>
    protected AchievementItemContainer AddIcon(Transform root)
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

        AchievementItemContainer item = new AchievementItemContainer();
        item.m_indexInList = m_iconInfoList.Count;

        m_iconInfoList.Add(item);

        // When maxColumns exceeds maxRows the grid fills down each column and wraps to the next;
        // otherwise it fills across each row and wraps to the next. Example with maxColumns 1,
        // maxRows 10 and x, y at 0: the first item lands at (0,0) and x becomes 1; the second
        // wraps to x 0, y 1 at (0, -cellSize.y), giving one vertical column.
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
        // Rows grow downward, so y is negated; the name is column and row as "x y".
        item.m_localPosition = new Vector3(cellSize.x * x, -cellSize.y * y, 0.0f);
        item.m_name = x + " " + y;
        item.m_iconTransform = t;

        // Moves the cursor past this cell; the wrap check above runs at the start of the next
        // call.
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

}
