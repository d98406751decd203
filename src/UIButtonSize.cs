/*
 * Sets every UIBorderedSprite under this object, inactive ones included, to 200 (Medium) or 250
 * (Long) wide and 50 high, in both its transform scale and its size.
 */
using UnityEngine;

[AddComponentMenu("UI/Button Size")]
public class UIButtonSize : MonoBehaviour
{
	public enum ButtonSize
	{
		Medium,
		Long
	};
	public void SetSize(ButtonSize size)
	{
		UIBorderedSprite[] borders = gameObject.GetComponentsInChildren<UIBorderedSprite>(true);
		
		foreach(UIBorderedSprite border in borders)
		{
			switch(size){
			case ButtonSize.Medium:
			{
				border.transform.localScale = new Vector3(200,50,1);
				border.size = new Vector2(200,50);
				break;
			}
			case ButtonSize.Long:
			{
				border.transform.localScale = new Vector3(250,50,1);
				border.size = new Vector2(250,50);
				break;
			}
			}
		}
	}
}
