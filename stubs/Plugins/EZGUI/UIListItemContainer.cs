// EZ GUI stand-in: a list item made of child controls, which pass their input on to it (replaces ComponentContainer and UIListItemContainer).
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : EZObjectBase, IUIContainer, IUIListObject
{
	protected List<GameObject> uiObjs;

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
}
