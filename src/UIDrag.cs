/*
 * Pans a target transform by drag input and keeps it inside bounds taken from rootForBounds: a
 * clothes grid's own min and max, fixed per-device rectangles for job, achievement and boyfriend
 * grids, or the combined bounds of all child colliders. OnDrag scales and applies the delta, then
 * calls Reset, which widens or narrows those bounds by half the target camera's visible area,
 * clamps the position and reports the normalized scroll fraction to optional slider objects and
 * static events. UpdateTargetPosition and ResetTargetPosition only raise flags that Update handles
 * on the next frame, and ResetPosition snaps the target to the top-left of the allowed range.
 */
using System;
using UnityEngine;

[AddComponentMenu("UI/Drag")]
public class UIDrag : UIDraggable
{
	public Transform target;
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public Vector2 padding = Vector2.zero;
	public GameObject horizontalSlider;
	public GameObject verticalSlider;
    /// <summary>
    /// While this tutorial type is the active one, drags are ignored; the _invalid value turns the
    /// check off.
    /// </summary>
    public TutorialManager.FeatureTutorialType DisableOnTutorialType = TutorialManager.FeatureTutorialType._invalid;
    /// <summary>
    /// If true, the grid components, child colliders and camera are looked up once and reused;
    /// otherwise Reset looks them up again on every call.
    /// </summary>
    public bool shouldCacheData = false;
    private GridOfClothes iconGrid = null;
    private GridOfJobs jobGrid = null;
	private GridOfAchievements achievementsGrid = null;
	private GridOfBoyfriends boyfriendsGrid = null;
	
    /// <summary>
    /// Fixed scroll rectangles in world units for the job, achievement and boyfriend grids; Start
    /// swaps in the iPhone pairs on iPhone devices.
    /// </summary>
    private Vector3 jobMin = new Vector3(375, -2385, 0);
    private Vector3 jobMax = new Vector3(575, -440, 0);
    
    private Vector3 jobMinIphone = new Vector3(375, -3250, 0);
    private Vector3 jobMaxIphone = new Vector3(575, -550, 0);
	
    private Vector3 achievementsMin = new Vector3(375, -3050, 0);
    private Vector3 achievementsMax = new Vector3(575, -440, 0);
    
    private Vector3 achievementsMinIphone = new Vector3(375, -4450, 0);
    private Vector3 achievementsMaxIphone = new Vector3(575, -550, 0);
	
    private Vector3 boyfriendCollectionMin = new Vector3(375, -1520, 0);
    private Vector3 boyfriendCollectionMax = new Vector3(575, -490, 0);
	
    private Vector3 boyfriendCollectionMinIphone = new Vector3(375, -1900, 0);
    private Vector3 boyfriendCollectionMaxIphone = new Vector3(575, -525, 0);
	
    /// <summary>
    /// Vertical drag multiplier; Start raises it to 7.5 on devices that are not high performance.
    /// </summary>
    private float newDdelta = 3.5f;
	
	private Collider[] cols = null;
	private Camera cam = null;
	
	/// <summary>
	/// Makes Update run Reset; it starts true so the bounds are applied on the first frame.
	/// </summary>
	private bool mReset = true;
	
	/// <summary>
	/// Set by ResetTargetPosition so that Update calls ResetPosition.
	/// </summary>
	private bool m_resetPosition = false;
	
	/// <summary>
	/// Last reported normalized slider fractions, kept so the static events can pass the change
	/// since the previous Reset rather than the absolute value.
	/// </summary>
	private float m_lastHorizontalSliderPosition = 0f;
	private float m_lastVerticalSliderPosition = 0f;
	
	/// <summary>
	/// Working values for Reset, held as fields; ResetPosition uses its own locals with the same
	/// names.
	/// </summary>
	private bool isEmpty;
	private Vector3 min;
	private Vector3 max;
	private Vector3 pos;
	private Vector3 bottomLeft;
	private Vector3 topRight;
	private float width;
	private float height;
	private float halfWidth;
	private float halfHeight;
	private Vector3 min0;
	private Vector3 min1;
	private Vector3 max0;
	private Vector3 max1;
	private float xSize;
	private float ySize;
	
	public delegate void ChangedHorizontalSlider(object sender, float offset);
	/// <summary>
	/// Static, so any UIDrag instance raises it; it is raised only when horizontalSlider is set,
	/// and the offset is the change in the 0-1 horizontal fraction.
	/// </summary>
	public static event ChangedHorizontalSlider k_horizontalSliderEvent;
	
