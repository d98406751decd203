/*
 * On click, sets the tutorial manager's alternate start index to -1.
 */
using UnityEngine;

public class ResetAlternateTutorialIndex : MonoBehaviour {

	public void OnClick () 
	{
		if(TutorialManager.Instance != null)
		{
			TutorialManager.Instance.mAlternateStartIndex = -1;			
		}		
	}
}
