/*
 * While enabled, suspends the player's random idle clips and adds a fitting-room set; on disable,
 * it destroys that set and resumes the original.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Animation/DressingRoomAnimations")]
public class DressingRoomAnimations : MonoBehaviour
{
	private bool mInitialized = false;

	private PlayRandomAnimations mDressingRoomAnimations = null;
	
	/// <summary>
	/// Called on deactivation
	/// </summary>
	private void OnDisable()
	{
		if (mDressingRoomAnimations)
		{
			// Removed at once so the search below finds the player's original component, not this
			// one.
			DestroyImmediate(mDressingRoomAnimations);
		}

		if (null != Player.Instance && null != Player.Instance.gameObject)
		{
			PlayRandomAnimations random = Player.Instance.gameObject.GetComponentInChildren<PlayRandomAnimations>();
			if (random)
			{
				random.Resume();
			}
		}
	}
	
	/// <summary>
	/// Called on every tick
	/// </summary>
	private void Update()
	{
		// Setup runs on the first Update only, and mInitialized is never cleared, so a re-enable
		// does not redo it.
		if (!mInitialized)
		{
			mInitialized = true;

			// Make sure random idle animations are suspended
			if (null != Player.Instance && null != Player.Instance.gameObject)
			{
				PlayRandomAnimations random = Player.Instance.gameObject.GetComponentInChildren<PlayRandomAnimations>();
				if (random)
				{
					random.Suspend();
				}
				// The added set uses NormalPriority, so its same-layer cleanup does not remove the
				// suspended LowPriority idle component.
				mDressingRoomAnimations = PlayRandomAnimations.Play(Player.Instance.gameObject, PlayRandomAnimations.Randomization.FittingRoomIdle);
			}
		}
	}
}
