/*
 * Scales a background to follow the main camera's orthographic size, rescaling whenever that size
 * changes.
 */
using UnityEngine;

public class BattleBackgroundSizer : MonoBehaviour {

	float camSize;
	Vector3 ipadScale = new Vector3(5.366f, 4.02f, 1);
	Vector3 iphoneScale = new Vector3(6.098f, 4.57f, 1);
	Vector3 androidScale = new Vector3(7.6f, 5.4f, 1);
	
	/// <summary>
	/// Resetting local scale to 1 makes lossyScale the parent's scale, and dividing the presets by
	/// it makes the final world size preset times camera size. Example: parent scale 2, camera size
	/// 5 gives local x 19, world x 38.
	/// </summary>
	void Start () {
		this.gameObject.transform.localScale = new Vector3(1, 1, 1);
		Vector3 go_scale = this.gameObject.transform.lossyScale;
		iphoneScale = new Vector3(iphoneScale.x/go_scale.x, iphoneScale.y/go_scale.y, iphoneScale.z/go_scale.z);
		ipadScale = new Vector3(ipadScale.x/go_scale.x, ipadScale.y/go_scale.y, ipadScale.z/go_scale.z);
		androidScale = new Vector3(androidScale.x/go_scale.x, androidScale.y/go_scale.y, androidScale.z/go_scale.z);
		Camera thisCamera = Camera.mainCamera;
		if(thisCamera){
			camSize = thisCamera.orthographicSize;
			UpdateBackground(camSize);
		}
	}
	
	void Update () {
		Camera thisCamera = Camera.mainCamera;
		if(thisCamera && thisCamera.orthographicSize != camSize){
			camSize = thisCamera.orthographicSize;
			UpdateBackground(camSize);
		}
	}
	
	void UpdateBackground(float camSize){
		this.gameObject.transform.localScale = androidScale * camSize;

	}
}
