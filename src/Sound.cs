/*
 * Plays an AudioClip through an AudioSource that is added on first use. The static Play creates an
 * object at a position, attaches a Sound that destroys itself when done, and starts it; Update
 * then removes that object once its source stops playing.
 */
using UnityEngine;

/// <summary>
/// Simple script that plays a sound connected to it.
/// </summary>

[AddComponentMenu("Game/Sound")]
public class Sound : MonoBehaviour
{
	public AudioClip clip;
	public bool destroyGameObjectWhenDone = false;

	public float minRange = 20f;
	public float maxRange = 80f;
	
	AudioSource mSource;
	
	public bool Play ()
	{
        if (clip != null)
        {
            if (mSource == null)
            {
                mSource = gameObject.AddComponent<AudioSource>();
            }

            mSource.minDistance = 20f;
            mSource.maxDistance = 80f;
            mSource.clip = clip;
            mSource.Play();
            return true;
        }
        return false;
	}
	
	void Update ()
	{
		// mSource stays null until Play succeeds, so an object that never played is never
		// destroyed here.
		if (destroyGameObjectWhenDone && mSource != null && mSource.isPlaying == false)
		{
			DestroyImmediate(gameObject);
		}
	}
	
	static public void Play (AudioClip clip, Vector3 pos)
	{
        if (clip != null)
        {
            GameObject go = new GameObject("Sound");
            go.transform.position = pos;

            Sound snd = go.AddComponent<Sound>();
            snd.clip = clip;
            snd.destroyGameObjectWhenDone = true;
            snd.Play();
        } 
	}
}
