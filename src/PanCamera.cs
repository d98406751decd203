/*
 * Drives an orthographic camera that follows the player, pans with drag gestures and zooms with
 * pinches or the mouse wheel, keeping the view inside a background's bounds. The nested Controller
 * registers with the scene's GestureManager and records the frame of each drag or pinch. Update
 * uses those frames to choose between panning and following, moves a target position, clamps it,
 * and smooths the camera toward it. Zoom is a 0..1 value mapped onto sizes around the camera's
 * starting size.
 */
using UnityEngine;



[AddComponentMenu("Game/Pan Camera")]
[RequireComponent(typeof(Camera))]
public class PanCamera : MonoBehaviour
{

	
	public GameObject background;
	
	public bool overrideZoomValues;
	public float maxZoomOverride;
	public float minZoomOverride;

    public bool debugControl = false;

	private const float minZoom = 0.8f;
	private const float maxZoom = 1.2f;

	public float heightOffset = 0.5f;

	public float followSmoothTime = 0.8f;

	public float zoomSmoothTime = 0.1f;

	public float zoomDistanceScale = 2.0f;

	/// <summary>
	/// 0.5 keeps the starting size, 1 zooms fully in and 0 fully out.
	/// </summary>
	public float zoomLerp = 0.5f;

	public float panSmoothTime = 0.1f;

	public Controller mController;

	public PanInfo mPanInfo = new PanInfo();

	public ZoomInfo mZoomInfo = new ZoomInfo();

	private FollowInfo mFollowInfo = new FollowInfo();

	private bool mFollowPlayer = true;

	private Camera mCam;

	private Vector3 mTargetPos;

	private float mDefaultOrthographicSize = 0;

	/// <summary>
	/// True only from Start to the end of the first Update, so that frame snaps to the target
	/// instead of smoothing.
	/// </summary>
	private bool mIsFirstFrame = false;
	
	private Vector3 mBackgroundPos;
	
	private Vector3 mBackgroundExtents;

    private CameraBounds mCameraBounds;

    private bool mDisableFollowPlayer = false;

	private void Awake()
	{
		mController = new Controller( FindObjectOfType(typeof(GestureManager)) as GestureManager, this );
	}

	// Use this for initialization
	void Start()
	{
		mCam = GetComponent<Camera>();

		//get the default target position of the camera
		mTargetPos = transform.position;

		//get the default target orthographic size of the camera
		mDefaultOrthographicSize = mCam.orthographicSize;

		mController.Start();

		// Without a background renderer there are no bounds to clamp against, so the component
		// removes itself.
		if ( background == null ||
		     background.renderer == null )
		{
			Debug.LogWarning("No background specified for PanCamera script");

			DestroyImmediate(this);
		}
		else
		{
			mCameraBounds = background.GetComponentInChildren<CameraBounds>();

			mBackgroundPos = background.transform.position;
			
			mBackgroundExtents = background.renderer.bounds.extents;
			
			mIsFirstFrame = true;
		}
	}
	
	// Called when this game object is destroyed
	void OnDestroy()
	{
		if ( mController != null )
		{
			mController.OnDestroy();
		}
	}
	
	
	/// <summary>
	/// Determines whether the camera is still focused on the player
	/// </summary>
	bool IsCameraFollowingPlayer()
	{
		return FollowPlayer(false);
	}
	
	
	/// <summary>
	/// Followes the player and if updateTargetPos is true, moves the target position toward the player
	/// </summary>
	bool FollowPlayer( bool updateTargetPos )
	{
		if( mDisableFollowPlayer )
		{
			return false;
		}
		
		Vector3 heightDelta = new Vector3(0.0f, heightOffset, 0.0f);

		Vector3 playerDelta = (Player.Instance.transform.position + heightDelta) - mTargetPos;

		// The target may trail the player, raised by heightOffset, by up to 1.5 units in x and y,
		// ignoring depth. Beyond that it steps 2.25 units toward the player per call, so a gap of
		// 3 becomes 0.75 in one frame.
		float maxMagnitude = 1.5f;
		
		playerDelta.z = 0;
		
		if(playerDelta.magnitude > maxMagnitude)
		{
			if( updateTargetPos )
			{
				// Make the magnitude faster than the player
				mTargetPos += playerDelta.normalized * (maxMagnitude * 1.5f);
			}
			
			return false;
		}
		
		return true;	
	}
	
	/// <summary>
	/// Resets the target position to what the current position is
	/// </summary>
	public void ResetTargetPos()
	{
		mTargetPos.x = transform.position.x;
		mTargetPos.y = transform.position.y;
	}
	
	/// <summary>
	/// Manual pan sets the target pos to the specified position and also disables player following
	/// </summary>
	public void ManualPan( Vector3 newPos )
	{
		mTargetPos.x = newPos.x;
		mTargetPos.y = newPos.y;
		
		mFollowPlayer = false;
	}

