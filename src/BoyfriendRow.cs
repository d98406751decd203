/*
 * Fills one category row of the boyfriend collection: a title, four job tiles sorted from cheapest
 * to dearest, and the category's clothing reward with a marker once it is unlocked. SetRowData
 * remembers the category so UpdateRow can redraw the same row later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Scripts/UI/Boyfriend/Boyfriend Row")]
public class BoyfriendRow : MonoBehaviour 
{
	public SpriteText txtTitle;
	public BoyfriendItem boyfriendJob1;
	public BoyfriendItem boyfriendJob2;
	public BoyfriendItem boyfriendJob3;
	public BoyfriendItem boyfriendJob4;
	
	public UIItem clothingItem;
	public SpriteText txtClothing;
	public UISprite iconPurchased;
	
	/// <summary>
	/// None means SetRowData has not run yet, and UpdateRow then does nothing.
	/// </summary>
	private BFManager.JobCategory mCategory = BFManager.JobCategory.None;
	public void UpdateRow()
	{
		if( mCategory != BFManager.JobCategory.None )
			SetRowData( mCategory );
	}
	
	private void SortCategoryList(List<BFManager.Job> catList)
	{
		catList.Sort(SortByDiamondCost);	
	}
	
	/// <summary>
	/// Sorts ascending by GetCost: costs 30, 10, 20 come out as 10, 20, 30, so boyfriendJob1 gets
	/// the cheapest job. Without a BFManager every pair compares equal, and List.Sort then gives no
	/// guaranteed order.
	/// </summary>
	private int SortByDiamondCost(BFManager.Job a, BFManager.Job b)
	{
		BFManager bfManager = BFManager.Instance;
		if (bfManager)
		{
			if (bfManager.GetCost(a) < bfManager.GetCost(b))
			{
				return -1;
			}
			else if (bfManager.GetCost(a) > bfManager.GetCost(b))
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}
	
	public void SetRowData(BFManager.JobCategory category)
	{
		mCategory = category;
		if (txtTitle)
		{
			txtTitle.Text = BFManager.GetBFCategoryAsString(category);
		}
		
		List<BFManager.Job> catList = BFManager.GetJobs(category);
		SortCategoryList(catList);
		
		// The slots read indexes 0 to 3, so at least four jobs are needed; with fewer, only the
		// title is updated.
		if (catList.Count > 3)
		{
			BFManager bfManager = BFManager.Instance;
			
			if (bfManager)
			{
				int has = 0;
				if (boyfriendJob1)
				{
					// unlockList is indexed by the job's enum value, not by its position in the
					// sorted list.
					bool locked = !bfManager.unlockList[(int)catList[0]];
					has += locked ? 0 : 1;
					boyfriendJob1.SetData(catList[0], category, locked, bfManager.GetCost(catList[0]));
				}
				
				if (boyfriendJob2)
				{
					bool locked = !bfManager.unlockList[(int)catList[1]];
					has += locked ? 0 : 1;
					boyfriendJob2.SetData(catList[1], category, locked, bfManager.GetCost(catList[1]));
				}
				
				if (boyfriendJob3)
				{
					bool locked = !bfManager.unlockList[(int)catList[2]];
					has += locked ? 0 : 1;
					boyfriendJob3.SetData(catList[2], category, locked, bfManager.GetCost(catList[2]));
				}
				
				if (boyfriendJob4)
				{
					bool locked = !bfManager.unlockList[(int)catList[3]];
					has += locked ? 0 : 1;
					boyfriendJob4.SetData(catList[3], category, locked, bfManager.GetCost(catList[3]));
				}
				
				int itemID = bfManager.GetCategoryReward(category);
				
				PlayerClothes pc = PlayerClothes.Instance;
				if (pc && iconPurchased)
				{
					// Set only when both PlayerClothes and the sprite exist; otherwise the marker
					// keeps its previous state.
					iconPurchased.enabled = pc.HasUnlocked(itemID);
				}						
				
				if (clothingItem)
				{	
					clothingItem.itemID = itemID;
				}
				
				if (txtClothing)
				{
					Database database = Database.Instance;
					if (database)
					{
						Item item = database.GetItem(itemID);
						if (item != null)
						{
							txtClothing.Text = item.name;
						}
					}
				}
			}
		}
	}
}
