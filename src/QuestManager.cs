/// <summary>
/// IDs of the fixed quests that gate features.
/// </summary>
public class QuestManager
{
	public enum QuestID
	{
		/// <summary>
		/// The take-a-picture tutorial quest.
		/// </summary>
		Take_A_Picture = 71,
		/// <summary>
		/// The merge tutorial quest.
		/// </summary>
		Create_An_Item = 72,
	}
}
