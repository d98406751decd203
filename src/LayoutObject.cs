/*
 * Target of Layout's save and restore: ApplyLayout sets this object's local position, rotation and
 * scale to the stored values.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/LayoutObject")]
public class LayoutObject : MonoBehaviour
{
	public void ApplyLayout(Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		transform.localPosition = localPosition;
		transform.localRotation = localRotation;
		transform.localScale = localScale;
	}
}
