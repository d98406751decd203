using UnityEngine;

/// <summary>
/// Helper class used to reposition the player after OnClick function was called.
/// </summary>

[AddComponentMenu("UI/Reposition Player On Click")]
public class UIRepositionPlayerOnClick : MonoBehaviour
{
	public Transform targetTransform;
	public Vector3 targetPos;
	public bool disableSetZByHeight;
	
	/// <summary>
	/// Call this from an event OnClick.
	/// </summary>
	
	void OnClick ()
	{
		// Disabling SetZDepthByHeight keeps it from changing the z of the position set below.
		if (enabled && Player.Instance != null) {
			GameObject playerObj = Player.Instance.gameObject;
			if (disableSetZByHeight) {
				SetZDepthByHeight setZ = playerObj.GetComponent<SetZDepthByHeight>();
				if (setZ) {
					setZ.enabled = false;
				}
			}
	
			// A target transform takes precedence over targetPos.
			if (targetTransform != null) {
					playerObj.transform.position = targetTransform.position;
			} else {
				playerObj.transform.position = targetPos;
			}
		}
	}
}
