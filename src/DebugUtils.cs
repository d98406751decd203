/*
 * Static Assert hook that MathUtils calls with a condition and message.
 */
using UnityEngine;

public class DebugUtils : MonoBehaviour {
	
	public static void Assert(bool condition, string message)
	{
	}
}
