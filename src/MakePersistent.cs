/*
 * Keeps its object alive across scene loads, logging its hierarchy path as a warning.
 */
using UnityEngine;

[AddComponentMenu("Common/Make Persistent")]
public class MakePersistent : MonoBehaviour
{
	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
		Debug.LogWarning("Creating a persistent object: " + Tools.GetHierarchy(gameObject));
	}
}
