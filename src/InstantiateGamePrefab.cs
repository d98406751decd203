using UnityEngine;

/// <summary>
/// Instantiate the specified prefab.
/// </summary>

[AddComponentMenu("Game/Instantiate Game Prefab")]
public class InstantiateGamePrefab : InstantiatePrefab
{
	/// <summary>
	/// Additional conditions when the character can be spawned
	/// Sandbox state tutorial stage lower than 4 can't show style battlers
	/// Tutorial state lower than 7 can't see the boy
	/// There is only one instance of the boy that can spawn at the time (With no save the Boy is bypassed until the tutorial is complete)
	/// </summary>
	protected override bool Validate ()
	{
		// Without a scene root or NPC data, nothing is gated and spawning is always allowed.
		if (SceneRoot.instance == null)// Case of Save and Load
		{
			return true;
		}
		
		NPCClick npc = GetComponent<NPCClick>();
		
		if (npc == null)
		{
			return true;
		}
		
		if (PlayerStats.Instance == null)
		{
			return true;
		}
		
		if ((int)PlayerStats.Instance.tutorialStage < 4
			&&  npc.npcType ==  NPCClick.NPCType.StyleBattler)
		{
			return false;
		}
		if ((int)PlayerStats.Instance.tutorialStage < 7 && npc.npcType == NPCClick.NPCType.Boy)
		{
			return false;
		}
			
		// Only one Boy at a time: spawning is refused when the manager is missing or already holds
		// this name.
		if (npc.npcType == NPCClick.NPCType.Boy)
		{
			if (BFManager.Instance == null || string.Equals(name, BFManager.Instance.GetName(), System.StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
		}
		
		return true;
	}
}
