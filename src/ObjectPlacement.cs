/*
 * Applies one of three stored local transforms to its object on Awake, then removes this
 * component.
 */
using UnityEngine;
 
[System.Serializable]
public class ObjectPlacement : MonoBehaviour
{
	public enum LayoutStyle
	{
		iPhone,
		iPad,
		Android,
		Max
	};

	public Vector3 iPhonePosition;
	public Vector3 iPhoneEulerAngles;
	public Vector3 iPhoneScale;

	public Vector3 iPadPosition;
	public Vector3 iPadEulerAngles;
	public Vector3 iPadScale;

	public Vector3 androidPosition;
	public Vector3 androidEulerAngles;
	public Vector3 androidScale;

	/// <summary>
	/// Static, so the value set in Awake is shared by all instances.
	/// </summary>
	public static LayoutStyle layout = LayoutStyle.iPad;

	void Awake()
	{
		//platform specific transform placement
		layout = LayoutStyle.iPad;
		// layout is set to iPad just above, so only the iPad values are applied here; Max matches
		// no case.
		switch (layout)
		{
			case LayoutStyle.iPhone:
				{
					gameObject.transform.localPosition = iPhonePosition;
					gameObject.transform.localEulerAngles = iPhoneEulerAngles;
					gameObject.transform.localScale = iPhoneScale;
				}
				break;
			case LayoutStyle.iPad:
				{
					gameObject.transform.localPosition = iPadPosition;
					gameObject.transform.localEulerAngles = iPadEulerAngles;
					gameObject.transform.localScale = iPadScale;
				}
				break;
			case LayoutStyle.Android:
				{
					gameObject.transform.localPosition = androidPosition;
					gameObject.transform.localEulerAngles = androidEulerAngles;
					gameObject.transform.localScale = androidScale;
				}
				break;
		}


		//make sure we do not blow up on reference
		DestroyImmediate (this);
	}
}
