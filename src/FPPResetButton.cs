/*
 * Shows a small unlabeled button in the bottom-right corner. Pressing it reveals Reset Game, which
 * sets profileVersion to 0, and Cancel; both buttons return to the hidden state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Temp/FPP Reset Button")]
public class FPPResetButton : MonoBehaviour
{
	bool readyToReset = false;

	void OnGUI()
	{
		if (!readyToReset)
		{
			if (GUI.Button(new Rect(
				Screen.width - 60, Screen.height - 40, 50, 30), "  "))
			{
				readyToReset = true;
			}
		}
		else
		{
			if (GUI.Button(new Rect(
				Screen.width - 110, Screen.height - 70, 100, 30), "Reset Game"))
			{
				Profile.Instance.profileVersion = 0;
				readyToReset = false;
			}
			if (GUI.Button(new Rect(
				Screen.width - 110, Screen.height - 40, 100, 30), "Cancel"))
			{
				readyToReset = false;
			}
		}
	}
}
