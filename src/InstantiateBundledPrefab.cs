using UnityEngine;

/// <summary>
/// Attach this script to a game object in order to have it instantiate the desired bundled prefab.
/// </summary>

[AddComponentMenu("Common/Instantiate Bundled Prefab")]
public class InstantiateBundledPrefab : MonoBehaviour
{
	public string prefabName;

	/// <summary>
	/// Wait for DLC to load, then instantiate the prefab.
	/// </summary>

	void Update ()
	{
		// Easiest behaviour is to have the application pause while the DLC is downloading
		while (!UnityAssetBundle.finishedLoading) return;

		GameObject prefab = UnityAssetBundle.Load<GameObject>(prefabName);

		if (prefab != null)
		{
			prefab = Instantiate(prefab) as GameObject;
			// Removing "(Clone)" keeps the instance name equal to the prefab name.
			prefab.name = prefab.name.Replace("(Clone)", string.Empty);
			Transform trans = prefab.transform;
			trans.parent = transform;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
		}
		else
		{
			// A missing prefab is still reported once, because this script is destroyed afterwards
			// either way.
			Warning.Add("Unable to find " + prefabName);
		}
		
		DestroyImmediate(this);
	}
}
