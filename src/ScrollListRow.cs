/*
 * A row of slots, each a RowItem whose visible flag also switches its GameObject on or off
 * recursively. Awake gathers the slots, HideRow resets all of them, ActivateItem shows the first
 * hidden one, and IsFull reports when none are left. ScrollListGrid calls these in that order as
 * it fills rows.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/ScrollListRow")]
public class ScrollListRow : MonoBehaviour
{
	/// <summary>
	/// Starting empty lets the methods run before Awake: IsFull is then true and ActivateItem
	/// returns null.
	/// </summary>
	private RowItem[] mRowItems = new RowItem[0];

	public class RowItem : MonoBehaviour
	{
		private bool mVisible = false;
		
		/**********************************************************
		 * get/set: visible
		 */ 
		public bool visible
		{
			get {return mVisible;}
			set
			{
				EnableRowItem(value);
				mVisible = value;
			}
		}
		
		/**********************************************************
		 * Update()
		 */
		protected void Update()
		{
			// Turns the object off again if something reactivates it while it is flagged hidden.
			if (!mVisible)
			{
				EnableRowItem(false);
			}
		}
		
		/**********************************************************
		 * EnableRowItem()
		 */
		private void EnableRowItem(bool enable)
		{
			gameObject.SetActiveRecursively(enable);
		}
	}
	
	/**********************************************************
	 * Awake()
	 */
	private void Awake()
	{
		// Passing true includes inactive children, which matters because hidden slots are
		// inactive.
		mRowItems = GetComponentsInChildren<RowItem>(true);
	}	
	
	/***************************************************
	 * HideRow()
	 */ 
	public void HideRow()
	{
		if (mRowItems != null)
		{
			foreach (RowItem item in mRowItems)
			{
				item.visible = false;
			}
		}
	}

	/***************************************************
	 * ActivateItem()
	 */
	public GameObject ActivateItem()
	{
		GameObject item = null;
		if (mRowItems != null)
		{
			foreach (RowItem rowItem in mRowItems)
			{
				// Slots are handed out in the order GetComponentsInChildren returned them.
				if (!rowItem.visible)
				{
					rowItem.visible = true;
					item = rowItem.gameObject;
					break;
				}
			}
		}
		return item;
	}
	
	/***************************************************
	 * IsFull()
	 */
	public bool IsFull()
	{
		// Starts as true, so a row with no slots counts as full.
		bool retVal = true;
		if (mRowItems != null)
		{
			foreach (RowItem item in mRowItems)
			{
				if (!item.visible)
				{
					retVal = false;
					break;
				}
			}
		}
		return retVal;
	}
}
