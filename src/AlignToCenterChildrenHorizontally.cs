using UnityEngine;

/// <summary>
/// Each LateUpdate, shifts container on x so the span from the leftmost to the rightmost label is
/// centred on this object.
/// </summary>
public class AlignToCenterChildrenHorizontally : MonoBehaviour {
public Transform leftmostChild;
public Transform rightmostChild;
public Transform container;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void  LateUpdate ()
	{
		// Text edges are added to the transform x; for example, edges at -2 and 6 give a centre of
		// 2, and a container at 5 gets an offset of 3.
		float f_LeftSide = leftmostChild.GetComponent<SpriteText>().TopLeft.x +
			leftmostChild.transform.position.x;
		float f_RightSide = rightmostChild.GetComponent<SpriteText>().BottomRight.x +
			rightmostChild.transform.position.x;
		float f_Distance = f_RightSide - f_LeftSide;
		float f_CenterPoint = f_LeftSide + f_Distance/2;
		float f_Offset = container.transform.position.x - f_CenterPoint;
		
		// compare this position with that object's position
		container.transform.position = new Vector3(gameObject.transform.position.x + f_Offset, container.transform.position.y, container.transform.position.z);
	}
}
