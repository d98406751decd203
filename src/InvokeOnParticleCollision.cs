/*
 * Forwards each particle collision this object receives to a named method on the assigned script,
 * through Invoke.
 */
using UnityEngine;

[AddComponentMenu("Scripts/FX/InvokeOnParticleCollision")]
public class InvokeOnParticleCollision : MonoBehaviour
{
	public MonoBehaviour	scriptWithMethodToInvoke;
	public string			methodToInvoke;

	void OnParticleCollision()
	{
		if (scriptWithMethodToInvoke != null)
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0.0f);
		}
	}
}
