/// <summary>
/// Named points of the first-launch tutorial.
/// </summary>
public static class CannabisTutorialTasks
{
	/// <summary>
	/// The stage in which the player visits the purse's premium store.
	/// </summary>
	public const PlayerStats.TutorialStage VISITED_PURSE = PlayerStats.TutorialStage.PremiumStore;
}
