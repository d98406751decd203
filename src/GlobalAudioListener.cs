/*
 * Keeps a small pool of AudioSources on the listener object and moves that object each frame to
 * the main camera, or to the loading screen's camera when there is no main camera. Start sets the
 * static instance and creates the pool, so every Play call made before Start returns null. Each
 * play takes the first idle pooled source and scales its volume by sfxVolume. Clips are passed in
 * directly or loaded by name from Resources under "Sounds/SFX/" or "Sounds/Music/", and each path
 * is gated by a Settings option. The delayed variants wait in a coroutine and then call the
 * immediate overloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(AudioListener))]
public class GlobalAudioListener : MonoBehaviour {
	/// <summary>
	/// Number of AudioSources that Start adds to the pool.
	/// </summary>
	public const int MAX_SOUNDS = 5;
	public const int HIGHEND_MAX_SOUNDS = 30;
	/// <summary>
	/// Global multiplier on every requested volume, e.g. volume 0.8 with sfxVolume 0.5 plays at
	/// 0.4.
	/// </summary>
	public static float sfxVolume = 1.0f;

	/// <summary>
	/// Assigned in Start rather than Awake, so instance stays null until this component's first
	/// Start.
	/// </summary>
	static GlobalAudioListener mInstance = null;
	public static GlobalAudioListener instance { get { return mInstance; } }

	Transform mTrans;
	AudioSource[] mSources;

	void Start()
	{
		mInstance = this;
		mTrans = transform;

		for (int i = 0, imax = MAX_SOUNDS; i < imax; ++i)
			gameObject.AddComponent<AudioSource>();

		// Collects every AudioSource on the object, including any that were already attached, so
		// the pool can hold more than MAX_SOUNDS sources.
		mSources = GetComponents<AudioSource>();
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	void LateUpdate()
	{
		Camera cam = Camera.main;
		// Falls back to a Camera on the loading screen object when the scene has no main camera.
		if (cam == null && LoadingScreen.Instance != null)
		{
			cam = LoadingScreen.Instance.GetComponent<Camera>();
		}

		Transform ct = cam == null ? null : cam.transform;

		if (ct != null)
		{
			// Copying the camera's pose makes listener-relative sound follow the viewpoint; when
			// no camera is found, the last pose is kept.
			mTrans.position = ct.position;
			mTrans.rotation = ct.rotation;
		}
	}

	/// <summary>
	/// The delay runs as a coroutine on this component, so Unity drops the pending sound if the
	/// object is deactivated or destroyed first.
	/// </summary>
	public void Play (AudioClip clip, float volume, float delay)
	{
		StartCoroutine(PlayWithDelay(clip, volume, delay));
	}

	IEnumerator PlayWithDelay(AudioClip clip, float volume, float delay)
	{
		yield return new WaitForSeconds(delay);
		Play(clip, volume);
	}

	public void Play (string clip, float volume, float delay)
	{
		StartCoroutine(PlayWithDelay(clip, volume, delay));
	}

	IEnumerator PlayWithDelay(string clip, float volume, float delay)
	{
		yield return new WaitForSeconds(delay);
		Play(clip, volume);
	}

	public AudioSource Play(string clip, float volume = 1f)
	{
		return Play(clip, volume, false, false);
	}

	public AudioSource Play(string clip, float volume, bool overrideSoundOption)
	{
		return Play(clip, volume, false, overrideSoundOption);
	}

	/// <summary>
	/// The SoundOn setting blocks playback unless overrideSoundOption is set.
	/// </summary>
	public AudioSource Play(string clip, float volume, bool loop, bool overrideSoundOption)
	{
		if (!Settings.GetOption(Settings.Options.SoundOn) && !overrideSoundOption)
			return null;

		return PlayAudioClip(clip, volume, loop, overrideSoundOption, "Sounds/SFX/");
	}
	
	public AudioSource PlayMusic(string clip, float volume)
	{
		if (!Settings.GetOption(Settings.Options.MusicOn))
			return null;

		return PlayAudioClip(clip, volume, true, false, "Sounds/Music/");
	}

	/// <summary>
	/// A free source is chosen before the clip is loaded. When every source is busy, the method
	/// returns null. When the resource is missing, it logs a warning and still returns the idle
	/// source without having played anything.
	/// </summary>
	public AudioSource PlayAudioClip(string clip, float volume, bool loop, bool overrideSoundOption, string resourcePath)
	{
		if (mSources != null)
		{
			// Find an empty slot
			AudioSource sc = null;
			// Scans in pool order and takes the first source that is not playing, so earlier
			// sources are reused first.
			for  (int i = 0; i < mSources.Length; ++i)
			{
				if (!mSources[i].isPlaying)
				{
					sc = mSources[i];
					break;
				}
			}
			if (sc == null) return null;
			// Load the clip and start playing it
			AudioClip ac = Resources.Load(resourcePath + clip, typeof(AudioClip)) as AudioClip;
			if (ac != null)
			{
				sc.clip = ac;
				// With override on and sfxVolume at or below 0, the raw volume is used, so forced
				// sounds stay audible when effects are muted.
				if(overrideSoundOption && sfxVolume <= 0)
					sc.volume = volume;
				else
					sc.volume = volume * sfxVolume;
				sc.Play();
				// Loop is applied after Play on the same source, and it stays set until that
				// source is reused.
				sc.loop = loop;
			}
			else
				Debug.LogWarning("could not find audioclip: " + resourcePath + clip);

			return sc;
		}
		return null;
	}


	public AudioSource Play(AudioClip clip, float volume)
	{
		return Play(clip, volume, false, false);
	}

	public AudioSource Play(AudioClip clip, float volume, bool overrideSoundOption)
	{
		return Play(clip, volume, false, overrideSoundOption);
	}

	/// <summary>
	/// Unlike the string path, this overload logs a warning when no source is free, and it returns
	/// null for a null clip.
	/// </summary>
	public AudioSource Play(AudioClip clip, float volume, bool loop, bool overrideSoundOption)
	{
		if (!Settings.GetOption(Settings.Options.SoundOn) && !overrideSoundOption)
			return null;

		if (mSources != null && clip != null)
		{
			// Find an empty slot
			AudioSource sc = null;
			for  (int i = 0; i < mSources.Length; ++i)
			{
				if (!mSources[i].isPlaying)
				{
					sc = mSources[i];
					break;
				}
			}
			if (sc != null)
			{
				sc.clip = clip;
				if(overrideSoundOption && sfxVolume <= 0)
					sc.volume = volume;
				else
					sc.volume = volume * sfxVolume;
				sc.Play();
				sc.loop = loop;
			}
			else
				Debug.LogWarning("not enough audio sources!");

			return sc;
		}
		return null;
	}

	public void PlayLoop(AudioClip clip, float volume)
	{
		Play(clip, volume, true, false);
	}

	/// <summary>
	/// Compares clip references over the whole pool and stops each source holding that clip;
	/// stopping an idle source has no effect.
	/// </summary>
	public void StopSound(AudioClip clip)
	{
		if (mSources != null)
		{
			for  (int i = 0; i < mSources.Length; ++i)
			{
				if (mSources[i].clip == clip) mSources[i].Stop();
			}
		}
		
	}
	
	public void StopAllSound()
	{
		if (mSources != null)
		{
			for  (int i = 0; i < mSources.Length; ++i)
			{
				mSources[i].Stop();
			}
		}
	}

	public void StopSound(AudioSource source)
	{
		if (mSources != null)
		{
			for  (int i = 0; i < mSources.Length; ++i)
			{
				if (mSources[i] == source) mSources[i].Stop();
			}
		}
	}

	/// <summary>
	/// Also returns true before Start, while mSources is still null.
	/// </summary>
	public bool AllSoundsStopped()
	{
		if (mSources != null)
		{
			for (int i = 0; i < mSources.Length; ++i)
			{
				if (mSources[i].isPlaying)
					return false;
			}
		}

		return true;
	}

	/// <summary>
	/// First stops looping sources in the pool, then stops every looping AudioSource on the active
	/// objects found in the scene, which includes the pool again.
	/// </summary>
	public void StopLoopingSounds()
	{
		if (mSources != null)
		{
			for (int i = 0; i < mSources.Length; ++i)
			{
				if (mSources[i].isPlaying && mSources[i].loop)
					mSources[i].Stop();
			}
		}

		AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource source in audioSources)
		{
			if (source.loop)
			{
				source.Stop();
			}
		}
	}
}
