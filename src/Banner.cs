/*
 * Slides a quest banner in through its UIPanel; Reset moves it to local x 1000, but only when
 * Awake found a UIPanel.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Quest/Banner")]
public class Banner : MonoBehaviour
{

	public SpriteText text;

	void Awake () 
	{
		panel = GetComponent<UIPanel>();
	}
	
	private UIPanel panel;
	
	public void Show()
	{
		if (panel != null)
		{
			panel.BringIn();
		}
	}
	
	public void Reset()
	{
		if (panel != null)
		{
			gameObject.transform.localPosition = new Vector3(1000, 0, 0);
		}
	}
}
