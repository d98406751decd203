/// <summary>
/// Kinds of reward sent with the "Rewards Earned" analytics event.
/// </summary>
public enum BIEarnedReward
{
	CELEBRITY_REWARDS,
}
