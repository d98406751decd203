using UnityEngine;

/// <summary>
/// The thumbnail pop-up over a clothing rack: ShopGUIController loads the item's picture into
/// thumbnailMeshRenderer and shows or hides the pop-up with the rack.
/// </summary>
public class RackThumbnailController : MonoBehaviour
{
	public MeshRenderer thumbnailMeshRenderer;
	[HideInInspector] public GameObject clothingRack;
	[HideInInspector] public GameObject popUp;

	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}

	/// <summary>
	/// Turns every renderer under this object on or off, inactive ones included.
	/// </summary>
	void SetVisible(bool visible)
	{
		foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}
}
