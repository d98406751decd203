/// <summary>
/// Codes sent with the "Use Consumable Item" analytics event.
/// </summary>
public class Payout
{
	/// <summary>
	/// The screen a consumable was used from.
	/// </summary>
	public enum PayoutLocation
	{
		OutfitScreen,
	}
}
