/*
 * Celebrity list window that switches its scroll-list camera, grid and scroll list on or off
 * through Show and Hide, and broadcasts OnState 1 or 0 to its own components.
 */
using UnityEngine;

public class CelebritiesListController : MenuController
{
	public Camera scrollListCamera;
	public GameObject scrollList;
	public GridOfCelebrities grid;
	
	private static CelebritiesListController mInstance = null;
    public static CelebritiesListController Instance
    {
        get
        {
            return mInstance;
        }
    }
	
	/// <summary>
	/// Only the first instance becomes Instance and it is never cleared; every instance hides
	/// itself at start, so the list begins closed.
	/// </summary>
	void Start()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
		Hide();
	}
	
	public override void Show()
	{
		base.Show();
		
		if (scrollListCamera)
		{
			scrollListCamera.enabled = true;
		}
		
		if (grid)
		{
			grid.enabled = true;
		}
		
		if (scrollList)
		{
			scrollList.gameObject.SetActiveRecursively(true);
		}
		
		gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
	}
	
	public override void Hide()
	{
		base.Hide();
		
		if (grid)
		{
			grid.enabled = false;
		}
		if (scrollListCamera)
		{
			scrollListCamera.enabled = false;
		}
		if (scrollList)
		{
			scrollList.gameObject.SetActiveRecursively(false);
		}			
		
		gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}
}
