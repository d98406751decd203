/*
 * Plays the named clip through the global audio listener on click (on by default), on release, or
 * both. Nothing plays while the component is disabled or no listener exists.
 */
using UnityEngine;

[AddComponentMenu("UI/Click Sound")]
public class UIClickSound : MonoBehaviour
{
	public string clipName;
	public bool overrideSoundOption = false;
	
	public bool soundOnUnpress = false;
	public float volume = 1.0f;
	public bool soundOnClick = true;
	
	public void OnClick()
	{
		if(enabled && soundOnClick && GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(clipName, volume, overrideSoundOption);
		}
	}
	
	public void OnUnpress()
	{
		if(enabled && soundOnUnpress && GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(clipName, volume, overrideSoundOption);
		}
	}
}
