using UnityEngine;

/// <summary>
/// Plays a sound effect when the object is clicked: an EZ GUI control's click, or a tap on a world
/// object. An empty clip name keeps it silent.
/// </summary>
public class PlaySoundOnClick : MonoBehaviour
{
	public string audioClipString = string.Empty;
	public float volume = 1f;

	void OnClick()
	{
		Play();
	}

	void EmulatedOnMouseTap(Vector2 screenPos)
	{
		Play();
	}

	void Play()
	{
		if (!string.IsNullOrEmpty(audioClipString) && GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(audioClipString, volume);
		}
	}
}
