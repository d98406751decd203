/*
 * Keeps an object at its starting local position, or at that position plus an offset while
 * isActive is set, and reapplies this on enable, every frame and whenever Set is called.
 */
using UnityEngine;
/// <summary>
/// Allows an object to be moved just by activating it.
/// </summary>

[AddComponentMenu("UI/Position Offset")]
public class UIPositionOffset : MonoBehaviour 
{
	public bool isActive = false;
	[HideInInspector]
	public Vector3 initial;
	public Vector3 offset;

	bool mInitialized = false;

	void Awake () {
		// The captured start is the base for both states; with initial (0,10,0) and offset
		// (5,0,0), active places the object at (5,10,0).
		initial = gameObject.transform.localPosition;
		mInitialized = true;
	}

	
	void OnEnable () {
		SetPosition();
	}

	void Update() {
		// Runs every frame, so any other change to localPosition is overwritten.
		SetPosition();
	}

	void SetPosition()
	{
		if(!mInitialized)
			return;

		if(isActive)
		{
			gameObject.transform.localPosition = initial+offset;
		}
		else
		{
			gameObject.transform.localPosition = initial;
		}
	}

	public void Set(bool enable)
	{
		isActive = enable;
		SetPosition();
	}
}
