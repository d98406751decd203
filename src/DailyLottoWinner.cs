/*
 * Fills the winner panel for non-clothing prizes: shows the prize text, sets the image state from
 * the prize type name and hides the clothing thumbnail; prizes with an item id are left untouched.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Daily Lotto/Daily Lotto Winner")]
public class DailyLottoWinner : MonoBehaviour
{
	public UIPanelManager panelManager;
	public SpriteText prizeText;
	public SpriteText clothingPrizeText;
	public Transform store;
	public UIStateToggleBtn image;
	public SimpleSprite clothingThumbnail;
	
	public void Populate(Prize prize, int multiplier)
	{
		if (prize.itemID == -1)
		{
			if (clothingPrizeText != null)
			{
				clothingPrizeText.Hide(true);
			}
			
			if (prizeText != null)
			{
				prizeText.Hide(false);
		
				// Diamonds show the raw amount; other types use the prize's own description.
				if (prize.type == Prize.Type.Diamonds)
				{
					prizeText.Text = prize.amount.ToString();
				}
				else
				{
					prizeText.Text = prize.ItemDescription();
				}
			}
			
			image.SetToggleState(prize.type.ToString());
			
			if (clothingThumbnail != null)
			{
				GameObject theObject = clothingThumbnail.gameObject;
				if (theObject != null)
				{
					theObject.active = false;
				}
			}
		}
	}
}
