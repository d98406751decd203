/*
 * Starts loading the scene named _Start asynchronously as soon as this component starts.
 */
using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
	IEnumerator LoadStartLevel()
	{
		AsyncOperation op = Application.LoadLevelAsync("_Start");
		yield return op;
	}
	
	void Start()
	{
		StartCoroutine(LoadStartLevel());
	}
}
