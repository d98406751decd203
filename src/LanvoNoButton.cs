/*
 * Passes a button click straight to LanvoNoNetwork.StartLanvoNoUI.
 */
using UnityEngine;

public class LanvoNoButton : MonoBehaviour
{
	public void OnClick()
	{
		LanvoNoNetwork.StartLanvoNoUI();
	}
}
