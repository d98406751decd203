/// <summary>
/// Codes sent with the shopping and reward analytics events.
/// </summary>
public class BankingManager
{
	/// <summary>
	/// What the currency was spent on or earned as.
	/// </summary>
	public enum MPCType
	{
		Item,
		Style,
	}
}
