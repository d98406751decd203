// EZ GUI stand-in: the UI input manager; polls the mouse, sends the pointer to the control under it and to the listeners (replaces UIManager).
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public enum POINTER_TYPE
	{
		Mouse,
		Touchpad
	}

	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	/// <summary>
	/// The id the mouse pointer has (UITools polls the mouse at this index).
	/// </summary>
	public const int MOUSE_POINTER_ID = 11;

	public POINTER_TYPE pointerType = POINTER_TYPE.Mouse;
	/// <summary>
	/// The camera whose rays find controls; the main camera when not set.
	/// </summary>
	public Camera rayCamera;
	public float rayDepth = 1000f;

	static UIManager s_Instance;

	List<PointerInfoDelegate> mMouseTouchListeners = new List<PointerInfoDelegate>();
	POINTER_INFO mMouse;
	bool mMouseDown;
	bool mMouseHitUI;
	IUIObject mPressedObj;

	/// <summary>
	/// The one UIManager, found in the scene the first time it is asked for.
	/// </summary>
	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = (UIManager)FindObjectOfType(typeof(UIManager));
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		return instance != null;
	}

	void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
		mMouse.id = MOUSE_POINTER_ID;
		mMouse.type = POINTER_INFO.POINTER_TYPE.MOUSE;
	}

	void OnDestroy()
	{
		if (s_Instance == this)
			s_Instance = null;
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mMouseTouchListeners.Add(del);
	}

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mMouseTouchListeners.Remove(del);
	}

	/// <summary>
	/// True while the pointer with the id is over a control or holds one pressed. With no input
	/// this frame it is false.
	/// </summary>
	public bool DidPointerHitUI(int id)
	{
		return id == MOUSE_POINTER_ID && mMouseHitUI;
	}

	/// <summary>
	/// Turns this frame's mouse into a pointer event (PRESS, DRAG or NO_CHANGE while held, TAP or
	/// RELEASE_OFF on release, MOVE when it moves unpressed). The control under the pointer, or
	/// the one pressed, gets it through OnEZInput; then every listener gets it. A frame without
	/// mouse input sends nothing.
	/// </summary>
	void Update()
	{
		bool down = Input.GetMouseButton(0);
		bool up = Input.GetMouseButtonUp(0);
		Vector3 pos = Input.mousePosition;
		Vector3 delta = pos - mMouse.devicePos;
		IUIObject hitObj = Raycast(pos, out mMouse.hitInfo);

		if (down && !mMouseDown)
		{
			mMouse.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			mMouse.origPos = pos;
			mPressedObj = hitObj;
		}
		else if (down)
		{
			mMouse.evt = delta != Vector3.zero ? POINTER_INFO.INPUT_EVENT.DRAG : POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
		else if (mMouseDown || up)
		{
			mMouse.evt = (mPressedObj != null && hitObj == mPressedObj) ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
		}
		else if (delta != Vector3.zero)
		{
			mMouse.evt = POINTER_INFO.INPUT_EVENT.MOVE;
		}
		else
		{
			mMouseHitUI = false;
			return;
		}

		mMouse.inputDelta = delta;
		mMouse.devicePos = pos;
		mMouseDown = down;

		IUIObject target = mPressedObj != null ? mPressedObj : hitObj;
		mMouseHitUI = target != null;
		if (!down)
			mPressedObj = null;
		if (target != null)
			target.OnEZInput(mMouse);

		foreach (PointerInfoDelegate del in new List<PointerInfoDelegate>(mMouseTouchListeners))
			del(mMouse);
	}

	/// <summary>
	/// The control whose collider the ray through the screen point hits first, or null.
	/// </summary>
	IUIObject Raycast(Vector3 screenPos, out RaycastHit hit)
	{
		hit = new RaycastHit();
		Camera cam = rayCamera != null ? rayCamera : Camera.main;
		if (cam == null)
			return null;
		if (!Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, rayDepth))
			return null;
		if (hit.collider == null)
			return null;
		return EZTools.FindInterface<IUIObject>(hit.collider.gameObject);
	}
}
