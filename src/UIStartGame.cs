/*
 * Loads the scene named _Start when this object is clicked.
 */
using UnityEngine;

[AddComponentMenu("UI/Start Game")]
public class UIStartGame : MonoBehaviour
{
	void OnClick ()
	{
		Application.LoadLevel("_Start");
	}
}
