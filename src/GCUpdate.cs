/*
 * A component whose LateUpdate is empty, so it does nothing each frame.
 */
using UnityEngine;

public class GCUpdate : MonoBehaviour {

	void LateUpdate ()
	{
	}
}
