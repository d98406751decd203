/*
 * Fills the child CelebrityIcon components, in list order, with the celebrities of one category.
 * Each icon gets a localized name and a completed, unlocked or locked look, and leftover icons are
 * deactivated. Update reloads whenever the public category differs from the last loaded one.
 */
using System.Collections.Generic;

using UnityEngine;

public class CelebrityListItem : MonoBehaviour
{
	public SpriteText categoryTxt;
	public EventsManager.CelebrityCategory category;
	
	private EventsManager.CelebrityCategory mCategory;
	
	/// <summary>
	/// mCategory starts at the enum's default value, so this first load uses that category. Update
	/// reloads on a later frame if category is set to something else.
	/// </summary>
	void Start ()
	{
		if(EventsManager.Instance)
		{
	        LoadNames();			
		}
	}
	
	void Update ()
	{
		if(EventsManager.Instance && mCategory != category)
		{
	        mCategory = category;
	        LoadNames ();
		}
	}
	
	void LoadNames()
	{
		CelebrityIcon[] icons = gameObject.GetComponentsInChildren<CelebrityIcon>();
		List<EventsManager.CelebrityNPC> npcs = EventsManager.Instance.Celebrities;
		
		// startHere counts matches so far and is the index of the next icon to fill. Example: with
		// 5 icons and 3 matching celebrities, icons 0 to 2 are filled and icons 3 to 4 are
		// deactivated.
		int startHere = 0;
		
		for(int i = 0; i < npcs.Count; ++i)
		{
			if(npcs[i].category == mCategory)
			{
				icons[startHere].npcName.Text = LocalizationText.GetText(npcs[i].Name);
				
                if (npcs[i].completed)
                {
                    icons[startHere].Completed();
                }
                else if( npcs[i].Unlocked )
                {
                    icons[startHere].Unlock();
                }
                else
                {
                    icons[startHere].Lock();
                }
				
				++startHere;
			}
		}
		
		if(startHere < icons.Length)
		{
			for(int i = startHere; i < icons.Length; ++i)
			{
				icons[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
}
