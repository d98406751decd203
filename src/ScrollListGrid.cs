/*
 * Builds a grid inside a UIScrollList. Each list entry is a row prefab whose ScrollListRow holds
 * several slots, and new items fill the hidden slots of the last row until it is full, when
 * another row is created. mLastRow is the row being filled and mNumItems counts the slots handed
 * out; ClearList resets both. Start must have found the UIScrollList first, or CreateItem returns
 * null and nothing is counted.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/ScrollListGrid")]
public class ScrollListGrid : MonoBehaviour
{
	public GameObject rowPrefab;

	protected UIScrollList mScrollList;
	/// <summary>
	/// Only the newest row is tracked; earlier rows are never revisited for free slots.
	/// </summary>
	private ScrollListRow mLastRow;
	private int mNumItems = 0;
	
	/****************************************************************
	 * get: numItems
	 */
	public int numItems
	{
		get {return mNumItems;}
	}

	/****************************************************************
	 * Start()
	 */
	private void Start()
	{
		mScrollList = GetComponent<UIScrollList>();
		if (mScrollList == null)
		{
			Debug.LogWarning("ScrollListGrid missing UIScrollList.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}

	/****************************************************************
	 * ClearList()
	 */
	public void ClearList()
	{
		if (mScrollList != null)
		{
			mScrollList.ClearList(true);
		}
		mLastRow = null;
		mNumItems = 0;
	}

    /****************************************************************
	 * CreateItem()
	 */
	public GameObject CreateItem()
	{
		return CreateItem(rowPrefab);
	}

	/****************************************************************
	 * CreateItem()
	 */
	protected GameObject CreateItem( GameObject itemPrefab )
	{
		GameObject item = null;
		if (mScrollList != null)
		{
			// A new row is made only when there is none or the last one is full. Its slots are
			// hidden first, so ActivateItem hands out the first slot.
			if (mLastRow == null || mLastRow.IsFull())
			{
				UIListItemContainer itemCont = (UIListItemContainer)mScrollList.CreateItem(itemPrefab);
				ScrollListRow newRow = Tools.FindFirstChild<ScrollListRow>(itemCont.gameObject);
				if (newRow)
				{
					newRow.HideRow();
					mLastRow = newRow;
				}
				else
				{
					// Without a ScrollListRow, mLastRow stays null or stays on the full previous
					// row, so ActivateItem yields nothing and the count does not change.
					Debug.LogWarning("Row prefab is missing a ScrollListRow.  Check: " + Tools.GetHierarchy(gameObject));	
				}
			}
			
			if ( mLastRow != null )
			{
				item = mLastRow.ActivateItem();
			}
		}
		// Only slots that were actually activated are counted.
		if (item != null)
		{
			mNumItems++;
		}		
		
		return item;
	}
	
	/****************************************************************
	 * CreateRow()
	 */
	protected void CreateRow( GameObject itemPrefab )
	{
		if (mScrollList != null)
		{
			if (mLastRow == null || mLastRow.IsFull())
			{
				UIListItemContainer itemCont = (UIListItemContainer)mScrollList.CreateItem(itemPrefab);
				ScrollListRow newRow = Tools.FindFirstChild<ScrollListRow>(itemCont.gameObject);
				if (newRow)
				{
					newRow.HideRow();
					mLastRow = newRow;
				}
				else
				{
					Debug.LogWarning("Row prefab is missing a ScrollListRow.  Check: " + Tools.GetHierarchy(gameObject));	
				}
			}
		}
	}	
}
