/*
 * Plays a scene's background tracks on AudioSources, one per entry in tracks, and works alongside
 * the device's own music player. Start may swap the first track's clip for holiday audio. Each
 * Update first runs a check of the device player's state, once after launch and once after each
 * resume. Then, once the loading screen is Ready, it gathers or adds sources and either restarts
 * stopped ones or applies the static volume. Pausing is counted by component: while any component
 * sits in mPausingComponents, Update does not restart stopped sources.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Scripts/Managers/Music")]
public class Music : MonoBehaviour
{
    public Track[] tracks;
    /// <summary>
    /// Global level read by Update every frame; values at or below 0.05 mute the sources instead of
    /// setting a level.
    /// </summary>
    public static float volume = 1f;
    
    /// <summary>
    /// Static, so the choice to keep the device player's music carries over to later Music
    /// instances.
    /// </summary>
    private static bool mUserMusicShouldPlay = false;

    /// <summary>
    /// The level last applied, compared with volume each frame to detect a change.
    /// </summary>
    private float mVolume = 1f;
    /// <summary>
    /// The clip last handed to Play(clip, vol); a different clip restarts sources that are still
    /// playing.
    /// </summary>
    private AudioClip mLast;
    private AudioSource[] mAudioSources;
    private List<MonoBehaviour> mPausingComponents = new List<MonoBehaviour>();

    /// <summary>
    /// Cleared on every application pause, so the device check runs again after resume.
    /// </summary>
    private bool mCheckedForIPODMusic = false;
    /// <summary>
    /// True only until the first application pause; after that, rechecks go through
    /// HandleInGameMusic.
    /// </summary>
    private bool mFromLaunch = true;

    [System.Serializable]
    public class Track
    {
        public AudioClip clip;
        public string artist;
        public string publisher;
        public float volume = 1.0f;
    }
    
    void Start()
    {
        // The street check runs second, so when both conditions hold the street ambience wins. A
        // clip that fails to load leaves the track unchanged.
        if (LoadingScreen.currentLevel == "INT_FASHION_WEEK" && LoadingScreen.IsItHolidaysNow())
        {
            AudioClip clip = Resources.Load("Sounds/Music/m_holidays_store") as AudioClip;
            if(clip)
                tracks[0].clip = clip;
        }
        
        //Christmas Music
        if (LoadingScreen.IsItHolidaysNow() && LoadingScreen.IsPlayerOnStreet()){
            AudioClip clip = Resources.Load("Sounds/SFX_Ambiances/sfx_amb_winter_street") as AudioClip;
            if(clip)
                tracks[0].clip = clip;
        }
    }

    void Update()
    {
        if (!mCheckedForIPODMusic)
        {
            // Retried every frame until the settings controller exists, then marked done.
            if (SettingsMenuController.Instance)
            {
                if (mFromLaunch) // Must be from game launch.
                {
                    if (MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Playing)
                    {
                        // The user wants music during the game. Pause the music and let them continue listening.
                        if(Settings.GetOption(Settings.Options.MusicOn) == true && volume > 0f && mUserMusicShouldPlay == false)
                        {
                            MusicControllerWrapper.Pause();                                
                        }
                        else if(Settings.GetOption(Settings.Options.MusicOn) == false || volume == 0f)
                        {
                            Pause(this);
                            mUserMusicShouldPlay = true;
                        }
                        else if(mUserMusicShouldPlay == true)
                        {
                            Pause(this);                            
                        }
                    }
                }
                else // Must be from background only. So don't mute the music
                {
                    HandleInGameMusic();
                }

                mCheckedForIPODMusic = true;
            }
        }

        if (LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
        {
            // Sources are gathered once, so that index i matches tracks[i].
            if (mAudioSources == null)
            {
                mAudioSources = GetComponents<AudioSource>();

                if (mAudioSources == null)
                {
                    Debug.LogWarning("Unable to find audio sources. Will attempt to create them.");

                    if (tracks != null)
                    {
                        AudioSource[] sources = new AudioSource[tracks.Length];
                        for (int i = 0; i < tracks.Length; ++i)
                        {
                            sources[i] = this.gameObject.AddComponent<AudioSource>();
                            sources[i].loop = true;
                            sources[i].playOnAwake = false;
                        }
                        if (sources != null)
                        {
                            mAudioSources = sources;
                            Debug.LogWarning("Created audio sources successfully");
                        }
                        else
                        {
                            Debug.LogWarning("Unable to create audio sources");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Unable to create audio sources");
                    }
                }

                if (tracks != null && mAudioSources != null && mAudioSources.Length < tracks.Length)
                {
                    Debug.LogWarning("Unable to find enough audio sources. Will attempt to create the rest.");
                    // Existing sources keep their indices and only the missing tail is created,
                    // looping and without playOnAwake. Example: 1 source and 3 tracks keeps the
                    // found source at 0 and adds new ones at 1 and 2.
                    int num_sources_found = mAudioSources.Length;
                    AudioSource[] sources = new AudioSource[tracks.Length];
                    for (int i = 0; i < tracks.Length; ++i)
                    {
                        if (i < num_sources_found)
                        {
                            sources[i] = mAudioSources[i];
                        }
                        else
                        {
                            sources[i] = this.gameObject.AddComponent<AudioSource>();
                            sources[i].loop = true;
                            sources[i].playOnAwake = false;
                        }
                    }

                    if (sources != null)
                    {
                        mAudioSources = sources;
                        Debug.LogWarning("Created remaining audio sources successfully");
                    }
                    else
                    {
                        Debug.LogWarning("Unable to create audio sources");
                    }
                }
            }
            if (mAudioSources != null)
            {
                for (int i = 0; i < mAudioSources.Length; ++i)
                {
                    // Play() restarts any stopped track, so it can run several times in one frame when
                    // several sources have stopped.
                    if (!mAudioSources[i].isPlaying && !IsPaused())
                    {
                        Play();
                    }
                    else if (Mathf.Abs(mVolume - volume) > 0.01f)
                    {
                        if (volume > 0.05f)
                        {
                            mVolume = volume;
                            mAudioSources[i].volume = mVolume;
                            mAudioSources[i].mute = false;
                        }
                        else
                        {
                            // Muting leaves mVolume unchanged, so this branch runs again every
                            // frame while volume stays low.
                            mAudioSources[i].mute = true;
                        }
                    }
                    else if ((mVolume == volume) && (volume > 0f))
                    {
                        mVolume = volume;
                        mAudioSources[i].volume = mVolume * ((tracks != null && i < tracks.Length) ? tracks[i].volume : 1f);
                        mAudioSources[i].mute = false;
                    }
                }
            }
        }
    }

    public void Play(AudioClip clip, float vol)
    {
        // Every source gets the same clip. mLast is set at the first source, so later sources
        // restart only if they are not playing.
        for (int i = 0; i < mAudioSources.Length; ++i)
        {
            if (!mAudioSources[i].isPlaying || mLast != clip)
            {
                mLast = clip;

                if (mLast != null) 
                {
                        // The level is the track volume times the global volume.
                        mAudioSources[i].volume = vol*volume;
                        mAudioSources[i].clip = clip;
                        mAudioSources[i].Play();
                }
                else if (mAudioSources[i].isPlaying)
                {
                    mAudioSources[i].Stop();
                }
            }
        }
    }

    public void Play()
    {
        // A single track goes to every source through Play(clip, vol); several tracks map one to
        // one onto sources through PlayOnSource.
        if (tracks.Length == 0)
        {
            return;
        }
        else if (tracks.Length == 1)
        {
            Play(tracks[0].clip, tracks[0].volume);
        }
        else
        {
            for (int i = 0; i < tracks.Length; ++i)
            {
                PlayOnSource(i, tracks[i].clip, tracks[i].volume);
            }
        }
    }

    private void PlayOnSource(int i, AudioClip clip, float vol)
    {
        // Indices without a matching source are ignored; a null clip stops that source instead of
        // playing anything.
        if (mAudioSources == null || i >= mAudioSources.Length)
        {
            return;
        }

        if (clip != null)
        {
            // A source already playing the same clip keeps running, so the repeated calls from
            // Update don't restart it.
            if (!mAudioSources[i].isPlaying || mAudioSources[i].clip != clip)
            {
                mAudioSources[i].volume = vol * volume;
                mAudioSources[i].clip = clip;
                mAudioSources[i].Play();
            }
        }
        else if (mAudioSources[i].isPlaying)
        {
            mAudioSources[i].Stop();
        }
    }

    /// <summary>
    /// Each component is recorded once, so a single UnPause from it clears its claim. Every source
    /// pauses at once.
    /// </summary>
    public void Pause(MonoBehaviour pausingComponent)
    {
        if (mPausingComponents != null && !mPausingComponents.Contains(pausingComponent))
        {
            mPausingComponents.Add(pausingComponent);
        }

        if (mAudioSources != null)
        {
            for (int i = 0; i < mAudioSources.Length; ++i)
            {
                mAudioSources[i].Pause();
            }
        }
    }

    /// <summary>
    /// Only drops the claim; Update restarts stopped sources once no claims remain.
    /// </summary>
    public void UnPause(MonoBehaviour pausingComponent)
    {
        if (mPausingComponents != null)
        {
            mPausingComponents.Remove(pausingComponent);
        }
    }

    public bool IsPaused()
    {
        return mPausingComponents != null && mPausingComponents.Count > 0;
    }

    /// <summary>
    /// Tests whether the script is in the pausing list; a null script returns false.
    /// </summary>
    public bool IsPausedByScript(MonoBehaviour script)
    {
        if (mPausingComponents != null && script != null)
        {
            foreach (MonoBehaviour component in mPausingComponents)
            {
                if (script == component)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// If device music is playing, game music is paused and device music is kept. If the device
    /// player is stopped or paused, this component's own claim is released and the keep flag is
    /// cleared. Claims held by other components are untouched.
    /// </summary>
    public void HandleInGameMusic()
    {
        if (MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Playing)
        {
            // The user wants music during the game. Pause the music and let them continue listening.
            Pause(this);
            mUserMusicShouldPlay = true;
        }
        else if (MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Stopped ||
            MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Paused)
        {
            // Don't want them to listen to music. UnPause and don't let them listen to music anymore.
            if (IsPausedByScript(this))
            {
                UnPause(this);
            }
            mUserMusicShouldPlay = false;
        }
    }

    /// <summary>
    /// Returns the first Music under the scene root, or null when there is no scene root or none is
    /// found.
    /// </summary>
    public static Music FindBackgroundMusic()
    {
        Music music = null;
        if (SceneRoot.instance)
        {
            music = SceneRoot.instance.GetComponentInChildren<Music>();
        }
        return music;
    }

    /// <summary>
    /// Runs on both pause and resume, so the next Update reruns the device check as a resume.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        mCheckedForIPODMusic = false;
        mFromLaunch = false;
    }
}
