using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/Back From Tutorial")]

public class BackFromTutorial : MonoBehaviour {
	private bool mPlayerUpdated = false;	// Set the player up on next frame

	/// <summary>
	/// The work runs on the first Update rather than in Start, so Player.Instance is set up first.
	/// The component then removes itself.
	/// </summary>
	void Update()
	{
		if(!mPlayerUpdated)
		{
			mPlayerUpdated = true;

            ClickToMove clickToMove = Player.Instance.gameObject.GetComponent<ClickToMove>();
			if(clickToMove != null)
				clickToMove.enabled = true;

			DestroyImmediate(this); // This script is no longer needed
		}
	}
}
