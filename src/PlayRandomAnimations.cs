using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps choosing weighted random clips on one layer, queuing the next one each time the current
/// state ends.
/// </summary>
[AddComponentMenu("Scripts/Animation/PlayRandomAnimations")]
public class PlayRandomAnimations : MonoBehaviour 
{
	#region Private Members
	
	public CharacterAnimation.Layer layer = CharacterAnimation.Layer.LowPriority;

	[System.Serializable]
	public class Entry
	{
		public string clip = CharacterAnimation.Common.Idle.ToString();
		public float weight = 1;
		public bool allowRepeat = true;

		public Entry(string clipName, float clipWeight, bool clipRepeat)
		{
			clip = clipName; 
			weight = clipWeight;
			allowRepeat = clipRepeat;
		}
	}

	public List<Entry> entries = new List<Entry>();
	
	private Animation mAnimation = null;
	
	private AnimationState mCurrentState = null;
	
	private Entry mCurrentEntry = null;

	/// <summary>
	/// Remembers whether Suspend turned this off, so Resume does not enable an instance that was
	/// already disabled.
	/// </summary>
	enum SuspendState
	{
		None,
		EnableOnResume
	};

	private SuspendState mSuspendState = SuspendState.None;

	private bool mInitialized = false;
	#endregion

	#region Public Members

	public enum Randomization
	{
		Idle,
		FittingRoomIdle
	}

	/// <summary>
	/// Suspend this instance.
	/// </summary>
	public void Suspend()
	{
		if (this.enabled)
		{
			// Calling Suspend a second time while disabled resets this to None, so the later
			// Resume will not enable it.
			mSuspendState = SuspendState.EnableOnResume;
			this.enabled = false;
		}
		else
		{
			mSuspendState = SuspendState.None;
		}
	}
	
	/// <summary>
	/// Resume this instance.
	/// </summary>
	public void Resume()
	{
		if (mSuspendState == SuspendState.EnableOnResume)
		{
			this.enabled = true;
		}
	}

	/// <summary>
	/// Destroys all other animations on the same layer.
	/// </summary>
	private void DestroyOthersOnThisLayer()
	{
		PlayRandomAnimations[] anims = gameObject.GetComponentsInChildren<PlayRandomAnimations>(true);
		foreach (PlayRandomAnimations anim in anims)
		{
			if (anim.layer == layer &&
			    anim != this)
			{
				DestroyImmediate(anim);
			}
		}
	}
	
	/// <summary>
	/// Find the animation in our child hierarchy.
	/// </summary>
	private void FindAnimation()
	{
		if (null == mAnimation)
		{
			mAnimation = GetComponentInChildren<Animation>();
		}
	}
	
	/// <summary>
	/// Adds a named animation clip to the list of clips.
	/// </summary>
	/// <param name='clip'>
	/// The animation clip.
	/// </param>
	/// <param name='weight'>
	/// The weight of the animation clip (increase for more frequent playback).
	/// </param>
	public void AddClip(string clip, float weight, bool allowRepeat)
	{
		Entry entry = new Entry(clip, weight, allowRepeat);
		entries.Add(entry);
	}

	/// <summary>
	/// Called every tick
	/// </summary>
	public void Update()
	{
		// Deferred to the first Update so that clips added right after AddComponent are in the
		// list before the first pick.
		if (!mInitialized)
		{
			mInitialized = true;
			
			// Destroy all other random animations on the same layer
			DestroyOthersOnThisLayer();

			// Find the primary animation player
			FindAnimation();

			// Play a random clip
			PlayNextClip();
		}

		// Forget the current state once it has reached its end (or has been removed)
		if (null != mCurrentState &&
		    (!mCurrentState || mCurrentState.normalizedTime >= 1.0f))
		{
			mCurrentState = null;
		}

		// Play some animation once we have stopped playing
		if (null != mAnimation &&
		    null == mCurrentState)
		{
			PlayNextClip();
		}
	}

