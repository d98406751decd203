/*
 * Plays the assigned clip once through the given source on click, only when sound is on and all
 * three references are set.
 */
using UnityEngine;

[AddComponentMenu("UI/Language Click Sound")]
public class UILanguageClickSound : MonoBehaviour
{
	public AudioListener listener;
	public AudioSource source; 
	public AudioClip clip;

	public void OnClick()
	{
        if (clip != null && listener != null && source != null && Settings.GetOption(Settings.Options.SoundOn))
		{
			source.clip = clip;
			source.loop = false;
			source.Play();
		}
	}
}
