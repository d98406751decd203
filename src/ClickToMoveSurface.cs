using UnityEngine;


/// <summary>
/// Make sure when you use this script you either:
///		- Use an seperate layer/object with the script cut out of the ground to allow movement of the ground plane without showing up as mouse events
///		- Use a layer mask to allow only clicking on this plane to generate click events
/// </summary>

[AddComponentMenu("Game/Click to Move Surface (exclusion)")]
public class ClickToMoveSurface : MonoBehaviour
{
	/// <summary>
	/// Static multicast event shared by every surface; any surface that receives a tap notifies all
	/// subscribers.
	/// </summary>
	public delegate void OnTapDelegate(Vector2 screenPos);
	static OnTapDelegate mOnTapDelegate;

	Collider mCollider;

	// Use this for initialization
	void Start ()
	{
		mCollider = collider;
		if (mCollider == null)
		{
			Debug.LogError("Error: ClickToMoveSurface object does not have a collider");
		}

	}
	
	static public void AddTapDelegate(OnTapDelegate del)
	{
		mOnTapDelegate += del;
	}
	
	static public void RemoveTapDelegate(OnTapDelegate del)
	{
		mOnTapDelegate -= del;
	}
	
	/// <summary>
	/// Invoked by name through a message from the input system rather than called directly in this
	/// class.
	/// </summary>
	void EmulatedOnMouseTap (Vector2 screenPos)
	{
		if (mOnTapDelegate != null)
		{
			mOnTapDelegate(screenPos);
		}
	}
	
}
