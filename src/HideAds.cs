/*
 * Marks its GameObject as a reason to hide the ad banner.
 */
using UnityEngine;

[AddComponentMenu("AdServer/Hide Ads")]
public class HideAds : MonoBehaviour
{
	void Start ()
	{
		// AdServer counts active HideAds each frame against active ShowAds.
		AdServer.Instance.Register(this);
	}
}
