using UnityEngine;

/// <summary>
/// Plays a character's named clips on the legacy Animation found on this object or below it.
/// Clip names are the names of the Common and Girl ids. Plain clips run on the normal priority
/// layer, so random idles (low) play under them and animation sequences (high) over them.
/// </summary>
[AddComponentMenu("Scripts/Animation/CharacterAnimation")]
public class CharacterAnimation : MonoBehaviour
{
	/// <summary>
	/// Clips every character has, boys and girls alike.
	/// </summary>
	public enum Common
	{
		Idle,
		Idle01,
		Idle02,
		Idle03,
		WalkForward,
		WalkBack,
		Talk,
		TalkBreathing,
		Gift,
		Kiss,
		FlirtPerfect,
		FlirtGreat,
		FlirtAlright,
		FlirtPoor,
	}

	/// <summary>
	/// Clips only the girls have. A boy ignores them.
	/// </summary>
	public enum Girl
	{
		Battle01,
		Battle02,
		Battle03,
		Battle04,
		Battle05,
		BattleHit,
		BattleHit02,
		BattleHit03,
		BattleHit04,
		BattleNastyGossip,
		BattleNastyGossip02,
		BattleNastyGossipHit,
		BattleNastyGossipHit02,
		BattleBadHairDay,
		BattleBadHairDay02,
		BattleBadHairDayHit,
		BattleBadHairDayHit02,
		BattleBoyfriendMotivation,
		BattleBoyfriendMotivation02,
		BattleBoyfriendMotivationHit,
		BattleBoyfriendMotivationHit02,
		BattleVictoryJump,
		BattleVictoryIdle,
		BattleDefeatIdle,
		TalkVictoryJump,
		Talk02,
		Talk03,
		QuestGiverCongratulations,
		SearchFront,
		SearchBack,
		BreakingUp,
	}

	/// <summary>
	/// Animation layers; a higher layer overrides the ones below it.
	/// </summary>
	public enum Layer
	{
		HighPriority = 2,
		NormalPriority = 1,
		LowPriority = 0,
	}

	public NPCMovement.Gender gender = NPCMovement.Gender.Female;

	private Animation mAnimation = null;
	private Clothing mClothing = null;

	/// <summary>
	/// Find the animation in our child hierarchy.
	/// </summary>
	private Animation FindAnimation()
	{
		if (mAnimation == null)
		{
			mAnimation = GetComponentInChildren<Animation>();
		}
		return mAnimation;
	}

	/// <summary>
	/// The character's Clothing sits on this object, below it or on one of its parents.
	/// </summary>
	private Clothing FindClothing()
	{
		if (mClothing == null)
		{
			mClothing = GetComponentInChildren<Clothing>();
			for (Transform parent = transform.parent; mClothing == null && parent != null; parent = parent.parent)
			{
				mClothing = parent.GetComponent<Clothing>();
			}
		}
		return mClothing;
	}

	/// <summary>
	/// Plays the named clip on the normal priority layer, stopping the other clip on that layer.
	/// An unknown name or a missing Animation leaves the current clip playing.
	/// </summary>
	public void Play(string animation)
	{
		Animation anim = FindAnimation();
		if (anim == null || string.IsNullOrEmpty(animation))
		{
			return;
		}

		AnimationState state = anim[animation];
		if (state == null)
		{
			Debug.LogWarning("No animation clip " + animation + " on " + name);
			return;
		}

		state.layer = (int)Layer.NormalPriority;
		anim.Play(animation, AnimationPlayMode.Stop);
	}

	public void Play(Common animation)
	{
		Play(animation.ToString());
	}

	public void Play(Girl animation)
	{
		if (gender == NPCMovement.Gender.Female)
		{
			Play(animation.ToString());
		}
	}

	/// <summary>
	/// Length in seconds of the named clip, or 0 when the character has no such clip.
	/// </summary>
	public float GetClipDuration(string animation)
	{
		Animation anim = FindAnimation();
		if (anim != null)
		{
			AnimationClip clip = anim.GetClip(animation);
			if (clip != null)
			{
				return clip.length;
			}
		}
		return 0.0f;
	}

	/// <summary>
	/// Shows the back meshes of the outfit when the character is turned away (rotated more than
	/// 90 degrees about y, as Movement does for walking up) and the front meshes otherwise.
	/// </summary>
	public void SortClothingProperly()
	{
		Clothing clothing = FindClothing();
		if (clothing != null)
		{
			clothing.m_isLookingBack = Mathf.Abs(transform.rotation.y) > 0.7071f;
			clothing.SortAndShowRenderers();
		}
	}
}
