using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays its clip list once in order on one layer, replacing any other sequence on that layer of
/// the same object.
/// </summary>
[AddComponentMenu("Scripts/Animation/PlayAnimationSequence")]
public class PlayAnimationSequence : MonoBehaviour
{
	#region Private Members

	public List<string> entries = new List<string>();

	public CharacterAnimation.Layer layer = CharacterAnimation.Layer.HighPriority;

	private Animation mAnimation = null;

	private List<AnimationState> animationStates = new List<AnimationState>();

	private bool mIsPlaying = false;

	#endregion

	#region Public Events Handling
	/// <summary>
	/// Called with this sequence when it finishes; delegates are cleared before the call, so each
	/// fires at most once.
	/// </summary>
	public delegate void OnFinishedDelegate(PlayAnimationSequence sequence);
	protected OnFinishedDelegate mOnFinishedDelegate;
	#endregion

	/// <summary>
	/// Called on startup
	/// </summary>
	private void Start()
	{
		mIsPlaying = false;

		// Destroy all other play animation sequences on the same layer
		DestroyOthersOnThisLayer();

		FindAnimation();
		Play();
	}

	/// <summary>
	/// Destroys all other animations on the same layer.
	/// </summary>
	private void DestroyOthersOnThisLayer()
	{
		PlayAnimationSequence[] anims = gameObject.GetComponentsInChildren<PlayAnimationSequence>(true);
		foreach (PlayAnimationSequence anim in anims)
		{
			if (anim.layer == layer &&
				anim != this)
			{
				// Destroying the old sequence runs its OnDestroy, which snaps its clips out before
				// ours are queued.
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
	/// Clip.
	/// </param>
	public void AddClip(string clip)
	{
		entries.Add(clip);
	}

	/// <summary>
	/// Registers a delegate to watch for finished events.
	/// </summary>
	/// <param name='onFinishedDelegate'>
	/// On finished delegate.
	/// </param>
	public void RegisterOnFinished(OnFinishedDelegate onFinishedDelegate)
	{
		if(null != onFinishedDelegate)
		{
			mOnFinishedDelegate += onFinishedDelegate;
		}
	}

	/// <summary>
	/// Unregisters a delegate to watch for finished events.
	/// </summary>
	/// <param name='onFinishedDelegate'>
	/// On finished delegate.
	/// </param>
	public void UnregisterOnFinished(OnFinishedDelegate onFinishedDelegate)
	{
		if(null != onFinishedDelegate)
		{
			mOnFinishedDelegate -= onFinishedDelegate;
		}
	}

	/// <summary>
	/// Play the animated sequence!
	/// </summary>
	private void Play()
	{
		mIsPlaying = true;
		animationStates = new List<AnimationState>();
		if (mAnimation)
		{
			// Enqueue the animation chain
			int index = 0;
			// Only the first clip is queued directly; later ones cross-fade in after the one
			// before them. An empty list leaves no states, so Update reports the sequence finished
			// on the first frame.
			foreach (string entry in entries)
			{
				// Cross fade the animation (this will generally cause a pause in the animation - the character will freeze)
				AnimationState animationState;
				if (index++ == 0)
				{
					animationState = mAnimation.PlayQueued(entry);
					animationState.layer = (int)layer;
					// Once lets the state stop at its end and be removed from the Animation, so the
					// next queued clip can start.
					animationState.wrapMode = WrapMode.Once;
					animationStates.Add(animationState);
				}
				else
				{
					animationState = mAnimation.CrossFadeQueued(entry);
					animationState.layer = (int)layer;
					animationState.wrapMode = WrapMode.Once;
					animationStates.Add(animationState);
				}
			}
		}
	}

	/// <summary>
	/// Called when this object is to be destroyed
	/// </summary>
	public void OnDestroy()
	{
		// Snap out of animation (if we are currently animating)
		foreach (AnimationState animationState in animationStates)
		{
			if (null != animationState)
			{
				// Jumps to the end with no weight, so the character is not left frozen on a held
				// clip.
				animationState.normalizedTime = 1;
				animationState.weight = 0;
			}
		}
	}

	/// <summary>
	/// Called on every tick
	/// </summary>
	private void Update()
	{
		if (mIsPlaying)
		{
			// Complete only when every queued state reads as null, which Unity's overloaded null
			// check reports once the state is gone.
			bool isAllComplete = true;
			foreach (AnimationState animationState in animationStates)
			{
				if (null != animationState)
				{
					isAllComplete = false;
					break;
				}
			}
			if (isAllComplete)
			{
				mIsPlaying = false;
				animationStates.Clear();
				if (null != mOnFinishedDelegate)
				{
					// Cleared before the call, so a handler that registers a new delegate is not
					// wiped out and the old one does not run twice.
					OnFinishedDelegate onFinishedDelegateCopy = mOnFinishedDelegate;
					mOnFinishedDelegate = null;
					onFinishedDelegateCopy(this);
				}
			}
		}
	}
	
	public enum Sequence
	{
		StyleBattleAttack,
		BattleVictoryJump,
		TalkVictoryJump,
	}
	
	/// <summary>
	/// Returns null for an unknown sequence value; the component starts on its own in Start.
	/// </summary>
	public static PlayAnimationSequence Play(GameObject gameObject, Sequence sequence, OnFinishedDelegate onFinishedDelegate = null)
	{
		PlayAnimationSequence playAnimationSquence = null;
		switch (sequence)
		{
		case Sequence.StyleBattleAttack:
			playAnimationSquence = gameObject.AddComponent<PlayAnimationSequence>();
			playAnimationSquence.layer = CharacterAnimation.Layer.HighPriority;
			playAnimationSquence.AddClip(CharacterAnimation.Girl.Battle01.ToString());
			playAnimationSquence.AddClip(CharacterAnimation.Girl.Battle02.ToString());
			playAnimationSquence.RegisterOnFinished(onFinishedDelegate);
			break;
		case Sequence.BattleVictoryJump:
			playAnimationSquence = gameObject.AddComponent<PlayAnimationSequence>();
			playAnimationSquence.layer = CharacterAnimation.Layer.HighPriority;
			playAnimationSquence.AddClip(CharacterAnimation.Girl.BattleVictoryJump.ToString());
			playAnimationSquence.AddClip(CharacterAnimation.Girl.BattleVictoryIdle.ToString());
			playAnimationSquence.RegisterOnFinished(onFinishedDelegate);
			break;
		case Sequence.TalkVictoryJump:
			playAnimationSquence = gameObject.AddComponent<PlayAnimationSequence>();
			playAnimationSquence.layer = CharacterAnimation.Layer.HighPriority;
			playAnimationSquence.AddClip(CharacterAnimation.Girl.TalkVictoryJump.ToString());
			playAnimationSquence.AddClip(CharacterAnimation.Common.TalkBreathing.ToString());
			playAnimationSquence.RegisterOnFinished(onFinishedDelegate);
			break;
		}
		return playAnimationSquence;
	}
}
