/*
 * Holds public sparkle timing fields and a flag, with no methods.
 */
using UnityEngine;

public class Sparkle : MonoBehaviour 
{
	public float timeUntilNextSparkle;
	public float idleDuration;
	public float sparkleTimer;
	public bool shouldSparkle = false;
	public float sparkleDuration = 0.5f;
	
}
