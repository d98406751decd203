// EZ GUI stand-in: a scrolling list that instantiates its items from prefabs and keeps them in order (replaces UIScrollList).
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : EZObjectBase
{
	protected List<IUIListObject> items = new List<IUIListObject>();
	protected float scrollPos;

	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>
	/// How far the list is scrolled, from 0 (start) to 1 (end).
	/// </summary>
	public float ScrollPosition
	{
		get { return scrollPos; }
		set { scrollPos = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Instantiates the prefab under the list and adds it at the end. The prefab's root must hold
	/// an IUIListObject (such as UIListItemContainer); otherwise the copy is destroyed and null is
	/// returned.
	/// </summary>
	public IUIListObject CreateItem(GameObject prefab)
	{
		if (prefab == null)
			return null;
		GameObject go = (GameObject)Instantiate(prefab);
		IUIListObject item = EZTools.FindInterface<IUIListObject>(go);
		if (item == null)
		{
			Debug.LogError("The list item prefab " + prefab.name + " has no IUIListObject.");
			Destroy(go);
			return null;
		}
		go.transform.parent = transform;
		items.Add(item);
		return item;
	}

	/// <summary>
	/// The item at the index, or null outside the list.
	/// </summary>
	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
			return;
		IUIListObject item = items[index];
		items.RemoveAt(index);
		if (destroy && item != null && item.gameObject != null)
			Destroy(item.gameObject);
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		RemoveItem(items.IndexOf(item), destroy);
	}

	/// <summary>
	/// Empties the list and scrolls back to the start.
	/// </summary>
	public void ClearList(bool destroy)
	{
		while (items.Count > 0)
			RemoveItem(items.Count - 1, destroy);
		scrollPos = 0f;
	}

	/// <summary>
	/// Input reaches the list's input delegates only.
	/// </summary>
	public override void OnEZInput(POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}
}
