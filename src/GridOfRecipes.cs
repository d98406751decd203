/*
 * Shows a scrolling grid of merge recipes, one per gem and ring base pair. The first grid to wake
 * becomes the instance: it builds the shared recipe list, restores gem and base counts and the
 * active buff from Profile, and writes them back whenever Profile is about to save. Each time the
 * grid is enabled, its scroll camera and input are turned off until Update sees the sliding window
 * arrive within 0.5 units of its active position. Update then refreshes the grid and resets the
 * camera. Afterwards, camera and input stay off while a popup is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridOfRecipes : GridOfIcons
{
	static GridOfRecipes mInstance = null;
	public static GridOfRecipes Instance{get{return mInstance;}}
	/// <summary>
	/// Template whose drag settings are copied onto the UIDrag of every recipe icon.
	/// </summary>
	public UIDrag dragToCopy;
	/// <summary>
	/// Static, and rebuilt by each grid that becomes the instance (SetupList clears it first).
	/// </summary>
	static List<MergeItem.MergeData> mMergeDataList = new List<MergeItem.MergeData>();
	List<MergeItem> mMergeScrollList = new List<MergeItem>();
	public bool refresh = false;
	public Camera scrollViewCamera;
	public UISlidingWindow slidingWindow;
	public UIMouse cameraInput;
	
	/// <summary>
	/// Captured in Awake and restored on every refresh, so each showing starts scrolled back to the
	/// beginning.
	/// </summary>
	public Vector3 mCamInitialPosition;
	/// <summary>
	/// Stays false until the first refresh after each enable, which keeps Update from turning the
	/// camera back on earlier.
	/// </summary>
	bool mListLoaded = false;
	bool mWindowFinishedPanning = false;
	
	void Awake()
	{
		if (scrollViewCamera)
		{
			mCamInitialPosition = scrollViewCamera.transform.localPosition;
		}
		// Only the first grid builds the list, loads saved data and subscribes to saves.
		// Unsubscribing in OnDestroy is harmless for the others, because removing a handler that
		// was never added does nothing.
		if(mInstance == null)
		{
			mInstance = this; 
			
			SetupList();
			
			//load the data we need to save
			LoadSavedData();
			
			Profile.onAboutToSave += new Profile.OnAboutToSaveDelegate(OnSave);
		}
	}
	
	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
		Profile.onAboutToSave -= new Profile.OnAboutToSaveDelegate(OnSave);
	}
	
	/// <summary>
	/// Joins each count array with '|', e.g. gem counts {3, 0, 7} are stored as "3|0|7", which is
	/// the format LoadSavedData splits.
	/// </summary>
	private void OnSave(Profile pro)
	{
		string numberOfGemsData = string.Empty;
		for(int i=0; i<MergeItem.numberOfGems.Length; i++)
		{
			numberOfGemsData += MergeItem.numberOfGems[i].ToString();
			if(i<MergeItem.numberOfGems.Length-1)
				numberOfGemsData += "|";
		}
		
		string numberOfBasesData = string.Empty;
		for(int i=0; i<MergeItem.numberOfBases.Length; i++)
		{
			numberOfBasesData += MergeItem.numberOfBases[i].ToString();
			if(i<MergeItem.numberOfBases.Length-1)
				numberOfBasesData += "|";
		}
		
		pro.Set("numberOfGems",numberOfGemsData);
		pro.Set("numberOfBases",numberOfBasesData);
		pro.Set("remainingBuffBattles",Clothing.buffedBattlesLeft);
		pro.Set("buffValue",MergeItem.buffValue);
		pro.Set("buffType",(int)MergeItem.buffGemType);
	}
	
	private void LoadSavedData()
	{
		Profile pro = Profile.Instance;
		if(pro)
		{
			string numberOfGemsData = pro.GetString("numberOfGems");
			string[] numberOfGemsArray = numberOfGemsData.Split(new char[] {'|'});
			
			string numberOfBasesData = pro.GetString("numberOfBases");
			string[] numberOfBasesArray = numberOfBasesData.Split(new char[] {'|'});
			
			// The saved string needs at least as many parts as the array has slots, and extra
			// parts are ignored. With fewer parts, an error is logged and the current counts are
			// kept; for example, "3|0" for three slots counts as corrupt.
			if(MergeItem.numberOfGems.Length <= numberOfGemsArray.Length)
			{
				for(int i=0; i<MergeItem.numberOfGems.Length; i++)
				{
					// Convert.ToInt32 throws a FormatException on any part that is not an integer.
					MergeItem.numberOfGems[i] = Convert.ToInt32(numberOfGemsArray[i]);
				}
			}
			else
			{
				Debug.LogError("Saved numberOfGems is corrupt");
			}
			
			if(MergeItem.numberOfBases.Length <= numberOfBasesArray.Length)
			{
				for(int i=0; i<MergeItem.numberOfBases.Length; i++)
				{
					MergeItem.numberOfBases[i] = Convert.ToInt32(numberOfBasesArray[i]);
				}
			}
			else
			{
				Debug.LogError("Saved numberOfBases is corrupt");
			}
			
			Clothing.buffedBattlesLeft = pro.GetInt("remainingBuffBattles");
			// Only sets the flag to true; a saved count of 0 leaves isBuffActive as it was.
			if(Clothing.buffedBattlesLeft > 0)
			{
				Clothing.isBuffActive = true;
			}
			
			MergeItem.buffValue = pro.GetInt("buffValue");
			MergeItem.buffGemType = (MergeItem.TypesOfGems)pro.GetInt("buffType");
			// The boost goes back on the player's clothing, on the styles DoMerge gives the gem.
			if(Clothing.buffedBattlesLeft > 0)
			{
				// Needs PlayerClothes.Instance to exist whenever a buff is still active.
				Clothing clothes = PlayerClothes.Instance.clothing;
				Clothing.StyleType first = MergeItem.GetFirstStyleForGem(MergeItem.buffGemType);
				Clothing.StyleType second = MergeItem.GetSecondStyleForGem(MergeItem.buffGemType);
				// A style gets buffValue only if it is one of the gem's two styles, and 0
				// otherwise. For example, a gem mapped to Casual and Formal with buffValue 5 gives
				// casual 5, nightlife 0 and formal 5.
				clothes.buffCasual = (first == Clothing.StyleType.Casual || second == Clothing.StyleType.Casual) ? MergeItem.buffValue : 0;
				clothes.buffNightlife = (first == Clothing.StyleType.Nightlife || second == Clothing.StyleType.Nightlife) ? MergeItem.buffValue : 0;
				clothes.buffFormal = (first == Clothing.StyleType.Formal || second == Clothing.StyleType.Formal) ? MergeItem.buffValue : 0;
			}
		}
	}
	
	void Update()
	{
		// The refresh scheduled by OnEnable waits until the sliding window has finished panning.
		if(refresh && mWindowFinishedPanning)
		{
			Refresh();
			if(scrollViewCamera)
			{
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
				scrollViewCamera.enabled = true;
			}
			refresh = false;
			mListLoaded = true;
		}
		
		// Without both references, the panning flag never becomes true, so the pending refresh
		// above does not run.
		if (scrollViewCamera != null && slidingWindow != null)
		{
			var trans = slidingWindow.transform;
			if (!mWindowFinishedPanning)
			{
				// Squared distance in x and y only, compared against 0.5 squared (0.25). An offset
				// of (0.3, 0.4) gives 0.09 + 0.16 = 0.25 and counts as arrived.
				if ((trans.localPosition.x - slidingWindow.activePos.x) * (trans.localPosition.x - slidingWindow.activePos.x) +
					(trans.localPosition.y - slidingWindow.activePos.y) * (trans.localPosition.y - slidingWindow.activePos.y) <= 0.5f * 0.5f)
				{
					mWindowFinishedPanning = true;
				}
			}
		}
		
		//if a popup exists, don't let the player do anything with the camera
		//will be enabled again in OnEnable
		if(PopUpManager.Instance && scrollViewCamera && cameraInput)
		{
			if(PopUpManager.Instance.Active())
			{
				scrollViewCamera.enabled = false;
				cameraInput.enabled = false;
			}
			else if(mListLoaded)
			{
				scrollViewCamera.enabled = true;
				cameraInput.enabled = true;
			}
		}
		
	}
	
	/// <summary>
	/// Passing true includes inactive children, so hidden icons also update their merge info.
	/// </summary>
	public void UpdateRecipes()
	{
		MergeItem[] scripts = GetComponentsInChildren<MergeItem>(true);
		foreach(MergeItem go in scripts)
		{
			go.UpdateMergeInfo();
		}
	}
	
	/// <summary>
	/// Each showing disables the camera and input and resets the flags, so the panning wait and the
	/// refresh run again.
	/// </summary>
	void OnEnable()
	{
		if(scrollViewCamera != null)
		{
			scrollViewCamera.enabled = false;
		}
		if(cameraInput != null)
		{
			cameraInput.enabled = false;
		}
		gameObject.SetActiveRecursively(true);
		mListLoaded = false;
		refresh = true;
		mWindowFinishedPanning = false;
	}
	
	void OnDisable()
	{
		if(scrollViewCamera != null)
		{
			scrollViewCamera.enabled = false;
		}
		if(cameraInput != null)
		{
			cameraInput.enabled = false;
		}
		// Deactivates the whole hierarchy under this object along with the camera and input.
		transform.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Adds one icon per recipe in list order and stops at the first null from AddIcon, so any
	/// later recipes get no icon.
	/// </summary>
	protected override void PopulateList(Transform root)
	{
		mMergeScrollList.Clear();
		
		Debug.Log(mMergeScrollList.Count);
		
		foreach(MergeItem.MergeData data in mMergeDataList)
		{
			Transform trans = AddIcon(root);
			
			// Break out if not all of the icons could be added due to there being too many of them
			if(trans == null)
				break;
			
			MergeItem script = trans.GetComponent<MergeItem>();
			if(script)
			{
				mMergeScrollList.Add(script);
				script.SetMergeData(data);
			}

			UIDrag drag = trans.GetComponentInChildren<UIDrag>();
			if(drag != null && dragToCopy != null)
			{
				drag.enabled = dragToCopy.enabled;
				drag.scale = dragToCopy.scale;
				drag.target = dragToCopy.target;
				drag.padding = dragToCopy.padding;
				drag.rootForBounds = dragToCopy.rootForBounds;
				drag.horizontalSlider = dragToCopy.horizontalSlider;
				drag.verticalSlider = dragToCopy.verticalSlider;
				// Set on every copied drag, whatever the template's own value is.
				drag.shouldCacheData = true;
			}
		}
		
		// Make sure the drag target is set
		if (dragToCopy != null)
		{
			// Runs once after all icons exist, so the drag target accounts for the full grid.
			dragToCopy.UpdateTargetPosition();
		}
	}
	
	/// <summary>
	/// Builds 30 recipes: each of the five ring bases, from RingStat5 to RingStat40, combined with
	/// each of the six gems. This order is the order of the icons.
	/// </summary>
	void SetupList()
	{
		// The list is static, so without clearing it, a second call would duplicate every recipe.
		mMergeDataList.Clear();
		
		// Add all recipes
		AddMerge(MergeItem.TypesOfGems.Orange, MergeItem.TypesOfBases.RingStat5);
		AddMerge(MergeItem.TypesOfGems.Green, MergeItem.TypesOfBases.RingStat5);
		AddMerge(MergeItem.TypesOfGems.Red, MergeItem.TypesOfBases.RingStat5);
		AddMerge(MergeItem.TypesOfGems.Purple, MergeItem.TypesOfBases.RingStat5);
		AddMerge(MergeItem.TypesOfGems.Teal, MergeItem.TypesOfBases.RingStat5);
		AddMerge(MergeItem.TypesOfGems.Blue, MergeItem.TypesOfBases.RingStat5);
		
		AddMerge(MergeItem.TypesOfGems.Orange, MergeItem.TypesOfBases.RingStat10);
		AddMerge(MergeItem.TypesOfGems.Green, MergeItem.TypesOfBases.RingStat10);
		AddMerge(MergeItem.TypesOfGems.Red, MergeItem.TypesOfBases.RingStat10);
		AddMerge(MergeItem.TypesOfGems.Purple, MergeItem.TypesOfBases.RingStat10);
		AddMerge(MergeItem.TypesOfGems.Teal, MergeItem.TypesOfBases.RingStat10);
		AddMerge(MergeItem.TypesOfGems.Blue, MergeItem.TypesOfBases.RingStat10);
		
		AddMerge(MergeItem.TypesOfGems.Orange, MergeItem.TypesOfBases.RingStat15);
		AddMerge(MergeItem.TypesOfGems.Green, MergeItem.TypesOfBases.RingStat15);
		AddMerge(MergeItem.TypesOfGems.Red, MergeItem.TypesOfBases.RingStat15);
		AddMerge(MergeItem.TypesOfGems.Purple, MergeItem.TypesOfBases.RingStat15);
		AddMerge(MergeItem.TypesOfGems.Teal, MergeItem.TypesOfBases.RingStat15);
		AddMerge(MergeItem.TypesOfGems.Blue, MergeItem.TypesOfBases.RingStat15);
		
		AddMerge(MergeItem.TypesOfGems.Orange, MergeItem.TypesOfBases.RingStat20);
		AddMerge(MergeItem.TypesOfGems.Green, MergeItem.TypesOfBases.RingStat20);
		AddMerge(MergeItem.TypesOfGems.Red, MergeItem.TypesOfBases.RingStat20);
		AddMerge(MergeItem.TypesOfGems.Purple, MergeItem.TypesOfBases.RingStat20);
		AddMerge(MergeItem.TypesOfGems.Teal, MergeItem.TypesOfBases.RingStat20);
		AddMerge(MergeItem.TypesOfGems.Blue, MergeItem.TypesOfBases.RingStat20);
		
		AddMerge(MergeItem.TypesOfGems.Orange, MergeItem.TypesOfBases.RingStat40);
		AddMerge(MergeItem.TypesOfGems.Green, MergeItem.TypesOfBases.RingStat40);
		AddMerge(MergeItem.TypesOfGems.Red, MergeItem.TypesOfBases.RingStat40);
		AddMerge(MergeItem.TypesOfGems.Purple, MergeItem.TypesOfBases.RingStat40);
		AddMerge(MergeItem.TypesOfGems.Teal, MergeItem.TypesOfBases.RingStat40);
		AddMerge(MergeItem.TypesOfGems.Blue, MergeItem.TypesOfBases.RingStat40);
		
	}
	
	void AddMerge(MergeItem.TypesOfGems gemType, MergeItem.TypesOfBases baseType)
	{
		MergeItem.MergeData data = new MergeItem.MergeData();
		data.gemType = gemType;
		data.baseType = baseType;
		
		mMergeDataList.Add(data);
	}
}
