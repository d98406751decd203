/*
 * Disables this object's AudioListener when a global listener exists, then removes this script;
 * the listener component itself stays.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
[AddComponentMenu("Game/Local Audio Listener")]
public class LocalAudioListener : MonoBehaviour
{
	void Start ()
	{
        if (GlobalAudioListener.instance != null)
        {
            AudioListener listener = GetComponent<AudioListener>();
            listener.enabled = false;
        }

		DestroyImmediate(this);
	}
};
