/*
 * Fills and empties a scroll list of item containers. For each row it looks up the
 * GenericItemContainer component, then either initializes it or tells it that it is being cleared.
 * LoadItemList lays items out two per row and records the page and column totals in the base class
 * fields that drive the page indicator. LoadSingRowItemList puts one item per row into a list that
 * the caller passes in. Selection is found by asking each item controller under the scroll list.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class GenericItemListController : ItemListControllerBase
{
		protected GenericItemContainer GetItemContainer(IUIListObject listObject)
		{
				GenericItemContainer container = null;
				if (listObject != null)
				{
						container = listObject.gameObject.GetComponent<GenericItemContainer>();
				}
				return container;
		}

		public GenericItemController[] GetItemControllers(GameObject gameObject)
		{
				GenericItemController[] itemControllers = gameObject.GetComponentsInChildren<GenericItemController>(true);
				return itemControllers;
		}

		public List<GenericItemController> GetSelectedItemControllers()
		{
				List<GenericItemController> selectedItemControllers = new List<GenericItemController>();

				if (scrollList != null)
				{
						// Get all item containers.
						GenericItemController[] itemControllers = scrollList.gameObject.GetComponentsInChildren<GenericItemController>(true);

						// The search above includes inactive children, so hidden items are still
						// checked for selection.
						foreach (GenericItemController itemController in itemControllers)
						{
								if (itemController.IsSelected())
								{
										selectedItemControllers.Add(itemController);
								}
						}
				}

				return selectedItemControllers;
		}

		public virtual void OnItemSelected(GenericItemController itemController)
		{
		}

		protected void ClearItemList()
		{
			if (scrollList != null)
			{
					// Walks from the last row to the first, so each removal leaves the indices
					// still to visit unchanged. Each container is told it is being cleared before
					// its row is removed, and an empty list skips the loop entirely.
					for (int i = scrollList.Count; i > 0; )
					{
						IUIListObject itemContainer = scrollList.GetItem(i - 1);
						GenericItemContainer listContainer = GetItemContainer(itemContainer);
						if (listContainer) listContainer.OnClearList();
						scrollList.RemoveItem(--i, true);
					}
			}
		}
	
		protected void ClearItemList(UIScrollList theList)
		{
				for (int i = theList.Count; i > 0; )
				{
						IUIListObject itemContainer = theList.GetItem(i - 1);
						GenericItemContainer listContainer = GetItemContainer(itemContainer);
						if (listContainer) listContainer.OnClearList();
						theList.RemoveItem(--i, true);
				}
		}

		protected void LoadItemList(List<ItemData> itemList, GameObject itemPrefab)
		{
				// Clear the item list.
				ClearItemList();

				if (scrollList != null)
				{

						mLastIsSingle = false;
						// Six items make a page and two make a row. With 7 items, pages =
						// ceil(7/6) = 2, rows = ceil(3.5) = 4 and full rows = floor(3.5) = 3, so
						// the last row holds a single item.
						float totalItemNum = itemList.Count / 6f;
						mPageTotal = Mathf.Ceil(totalItemNum);
						
						mTotalColumnNum = 0;
						mTotalColumnNum = Mathf.Ceil(itemList.Count / 2f);
						
						float columnNum = Mathf.Floor(itemList.Count / 2f);
						if (mTotalColumnNum > columnNum) {
								mLastIsSingle = true;
						}
						
						if (itemPrefab != null)
						{
							for (int i = 0; i < columnNum; ++i)
							{
									IUIListObject itemContainer = scrollList.CreateItem(itemPrefab);
									
									GenericItemContainer listContainer = GetItemContainer(itemContainer);
									if (listContainer)
									{
											// Row i takes items 2i and 2i+1, so the full rows use
											// every item except a trailing odd one.
											listContainer.Initialize(this, itemList[i * 2], itemList[i * 2 + 1]);
									}
							}
							
							if (mLastIsSingle) {
									
									
									IUIListObject itemContainer = scrollList.CreateItem(itemPrefab);
									
									GenericItemContainer listContainer = GetItemContainer(itemContainer);
									if (listContainer)
									{
											// The odd last item is paired with null.
											listContainer.Initialize(this, itemList[itemList.Count - 1], null);
									}
							}
						}
						
				}
	
		}

		protected void LoadSingRowItemList(List<ItemData> itemList, GameObject itemPrefab, UIScrollList list) {
				
				// Clear the item list.
				this.ClearItemList(list);

				
				// This fills one row per item and leaves the page and column totals untouched.
				for (int i = 0; i < itemList.Count; ++i)
				{
						IUIListObject itemContainer = list.CreateItem(itemPrefab);
						
						GenericItemContainer listContainer = GetItemContainer(itemContainer);
						if (listContainer)
						{
								listContainer.Initialize(this, itemList[i]);
						}
				}



		}
}
