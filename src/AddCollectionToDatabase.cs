/*
 * Adds every item of the sibling ClothingCollection to the database, numbering each item from
 * collectionID, then removes itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Clothing/Clothes for the Database")]
[RequireComponent(typeof(ClothingCollection))]
public class AddCollectionToDatabase : MonoBehaviour
{
	public int collectionID;
	bool needAwakeAfterDLCStart = false;
	
	void Awake ()
	{
		ClothingCollection root = GetComponent<ClothingCollection>();

		if (root != null)
		{
			int itemID = 0;
			foreach (Item item in root.items)
			{
				// For example, collectionID 6 gives items 6000, 6001, 6002 in list order.
				item.itemID = collectionID * 1000 + itemID;
				++itemID;

				Database.Instance.AddItem(item);
			}
		}

		// Only this component is removed, so the items are registered once.
		DestroyImmediate(this);
	}
}
