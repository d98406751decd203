/*
 * Every frame, turns the button's BoxCollider off while TutorialStoreController exists and is
 * enabled, and back on otherwise.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial Collider Controller")]
public class TutorialColliderController : MonoBehaviour {
	public GameObject button;
	BoxCollider boxCollider;
	void  Update (){
		DisableCollider();
	}
	
	void DisableCollider()
	{
		// Fetched anew each frame, and nothing is changed if the button has no BoxCollider.
		boxCollider = button.GetComponent<BoxCollider>();
		if(boxCollider)
		{
			if(TutorialStoreController.Instance != null && TutorialStoreController.Instance.enabled)
			{
				boxCollider.enabled = false;
				
			}
			else
			{
				boxCollider.enabled = true;
			}
		}
	}
}
