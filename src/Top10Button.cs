using UnityEngine;

public class Top10Button : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		if(Top10Manager.Instance.IsDataLoaded == false)
		{
			Top10Manager.Instance.Top10LoadedEvent += OnTop10Loaded;

			// The button stays hidden until the list has loaded and holds exactly ten items.
			if(this != null) 
				gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//try to keep it turned off if it turns on even though it's loading
		//this way it won't show up if we don't have anything to show in it
		if(Top10Manager.Instance.IsDataLoaded == false && this != null)
			gameObject.SetActiveRecursively(false);
	}
	
	private void OnTop10Loaded(object sender, bool wasLoaded)
	{
		Top10Manager.Instance.Top10LoadedEvent -= OnTop10Loaded;
		
		if(wasLoaded && this != null && CheckTop10Items())
		{
			gameObject.SetActiveRecursively(true);			
		}
	}
	
	private bool CheckTop10Items()
	{
		// Exactly ten shop-visible items are needed; unmatched or hidden IDs make the list
		// shorter, and the button stays off.
		if(Top10Manager.Instance.GetTop10List().Count != 10)
			return false;
		
		
		return true;
	}
}
