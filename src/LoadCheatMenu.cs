using UnityEngine;

/// <summary>
/// Loads the cheat menu: the object it is placed on gets a CheatMenu when it starts. The menu
/// removes itself when it is exited.
/// </summary>
public class LoadCheatMenu : MonoBehaviour
{
	void Start()
	{
		gameObject.AddComponent<CheatMenu>();
	}
}
