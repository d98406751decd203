using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/BattleFX")]
public class BattleFX : MonoBehaviour
{
	public float duration;		//!< amount of time in seconds for fx to finish.
	public float extraTime;		//!< additional time beyond duration to wait before destroy particle (e.g. let particle lifetime end before destroy).
	public float emitDuration;	//!< amount of time in seconds to emit particles before stopping.  For continuous emitters (that last until the object is destroyed), set this to -1.
	public float emitterStartTime = 0.0f;	//<! used for setting up startup for particle emitter.

	protected float mSecondsSinceStart = 0.0f;

	// replace any texture in the entire battle FX prefab with this one.  Useful when you have very similar effects where the only thing changing is the texture
	protected Texture mReplaceTexture = null;

	/// <summary>
	/// Runs before Start, since Create calls it right after instantiation, so the replacement
	/// texture is already set when Start applies it.
	/// </summary>
	protected virtual void	Init(GameObject fxParent, GameObject attacker, GameObject victim, Texture replaceTexture)
	{
		mReplaceTexture = replaceTexture;

		// parent
		if (fxParent != null)
		{
			Tools.ChangeParent(this.gameObject, fxParent, true);
		}
	}

	void Start()
	{
		ParticleEmitter[] particles = GetComponentsInChildren<ParticleEmitter>();

		foreach (ParticleEmitter part in particles)
		{
			// provide a particle emitter a run up to started
			if ( emitterStartTime > 0 )
			{
				part.Simulate(emitterStartTime);
			}

			// replace particle texture when needed
			if (mReplaceTexture != null)
			{
				Renderer renderer = part.GetComponent<Renderer>();
				if (renderer)
				{
					renderer.material.mainTexture = mReplaceTexture;
				}
			}
		}
	}

	/// <summary>
	/// Determines whether this particle system is finished its outro.
	/// </summary>
	/// <returns><c>true</c> if particle system has expired; otherwise, <c>false</c>.</returns>
	public virtual bool	IsDone() { return mSecondsSinceStart >= duration; }

	protected void Update()
	{
		// Time is counted from the first Update, so IsDone and both cutoffs below use frame time,
		// not real time.
		mSecondsSinceStart += Time.deltaTime;

		// kill off after we've waited for the particles (which could be in seconds) to finish up
		float totalDuration = duration + extraTime;
		// Destruction takes priority over stopping emission. With duration plus extraTime at zero
		// or below, the object is never destroyed here. For example, duration 2 and extraTime 1.5
		// destroys it at 3.5 seconds.
		if (totalDuration > 0.0f && (mSecondsSinceStart >= totalDuration))
		{
			DestroyImmediate(this.gameObject);
		}
		else if (emitDuration > 0.0f && mSecondsSinceStart >= emitDuration)
		{
			// turn off the particle emitters (otherwise fades and explosions continue forever)
			ParticleEmitter[] particles = GetComponentsInChildren<ParticleEmitter>();

			foreach (ParticleEmitter part in particles)
			{
				part.emit = false;
			}
		}
	}

	/// <summary>
	/// Create an FX from the specified prefab.
	/// </summary>
	static public BattleFX	Create(GameObject attacker, GameObject victim, GameObject fxParent, GameObject fxPrefab, Texture replaceTexture = null)
	{
		BattleFX image = null;

		// Returns null unless attacker, victim and prefab are all given, because subclasses read
		// attacker and victim in Init.
		if (attacker != null && victim != null && fxPrefab != null)
		{
			GameObject fx = Instantiate(fxPrefab) as GameObject;

			if (fx != null)
			{
				// The BattleFX may sit on a child of the prefab root. If none is found, the whole
				// instance is destroyed so no orphan is left behind.
				image = fx.GetComponentInChildren<BattleFX>();

				if (image != null)
				{
					image.Init(fxParent, attacker, victim, replaceTexture);
				}
				else
				{
					Debug.LogWarning("Expected to find BattleFX component.  Check: " + Tools.GetHierarchy(fxPrefab));
					DestroyImmediate(fx);
				}
			}
		}

		return image;
	}
}
