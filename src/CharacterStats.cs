using UnityEngine;

/// <summary>
/// Stats shared by every character. PlayerStats derives from it and does the clamping, refilling
/// and spending of confidence itself.
/// </summary>
[AddComponentMenu("Game/Character Stats")]
public class CharacterStats : MonoBehaviour
{
	public int confidence = 20;
}
