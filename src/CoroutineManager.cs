/*
 * Lets static code run coroutines: the first Add creates a hidden host object with this component,
 * and every enumerator is started on it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Support for using coroutines from static classes
/// </summary>

[AddComponentMenu("Internal/Coroutine Manager")]
public class CoroutineManager : MonoBehaviour
{
	public int activeCoroutines = 0;

	static CoroutineManager mInstance = null;

	public static void Add (IEnumerator en)
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("_CoroutineManager");
			mInstance = go.AddComponent<CoroutineManager>();
			// Keeps the host alive across scene loads.
			DontDestroyOnLoad(mInstance);
		}
		mInstance.StartCoroutine(en);
	}
	
	void OnApplicationQuit() { mInstance = null; }
}
