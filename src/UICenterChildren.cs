using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Lays the children of parentOfObjects out left to right, ordered by the first character of their
/// names, then shifts the parent so the row is centred on its own origin.
/// </summary>
public class UICenterChildren : MonoBehaviour
{
	public GameObject parentOfObjects;
	public float spacing = 0;
	
	List<Child> children = new List<Child>();
	private class Child
	{
		public GameObject obj;
		public float width;
	}
	/// <summary>
	/// Stays false until parentOfObjects has been set, so Update keeps retrying until the layout
	/// has run once.
	/// </summary>
	bool mUpdated = false;
	// Use this for initialization
	void Start ()
	{
		SetPositions();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!mUpdated)
			SetPositions();
	}
	
	void SetPositions()
	{
		if(parentOfObjects != null)
		{
			children.Clear();
			foreach (Transform child in parentOfObjects.transform)
			{
				Child current = new Child();
				current.obj = child.gameObject;
		
				Transform[] trans = child.gameObject.GetComponentsInChildren<Transform>();
				// Both bounds start at 0, so a child's width always spans its own local origin,
				// even if all its content lies to one side.
				float minX = 0;
				float maxX = 0;
				float temp;
				
				foreach(Transform t in trans)
				{
					SpriteText text = t.gameObject.GetComponent<SpriteText>();
					if(text && text.enabled)
					{
						minX = Mathf.Min(minX, (text.UnclippedTopLeft.x * t.localScale.x) + t.localPosition.x);
						maxX = Mathf.Max(maxX, (text.UnclippedBottomRight.x * t.localScale.x) + t.localPosition.x);
					}
				
					UIWidget widget = t.gameObject.GetComponent<UIWidget>();
					if(widget && widget.enabled)
					{
						// Any non-zero rotation uses the y scale as the horizontal extent instead
						// of the x scale.
						if(new Vector3(0,0,0).Equals(t.gameObject.transform.localRotation.eulerAngles))
						{
							temp = (t.localScale.x)/2;
							minX = Mathf.Min(minX, t.localPosition.x - temp);
							maxX = Mathf.Max(maxX, temp + t.localPosition.x);
						}
						else
						{
							temp = (t.localScale.y)/2;
							minX = Mathf.Min(minX, t.localPosition.x - temp);
							maxX = Mathf.Max(maxX, temp + t.localPosition.x);
						}
					}
				}
				current.width =  maxX - minX;

				//Items have to be sorted!!!! Before calculating scrolling positions
				children.Add(current);
			}
			children.Sort(SortChildByIndex);
			
			// Example: widths 100 and 60 with spacing 10 place the children at 0 and 110. The row
			// is 170 wide, so the parent moves to -85.
			float xPos = 0;
			foreach(Child child in children)
			{
				child.obj.transform.localPosition = new Vector3(xPos, 0, 0);
				xPos += (child.width + spacing);
			}
			//The reason that we need to subtract spacing is because
			//we add spacing to the xPos even after the last element.
			//Then we need to divide by 2 so that half of the object is
			//outside of the viewable area, like in the x center of the screen.
			float rightV = xPos - spacing;
			float neg = -rightV/2;
			parentOfObjects.transform.localPosition = new Vector3(neg, 0, 0);
			
			mUpdated = true;
		}
	}
	
	//Sorts children by the first character of their names.
	//ex. 1_collegedown = 1
	private static int SortChildByIndex(Child a, Child b)
	{
		// A child with an empty name sorts as 0. Any other name must start with a digit, or
		// int.Parse throws.
		int A = 0;
		int B = 0;
		if(a.obj.name.Length > 0)
			A = int.Parse(a.obj.name[0].ToString());
		if(b.obj.name.Length > 0)
			B = int.Parse(b.obj.name[0].ToString());
		
		return A - B;
	}
}
