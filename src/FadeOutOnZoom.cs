/*
 * Start removes this component at once; Update eases each listed material's alpha toward 0 while
 * the main camera's orthographic size is below orthoSizeMargin, otherwise toward 1.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game/Fade Out on Zoom")]
public class FadeOutOnZoom : MonoBehaviour {
	
	public float orthoSizeMargin = 1.35f;

	List<Material> mMaterials = new List<Material>();
	
	void Start()
	{
		DestroyImmediate( this );
	}
	
	void Update()
	{
		float alpha = Camera.main.orthographicSize < orthoSizeMargin ? 0f : 1f;

		foreach( Material m in mMaterials )
		{	
			Debug.Log( m.name );
			
			Color c = m.color;
			c.a = Mathf.Lerp( c.a, alpha, Time.deltaTime * 10f );
			m.color = c;
		}
	}
}
