using UnityEngine;

/// <summary>
/// Drag this in the prefab panel to make it draggable.
/// </summary>
public abstract class UIDraggable : MonoBehaviour
{
	/// <summary>
	/// Callback triggered when the item gets dragged.
	/// </summary>
	protected abstract void OnDrag (Vector3 delta);
}
