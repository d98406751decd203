using UnityEngine;

[AddComponentMenu("Game/Click to Move")]
public class ClickToMove : MonoBehaviour
{
	public GameObject clickIcon;
	public string	clickSoundString;
	
	private Movement mMovement;
	/// <summary>
	/// Starts true, so RemoveTapDelegate still unsubscribes if OnDisable runs before OnEnable has
	/// set it.
	/// </summary>
	private bool mDelegateAdded = true;

	void Start ()
	{
		// Get the movement script in children
		mMovement = GetComponentInChildren<Movement>();
		
		// Add movement script if it doesn't exist
		if (mMovement == null) mMovement = gameObject.AddComponent<Movement>();
	}
	
	void OnEnable()
	{
		// The static tap event holds this component; it must be removed on disable or destroy, or
		// taps would reach a destroyed object.
		ClickToMoveSurface.AddTapDelegate(new ClickToMoveSurface.OnTapDelegate(OnTapDelegate));
		mDelegateAdded = true;
	}
	
	void OnDisable()
	{
		RemoveTapDelegate();
	}
	
	void RemoveTapDelegate()
	{
		if(mDelegateAdded)
		{
			// A new delegate for the same method and target is equal to the one that was added, so
			// -= removes it.
			ClickToMoveSurface.RemoveTapDelegate(new ClickToMoveSurface.OnTapDelegate(OnTapDelegate));
			mDelegateAdded = false;
		}
	}

	void OnDestroy()
	{
		RemoveTapDelegate();
	}
	
	void OnTapDelegate(Vector2 screenPos)
	{
		if (Camera.main != null)
		{
			// The z of the screen position is this object's depth from the camera, so the point lies on its plane.
			// Passability is judged on its x and y.
			float depth = Camera.main.WorldToScreenPoint(transform.position).z;
			Vector3 point = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, depth));
			
			// Don't move into blocked areas
			if (PathFinding.Instance == null || PathFinding.Instance.IsPassable(point))
			{
				mMovement.MoveTo(point, null);
				
				// Spawn a clickIcon wherever ends up being clicked on
				if (clickIcon != null) Instantiate(clickIcon, point, Quaternion.identity);
				
				// Play the click sound
				if (GlobalAudioListener.instance != null)
				{
					GlobalAudioListener.instance.Play(clickSoundString, 1f);
				}
			}

		}
	}
}
