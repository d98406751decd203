using UnityEngine;

#if UNITY_ANDROID  && !UNITY_EDITOR
using System.Timers;
#endif

public static class MusicControllerWrapper
{
	#region Main methods
	
	/// <summary>
	/// Gets the state of the playback.
	/// </summary>
	/// <returns>
	/// The playback state.
	/// </returns>
    public static PlaybackState GetPlaybackState()
    {
		PlaybackState state = PlaybackState.None;
		return state;
	}

	public static void Play()
    {
	}
	
	public static void Pause()
    {
	}
	
	#endregion

	#region Public enum
	
	/// <summary>
	/// Values of the state of playback.
	/// </summary>
	public enum PlaybackState {
		/// <summary>
		/// The player is stopped and at the beginning of the current queue or media item.
		/// </summary>
		Stopped,
		
		/// <summary>
		/// The player is playing.
		/// </summary>
		Playing,
		
		/// <summary>
		/// The player is paused at its current location.
		/// </summary>
		Paused,

		/// <summary>
		/// The player was playing but has been interrupted (for example, by playback of a phone call); it will automatically return to the playing state from the interrupted state when appropriate.
		/// </summary>
		Interrupted,
		
		/// <summary>
		/// The player is seeking forward in the current media item.
		/// </summary>
		SeekingForward,
		
		/// <summary>
		/// The player is seeking backward in the current media item.
		/// </summary>
		SeekingBackward,
		
		Max,
		
		None
	};
	
	#endregion
}
