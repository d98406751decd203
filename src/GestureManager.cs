/*
 * Gathers pointer events from the scene's UIManager and turns them into tap, drag and pinch
 * gestures. PointerInfoDelegate wraps each event that matches the chosen input mode and did not
 * hit UI in a Touch, and adds it to mTouches. Once per frame, Update hands that shared list to
 * every recognizer in registration order and then clears it. Each recognizer reads the list,
 * stores its results in fields, and calls its subscribers with itself so they can read those
 * fields. Callers subscribe through the GestureManager Add/Remove methods, not the recognizers
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IGestureRecognizer
{
	void Update ( List<GestureManager.Touch> touches );
}

/// <summary>
/// Base for recognizers whose delegate receives the concrete recognizer type, so a handler can read
/// that type's properties without casting.
/// </summary>
public abstract class GestureRecognizer<T> : IGestureRecognizer
{
	protected OnGestureDelegate mOnGestureDelegate;

	public abstract void Update ( List<GestureManager.Touch> touches );
	/// <summary>
	/// Update in each recognizer below does nothing while no delegate is attached, so gestures are
	/// only worked out when someone listens.
	/// </summary>
	public void AddGestureDelegate (OnGestureDelegate del) { mOnGestureDelegate += del; }
	public void RemoveGestureDelegate (OnGestureDelegate del) { mOnGestureDelegate -= del; }
	public delegate void OnGestureDelegate( T recognizer );
}

public class TapGestureRecognizer : GestureRecognizer<TapGestureRecognizer>
{
	public TapGestureRecognizer () : base ()
	{
	}

	public Vector2 position { get { return mPosition; } }

	Vector2 mPosition;

	public override void Update (List<GestureManager.Touch> touches)
	{
		if (mOnGestureDelegate != null)
		{
			// A tap counts only when it is the single pointer in the frame; with two fingers down,
			// no tap is reported.
			if (touches.Count == 1)
			{
				POINTER_INFO ptr = touches[0].ptr;
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
				{
					mPosition   = ptr.devicePos;
					mOnGestureDelegate(this);
								
				}
			}
		}
	}
}

public class DragGestureRecognizer : GestureRecognizer<DragGestureRecognizer>
{
	/// <summary>
	/// Carries a drag across frames: once Active, a NO_CHANGE event on the only pointer still
	/// counts as dragging.
	/// </summary>
	private enum States
	{
		Inactive = 0,
		Active,
	}
	
	Vector2 mPosition;
	Vector2 mOriginalPosition;
	Vector2 mDeltaPosition;
	States mState;

	public DragGestureRecognizer () : base()
	{
	}

	public Vector2 originalPosition { get { return mOriginalPosition; } }
	public Vector2 position { get { return mPosition; } }
	public Vector2 deltaPosition { get { return mDeltaPosition; } }

	public override void Update (List<GestureManager.Touch> touches)
	{
		// Starts from Inactive so any frame that is not a drag, including one with no listener or
		// a pointer count other than one, ends the drag.
		States newState = States.Inactive;

		if (mOnGestureDelegate != null)
		{
			// Continue a drag operation, else check for a new one
			if (touches.Count == 1)
			{
				POINTER_INFO ptr = touches[0].ptr;
				// A new drag needs a DRAG event; holding still mid-drag keeps it alive and still
				// calls the delegate with an unchanged position.
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG ||
					(mState == States.Active && ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE))
				{
					newState = States.Active;
					mOriginalPosition = ptr.origPos;
					mPosition   = ptr.devicePos;
					mDeltaPosition = ptr.inputDelta;

					mOnGestureDelegate(this);
								
				}
			}
		}
		mState = newState;
	}
}

public class PinchGestureRecognizer : GestureRecognizer<PinchGestureRecognizer>
{
	public enum PinchMode
	{
		None,
		Spread,
		Pinch,
	}
	PinchMode mPinchMode;
	float mPinchDelta;
	float mPinchRatio;
	Vector2 mF0OrigPos;
	Vector2 mF1OrigPos;

	public PinchGestureRecognizer () : base ()
	{
	}
	
	public PinchMode pinchMode { get { return mPinchMode; } }
	public float pinchDelta { get { return mPinchDelta; } }
	public float pinchRatio { get { return mPinchRatio; } }

	public override void Update (List<GestureManager.Touch> touches)
	{
		// Mode resets every frame, while pinchDelta and pinchRatio keep their last values when no
		// pinch is reported.
		mPinchMode = PinchMode.None;

		if (mOnGestureDelegate != null && touches.Count == 2)
		{
			mF0OrigPos = touches[0].ptr.origPos;
			mF1OrigPos = touches[1].ptr.origPos;
			
			Vector2 f0Pos = touches[0].ptr.devicePos;
			Vector2 f1Pos = touches[1].ptr.devicePos;
			
			// Compares the current gap between the two fingers with the gap where they first
			// touched. Example: starting 100 apart and now 110 apart gives pinch = 10, so Spread
			// with ratio 1.1; now 90 apart gives -10, so Pinch with ratio 0.9.
			Vector2 v0 = f1Pos - f0Pos;
			Vector2 v1 = mF1OrigPos - mF0OrigPos;
			
			float vm0 = v0.magnitude;
			float vm1 = v1.magnitude;
			
			float pinch = vm0 - vm1;
			// A zero starting gap would make the ratio divide by zero, so nothing is reported
			// then.
			if (vm1 > 0f) 
			{
				// Changes of 2 units or less either way are ignored as jitter.
				if (pinch > 2f)
				{
					mPinchMode = PinchMode.Spread;
					mPinchDelta = pinch;
					mPinchRatio = vm0 / vm1;
					mOnGestureDelegate(this);
				}
				else if (pinch < -2f)
				{
					mPinchMode = PinchMode.Pinch;
					mPinchDelta = pinch;
					mPinchRatio = vm0 / vm1;
					mOnGestureDelegate(this);
				}
			}
		}
	}
}


/// <summary>
/// A Class to handle GUI Touch input and send it to other subsystems
/// </summary>
[AddComponentMenu("Game/Gesture Manager")]
public class GestureManager : MonoBehaviour
{
	public enum InputMode
	{
		MouseOnly,
		TouchesOnly,
		MouseOrTouches,
	}

	public bool debugTouchInput;	// display log output of touches
	public bool debugEZGUIInput;
	public InputMode inputMode = InputMode.MouseOrTouches;

	UIManager mUIManager;
	/// <summary>
	/// Recognizers are run in the order added in Start: tap, drag, then pinch.
	/// </summary>
	List<IGestureRecognizer> mRecognizers = new List<IGestureRecognizer>();
	List<Touch> mTouches = new List<Touch>();

	TapGestureRecognizer mTapGestureRecognizer = new TapGestureRecognizer();
	DragGestureRecognizer mDragGestureRecognizer = new DragGestureRecognizer();
	PinchGestureRecognizer mPinchGestureRecognizer = new PinchGestureRecognizer();

	/// <summary>
	/// Frame in which gestures were last processed; used to run the body of Update at most once per
	/// frame even if it is called again.
	/// </summary>
	int mLastUpdateFrame = -1;

	void Start ()
	{
		InitializeUIManager ();

		mRecognizers.Add (mTapGestureRecognizer);
		mRecognizers.Add (mDragGestureRecognizer);
		mRecognizers.Add (mPinchGestureRecognizer);
	}

	public void AddTapGestureDelegate (TapGestureRecognizer.OnGestureDelegate del) 
	{ 
		mTapGestureRecognizer.AddGestureDelegate(del); 
	}
	public void RemoveTapGestureDelegate (TapGestureRecognizer.OnGestureDelegate del) 
	{
		mTapGestureRecognizer.RemoveGestureDelegate(del); 
	}
	public void AddDragGestureDelegate (DragGestureRecognizer.OnGestureDelegate del) 
	{ 
		mDragGestureRecognizer.AddGestureDelegate(del); 
	}
	public void RemoveDragGestureDelegate (DragGestureRecognizer.OnGestureDelegate del) 
	{ 
		mDragGestureRecognizer.RemoveGestureDelegate(del); 
	}
	public void AddPinchGestureDelegate (PinchGestureRecognizer.OnGestureDelegate del) 
	{ 
		mPinchGestureRecognizer.AddGestureDelegate(del); 
	}
	public void RemovePinchGestureDelegate (PinchGestureRecognizer.OnGestureDelegate del) 
	{ 
		mPinchGestureRecognizer.RemoveGestureDelegate(del); 
	}

	private void InitializeUIManager ()
	{
		// Called from both Start and Update, so a UIManager that appears later is still picked up;
		// the listener is added only once because the lookup is skipped once one is found.
		if(!mUIManager)
		{
			mUIManager = FindObjectOfType(typeof(UIManager)) as UIManager;
			if(mUIManager)
			{
				mUIManager.AddMouseTouchPtrListener(PointerInfoDelegate);
			}
		}
	}

	void OnDestroy()
	{
		if(mUIManager)
		{
			mUIManager.RemoveMouseTouchPtrListener(PointerInfoDelegate);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update () 
	{
		// Returning here also skips the clear at the end, so pointer events received during
		// loading stay in mTouches until loading is done.
		if( LoadingScreen.Instance != null && 
			LoadingScreen.Instance.stage != LoadingScreen.Stage.Ready )
		{
			// don't want do respond to gestures while loading is happening
			return;
		}
		
		if (mLastUpdateFrame != Time.frameCount)
		{
			mLastUpdateFrame = Time.frameCount;
		}
		else
		{
			return;
		}

		if (debugTouchInput && Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				UnityEngine.Touch touch = Input.GetTouch(i);
				Debug.Log(string.Format("{0}: Frame:{1} Touch:{2} Phase:{3}",
					new object[]{this.GetType().ToString(),Time.frameCount, i, touch.phase.ToString()}));

			}
		}

		InitializeUIManager ();

		if(mUIManager)
		{
			mUIManager.DidPointerHitUI(0);
		}

		// Every recognizer sees the same list; it is cleared only after all of them have run.
		foreach (IGestureRecognizer recognizer in mRecognizers)
		{
			recognizer.Update ( mTouches );
		}
		mTouches.Clear ();
	}

	/// <summary>
	/// In MouseOrTouches mode the choice is made per event: touch input wins whenever any finger is
	/// on the screen this frame, otherwise mouse events are used.
	/// </summary>
	private POINTER_INFO.POINTER_TYPE GetPointerTypeToProcess()
	{
		POINTER_INFO.POINTER_TYPE pointerType = POINTER_INFO.POINTER_TYPE.MOUSE;
		if (inputMode == InputMode.MouseOnly)
		{
			pointerType = POINTER_INFO.POINTER_TYPE.MOUSE;
		}
		else if (inputMode == InputMode.TouchesOnly)
		{
			pointerType = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
		}
		else
		{
			if (Input.touchCount > 0)
			{
				pointerType = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			}
			else
			{
				pointerType = POINTER_INFO.POINTER_TYPE.MOUSE;
			}
		}

		return pointerType;
	}

	/// <summary>
	/// Handler for Mouse/Touch pointer events
	/// </summary>
	/// <param name="ptr">PoinrInfo class containing information about the pointer</param>
	private void PointerInfoDelegate(POINTER_INFO ptr)
	{
		POINTER_INFO.POINTER_TYPE pointerTypeToProcess = GetPointerTypeToProcess();
	
		if (debugEZGUIInput)
		{
			Debug.Log(string.Format("{0}: Frame:{1} Input:{2} Type:{3} HitUI:{4}", 
				new object[]{this.GetType().ToString(),Time.frameCount, 
					ptr.evt.ToString(), ptr.type, mUIManager.DidPointerHitUI(ptr.id).ToString()}));
			
		}

		// Events of the other pointer type, or ones over UI, are dropped so gestures don't fire
		// through on-screen controls. mUIManager is not null here because this handler is only
		// registered once it is found.
		if (ptr.type == pointerTypeToProcess && !mUIManager.DidPointerHitUI(ptr.id))
		{
			Touch touch = new Touch();
			touch.ptr = ptr;
			mTouches.Add(touch);
		}
	}

	public class Touch
	{
		public POINTER_INFO	ptr;
	}
}
