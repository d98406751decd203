using UnityEngine;

//-----------------------------------------------------------------------------
// stops emitting particles after N seconds.
//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/Particle System Helper")]
public class ParticleSystemHelper : MonoBehaviour
{
	/// <summary>
	/// Stopping emission does not destroy the object; particles already alive finish on their own.
	/// </summary>
	public	float	emitDuration = -1.0f;	//!< amount of time in seconds to emit particles before stopping.  For continuous emitters (that last until the object is destroyed), set this to -1.

	private float mSecondsSinceStart = 0.0f;
	private ParticleEmitter mParticleEmitter = null;

	// Use this for initialization
	void	Start()
	{
		mParticleEmitter = GetComponent<ParticleEmitter>();
	}
	
	// Update is called once per frame
	void	Update()
	{
		mSecondsSinceStart += Time.deltaTime;

		// Any value at or below 0 leaves the emitter running forever. The check repeats every
		// frame once the time has passed.
		if (emitDuration > 0.0f && (mSecondsSinceStart >= emitDuration) && mParticleEmitter != null)
		{
			// turn off the particle emitter
			mParticleEmitter.emit = false;
		}
	}
}
