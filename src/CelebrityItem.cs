/*
 * A celebrity slot that polls EventsManager every frame and shows either the celebrity's icon and
 * localized name, or a missing icon and "?".
 */
using UnityEngine;

public class CelebrityItem : MonoBehaviour
{
	public int celebrityID;
	
	public SpriteText txtName;
	public GameObject iconCelebrity;
	public GameObject iconMissing;
	
	/// <summary>
	/// This is used without a check, so iconCelebrity needs a UISprite among its children.
	/// </summary>
	private UISprite mCelebIcon;
	
	void Start ()
	{
		if( iconCelebrity )
			mCelebIcon = iconCelebrity.GetComponentInChildren<UISprite>();
	}
	
	/// <summary>
	/// Nothing changes while no EventsManager instance exists; the name shown is the localized text
	/// for the key that EventsManager returns.
	/// </summary>
	public void Update()
	{
		EventsManager eventsManager = EventsManager.Instance;
		if (eventsManager)
		{
			if (!eventsManager.IsCelebrityUnlocked(celebrityID))
			{
				if (iconCelebrity)
				{
					iconCelebrity.SetActiveRecursively(false);
					mCelebIcon.enabled = false;
				}
				if (iconMissing)
				{
					iconMissing.SetActiveRecursively(true);
				}	
				if (txtName)
				{
					txtName.Text = "?";
				}
			}
			else
			{
				if (iconCelebrity)
				{
					iconCelebrity.SetActiveRecursively(true);
					mCelebIcon.enabled = true;
				}
				if (iconMissing)
				{
					iconMissing.SetActiveRecursively(false);
				}
				if (txtName)
				{
					txtName.Text = LocalizationText.GetText(eventsManager.GetCelebrityName(celebrityID));
				}
			}
		}
	}
}
