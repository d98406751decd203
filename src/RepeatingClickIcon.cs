/*
 * Plays a looping tap hint: every 0.35 seconds the dot grows from zero to full scale while fading
 * out, and the ring fades in and then out. Only the newest icon survives, and it destroys itself
 * once the tutorial passes Intro2.
 */
using UnityEngine;

// Repeats a click icon
public class RepeatingClickIcon : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 0.5f, 1f);
	public Renderer dot;
	public Renderer ring;

	float mStart;

	void Start ()
	{
		if (mInstance != null)
		{
	    DestroyImmediate(mInstance.gameObject);
	  }
		mInstance = this;

		mStart = Time.time;

    if (dot == null || ring == null)
    {
      Debug.LogError("Both renderers must be set!");
      DestroyImmediate(this);
    }
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
	    mInstance = null;
	  }
	}

	void Update ()
	{
    float percent = Mathf.Clamp01((Time.time - mStart) / 0.35f);

    Transform t = dot.transform;
    t.localScale = scale * percent;

    float alpha = percent * percent * percent;
    dot.material.color = new Color(1, 1, 1, 1f - alpha);
    // At percent 0.5, alpha is 0.125, so the dot's alpha is 0.875 and the ring's is about 0.98 *
    // 0.71 = 0.70.
    ring.material.color = new Color(1, 1, 1, (1f - alpha * alpha) * Mathf.Sqrt(percent));

    if(percent == 1f)
    {
      mStart = Time.time;
    }

    if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Intro2)
    {
      DestroyImmediate(this.gameObject);
    }
	}

	static RepeatingClickIcon mInstance = null;
}
