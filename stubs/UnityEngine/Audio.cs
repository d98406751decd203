// Stand-in for Unity's audio (AudioClip, AudioListener, AudioSource): keeps clip and settings and a play clock, makes no sound; replaces UnityEngine's audio engine.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		public AudioClip() { }

		public float length { get { return m_Length; } }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		/// <summary>
		/// The _3D and stream arguments are ignored here; in Unity they set the clip's 3D mode and
		/// streaming.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			c.m_Length = frequency > 0 ? lengthSamples / (float)frequency : 0f;
			return c;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// Playback runs on the real-time clock (audio ignores timeScale) and ends after the clip's length unless it loops.
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartedAt;
		float m_PausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public float time
		{
			get
			{
				if (!m_Playing && !m_Paused) return 0f;
				float t = (m_Paused ? m_PausedAt : Time.realtimeSinceStartup) - m_StartedAt;
				float len = clip != null ? clip.length : 0f;
				return loop && len > 0f ? t % len : System.Math.Min(t, len);
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				float len = clip != null ? clip.length : 0f;
				if (loop && len > 0f) return true;
				if (Time.realtimeSinceStartup - m_StartedAt > len) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			if (m_Paused) m_StartedAt += Time.realtimeSinceStartup - m_PausedAt;
			else m_StartedAt = Time.realtimeSinceStartup;
			m_Paused = false;
			m_Playing = true;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			m_Paused = true;
			m_Playing = false;
			m_PausedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}
	}
}
