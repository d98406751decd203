// EZ GUI stand-in: the pointer record, input delegates and control interfaces (replaces EZ GUI's POINTER_INFO, IUIObject, IUIContainer, IUIListObject).
using UnityEngine;

/// <summary>
/// One pointer's state for a frame, as UIManager hands it to controls and listeners.
/// </summary>
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public enum POINTER_TYPE
	{
		MOUSE = 1,
		TOUCHPAD = 2,
		RAY = 4,
		MOUSE_TOUCHPAD = 3,
		TOUCHPAD_RAY = 6
	}

	public POINTER_TYPE type;
	public int id;
	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
	public Vector3 inputDelta;
	public RaycastHit hitInfo;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

/// <summary>
/// A control that takes pointer input and may sit in a container (a panel or list item).
/// </summary>
public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	bool DetargetOnDisable { get; set; }
	IUIContainer Container { get; set; }
	bool RequestContainership(IUIContainer cont);
	bool GotFocus();
	void OnEZInput(POINTER_INFO ptr);
	void SetInputDelegate(EZInputDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void RemoveValueChangedDelegate(EZValueChangedDelegate del);
	GameObject gameObject { get; }
	Transform transform { get; }
}

/// <summary>
/// An object that holds controls; the controls pass their input on to it.
/// </summary>
public interface IUIContainer : IUIObject
{
}

/// <summary>
/// An item of a UIScrollList.
/// </summary>
public interface IUIListObject : IUIObject
{
}

/// <summary>
/// Helpers the stand-in's controls and containers share.
/// </summary>
internal static class EZTools
{
	/// <summary>
	/// The first component on the object that implements T, or null.
	/// </summary>
	public static T FindInterface<T>(GameObject go) where T : class
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			T found = mb as T;
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// True when 'inner' lies below 'outer' in the hierarchy.
	/// </summary>
	public static bool IsBelow(Transform inner, Transform outer)
	{
		for (Transform t = inner.parent; t != null; t = t.parent)
		{
			if (t == outer)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A control takes a container when it has none yet, or when the new one is nearer to it
	/// (nested inside the one it has).
	/// </summary>
	public static bool TakeContainer(IUIObject obj, ref IUIContainer current, IUIContainer cont)
	{
		if (cont == null || cont == (object)obj)
			return false;
		if (current == null || IsBelow(cont.transform, current.transform))
		{
			current = cont;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offers the container to every control below it.
	/// </summary>
	public static void ClaimChildren(IUIContainer cont)
	{
		foreach (MonoBehaviour mb in cont.gameObject.GetComponentsInChildren<MonoBehaviour>(true))
		{
			IUIObject obj = mb as IUIObject;
			if (obj != null && obj != (object)cont)
				obj.RequestContainership(cont);
		}
	}
}

/// <summary>
/// What the non-sprite EZ GUI objects (list items, panels, scroll lists) share as IUIObjects: enabled flag,
/// container, and the input and value-changed delegates.
/// </summary>
public abstract class EZObjectBase : MonoBehaviour, IUIObject
{
	protected bool m_controlIsEnabled = true;
	protected IUIContainer container;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public bool DetargetOnDisable { get; set; }

	public IUIContainer Container
	{
		get { return container; }
		set { container = value; }
	}

	public bool RequestContainership(IUIContainer cont)
	{
		return EZTools.TakeContainer(this, ref container, cont);
	}

	public bool GotFocus()
	{
		return false;
	}

	/// <summary>
	/// Input from the object's controls reaches the input delegates and then the outer container.
	/// </summary>
	public virtual void OnEZInput(POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (container != null)
			container.OnEZInput(ptr);
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}
}
