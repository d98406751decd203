/*
 * A MonoBehaviour whose Awake, Start and Update methods are all empty.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Systems")]	
public class Systems : MonoBehaviour 
{
	private void Awake()
	{
	}

	private void Start()
	{
	}
	
	private void Update()
	{
	}
}
