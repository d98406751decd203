// Stand-in for Unity's legacy animation (Animation, AnimationState, AnimationClip, AnimationCurve): keeps clips and states and runs their clocks on Time, moves no bones; replaces UnityEngine's animation system.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8
	}

	public enum QueueMode
	{
		CompleteOthers = 0, PlayNow = 2
	}

	public enum AnimationPlayMode
	{
		Stop = 0, Queue = 1, Mix = 2
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }

		// A clip here holds no curves, so it lasts no time.
		public float length { get { return 0f; } }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0]; } }
		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		// Hermite interpolation between the keys; clamped to the first and last value outside them.
		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
			Keyframe a = m_Keys[i], b = m_Keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_Animation;
		internal AnimationClip m_Clip;
		internal bool m_Enabled;
		internal bool m_Removed;
		internal bool m_IsQueuedClone;
		internal bool m_WaitingInQueue;
		float m_Time;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			m_Clip = clip;
			this.name = name;
			speed = 1f;
		}

		public string name { get; set; }
		public AnimationClip clip { get { return m_Clip; } }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

		public bool enabled
		{
			get { Sync(); return m_Enabled; }
			set { Sync(); m_Enabled = value; }
		}

		public float time
		{
			get { Sync(); return m_Time; }
			set { Sync(); m_Time = value; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		internal float RawTime { get { return m_Time; } set { m_Time = value; } }

		internal WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (m_Animation != null && m_Animation.wrapMode != WrapMode.Default) return m_Animation.wrapMode;
				return m_Clip != null ? m_Clip.wrapMode : WrapMode.Default;
			}
		}

		internal bool ReachedEnd { get { return speed > 0f ? m_Time >= length : speed < 0f && m_Time <= 0f; } }

		void Sync() { if (m_Animation != null && !m_Removed) m_Animation.Advance(); }

		// A state that has been removed from its Animation (a finished queued copy, or one whose Animation is gone) reads as null.
		bool IsGone()
		{
			Sync();
			return m_Removed || (Object)m_Animation == null;
		}

		public static bool operator ==(AnimationState x, AnimationState y)
		{
			bool xNull = (object)x == null || x.IsGone(), yNull = (object)y == null || y.IsGone();
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(AnimationState x, AnimationState y) { return !(x == y); }
		public static implicit operator bool(AnimationState exists) { return !((object)exists == null || exists.IsGone()); }

		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		List<string> m_ClipNames = new List<string>();
		List<AnimationState> m_States = new List<AnimationState>();
		int m_StatesOwner;
		float m_LastTime = -1f;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public bool isPlaying { get { Advance(); foreach (AnimationState s in m_States) if (s.m_Enabled) return true; return false; } }

		// Copies of this component (Instantiate copies fields) rebuild their states from the clip list before first use.
		void Own()
		{
			if (m_StatesOwner == GetInstanceID()) return;
			m_StatesOwner = GetInstanceID();
			m_Clips = new List<AnimationClip>(m_Clips);
			m_ClipNames = new List<string>(m_ClipNames);
			m_States = new List<AnimationState>();
			for (int i = 0; i < m_Clips.Count; i++) m_States.Add(new AnimationState(this, m_Clips[i], m_ClipNames[i]));
			m_LastTime = -1f;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			Own();
			RemoveClip(newName);
			m_Clips.Add(clip);
			m_ClipNames.Add(newName);
			m_States.Add(new AnimationState(this, clip, newName));
			if (this.clip == null) this.clip = clip;
		}

		public void RemoveClip(string clipName)
		{
			Own();
			int i = m_ClipNames.IndexOf(clipName);
			if (i < 0) return;
			m_Clips.RemoveAt(i);
			m_ClipNames.RemoveAt(i);
			AnimationState s = Find(clipName);
			if ((object)s != null) Remove(s);
		}

		public AnimationClip GetClip(string name)
		{
			Own();
			int i = m_ClipNames.IndexOf(name);
			return i >= 0 ? m_Clips[i] : null;
		}

		public AnimationState this[string name] { get { Own(); Advance(); return Find(name); } }

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
				if (!s.m_IsQueuedClone && s.name == name) return s;
			return null;
		}

		void Remove(AnimationState s)
		{
			s.m_Removed = true;
			s.m_Enabled = false;
			m_States.Remove(s);
		}

		void Start(AnimationState s)
		{
			s.m_Enabled = true;
			s.m_WaitingInQueue = false;
			s.RawTime = s.speed < 0f ? s.length : 0f;
			s.weight = 1f;
		}

		void StopState(AnimationState s)
		{
			if (s.m_IsQueuedClone) { Remove(s); return; }
			s.m_Enabled = false;
			s.RawTime = 0f;
		}

		public bool Play()
		{
			Own();
			if (clip == null) return false;
			int i = m_Clips.IndexOf(clip);
			if (i < 0) { AddClip(clip, clip.name); i = m_Clips.IndexOf(clip); }
			return Play(m_ClipNames[i], AnimationPlayMode.Stop);
		}

		public bool Play(string animation) { return Play(animation, AnimationPlayMode.Stop); }

		// Stop mode stops the other states on the same layer; Queue waits for them; Mix leaves them.
		public bool Play(string animation, AnimationPlayMode mode)
		{
			Own();
			Advance();
			AnimationState s = Find(animation);
			if ((object)s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			if (mode == AnimationPlayMode.Queue) return (object)PlayQueued(animation) != null;
			if (mode == AnimationPlayMode.Stop)
				foreach (AnimationState o in m_States.ToArray())
					if (!ReferenceEquals(o, s) && o.layer == s.layer) StopState(o);
			Start(s);
			return true;
		}

		public void Stop()
		{
			Own();
			foreach (AnimationState s in m_States.ToArray()) StopState(s);
		}

		public void Stop(string name)
		{
			Own();
			foreach (AnimationState s in m_States.ToArray())
				if (s.name == name || (s.m_IsQueuedClone && s.m_Clip == GetClip(name))) StopState(s);
		}

		public AnimationState PlayQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers); }
		/// <summary>
		/// Both CrossFadeQueued overloads only queue, like PlayQueued. The new state starts at full
		/// weight and any fadeLength is ignored, whereas Unity blends it in over the fade length.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return Queue(animation, queue); }

		// A queued play runs on a copy of the state, which is removed once it has finished.
		AnimationState Queue(string animation, QueueMode queue)
		{
			Own();
			Advance();
			AnimationState source = Find(animation);
			if ((object)source == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return null;
			}
			AnimationState s = new AnimationState(this, source.m_Clip, animation + " - Queued Clone");
			s.m_IsQueuedClone = true;
			s.layer = source.layer;
			s.speed = source.speed;
			s.wrapMode = source.wrapMode;
			m_States.Add(s);
			if (queue == QueueMode.PlayNow || !OthersBusy(s)) Start(s);
			else s.m_WaitingInQueue = true;
			return s;
		}

		bool OthersBusy(AnimationState s)
		{
			foreach (AnimationState o in m_States)
				if (!ReferenceEquals(o, s) && o.layer == s.layer && o.m_Enabled && !o.m_WaitingInQueue && (!o.ReachedEnd || o.EffectiveWrap == WrapMode.Loop || o.EffectiveWrap == WrapMode.PingPong))
					return true;
			return false;
		}

		// Nothing is posed, so sampling only brings the clocks up to date.
		public void Sample() { Advance(); }

		public IEnumerator GetEnumerator() { Own(); Advance(); return m_States.ToArray().GetEnumerator(); }

		// Brings every state's clock up to Time.time: ends finished states and starts the queued ones waiting for them.
		internal void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f || !enabled || m_GameObject == null || !m_GameObject.active) { m_LastTime = now; return; }
			float dt = now - m_LastTime;
			m_LastTime = now;
			if (dt <= 0f) return;
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Enabled || s.m_WaitingInQueue) continue;
				s.RawTime += dt * s.speed;
				float len = s.length;
				switch (s.EffectiveWrap)
				{
					case WrapMode.Loop:
						if (len > 0f) s.RawTime = ((s.RawTime % len) + len) % len;
						break;
					case WrapMode.PingPong:
					case WrapMode.ClampForever:
						break;
					default:
						if (s.ReachedEnd) StopState(s);
						break;
				}
			}
			foreach (AnimationState s in m_States.ToArray())
				if (s.m_WaitingInQueue && !OthersBusy(s))
				{
					// The finished states make way for the queued one on their layer.
					foreach (AnimationState o in m_States.ToArray())
						if (!ReferenceEquals(o, s) && o.layer == s.layer && o.m_Enabled && !o.m_WaitingInQueue) StopState(o);
					Start(s);
				}
		}
	}
}
