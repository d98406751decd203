/*
 * On wake, turns every child widget, box collider and mesh renderer on during the picture-taking
 * tutorial or once quest 71 is completed, and off otherwise.
 */
using UnityEngine;

public class EnableCameraButton : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		
		if((TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures)
			|| (PlayerQuests.Instance != null && PlayerQuests.Instance.questsCompleted.Contains(71))){
			UITools.EnableRecursive(this.gameObject, true);
		}
		else{
			UITools.EnableRecursive(this.gameObject, false);	
		}
	}
}