	public delegate void ChangedVerticalSlider(object sender, float offset);
	/// <summary>
	/// Raised from Reset whenever the vertical range is not inverted, even when no vertical slider
	/// is set.
	/// </summary>
	public static event ChangedVerticalSlider k_verticalSliderEvent;
	
	public void UpdateTargetPosition()
	{
		mReset = true;
	}
	
	public void ResetTargetPosition()
	{
		m_resetPosition = true;
	}
	
    private void Start()
    { 
		if ( Tools.IsIPhoneDevice() )
		{
			jobMin = jobMinIphone;
			jobMax = jobMaxIphone;
			achievementsMin = achievementsMinIphone;
			achievementsMax = achievementsMaxIphone;
			boyfriendCollectionMin = boyfriendCollectionMinIphone;
			boyfriendCollectionMax = boyfriendCollectionMaxIphone;
		}
		
		System.IntPtr ptrDeviceName = UnityOS_GetDeviceName();
		string str = System.Runtime.InteropServices.Marshal.PtrToStringAnsi( ptrDeviceName );
		if ( !Tools.isHighPerformance() )
		{
			newDdelta = 7.5f;
		}
    }
	
    /// <summary>
    /// Ignored while disabled or while the configured tutorial is active. Otherwise the delta is
    /// multiplied by scale, then x by 2.5 and y by newDdelta, and Reset clamps the new position at
    /// once; e.g. delta (2, 4) with scale one and newDdelta 3.5 moves the target by (5, 14).
    /// </summary>
    protected override void OnDrag(Vector3 delta)
	{
		if ( !enabled )
		{
			return;
		}
		
        if (DisableOnTutorialType != TutorialManager.FeatureTutorialType._invalid && ((TutorialManager.Instance) && ((TutorialManager.Instance.ActiveTutorial == DisableOnTutorialType))))
            return;
		
		if(target != null)
		{
			delta.x *= scale.x;
			delta.y *= scale.y;
			delta.x *= 2.5f;
			
			// While the credits are showing, vertical movement keeps the plain scaled delta.
			if ( CreditsController.Instance.IsShowing() )
			{
				delta.y *= 1f;
			}
			else
			{
				delta.y *= newDdelta;  
			}
			
			target.position += delta;
			Reset();
		}
	}

	void Update()
	{
		// Requests from UpdateTargetPosition and ResetTargetPosition are handled here, so they
		// take effect on the next frame.
		if (mReset) 
			Reset();
		
		if (m_resetPosition)
		{
			ResetPosition();
		}
	}

