/*
 * Spawns a particle prefab under this object, scales its particle sizes by particleScale (5 by
 * default) and switches off its emission. Then, while emit is true, it emits one particle per
 * interval at a random point in local x 0..1, y -1..0, shifted by zOffset.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/ButtonFX")]
public class RibbonFX : MonoBehaviour
{
	public GameObject	fxPrefab;
	public float		zOffset = -1.0f;
	public float		particleScale = 5.0f;
	public float		heightScale = 10.0f;
	public float		widthScale = 5.0f;
	
	public bool			emit = false;
	private ParticleEmitter mEmitter;
	private float		mParticlesPerSecond = 15.0f;
	private float		mLastEmitTime = 0.0f;
	private float		mSecondsSinceStart = 0.0f;
	
	void Start()
	{
		if (fxPrefab != null)
		{
			GameObject fx = Instantiate(fxPrefab) as GameObject;
			
			if (fx != null)
			{
				// add it as a child of the widget gameObject
				Tools.ChangeParent(fx, this.gameObject, true);
				
				mEmitter = fx.GetComponentInChildren<ParticleEmitter>();
				if (mEmitter != null)
				{
					// With the default scale of 5, an emitter size range of 0.1..0.2 becomes
					// 0.5..1.0.
					mEmitter.minSize *= particleScale;
					mEmitter.maxSize *= particleScale;
					mEmitter.emit = false;
				}
			}
		}
	}
	
	void Update()
	{
		mSecondsSinceStart += Time.deltaTime;
		
		if (mEmitter != null && emit && mParticlesPerSecond > 0.0f)
		{
			// emit particles at every interval
			float secondsPerParticle = 1.0f / mParticlesPerSecond;
			float secondsSinceLastEmit = mSecondsSinceStart - mLastEmitTime;
			
			// mLastEmitTime is set to the current frame's time rather than advanced by one
			// interval, so time beyond the threshold is lost and a long frame still emits only one
			// particle.
			if (secondsSinceLastEmit > secondsPerParticle)
			{
				// particle system on local space, so just pick some x/y values randomly in texture coords across button
				float x = Random.Range(0.0f, 1.0f);
				float y = Random.Range(-1.0f, 0.0f);
				
				Vector3 localPoint = this.transform.localPosition;
				localPoint.x = x;
				localPoint.y = y;
				localPoint.z += this.zOffset;
				Vector3 emitPoint = this.transform.TransformPoint(localPoint);
				
				// emit it!
				mEmitter.transform.position = emitPoint;
				mEmitter.Emit(1);
				
				mLastEmitTime = mSecondsSinceStart;
			}
		}
	}
}
