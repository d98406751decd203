/*
 * On iPad 3 devices, swaps the sibling UISprite to the BottomIcons material and this textureRect,
 * once in Awake.
 */
using UnityEngine;

public class UISpriteIPad3Setting : MonoBehaviour
{
	public Rect textureRect;
	
	void Awake()
	{
		if( Tools.IsIPad3Device() )
		{
			UISprite sprite = gameObject.GetComponent<UISprite>();
			if( sprite )
			{
				sprite.material = Resources.Load("Materials/BottomIcons",typeof(Material)) as Material;
				sprite.textureRect = textureRect;
			}
		}
	}
}
