/// <summary>
/// Codes sent with the analytics events about gifts.
/// </summary>
public class BITrackingManager
{
	/// <summary>
	/// The kind of item a gift brings.
	/// </summary>
	public enum ItemIDs
	{
		COIN,
		CONFIDENCE,
		ENERGY,
		PREMIUM,
	}

	/// <summary>
	/// Where a gift came from.
	/// </summary>
	public enum ExternalTypes
	{
		TATSU,
		FACEBOOK,
		LANVONO,
		SHARE,
	}

	public enum Screens
	{
		NOT_APPLICABLE,
	}

	public enum ItemCategories
	{
		OTHER,
	}
}
