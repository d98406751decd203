using UnityEngine;

/// <summary>
/// An icon for one celebrity in the quest bar. It is toggled by switching widgets on and off, and
/// the objects stay active.
/// </summary>
[AddComponentMenu("Scripts/UI/QuestBar/Celebrity Icon")]
public class CelebrityQuestIcon : MonoBehaviour
{
	public EventsManager.CelebrityNames celebrity;
	
	void Start ()
	{
		// Starts hidden until Show is called.
		DisplaySprites(base.gameObject, false);
	}
	
	public void Show()
	{
		DisplaySprites(base.gameObject, true);
	}

	public void Hide()
	{
		DisplaySprites(base.gameObject, false);
	}
	
	// Helper function to display all sprites. Toggles UISprite and SpriteText.
	// @param go, gameObject with the sprite to toggle
	// @param show, toggle on or off the sprite component.
	private void DisplaySprites(GameObject go, bool show)
	{
		// This also reaches inactive children. Only UIWidget components are toggled; renderers and
		// colliders are left as they are.
		UIWidget[] widgetList = go.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget item in widgetList)
		{
			item.enabled = show;
		}
	}
}
