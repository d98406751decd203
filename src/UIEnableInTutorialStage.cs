/*
 * Each frame, shows this object and its children only while the tutorial stage is within the
 * chosen range, or only outside it when inverse is set.
 */
using UnityEngine;

[AddComponentMenu("UI/Enable In Tutorial Stage")]
public class UIEnableInTutorialStage : MonoBehaviour
{
	public PlayerStats.TutorialStage minLevel;
	public PlayerStats.TutorialStage maxLevel;
	public bool inverse = false;
	
	void Awake () {
	}

	void Update ()
	{
		if (PlayerStats.Instance != null)
		{
			int stage = (int)PlayerStats.Instance.tutorialStage;
			// Both bounds are inclusive; if minLevel exceeds maxLevel, active is never true.
			bool active = (stage >= (int)minLevel && stage <= (int)maxLevel);

			if(inverse)
				UITools.EnableRecursive(gameObject, !active);
			else
				UITools.EnableRecursive(gameObject, active);
		}
	}
}
