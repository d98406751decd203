using UnityEngine;

public class UpdateTutorial : MonoBehaviour{
		
	// Update is called once per frame in LateUpdate
	void LateUpdate (){
		// LateUpdate lets the tutorial update after other scripts have run this frame.
		if((TutorialController.Instance)){
			TutorialController.Instance.UpdateTutorial();
		}
	}	
}
