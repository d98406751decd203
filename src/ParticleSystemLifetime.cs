/*
 * Counts time since start. Once duration passes it destroys the whole object; before that, once
 * emitDuration passes, it stops this object's own emitter. A zero or negative value disables that
 * step. ButtonExplosionFX reads duration.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// kills particles after N seconds.
//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/Particle System Lifetime")]
public class ParticleSystemLifetime : MonoBehaviour
{
	public float duration = 0.0f;
	public float emitDuration = 0.0f;

	private float mSecondsSinceStart = 0.0f;
	private ParticleEmitter mEmitter = null;

	// Use this for initialization
	void Start()
	{
		mEmitter = GetComponent<ParticleEmitter>();
	}
	
	// Update is called once per frame
	protected void Update()
	{
		mSecondsSinceStart += Time.deltaTime;

		if (duration > 0.0f && mSecondsSinceStart >= duration)
		{
			DestroyImmediate(this.gameObject);
		}
		else if (emitDuration > 0.0f && mSecondsSinceStart >= emitDuration && mEmitter)
		{
			mEmitter.emit = false;
		}
	}
}
