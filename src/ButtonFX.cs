/*
 * Spawns a particle prefab under this object and silences its emitter. Then, while emit is true,
 * it drips single particles at random points over the button at up to 15 per second, but only once
 * a UIWidget has been found.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/ButtonFX")]
public class ButtonFX : MonoBehaviour
{
	public GameObject	fxPrefab;
	public float		zOffset = -1.0f;
	public float		particleScale = 1.0f;
	public float		heightScale = 1.5f;
	public float		widthScale = 1.0f;

	public bool			emit = false;
	private UIWidget	mWidget;
	private ParticleEmitter mEmitter;
	private float		mParticlesPerSecond = 15.0f;
	private float		mLastEmitTime = 0.0f;
	private float		mSecondsSinceStart = 0.0f;

	void Start()
	{
		// get widget
		mWidget = GetComponent<UIWidget>();

		// The widget is searched for on this object, then in its children, then on its parent.
		// Without one, Update never emits.
		if (mWidget == null)
		{
			mWidget = GetComponentInChildren<UIWidget>();
		}

		if (mWidget == null && transform.parent != null)
		{
			mWidget = transform.parent.GetComponent<UIWidget>();
		}

		if (!mWidget)
		{
			Debug.LogWarning("widget not found: " + Tools.GetHierarchy(this.gameObject));
		}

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
					mEmitter.minSize *= particleScale;
					mEmitter.maxSize *= particleScale;
					// Automatic emission is off, so particles appear only through the Emit(1)
					// calls in Update.
					mEmitter.emit = false;
				}
			}
		}
	}

	void Update()
	{
		mSecondsSinceStart += Time.deltaTime;

		if (mEmitter != null && emit && mWidget && mParticlesPerSecond > 0.0f)
		{
			// emit particles at every interval
			float secondsPerParticle = 1.0f / mParticlesPerSecond;
			float secondsSinceLastEmit = mSecondsSinceStart - mLastEmitTime;

			// At most one particle is emitted per frame and leftover time is dropped, so the rate
			// falls with frame rate. With 0.05 s frames, the gap first exceeds 1/15 s at 0.1 s,
			// which gives 10 particles per second.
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
