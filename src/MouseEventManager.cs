/*
 * Keeps the first instance to start as a static singleton and passes each MouseClick target on to
 * OnMouseClick subscribers. Instance is null before Start and after that instance is destroyed.
 */
using UnityEngine;

public class MouseEventManager : MonoBehaviour 
{
	// single instance
	private static MouseEventManager mInstance = null;
	public static MouseEventManager Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	
	public delegate void MouseClicked(GameObject mouseTarget);

    public event MouseClicked OnMouseClick;
	
	
	void Start()
	{
		if(mInstance == null)
		{
			mInstance = this;
		}
	}
	
	void OnDestroy()
	{
		if(mInstance == this)
		{
			mInstance = null;
		}
	}
	
	public void MouseClick(GameObject target)
	{
		if (OnMouseClick != null) 
		{	
			OnMouseClick(target);
		}
	}
}
