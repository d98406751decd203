/*
 * Oscillates the object around its starting local position between minus and plus movement, with a
 * period of 2π/factor seconds.
 */
using UnityEngine;

[AddComponentMenu("Game/Sine Movement")]
public class SineMovement : MonoBehaviour
{
	public Vector3 movement = Vector3.zero;
	public float factor = 1;
	
	Vector3 mPos;
	
	void Start()
	{
		mPos = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition = mPos + movement * Mathf.Sin(Time.time * factor);
	}
}
