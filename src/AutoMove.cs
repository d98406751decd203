/*
 * Scrolls cam downward at speed units per second and sends it back to startPosition once it
 * reaches endPosition, rises to startPosition's height or is asked to reset.
 */
using UnityEngine;

[AddComponentMenu("Common/Auto Move")]
public class AutoMove : MonoBehaviour
{
	private static AutoMove mInstance = null;
	public static AutoMove Instance
	{
		get { return mInstance; }
	}

	public float speed;
	public Transform cam;
	public Transform endPosition;
	/// <summary>
	/// Static, so any code can request a reset; the first instance to update clears it, and other
	/// instances won't see it.
	/// </summary>
	public static bool resetAbout;

	private Vector3 move = new Vector3(0, -1, 0);
	public Vector3 startPosition = new Vector3(-50, 0, 0);

	private void Update()
	{
		Vector3 pos = cam.localPosition;
		// Uses smoothed frame time, so the scroll rate ignores single-frame spikes.
		pos += move * (Time.smoothDeltaTime * speed);
		cam.localPosition = pos;

		if (cam.localPosition.y <= endPosition.localPosition.y)
		{
			Reset();
		}

		if (cam.localPosition.y >= startPosition.y)
		{
			Reset();
		}

		if (resetAbout)
		{
			resetAbout = false;
			Reset();
		}
	}

	private void Reset()
	{
		cam.localPosition = startPosition;
	}
}
