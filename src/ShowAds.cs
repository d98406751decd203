/*
 * Marks its GameObject as a reason to show the ad banner.
 */
using UnityEngine;

[AddComponentMenu("AdServer/Show Ads")]
public class ShowAds : MonoBehaviour
{
	void Start ()
	{
		// The banner can show only while active ShowAds outnumber active HideAds.
		AdServer.Instance.Register(this);
	}
}