	public void ToggleFollowPlayer( bool toggle)
    {
        mDisableFollowPlayer = !toggle;
    }
	
	void Update() 
	{


		if ( Player.Instance != null )
		{
			mController.Update();
			
			UpdateZoom();
			
			// Panning movement
			if ( mController.IsPanning() )
			{
				// A drag across the full screen width moves the target by the full visible world
				// width. With orthographicSize 5 on a 16:9 screen, height is 10 and width about
				// 17.8, so a half-screen drag moves 8.9 units. The offset is applied to the
				// position saved when the drag began.
				float aspectRatio = ((float) (Screen.width) / Screen.height);
				
				float height = mCam.orthographicSize * 2;
				
				float width = (mCam.orthographicSize * 2) * aspectRatio;
				
				float widthPan = mPanInfo.panDelta.x / Screen.width;
				
				float heightPan = -mPanInfo.panDelta.y / Screen.height; // Screen to world axis is reversed
				
				mTargetPos.x = mPanInfo.startPanPosition.x + (widthPan * width);
				
				mTargetPos.y = mPanInfo.startPanPosition.y + (heightPan * height);
				
				mFollowPlayer = IsCameraFollowingPlayer();
			}
			else if ( mFollowPlayer == false )
			{
				// After a manual pan, following turns back on only once the target is within 1.5
				// units of the player.
				mFollowPlayer = IsCameraFollowingPlayer();
			}
			else
			{
				FollowPlayer(true);
			}
			
			Vector3 bgPos = mBackgroundPos;
			Vector3 bgExtents = mBackgroundExtents;
			float aspectRatio_2 = ((float) (Screen.width) / Screen.height);

			// Shrinking the background's half-size by the camera's half-view leaves the range the
			// centre may take. Background half-width 10, size 5 and aspect 1.6 keep x within
			// bgPos.x ± 2.
			bgExtents.x -= mCam.orthographicSize * aspectRatio_2;
			bgExtents.y -= mCam.orthographicSize;
			
			// Set min/max bounds for the camera
			float minTargetX = bgPos.x - bgExtents.x;
			float minTargetY = bgPos.y - bgExtents.y;
			float maxTargetX = bgPos.x + bgExtents.x;
			float maxTargetY = bgPos.y + bgExtents.y;

			// When the view is wider than the background the extent goes negative and min exceeds
			// max, so the pair is swapped to keep Clamp valid.
			if( minTargetX > maxTargetX )
			{
				Swap(ref minTargetX, ref maxTargetX);
			}

			if( minTargetY > maxTargetY )
			{
			   Swap(ref minTargetY, ref maxTargetY);
			}

			// Final bounds clamp of the target pos
			mTargetPos.x = Mathf.Clamp(mTargetPos.x, minTargetX, maxTargetX);
			mTargetPos.y = Mathf.Clamp(mTargetPos.y, minTargetY, maxTargetY);

			// Evenly pan the camera based on the final target
			if ( mController.IsPanning() )
			{
				transform.position = Vector3.SmoothDamp( transform.position, mTargetPos, ref mPanInfo.panVelocity, panSmoothTime );				
			}
			else
			{
				transform.position = mIsFirstFrame ? mTargetPos : Vector3.SmoothDamp( transform.position, mTargetPos, ref mFollowInfo.followVelocity, followSmoothTime );
			}


			// final adjust of camera position
			Vector3 pos = transform.position;
			
			// The position is clamped again because smoothing starts from last frame's position,
			// which can lie outside a range that shrank when the zoom changed this frame.
			pos.x = Mathf.Clamp( pos.x, minTargetX, maxTargetX );
			pos.y = Mathf.Clamp( pos.y, minTargetY, maxTargetY );

			transform.position = pos;

            // global camera bounds
            if(mCameraBounds)
                mCameraBounds.ClampCameraPosition(mCam);
		}

		// Cleared even without a player, so the snap happens only if a player exists on the first
		// frame.
		mIsFirstFrame = false;
	}
	
	// Set two floats with each others values exchanged
	private void Swap(ref float a, ref float b)
	{
		float tempValue = a;
		a = b;
		b = tempValue;
	}
	
