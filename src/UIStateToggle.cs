/*
 * Activates the listed objects whose name equals the current state string and deactivates the
 * rest. SetState switches at once and warns on an unknown name, while Update reapplies the choice
 * every frame so outside activation changes are undone.
 */
using UnityEngine;

public class UIStateToggle : MonoBehaviour
{
	[SerializeField] GameObject[] states;
	[SerializeField] string initialState;
	
	string mState = string.Empty;
	
	void Awake()
	{
		mState = initialState;
	}
	
	void OnEnable()
	{
		SetState(mState);
	}
	
	public string GetState()
	{
		return mState;
	}
	
	public void SetState(string value)
	{
		mState = value;
		
		bool found = false;
		
		if (states != null)
		{
			foreach(GameObject go in states)
			{
				if (go != null)
				{
					if (go.name == mState)
					{
						go.SetActiveRecursively(true);
						found = true;
					}
					else
					{
						go.SetActiveRecursively(false);
					}
				}
			}
		}
		
		// An empty or null state deactivates everything without a warning.
		if (!found && !string.IsNullOrEmpty(mState))
		{
			Debug.LogWarning("State not found: " + mState + " check: " + Tools.GetHierarchy(gameObject));
		}
	}
	
	void Update()
	{
		UpdateStates();
	}
	
	void UpdateStates()
	{
		if (states != null)
		{
		    foreach(GameObject go in states)
			{
				if (go != null)
				{
					if (go.name == mState)
					{
						if (!go.active)
							go.SetActiveRecursively(true);
					}
					else
					{
						if (go.active)
							go.SetActiveRecursively(false);
					}
				}
			}		
		}
	}
}
