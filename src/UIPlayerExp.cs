using UnityEngine; 

/// <summary>
/// Shows the amount of "EXP" that the player has ( retrieves this from the profiles ).
/// </summary>

[AddComponentMenu("UI/Player Experience")]
[RequireComponent(typeof(SpriteText))]
public class UIPlayerExp : MonoBehaviour
{
	private SpriteText mText;
	
	void Start()
	{
		mText = GetComponent<SpriteText>();
	}
	
	/// <summary>
	/// Polled every frame; the label keeps its last value while PlayerStats.Instance is null.
	/// </summary>
	void Update()
	{
		if(PlayerStats.Instance != null)
		{
			mText.Text = PlayerStats.Instance.currentXP.ToString();
		}
	}
}
