/*
 * Exposes the eye color list through a static instance that the first component to awaken claims
 * and gives up only when it is destroyed.
 */
using UnityEngine;

[AddComponentMenu("Game/Eye Colors")]
public class EyeColors : MonoBehaviour
{
	public Color[] list;

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	static EyeColors mInstance = null;
	public static EyeColors instance { get { return mInstance; } }
}
