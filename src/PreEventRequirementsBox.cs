/*
 * Shows or hides a box of dress-style requirements for the event the player is getting dressed
 * for, and fills it in once per activation after PlayerStats exists.
 */
using UnityEngine;

public class PreEventRequirementsBox : MonoBehaviour 
{
	public UISprite casual = null;
	public UISprite nightlife = null;
	public UISprite formal = null;
	public SpriteText txtRequiredStyle = null;
	
	/// <summary>
	/// OnEnable resets this flag, so each activation reads the current event again once; turning
	/// the object off in Update stops Update until the object is enabled again.
	/// </summary>
	private bool mGetDressedRequirementSet = false;
	
	void OnEnable()
	{
		mGetDressedRequirementSet = false;
	}
	
	void Update ()
	{
		if(mGetDressedRequirementSet == false)
		{
			PlayerStats playerStats = PlayerStats.Instance;
			if(playerStats)
			{
				mGetDressedRequirementSet = true;
				GetDressed getDressed = GetDressed.Instance;
				if(getDressed && getDressed.PlayerGettingDressed())
				{
					gameObject.SetActiveRecursively(true);
					EventsManager.SocialEvent currEvent = getDressed.CurrentEvent();
					
					if(currEvent != null)
					{
						casual.enabled = currEvent.casual;
						nightlife.enabled = currEvent.night;
						formal.enabled = currEvent.formal;
						if(txtRequiredStyle)
						{
							txtRequiredStyle.Text = currEvent.style.ToString();
						}
					}
				}
				else
				{
					gameObject.SetActiveRecursively(false);
					
				}
			}
		}
	}
}