	/// <summary>
	/// Clears its flag first and does nothing when rootForBounds is null. The bounds source is
	/// picked in priority order: clothes grid, job grid, achievements grid, boyfriends grid, then
	/// child colliders. An empty grid or no colliders sets isEmpty and leaves the target where it
	/// is.
	/// </summary>
	void Reset()
	{
		mReset = false;

		if (rootForBounds != null)
		{
			isEmpty = false;
			min = Vector2.zero;
			max = Vector2.zero;
			pos = target.position;
			
			//cache off these components for future use
			if(shouldCacheData)
			{
				// A lookup that finds nothing stays null, so with caching on it is retried on each
				// Reset.
				if (iconGrid == null)
					iconGrid = rootForBounds.GetComponent<GridOfClothes>();
				
				if(jobGrid == null)
					jobGrid = rootForBounds.GetComponent<GridOfJobs>();
				
				if(achievementsGrid == null)
					achievementsGrid = rootForBounds.GetComponent<GridOfAchievements>();
				
				if(boyfriendsGrid == null)
					boyfriendsGrid = rootForBounds.GetComponent<GridOfBoyfriends>();
			}
			else
			{
				iconGrid = rootForBounds.GetComponent<GridOfClothes>();
				jobGrid = rootForBounds.GetComponent<GridOfJobs>();
				achievementsGrid = rootForBounds.GetComponent<GridOfAchievements>();
				boyfriendsGrid = rootForBounds.GetComponent<GridOfBoyfriends>();
			}
			
			if (iconGrid != null)
			{
				if (iconGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = iconGrid.min;
					max = iconGrid.max;
				}
			}
			else if (jobGrid != null)
			{
				if (jobGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = jobMin;
					max = jobMax;
				}
			}
			else if (achievementsGrid != null)
			{
				if (achievementsGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = achievementsMin;
					max = achievementsMax;
				}
			}
			else if (boyfriendsGrid != null)
			{
				if (boyfriendsGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = boyfriendCollectionMin;
					max = boyfriendCollectionMax;
				}
			}
			else
			{
				//cache off colliders
				if(shouldCacheData )
				{
					// With caching on, the collider array is fetched only once, so colliders added
					// later are not included.
					if(cols == null)
					{
						cols = rootForBounds.GetComponentsInChildren<Collider>();
					}
				}
				else
				{
					cols = rootForBounds.GetComponentsInChildren<Collider>();
				}
				
				if(cols.Length <= 0)
				{
					isEmpty = true;
				}
				else
				{
					// Starting from the first collider's bounds and encapsulating every collider
					// gives the box around all of them; encapsulating the first one again changes
					// nothing.
					Bounds b = cols[0].bounds;

					foreach (Collider col in cols)
						b.Encapsulate(col.bounds);

					min = b.min;
					max = b.max;
				}
			}

			if (!isEmpty)
			{
				//cache off the camera
				if(shouldCacheData )
				{
					if(cam == null)
					{
						cam = target.GetComponent<Camera>();
					}
				}
				else
				{
					cam = target.GetComponent<Camera>();
				}
				
				if (cam != null)
				{
					// Converts the camera's viewport rect to world space to get the visible width
					// and height.
					bottomLeft = new Vector3(cam.rect.xMin * Screen.width, cam.rect.yMin * Screen.height, 0);
					topRight = new Vector3(cam.rect.xMax * Screen.width, cam.rect.yMax * Screen.height, 0);
					bottomLeft = cam.ScreenToWorldPoint(bottomLeft);
					topRight = cam.ScreenToWorldPoint(topRight);

					width = topRight.x - bottomLeft.x;
					height = topRight.y - bottomLeft.y;

					halfWidth = width * 0.5f;
					halfHeight = height * 0.5f;

					// The min0/max0 pair keeps the view inside large content, and the min1/max1
					// pair lets small content move inside the view. Taking the lower of the two
					// minima and the higher of the two maxima makes the range work in both cases.
					// Example on x with half view 200 and padding 0: content 0..1000 gives min0
					// 200, max0 800, min1 800, max1 200, so the centre may range 200..800. Content
					// 0..300 gives min0 200, max0 100, min1 100, max1 200, so the range is
					// 100..200.
					min0 = min; min1 = min; max0 = max; max1 = max;

					min0.x += halfWidth - padding.x;
					max0.x -= halfWidth - padding.x;

					min0.y += halfHeight - padding.y;
					max0.y -= halfHeight - padding.y;

					xSize = max.x - min.x;
					ySize = max.y - min.y;

					min1.x -= halfWidth - xSize;
					max1.x += halfWidth - xSize;

					min1.y -= halfHeight - ySize;
					max1.y += halfHeight - ySize;
					
					min.x = Mathf.Min(min0.x, min1.x);
					min.y = Mathf.Min(min0.y, min1.y);

					max.x = Mathf.Max(max0.x, max1.x);
					max.y = Mathf.Max(max0.y, max1.y);
				}

				// For an inverted range the axis is centred between the limits, and the slider is
				// sent -1 instead of a fraction.
				if (max.x < min.x)
				{
					pos.x = (min.x + max.x) / 2;	

						
					if (horizontalSlider != null)
						horizontalSlider.SendMessage("OnScroll", -1f, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					// Otherwise the position is clamped and the 0-1 fraction is sent; e.g. min
					// 200, max 800 and pos 350 give 0.25.
					pos.x = Mathf.Clamp(pos.x, min.x, max.x);
					target.position = pos;

					if (horizontalSlider != null)
					{
						horizontalSlider.SendMessage("OnScroll", (pos.x - min.x) / (max.x - min.x), SendMessageOptions.DontRequireReceiver);
						
						if (k_horizontalSliderEvent != null)
						{
							// The event receives the change since the last reported fraction, e.g.
							// 0.25 after 0.20 gives 0.05.
							k_horizontalSliderEvent(this, (pos.x - min.x) / (max.x - min.x) - m_lastHorizontalSliderPosition);
						}
						
						m_lastHorizontalSliderPosition = (pos.x - min.x) / (max.x - min.x);
					}
				}

				if (max.y < min.y)
				{
					pos.y = (min.y + max.y) / 2;

					if (verticalSlider != null)
						verticalSlider.SendMessage("OnScroll", -1f, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					pos.y = Mathf.Clamp(pos.y, min.y, max.y);
					target.position = pos;

					if (verticalSlider != null)
					{
						verticalSlider.SendMessage("OnScroll", (pos.y - min.y) / (max.y - min.y), SendMessageOptions.DontRequireReceiver);
					}
						
					if (k_verticalSliderEvent != null)
					{
						k_verticalSliderEvent(this, (pos.y - min.y) / (max.y - min.y) - m_lastVerticalSliderPosition);
					}
					
					m_lastVerticalSliderPosition = (pos.y - min.y) / (max.y - min.y);
				}

				// Applies both axes, including a value centred from an inverted range.
				target.position = pos;
			}
		}
	}
	
	/// <summary>
	/// Recomputes the same range as Reset, but it always looks up the clothes grid, job grid,
	/// colliders and camera afresh; the achievement and boyfriend grids come from the fields that
	/// Reset last set. It zeroes only the stored horizontal fraction, so the next horizontal event
	/// reports its full offset from 0.
	/// </summary>
	void ResetPosition()
	{
		m_resetPosition = false;
		
		if ( rootForBounds != null )
		{
			bool isEmpty = false;
			Vector3 min = Vector2.zero;
			Vector3 max = Vector2.zero;
			
			GridOfClothes grid = rootForBounds.GetComponent<GridOfClothes>();
			GridOfJobs gridOfJobs = rootForBounds.GetComponent<GridOfJobs>();
			
			if (grid != null)
			{
				if(grid.isEmpty) 
					isEmpty = true;
				else
				{
					min = grid.min;
					max = grid.max;
				}
			}
			else if (gridOfJobs != null)
			{
				if (gridOfJobs.isEmpty) 
					isEmpty = true;
				else
				{
					min = jobMin;
					max = jobMax;
				}
			}
			else if (achievementsGrid != null)
			{
				if (achievementsGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = achievementsMin;
					max = achievementsMax;
				}
			}
			else if (boyfriendsGrid != null)
			{
				if (boyfriendsGrid.isEmpty) 
					isEmpty = true;
				else
				{
					min = boyfriendCollectionMin;
					max = boyfriendCollectionMax;
				}
			}
			else
			{
				Collider[] cols = rootForBounds.GetComponentsInChildren<Collider>();
				
				if(cols.Length <= 0)
				{
					isEmpty = true;
				}
				else
				{
					Bounds b = cols[0].bounds;

					foreach (Collider col in cols)
						b.Encapsulate(col.bounds);

					min = b.min;
					max = b.max;
				}
			}

			if (isEmpty == false)
			{
				Camera cam = target.GetComponent<Camera>();

				if (cam != null)
				{
					Vector3 bottomLeft = new Vector3(cam.rect.xMin * Screen.width, cam.rect.yMin * Screen.height, 0.0f);
					Vector3 topRight = new Vector3(cam.rect.xMax * Screen.width, cam.rect.yMax * Screen.height, 0.0f);
					bottomLeft = cam.ScreenToWorldPoint(bottomLeft);
					topRight = cam.ScreenToWorldPoint(topRight);

					float width = topRight.x - bottomLeft.x;
					float height = topRight.y - bottomLeft.y;

					float halfWidth = width * 0.5f;
					float halfHeight = height * 0.5f;

					Vector3 min0 = min, min1 = min, max0 = max, max1 = max;

					min0.x += halfWidth - padding.x;
					max0.x -= halfWidth - padding.x;

					min0.y += halfHeight - padding.y;
					max0.y -= halfHeight - padding.y;

					float xSize = max.x - min.x;
					float ySize = max.y - min.y;

					min1.x -= halfWidth - xSize;
					max1.x += halfWidth - xSize;

					min1.y -= halfHeight - ySize;
					max1.y += halfHeight - ySize;
					
					min.x = Mathf.Min(min0.x, min1.x);
					min.y = Mathf.Min(min0.y, min1.y);

					max.x = Mathf.Max(max0.x, max1.x);
					max.y = Mathf.Max(max0.y, max1.y);
				}

				// Left edge (min.x) and top edge (max.y) of the range put the view at its
				// left-most, top-most allowed position, keeping the current z.
				target.position = new Vector3(min.x, max.y, target.position.z);
				
				m_lastHorizontalSliderPosition = 0f;
			}
		}
	}

	[System.Runtime.InteropServices.DllImport("androidcore")]
	private static extern System.IntPtr UnityOS_GetDeviceName();
}