	private bool UpdateZoom()
	{
		bool value = false;
		
		// React to zoom changes in the ortho camera
		float newZoom = mDefaultOrthographicSize;
		
		// With a starting size of 6, zoomLerp 1 gives 6/1.2 = 5, 0.75 gives 5.5 and 0 gives 6/0.8
		// = 7.5. A smaller size shows less, so higher values zoom in. The overrides replace the
		// two end sizes.
		if ( zoomLerp >= 0.5f )
		{
			// This local shadows the constant, hence the class-qualified PanCamera.maxZoom below.
			float maxZoom;
			
			if ( overrideZoomValues )
			{
				maxZoom = maxZoomOverride;
			}
			else
			{
				maxZoom = mDefaultOrthographicSize / PanCamera.maxZoom;				
			}
			
			newZoom = Mathf.Lerp( mDefaultOrthographicSize, maxZoom, (zoomLerp - 0.5f) * 2);
		}
		else
		{
			// negative zoom
			float minZoom;
			
			if ( overrideZoomValues )
			{
				minZoom = minZoomOverride;
			}
			else
			{
				minZoom = mDefaultOrthographicSize / PanCamera.minZoom;
			}
			
			newZoom = Mathf.Lerp( minZoom, mDefaultOrthographicSize, zoomLerp * 2);
		}

		if ( newZoom != mCam.orthographicSize )
		{
			mCam.orthographicSize = Mathf.SmoothDamp( mCam.orthographicSize, 
				                                      newZoom, 
				                                      ref mZoomInfo.zoomVelocity, 
				                                      zoomSmoothTime );
			
			value = true;
		}
		
		return value;
	}

	public class Controller
	{
		
		private GestureManager mGestureManager;
		
		private PanCamera mPanCamera;

		private bool mDelegatesAdded = false;
		
		/// <summary>
		/// Frame numbers of the latest drag and pinch callbacks; -1 until one arrives.
		/// </summary>
		private int mLastPanFrame = -1;
		
		private int mLastZoomFrame = -1;
	
		public Controller( GestureManager gestureManager, PanCamera panCamera )
		{
			mGestureManager = gestureManager;

			mPanCamera = panCamera;
		}
	
		public void Start()
		{
			if ( mGestureManager )
			{
				mGestureManager.AddDragGestureDelegate(OnDragGesture);

				mGestureManager.AddPinchGestureDelegate(OnPinchGesture);

				mDelegatesAdded = true;
			}
		}
		
		public void OnDestroy()
		{
			if ( mGestureManager && mDelegatesAdded )
			{
				mGestureManager.RemoveDragGestureDelegate(OnDragGesture);

				mGestureManager.RemovePinchGestureDelegate(OnPinchGesture);

				mDelegatesAdded = false;
			}
		}
		
		public void Update()
		{
			if ( mGestureManager != null )
			{
				mGestureManager.Update();
			}

			// The scroll wheel moves zoomLerp directly. The clamp here also bounds any value left
			// by OnPinchGesture.
			float scroll = Input.GetAxis("Mouse ScrollWheel");
			
			mPanCamera.zoomLerp = Mathf.Clamp( mPanCamera.zoomLerp + scroll , 0, 1);
		}
		
		public bool IsPanning()
		{
			// True only on the frame a drag callback ran, so panning ends as soon as drag events
			// stop.
			return Time.frameCount == mLastPanFrame;
		}
	
		public void OnDragGesture( DragGestureRecognizer recognizer )
		{
			if ( mPanCamera )
			{
				if ( mPanCamera.debugControl )
				{
					Debug.Log("Panning " + Time.frameCount);
				}
			
				// A gap of more than one frame since the last drag marks a new drag, so the
				// camera's current position becomes the pan origin.
				if ( mLastPanFrame != Time.frameCount - 1 )
				{
					// If the last frame was not this frame, than set the start position
					mPanCamera.mPanInfo.startPanPosition = mPanCamera.transform.position;
				}

				mPanCamera.mPanInfo.panDelta = recognizer.position - recognizer.originalPosition;
				
				mLastPanFrame = Time.frameCount;
			}
		}

		public void OnPinchGesture( PinchGestureRecognizer recognizer )
		{
			if ( mPanCamera )
			{
				if ( mPanCamera.debugControl )
				{
					Debug.Log( string.Format("Pinching mode:{0} delta:{1} ratio: {2}",
				          recognizer.pinchMode,
				          recognizer.pinchDelta,
				          recognizer.pinchRatio) );
				}
			
				// A new pinch likewise records its starting zoom, and the pinch distance is added
				// to that. A pinch of one screen width with zoomDistanceScale 2 shifts zoomLerp by
				// 2 before clamping.
				if ( mLastZoomFrame != Time.frameCount - 1 )
				{
					// Last frame was not the same as this frame, set the original zoom
					mPanCamera.mZoomInfo.originalZoomLerp = mPanCamera.zoomLerp;
				}
				
				float deltaInRangeToScale = recognizer.pinchDelta / Screen.width;
			
				mPanCamera.zoomLerp = mPanCamera.mZoomInfo.originalZoomLerp + (deltaInRangeToScale * mPanCamera.zoomDistanceScale);
				
				mLastZoomFrame = Time.frameCount;
			}
		}
	}
	
	public class FollowInfo
	{
		public Vector3 followVelocity = Vector3.zero;
	}
	
	public class PanInfo
	{
		public Vector3 startPanPosition;
		
		public Vector2 panDelta;
		
		public Vector3 panVelocity = Vector3.zero;
	}
	
	public class ZoomInfo
	{
		public float originalZoomLerp;
		
		public float zoomVelocity;
	}
}
