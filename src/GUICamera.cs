using UnityEngine;

/// <summary>
/// Marks the camera that renders the 2D GUI, so world positions can be translated into GUI
/// space. Sits on the same object as that Camera.
/// </summary>
[AddComponentMenu("Game/GUI Camera")]
public class GUICamera : MonoBehaviour
{
	static GUICamera mInstance = null;
	public static GUICamera Instance { get { return mInstance; } }

	void Awake()
	{
		// The GUI camera is created once with the persistent scene, so the latest one is used.
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
}
