/*
 * On click, calls Plugin_addServer.open_IGP_Freemium and does nothing else.
 */
using UnityEngine;

[AddComponentMenu("UI/Start IGP")]
public class UIStartIGP : MonoBehaviour
{
	void OnClick ()
	{
		Plugin_addServer.open_IGP_Freemium();
	}
}
