using UnityEngine; 

/// <summary>
/// Shows the amount of "Coins" that the player has ( retrieves this from the profiles ).
/// </summary>

[AddComponentMenu("UI/Player Coins")]
[RequireComponent(typeof(SpriteText))]
public class UIPlayerCoins : MonoBehaviour
{
	SpriteText mText;
	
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
			mText.Text = PlayerStats.Instance.coins.ToString();
		}
	}
}
