/// <summary>
/// The season of a rewarded item, sent with the "Rewards Earned" analytics event.
/// </summary>
public enum BISeason
{
	SPRING,
}
