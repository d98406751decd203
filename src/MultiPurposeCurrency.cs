/// <summary>
/// Codes sent with the "Rewards Earned" analytics event: what was earned and in which scene.
/// </summary>
public class MultiPurposeCurrency
{
	public enum Type
	{
		Item,
		Experience,
	}

	/// <summary>
	/// Scene codes beyond the store indices of StoreIDs.GetBITrackingStoreNameIndex (0 to 18),
	/// which returns TutorialStore during the shopping tutorial.
	/// </summary>
	public enum SceneID
	{
		TutorialStore = 19,
		ShopInAnyStore = 20,
	}
}
