/*
 * Moves the object to its position at Awake, plus the offset while isActive is true.
 */
using UnityEngine;


[AddComponentMenu("UI/UI Button Offset")]
public class UIButtonOffset : MonoBehaviour
{
	[HideInInspector] public Vector3 initial;
	public Vector3 offset;
	public bool isActive;

	void Awake()
	{
		initial = base.gameObject.transform.localPosition;
	}

	void OnEnable()
	{
		UpdatePosition();
	}

	void Update()
	{
		// Runs every frame, so other scripts that set localPosition are overwritten on the next
		// frame.
		UpdatePosition();
	}
	
	public void UpdatePosition()
	{
		if(isActive){
			base.gameObject.transform.localPosition = initial + offset;
		} else {
			base.gameObject.transform.localPosition = initial;
		}
	}
}
