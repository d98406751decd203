/*
 * Keeps the public ouput string mirroring the renderer material's main, _Color1 and _Color2 colors
 * as 0 to 255 RGB triples, refreshed on Awake, Start, Reset and every frame.
 */
using UnityEngine;


public class ConvertColorMasks : MonoBehaviour {
	public string ouput = string.Empty;
	// Use this for initialization
	void Awake () {
		updateColor();
	}
	
	void Start () {
		updateColor();
	}

	void Reset () {
		updateColor();
	}
	
	// Update is called once per frame
	void Update () {
		updateColor();
	}

	void updateColor()
	{
		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
		if(mr != null)
		{
			Color c = mr.material.color;
			Color c1 = mr.material.GetColor("_Color1");
			Color c2 = mr.material.GetColor("_Color2");
			// Each channel is scaled and floored, e.g. 0.5 gives Mathf.Floor(127.5) = 127; the
			// three triples are joined by " | ".
			string t = Mathf.Floor(255*c.r) + ", " + Mathf.Floor(255*c.g) + ", " + Mathf.Floor(255*c.b) + " | " +
				Mathf.Floor(255*c1.r) + ", " + Mathf.Floor(255*c1.g) + ", " + Mathf.Floor(255*c1.b) + " | " +
					Mathf.Floor(255*c2.r) + ", " + Mathf.Floor(255*c2.g) + ", " + Mathf.Floor(255*c2.b);
			ouput = t;
		}
	}
}
