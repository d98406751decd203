// EZ GUI stand-in: a list item made of child controls, which pass their input on to it (replaces ComponentContainer and UIListItemContainer).
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIContainer, IUIListObject
{
	protected List<GameObject> uiObjs;
	protected bool m_controlIsEnabled = true;
	protected IUIContainer container;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	/// <summary>
	/// The child objects holding controls, found the first time they are needed.
	/// </summary>
	List<GameObject> Children()
	{
		if (uiObjs == null)
		{
			uiObjs = new List<GameObject>();
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
			{
				IUIObject obj = mb as IUIObject;
				if (obj != null && mb.gameObject != gameObject && !uiObjs.Contains(mb.gameObject))
				{
					obj.RequestContainership(this);
					uiObjs.Add(mb.gameObject);
				}
			}
		}
		return uiObjs;
	}

	/// <summary>
	/// The object's controls leave this container; the object itself stays where it is.
	/// </summary>
	public void RemoveChild(GameObject go)
	{
		Children().Remove(go);
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			IUIObject obj = mb as IUIObject;
			if (obj != null && obj.Container == (IUIContainer)this)
				obj.Container = null;
		}
	}

	protected virtual void Start()
	{
		Children();
	}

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
	/// Input from the item's controls reaches the input delegates and then the outer container.
	/// </summary>
	public void OnEZInput(POINTER_INFO ptr)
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
