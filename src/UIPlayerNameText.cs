using UnityEngine; 

/// <summary>
/// Retrieves the name of the Player (from the Profiles) and displays it in a SpriteText.
/// </summary>

public class UIPlayerNameText : MonoBehaviour
{
	SpriteText mText; // The text element that will get the name
	
	void Start()
	{
		mText = GetComponent<SpriteText>();
	}
	
	/// <summary>
	/// Polled every frame and requires a SpriteText on the same object, since no RequireComponent
	/// enforces it.
	/// </summary>
	void Update()
	{
		if(PlayerStats.Instance != null)
		{
			mText.Text = PlayerStats.Instance.name;
		}
	}
	
}
