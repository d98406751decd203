/*
 * Keeps a jewelry box's child click sound, highlight and sparkle effect switched off until the
 * tutorial manager reports the merge-items tutorial as completed or currently active, then turns
 * all three on one time.
 */
using UnityEngine;

public class DisableJewelryBox : MonoBehaviour 
{
	private PlaySoundOnClick soundOnClick;
	private Highlight hLight;
	private ClothingRackFX sparkle;
	private bool JBoxEnabled; //within the Tutorial itself
	
	// Use this for initialization
	void Start () 
	{
		soundOnClick = this.gameObject.GetComponentInChildren<PlaySoundOnClick>();
		if(soundOnClick){
			soundOnClick.audioClipString = string.Empty;
		}
		
		hLight = this.gameObject.GetComponentInChildren<Highlight>();
		if(hLight){
			hLight.enabled = false;
		}
		
		sparkle = this.gameObject.GetComponentInChildren<ClothingRackFX>();
		if(sparkle){
			sparkle.enabled = false;
		}
	}
	
	void Update(){
		// Checked every frame until the switch-on happens; JBoxEnabled then latches so the sound
		// clip and components are never reassigned again.
		if(!JBoxEnabled && TutorialManager.Instance && 
			(TutorialManager.Instance.MergeItemsTutorialCompleted || 
				TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.MergingItems)){
			if(soundOnClick){
				soundOnClick.audioClipString = "sfx_menu_confirm";
			}
			
			if(hLight){
				hLight.enabled = true;
			}
			
			if(sparkle){
				sparkle.enabled = true;
			}
			JBoxEnabled = true;
		}
		else if(!JBoxEnabled && !sparkle){
			sparkle = this.gameObject.GetComponentInChildren<ClothingRackFX>();
			if(sparkle){
				sparkle.enabled = false;
			}
		}
	}
}
