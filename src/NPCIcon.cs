/*
 * Shows exactly one of two quest icons: accessedIcon while a quest is active, and availableIcon
 * otherwise.
 */
using UnityEngine;

[AddComponentMenu("Game/NPC Icon")]
public class NPCIcon : MonoBehaviour
{
	public GameObject accessedIcon;
	public GameObject availableIcon;
	
	public void UpdateIcon(bool questActive)
	{
		if (questActive)
		{
			accessedIcon.active = true;
			availableIcon.active = false;
		}
		else
		{
			accessedIcon.active = false;
			availableIcon.active = true;
		}
	}
}