	/// <summary>
	/// Find the named animation state
	/// </summary>
	/// <returns>
	/// The animation state (or null if not found).
	/// </returns>
	/// <param name='name'>
	/// The name of the animation state to find.
	/// </param>
	private AnimationState FindAnimationState(string name)
	{
		AnimationState animationState = null;
		if (mAnimation)
		{
			foreach (AnimationState state in mAnimation)
			{
				if (string.Equals(state.name, name))
				{
					animationState = state;
					break;
				}
			}
		}
		return animationState;
	}

	/// <summary>
	/// Play next animation
	/// </summary>
	private void PlayNextClip()
	{
		if (null != mAnimation)
		{
			// Select an animation to play
			mCurrentEntry = SelectNextClip();

			// Play the clip
			if (null != mCurrentEntry)
			{
				const float crossFadeLength = 0.3f;
				
				AnimationState animationState = FindAnimationState(mCurrentEntry.clip.ToString());
				if (animationState)
				{
					// Temporarily change layer to queue animation on this layer
					int oldLayer = animationState.layer;
					// CrossFadeQueued uses the state's own layer, so the layer is switched just
					// for the queue call and then set on the queued copy.
					animationState.layer = (int)layer;
					mCurrentState = mAnimation.CrossFadeQueued(mCurrentEntry.clip.ToString(), crossFadeLength, QueueMode.CompleteOthers);

					// Revert the layer
					animationState.layer = oldLayer;
					mCurrentState.layer = (int)layer;
					mCurrentState.wrapMode = WrapMode.ClampForever;
				}
			}
		}
	}
	
	/// <summary>
	/// Select next animation to play
	/// </summary>
	/// <returns>
	/// The animation to play.
	/// </returns>
	private Entry SelectNextClip()
	{
		// Find the total weight
		float weightTotal = 0;
		foreach (Entry entry in entries)
		{
			if (!entry.allowRepeat &&
				entry == mCurrentEntry)
			{
				continue;
			}
			weightTotal += entry.weight;
		}

		// Select a random entry using the weights
		float weightRandom = Random.Range(0, weightTotal);
		float weightRuntotal = 0;
		foreach (Entry entry in entries)
		{
			// Zero or negative weights are skipped here but still added to the total above, which
			// can leave rolls near the top with no match and return null.
			if (entry.weight <= 0)
			{
				continue;
			}
			if (!entry.allowRepeat &&
			    entry == mCurrentEntry)
			{
				continue;
			}
			weightRuntotal += entry.weight;
			if (weightRandom <= weightRuntotal)
			{
				return entry;
			}
		}
		return null;
	}
	
	public static PlayRandomAnimations Play(GameObject gameObject, Randomization randomization)
	{
		PlayRandomAnimations playRandomAnimations = null;
		switch (randomization)
		{
		case Randomization.Idle:
			playRandomAnimations = gameObject.AddComponent<PlayRandomAnimations>();
			playRandomAnimations.layer = CharacterAnimation.Layer.LowPriority;
			playRandomAnimations.AddClip(CharacterAnimation.Common.Idle.ToString(), 1, true);
			break;
		case Randomization.FittingRoomIdle:
			playRandomAnimations = gameObject.AddComponent<PlayRandomAnimations>();
			playRandomAnimations.layer = CharacterAnimation.Layer.NormalPriority;
			playRandomAnimations.AddClip(CharacterAnimation.Common.Idle.ToString(), 0.55f, true);
			playRandomAnimations.AddClip(CharacterAnimation.Girl.Battle01.ToString(), 0.09f, false);
			playRandomAnimations.AddClip(CharacterAnimation.Girl.Battle02.ToString(), 0.09f, false);
			playRandomAnimations.AddClip(CharacterAnimation.Girl.BattleBoyfriendMotivation.ToString(), 0.09f, false);
			playRandomAnimations.AddClip(CharacterAnimation.Girl.Battle04.ToString(), 0.09f, false);
			playRandomAnimations.AddClip(CharacterAnimation.Girl.Battle05.ToString(), 0.09f, false);
			break;
		}
		return playRandomAnimations;
	}
	#endregion
}
