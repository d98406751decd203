/*
 * Drives a timed battle effect. Init points the reposition helpers at the attacker and victim and
 * mirrors the prop and wind to face the right way, and Start hides the prop and the hair. Each
 * Update then reads mSecondsSinceStart to scale the prop in and out, to switch wind emission
 * within its window, and to release a frozen hair burst after a pause, playing one sound.
 */
using UnityEngine;

[AddComponentMenu("Scripts/FX/BadHairDayFX")]
public class BadHairDayFX : BattleFX
{
	public Transform propTransform;
	public Transform propOffset;
	public FloatRange propScaleInTime;
	public FloatRange propScaleOutTime;

	public ParticleEmitter windEmitter;
	public ParticleAnimator windAnimator;
	public FloatRange windEmitTime;
	public float windSimulateStartTime;

	public ParticleEmitter[] badHairEmitters;
	public float badHairEmitTime;

	public RepositionObject propRepositionObject;
	public RepositionObject badHairRepositionObject;

	// Wait this amount after the hair is spawned
	public float badHairPauseTime = 0.0f;

	// Offset the hair by this much of its lifetime
	public float badHairStartTime = 0.0f;

	// Sounds
	public string soundBadHairFlyingString;

	/// <summary>
	/// Several emitters are re-enabled, and this flag makes sure the flying-hair sound plays only
	/// once.
	/// </summary>
	private bool mPlayedHairSound = false;

	/// <summary>
	/// A negative value means the hair burst has not fired yet; once it fires, this holds the time
	/// after which the frozen emitters resume.
	/// </summary>
	private float mResumeTime = -1f;

	protected override void Init (GameObject fxParent, GameObject attacker, GameObject victim, Texture replaceTexture)
	{
		base.Init(fxParent, attacker, victim, replaceTexture);

		if (propRepositionObject != null)
		{
			propRepositionObject.sourceTransform = attacker.transform;
		}

		if (badHairRepositionObject != null)
		{
			badHairRepositionObject.sourceTransform = victim.transform;
		}

		// Passes true when the attacker is to the right of the victim.
		SetupPropDirection(attacker.transform.position.x > victim.transform.position.x);
	}

	// Use this for initialization
	void Start ()
	{
		// Hair comes only from the single Emit() burst in Update, so continuous emission is
		// switched off here.
		foreach (ParticleEmitter particleEmitter in badHairEmitters)
		{
			particleEmitter.emit = false;
		}

		if (propTransform != null)
		{
			propTransform.localScale = new Vector3(0f, 0f, 0f);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		base.Update();

		if (propTransform != null && propScaleInTime != null && propScaleOutTime != null)
		{
			// The scale-in window is tested first, so it wins wherever the two windows overlap. A
			// window of zero length leaves the scale unchanged.
			if (propScaleInTime.InRange(mSecondsSinceStart))
			{
				float propScaleInRange = propScaleInTime.range;
				if (propScaleInRange > 0f)
				{
					// The scale follows the fraction of the window that has passed: with min 1 and
					// max 3, at 2 seconds the scale is 0.5.
					float scale = Mathf.Min(Mathf.Lerp(0f, 1f, (mSecondsSinceStart - propScaleInTime.min) / propScaleInRange), 1f);
					propTransform.localScale = new Vector3(scale, scale, scale);
				}
			}
			else if (propScaleOutTime.InRange(mSecondsSinceStart))
			{
				float propScaleOutRange = propScaleOutTime.range;
				if (propScaleOutRange > 0f)
				{
					float scale = Mathf.Max(Mathf.Lerp(1f, 0f, (mSecondsSinceStart - propScaleOutTime.min) / propScaleOutRange), 0f);
					propTransform.localScale = new Vector3(scale, scale, scale);
				}
			}
			else if (mSecondsSinceStart <= propScaleInTime.min || mSecondsSinceStart >= propScaleOutTime.max)
			{
				propTransform.localScale = new Vector3(0f, 0f, 0f);
			}
			else
			{
				propTransform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		if (windEmitter != null && windEmitTime != null)
		{
			// Turn on the particle emission if we're within range
			bool oldState = windEmitter.emit;
			bool newState = windEmitTime.InRange(mSecondsSinceStart);
			windEmitter.emit = newState;

			// If we're going from off to on, rev'er up
			if (!oldState && newState)
			{
				Tools.ParticleEmitterSimulate(windEmitter, windSimulateStartTime);
			}
		}

		if (badHairEmitters != null && mSecondsSinceStart >= badHairEmitTime)
		{
			// On the first frame past badHairEmitTime, each emitter emits one burst, is advanced
			// by badHairStartTime, and is disabled to freeze it. With an emit time of 2 and a
			// pause of 0.5, the emitters resume on the first frame after 2.5 seconds.
			if (mResumeTime < 0f)
			{
				mResumeTime = mSecondsSinceStart + badHairPauseTime;
				foreach (ParticleEmitter particleEmitter in badHairEmitters)
				{
					particleEmitter.Emit();
					particleEmitter.Simulate(badHairStartTime);
					particleEmitter.enabled = false;
				}
			}
			foreach (ParticleEmitter particleEmitter in badHairEmitters)
			{
				// Because the comparison is strict, even a zero pause resumes on a later frame
				// than the burst.
				if (particleEmitter != null && !particleEmitter.enabled && mSecondsSinceStart > mResumeTime)
				{
					if (!mPlayedHairSound) PlaySound(soundBadHairFlyingString);
					mPlayedHairSound = true;
					particleEmitter.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Each x component is set to a fixed sign rather than flipped, so calling this again changes
	/// nothing. It does nothing unless all three references are assigned.
	/// </summary>
	void SetupPropDirection(bool isPlayer)
	{
		if (propOffset && windEmitter && windAnimator)
		{
			if (isPlayer)
			{
				if (propOffset.localScale.x < 0f) propOffset.localScale = new Vector3(-propOffset.localScale.x, propOffset.localScale.y, propOffset.localScale.z);
				if (propOffset.localPosition.x > 0f) propOffset.localPosition = new Vector3(-propOffset.localPosition.x, propOffset.localPosition.y, propOffset.localPosition.z);
				if (windEmitter.localVelocity.x > 0f) windEmitter.localVelocity = new Vector3(-windEmitter.localVelocity.x, windEmitter.localVelocity.y, windEmitter.localVelocity.z);
				if (windAnimator.force.x < 0f) windAnimator.force = new Vector3(-windAnimator.force.x, windAnimator.force.y, windAnimator.force.z);
			}
			else
			{
				if (propOffset.localScale.x > 0f) propOffset.localScale = new Vector3(-propOffset.localScale.x, propOffset.localScale.y, propOffset.localScale.z);
				if (propOffset.localPosition.x < 0f) propOffset.localPosition = new Vector3(-propOffset.localPosition.x, propOffset.localPosition.y, propOffset.localPosition.z);
				if (windEmitter.localVelocity.x < 0f) windEmitter.localVelocity = new Vector3(-windEmitter.localVelocity.x, windEmitter.localVelocity.y, windEmitter.localVelocity.z);
				if (windAnimator.force.x > 0f) windAnimator.force = new Vector3(-windAnimator.force.x, windAnimator.force.y, windAnimator.force.z);
			}
		}
	}

	void PlaySound (string sound)
	{
		// Skips the sound when no name is set or no GlobalAudioListener instance exists.
		if (sound != null && GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1f);
		}
	}
}
