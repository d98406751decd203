using UnityEngine;

public class AdvanceACDressThePart : MonoBehaviour
{
	/// <summary>
	/// Feeds the current unbuffed style score into ACDressThePart on each click.
	/// </summary>
	void OnClick ()
	{
		if(PlayerClothes.Instance)
		{
			Achievement.Advance<ACDressThePart>(PlayerClothes.Instance.CalculateUnbuffedStyleScore());
		}
	}
}
