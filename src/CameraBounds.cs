/*
 * Clamps a camera vertically between two polylines of local-space points. UpdateEdges turns each
 * point list into world-space segments. GetDeltaY finds where those segments cross the vertical
 * line through the screen's center and works out how far to move the camera, up to lift the lower
 * line out of view or down to keep the top under the upper line. ClampCameraPosition adds that
 * offset to the camera's y.
 */
using UnityEngine;

/// <summary>
/// Keeps cameras within lower and upper bounds.
/// </summary>

[AddComponentMenu("Game/Pan Camera")]
public class CameraBounds : MonoBehaviour
{
	private class Edge
	{
		public Vector2 start;
		public Vector2 end;
		
		public Vector2 direction;
		public float length;
		
		public Edge(Vector2 theStart, Vector2 theEnd)
		{
			start = theStart;
			end = theEnd;
			direction = end - start;

			length = direction.magnitude;
			if (length > 0) {
				direction = direction / length;
			}
		}
	}
#region Variables
	public Vector2[] lowerBounds = new Vector2[0];
	public Transform lowerBoundsTransform;
	
	public Vector2[] upperBounds = new Vector2[0];
	public Transform upperBoundsTransform;
	
	private Edge[] mLowerEdges = new Edge[0];
	private Edge[] mUpperEdges = new Edge[0];

	public bool alwaysDrawGizmos = false;
	private Vector3[] mGizmoCameraCorners = new Vector3[4];
	#endregion




