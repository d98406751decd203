using UnityEngine;

/// <summary>
/// Click icon is an animation that fades out shortly after it appears
/// </summary>

[AddComponentMenu("Game/Click Icon")]
public class ClickIcon : MonoBehaviour
{
	public Renderer dot;
	public Renderer ring;
	public Vector3 scale = new Vector3(1f, 0.5f, 1f);
	float mStart = 0f;

	//An instance should only exist in one of a scene, so destroy any old ones and store the new one
	static ClickIcon mInstance = null;
	/// <summary>
	/// Only the newest icon survives: a fresh tap destroys the previous icon at once, before it
	/// finishes fading.
	/// </summary>
	void Start ()
	{
		if(mInstance != null) DestroyImmediate(mInstance.gameObject);
		mInstance = this;

		mStart = Time.time;

		if (dot == null || ring == null)
		{
			Debug.LogError("Both renderers must be set!");
			// Removes only this component, not the object, so Update never runs against a null
			// renderer.
			DestroyImmediate(this);
		}
	}
	
	void OnDestroy ()
	{
		if (mInstance == this) mInstance = null;
	}

	void Update ()
	{
		// t goes from 0 to 1 over 0.35 seconds; at 0.175 s t is 0.5, so the dot is at half scale.
		float t = Mathf.Clamp01((Time.time - mStart) / 0.35f);
		dot.transform.localScale = scale * t;

		// The dot fades with t cubed and the ring with t to the sixth times sqrt(t), so the ring
		// stays visible longer. At t = 0.5 dot alpha is 0.875 and ring alpha is about 0.70.
		float fade = t * t * t;
		dot.material.color = new Color(1f, 1f, 1f, 1f - fade);
		ring.material.color = new Color(1f, 1f, 1f, (1f - (fade * fade)) * Mathf.Sqrt(t));

		// Remove the temporary object once the animation is over
		if (t == 1f) DestroyImmediate(gameObject);
	}
}
