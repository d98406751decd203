/// <summary>
/// Whether a rewarded item is also for sale, sent with the "Rewards Earned" analytics event.
/// </summary>
public enum BIForSale
{
	NONE,
}
