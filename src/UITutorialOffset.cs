/*
 * Shifts this object by offset from its Awake-time local position while the player's tutorial
 * stage lies within minLevel to maxLevel inclusive, and restores it otherwise, checking on enable
 * and every frame.
 */
using UnityEngine;

[AddComponentMenu("UI/Tutorial Position Offset")]
public class UITutorialOffset : MonoBehaviour
{
	public PlayerStats.TutorialStage minLevel;
	public PlayerStats.TutorialStage maxLevel;
	
	[HideInInspector] public Vector3 initial;
	public Vector3 offset;
	
	void Awake()
	{
		initial = gameObject.transform.localPosition;
	}
	
	void OnEnable()
	{
		SetPosition();
	}
	
	void Update () 
	{
		SetPosition();
	}
	
	void SetPosition()
	{
		if (PlayerStats.Instance != null)
		{
			int	level = (int)PlayerStats.Instance.tutorialStage;
			bool show = (level >= (int)minLevel && level <= (int)maxLevel);
			
			if (show)
				gameObject.transform.localPosition = initial+offset;
			else
				gameObject.transform.localPosition = initial;
		}
	}
}
