using UnityEngine;

public class MagazineRackTutorialArrow : MonoBehaviour {

	bool isArrowVisible = false;
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The flag limits the setup to once, even while quest 10 stays active.
		if(PlayerQuests.Instance && PlayerQuests.Instance.IsQuestActive(10) && !isArrowVisible) {
			//this also requires resetting the sine movement that is attached to it.
			Vector3 trans = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3(trans.x,trans.y,3);

			SineMovement oldSineComp = gameObject.GetComponent<SineMovement>();
			if (oldSineComp) {
				// The old component goes immediately so it cannot keep moving the arrow from its
				// former base position.
				DestroyImmediate(oldSineComp);
			}
			
			//set up the new sine movement component
			SineMovement sinComp = gameObject.AddComponent<SineMovement>();
			sinComp.movement = new Vector3(0,0.3f,0);
			sinComp.factor = 5;
			
			//set flag so we are not initializing this component again.
			isArrowVisible = true;
		} else if((PlayerQuests.Instance && PlayerQuests.Instance.IsQuestCompleted(10))) {
			// Once quest 10 is complete, the arrow removes itself for good.
			DestroyImmediate(gameObject);
		}
	}
}
