using UnityEngine;

// This script holds a the main environment loaded for the setting inside the current level.
[AddComponentMenu("Game/Environment")]
public class EnvironmentLevel : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to start is kept; a later one logs a message and is ignored. It is
	/// cleared only when that same instance is destroyed.
	/// </summary>
	private static EnvironmentLevel mInstance = null;
	public static EnvironmentLevel Instance
	{
		get { return mInstance; }
	}

	// The instantiated object battle intro background for the current level.
	public GameObject styleBattleBackgroundInstance = null;

	// Root game object containing the main environment.
	public GameObject environmentRoot = null;
	// Root game object containing all the light mapped doors.
	public GameObject doors = null;

	//The GameObject reference to the background for style battle to display when the style battle level is loaded.
	public GameObject styleBattleBG = null;
	// The GameObject reference to the environmental background prefab. Used to keep track of the original content in the prefab.
	public GameObject environmentPrefab;

	//-------------------------------------------------------------------------
	void Start()
	{
		if(mInstance == null)
		{
			mInstance = this;
		}
		else
		{
			Debug.Log("two environment level scripts detected >:(");
		}
	}

	//-------------------------------------------------------------------------
	void OnDestroy()
	{
		if(mInstance == this)
		{
			mInstance = null;
		}
	}
	
	//Update the status of the door locks (based on the store host progress data)
	//-------------------------------------------------------------------------
	public void RefreshDoorLocks()
	{
		if(doors != null)
		{
			// Finds locks on nested children too, so doors can be grouped under sub-objects.
			DoorLock[] locks = doors.GetComponentsInChildren<DoorLock>();
			
			if(locks != null)
			{
				foreach(DoorLock lock_ in locks)
				{
					lock_.RefreshLock();
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public string EnvironmentPrefabPath()
	{
		// For example, if currentLevel is "Mall" this returns "Environments/Mall/Environment".
		return "Environments/" + LoadingScreen.currentLevel + "/" + "Environment";
	}
	
	//-------------------------------------------------------------------------
	public string BattleBackgroundPrefabPath()
	{
		return "Environments/" + LoadingScreen.currentLevel + "/" + "BattleBackground";
	}
}
