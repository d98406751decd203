using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/FashionTipFX")]
public class FashionTipFX : BattleFX
{
	public Transform 			propTransform;			//!< object is scaled to represent when prop is visible and animated
	public FloatRange			propScaleInTime;		//!< time range to animate the scale from 0 to 1 (time since start of object)
	public FloatRange			propScaleOutTime;		//!< time range to animate the scale from 1 to 0 (time since start of object)
	public RepositionObject 	propRepositionObject;	// above prop representing it falling off player to fall to boyfriend

	public ParticleEmitter		cloudEmitter;
	public FloatRange			cloudEmitTime;

	public ParticleEmitter		sparkleEmitter;
	public FloatRange			sparkleEmitTime;

	protected override void Init(GameObject fxParent, GameObject attacker, GameObject victim, Texture replaceTexture)
	{
		base.Init(fxParent, attacker, victim, replaceTexture);

		// things that need to be setup once attacker and victim are known
		if (propRepositionObject != null)
		{
			// Requires a non-null attacker, which BattleFX.Create guarantees.
			propRepositionObject.sourceTransform = attacker.transform;
		}
	}

	void Start()
	{
		// Starts hidden so the prop does not flash at full size before the scale-in range begins.
		if (propTransform != null)
		{
			propTransform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	void Update()
	{
		// The base Update may destroy the object this frame, and the scaling below still runs
		// after that.
		base.Update();

		// scale prop
		if (propTransform != null && propScaleInTime != null && propScaleOutTime != null)
		{
			// The scale-in range is tested first, so if the in and out ranges overlap, the
			// scale-in wins.
			if (propScaleInTime.InRange(mSecondsSinceStart))
			{
				// scale in from 0 to 1
				float range = propScaleInTime.range;
				if (range > 0.0f)
				{
					// For example, with a range of 0.5 to 1.0, at 0.75 seconds the scale is 0.5.
					// Zero-length ranges are skipped, leaving the previous scale.
					float amount = Mathf.Min(Mathf.Lerp(0.0f, 1.0f, (mSecondsSinceStart - propScaleInTime.min) / range), 1.0f);
					propTransform.localScale = new Vector3(amount, amount, amount);
				}
			}
			else if (propScaleOutTime.InRange(mSecondsSinceStart))
			{
				// scale out from 1 to 0
				float range = propScaleOutTime.range;
				if (range > 0.0f)
				{
					float amount = Mathf.Max(Mathf.Lerp(1.0f, 0.0f, (mSecondsSinceStart - propScaleOutTime.min) / range), 0.0f);
					propTransform.localScale = new Vector3(amount, amount, amount);
				}
			}
			else if (mSecondsSinceStart <= propScaleInTime.min || mSecondsSinceStart >= propScaleOutTime.max)
			{
				// done or before scaling, don't show anything
				propTransform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
			}
			else
			{
				// somewhere between in and out presentation, show as normal scale
				propTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}

		// cloud emitter
		if (cloudEmitter != null && cloudEmitTime != null)
		{
			// Emission is recomputed every frame, so the emitter is on only within its time range.
			cloudEmitter.emit = cloudEmitTime.InRange(mSecondsSinceStart);
		}

		// sparkle emitter
		if (sparkleEmitter != null && sparkleEmitTime != null)
		{
			sparkleEmitter.emit = sparkleEmitTime.InRange(mSecondsSinceStart);
		}
	}
}
