/*
 * Spawns an explosion prefab as a child of this object on demand. The ref overload also reports
 * how long the spawned effect lives, read from a ParticleSystemLifetime on the spawned root
 * object.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/ButtonExplosionFX")]
public class ButtonExplosionFX : MonoBehaviour
{
	public GameObject	fxPrefab;

	public GameObject	Create()
	{
		if (fxPrefab != null)
		{
			GameObject fx = Instantiate(fxPrefab) as GameObject;

			if (fx != null)
			{
				// add it as a child of the widget gameObject
				Tools.ChangeParent(fx, this.gameObject, true);
				return fx;
			}
		}

		return null;
	}

	public GameObject	Create(ref float duration)
	{
		// Reset first so the caller sees 0 whenever nothing spawns or the spawned root has no
		// lifetime component.
		duration = 0.0f;
		GameObject fx = Create();

		if (fx != null)
		{
			// set duration to kill particle object
			ParticleSystemLifetime lifetime = fx.GetComponent<ParticleSystemLifetime>();
			if (lifetime != null)
			{
				duration = lifetime.duration;
			}
		}

		return fx;
	}
}