	// Use this for initialization
	void Start ()
	{
		// Edges keep the world positions from the last UpdateEdges call, made here and when gizmos
		// are drawn, so a bounds transform moved later takes effect only after another call.
		UpdateEdges();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void UpdateEdges(Vector2[] points, ref Edge[] edges, Transform overrideTransform)
	{
		if (points != null && points.Length >= 2)
		{
			// N points give N-1 segments joining neighbours, and fewer than two points leave no
			// edges and no clamping on that side.
			edges = new Edge[points.Length - 1];
			for (int i = 0; i < points.Length - 1; i++)
			{
				edges[i] = new Edge(GetWorldPoint(points[i], overrideTransform), GetWorldPoint(points[i+1], overrideTransform));
			}
		}
		else
		{
			edges = new Edge[0];
		}
	}
	
	void UpdateEdges ()
	{
		UpdateEdges(lowerBounds, ref mLowerEdges, lowerBoundsTransform);
		UpdateEdges(upperBounds, ref mUpperEdges, upperBoundsTransform);
	}
	
	private Vector3 GetWorldPoint(Vector3 localSpacePoint, Transform overrideTransform)
	{
		if (overrideTransform != null)
		{
			return overrideTransform.TransformPoint(localSpacePoint);
		}
		else
		{
			return transform.TransformPoint(localSpacePoint);
		}
	}
	
	
	private void OnDrawGizmos()
	{
		if (alwaysDrawGizmos)
		{
			OnDrawGizmosSelected();
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		UpdateEdges();
		
		Vector3[] lowerLine = new Vector3[lowerBounds.Length];
		for (int i = 0; i < lowerBounds.Length; i++)
			lowerLine[i] = GetWorldPoint(lowerBounds[i], lowerBoundsTransform);
		DrawLine(lowerLine, false);
		
		Vector3[] upperLine = new Vector3[upperBounds.Length];
		for (int i = 0; i < upperBounds.Length; i++)
			upperLine[i] = GetWorldPoint(upperBounds[i], upperBoundsTransform);
		DrawLine(upperLine, false);
		
		DrawLine(mGizmoCameraCorners, true);
	}
	
	void DrawLine (Vector3[] points, bool connectFirstAndLast)
	{
		if (points != null && points.Length >= 2)
		{
			for (int i = 0; i < points.Length - 1; i++)
			{
				Gizmos.DrawLine(points[i], points[i+1]);
			}
			if (connectFirstAndLast)
				Gizmos.DrawLine(points[points.Length -1], points[0]);
		}
	}
	
	private float GetDeltaY(Camera cam)
	{
		float deltaY = 0;
		
		
		
		Vector3 lowerPointAtScreenCenter = cam.ViewportToWorldPoint(new Vector3(0.5f, 0, 0));
		lowerPointAtScreenCenter.z = 0;
		Vector3 upperPointAtScreenCenter = cam.ViewportToWorldPoint(new Vector3(0.5f, 1, 0));
		upperPointAtScreenCenter.z = 0;
		
		//generate rays for testing
		Vector3[] testRaySource = new Vector3[]
		{
			cam.ViewportToWorldPoint(new Vector3(0.5f, -5, 0)),
			cam.ViewportToWorldPoint(new Vector3(0.5f, 6, 0)),

		};
		for (int i = 0; i < testRaySource.Length; i++)
			testRaySource[i].z = 0;
		
		// The box has zero width and reaches from five screen heights below the bottom to five
		// above the top, so edge rays hit it only where they cross the screen's center column.
		Bounds testArea = new Bounds();
		testArea.center = Vector3.Lerp(testRaySource[0], testRaySource[1], 0.5f);
		testArea.Encapsulate(testRaySource[0]);
		testArea.Encapsulate(testRaySource[1]);
		Bounds[] boundsArray = new Bounds[]
		{
			testArea
		};
		float maxY = upperPointAtScreenCenter.y;
		
		float maxLower = float.MinValue;
		for (int i = 0; i < mLowerEdges.Length; i++)
		{
			Edge edge = mLowerEdges[i];
			
			Ray edgeRay = new Ray(edge.start, edge.direction);
			for (int j = 0; j < boundsArray.Length; j++)
			{
				float dist = 0;
				// Only hits within the segment count, and the highest crossing wins; with none,
				// the screen bottom is used, so the lower side asks for no move.
				if (boundsArray[j].IntersectRay(edgeRay, out dist) 
					&& dist < edge.length)
				{
					Vector3 sectPoint = edgeRay.GetPoint(dist);
					maxLower = Mathf.Max(maxLower, sectPoint.y);
				}
			}
		}
		if (maxLower == float.MinValue)
			maxLower = lowerPointAtScreenCenter.y;
		// The value is positive when the lower line sits above the screen bottom: with the bottom
		// at y 0 and a crossing at 2, deltaY is 2 and the camera moves up 2.
		deltaY = Mathf.Max(deltaY, maxLower - lowerPointAtScreenCenter.y);
		
		// The upper line is consulted only when the lower one needs no move, so the lower bound
		// takes priority.
		if (deltaY == 0)
		{
			float outerHeight = upperPointAtScreenCenter.y - lowerPointAtScreenCenter.y;
			float adjustedMaxUpper = maxLower + outerHeight;

			
			for (int i = 0; i < mUpperEdges.Length; i++)
			{
				Edge edge = mUpperEdges[i];

				Ray edgeRay = new Ray(edge.start, edge.direction);
				for (int j = 0; j < boundsArray.Length; j++)
				{
					float dist = 0;
					if (boundsArray[j].IntersectRay(edgeRay, out dist) 
						&& dist < edge.length)
					{
						Vector3 sectPoint = edgeRay.GetPoint(dist);
						// Takes the lowest crossing, but no lower than the lower crossing plus the
						// screen height: with bottom 0, top 10, a lower crossing at -3 and an
						// upper one at 8, maxY is 8 and deltaY is -2. With no lower crossing, that
						// floor equals the current top, so no downward move results.
						maxY = Mathf.Max(Mathf.Min(maxY, sectPoint.y), adjustedMaxUpper);
					}
					
				}
			}
			deltaY = Mathf.Min(deltaY, maxY - upperPointAtScreenCenter.y);
		}
		return deltaY;
	}
	
	public void ClampCameraPosition(Camera cam)
	{
		if (!cam)
		{
			return;
		}
		
		float deltaY = GetDeltaY(cam);
		
		Transform t = cam.gameObject.transform;
		Vector3 pos = t.position;
		pos.y += deltaY;
		t.position = pos;
	}
}
