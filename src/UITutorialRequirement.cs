/*
 * Enables the listed scripts only while the tutorial stage is within minLevel to maxLevel
 * inclusive, rechecking every frame; Awake disables them first.
 */
using UnityEngine;

[AddComponentMenu("UI/Tutorial Requirement")]
public class UITutorialRequirement : MonoBehaviour
{
	public PlayerStats.TutorialStage minLevel;
	public PlayerStats.TutorialStage maxLevel;
	
	public MonoBehaviour[] affectedScripts;
	
	void Awake()
	{
		foreach(MonoBehaviour mono in affectedScripts)
		{
			mono.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Without a PlayerStats instance the scripts keep their last state, which is disabled
		// until the first check succeeds.
		if (affectedScripts != null && PlayerStats.Instance != null)
		{
			int	level = (int)PlayerStats.Instance.tutorialStage;
			bool show = (level >= (int)minLevel && level <= (int)maxLevel);
			
			if(affectedScripts != null)
			{
				foreach(MonoBehaviour mono in affectedScripts)
				{
					if(mono != null)
						mono.enabled = show;
				}
			}
		}	
	}
}
