/*
 * Each late frame, turns the object to face the UI or main camera and keeps it at its starting
 * local offset from the parent, scaled by world scale.
 */
using UnityEngine;

[AddComponentMenu("Common/Face Camera")]
public class FaceCamera : MonoBehaviour
{
	Vector3 mPos;

	void Start ()
	{
		mPos = transform.localPosition;
	}

	void LateUpdate ()
	{
		Transform t = transform;
		Vector3 scale = t.lossyScale;

		scale.x *= mPos.x;
		scale.y *= mPos.y;
		scale.z *= mPos.z;

		Camera cam = null;

		if ( gameObject.layer.IsUILayer() )
		{
			GUICamera guiCamera = GUICamera.Instance;
			if ( guiCamera )
				cam = guiCamera.gameObject.GetComponent<Camera>();

			// Objects on the UI layer get their z offset flipped.
			scale.z *= -1f;
		}
		else
			cam = Camera.main;
		
		if ( cam != null )
		{
			t.rotation = cam != null ? cam.transform.rotation * Quaternion.Euler( 0f, 180f, 0f ) : Quaternion.identity;
			t.position = t.parent.position + scale;
		}
	}
}
