/*
 * Static helpers for the UI: finding and caching the scene's UIManager, testing for the GUI and
 * HUD layers, drawing UI objects in front of the player by z and render queue, toggling widgets,
 * box colliders and mesh renderers under a root, merging colours while keeping alpha, and creating
 * a popup from Resources under the popup manager.
 */
using UnityEngine;

/// <summary>
/// Helper functions dealing with the UI system are stored here.
/// </summary>

public static class UITools
{
	/// <summary>
	/// Filled by the uiManager property after the first successful lookup; while no manager exists
	/// it stays null and the search is retried.
	/// </summary>
	static UIManager		sUIManager = null;

	/// <summary>
	/// Find the mouse index used to poll input data for the specified camera.
	/// </summary>
	public static int GetMouseIndex (UIManager uiManager)
	{
		if (uiManager.pointerType == UIManager.POINTER_TYPE.Mouse) return 11;
		return 0;
	}
		
	public static UIManager uiManager {
		get {
			// FindObjectOfType runs only when nothing is cached; a destroyed manager compares
			// equal to null in Unity, so it is searched for again.
			if (sUIManager == null) {
				sUIManager = UnityEngine.Object.FindObjectOfType (typeof(UIManager)) as UIManager;
			}
			return sUIManager;
		}
	}
		
	public static bool IsUILayer (int layer)
	{
		return (layer == LayerMask.NameToLayer("GUI") || layer == LayerMask.NameToLayer("HUD"));
	}
	

	/// <summary>
	/// Sets the game object in front of the player character,
	/// for proper depth order against the player.
	/// </summary>
	
	public static void SetInFrontOfPlayer (GameObject gameObject)
	{
		SetInFrontOfPlayer (gameObject, 1);
	}
	
	
	/// <summary>
	/// Acts only when the player is on a UI layer. The object is moved 10 units nearer in z than
	/// the player unless it is already in front. When the player has Clothing and mesh merging is
	/// off, its renderers get a render queue above the player's highest, e.g. a player maximum of
	/// 3000 with the default offset 1 gives 3001.
	/// </summary>
	public static void SetInFrontOfPlayer (GameObject gameObject, int offset)
	{
		if (gameObject != null
		&& Player.Instance != null
		&& IsUILayer (Player.Instance.gameObject.layer)) {
			Vector3 UIPosition = gameObject.transform.position;
			Vector3 playerPos = Player.Instance.gameObject.transform.position;
			
			if (UIPosition.z >= playerPos.z) {
				UIPosition.z = playerPos.z - 10;
				gameObject.transform.position = UIPosition;
			}
			
			// Do not set the render queue if the player is naked.
			Clothing clothing = Player.Instance.GetComponentInChildren<Clothing> ();
			if ((clothing != null) && (SceneRoot.instance != null) && !SceneRoot.instance.allowMeshMerging) {
				int maxRenderQueue = GetMaxRenderQueue (Player.Instance.gameObject);
				// A result of -1 means the player has no enabled renderer, so the queue is left
				// alone.
				if (maxRenderQueue > 0) {
					SetRenderQueue (gameObject, maxRenderQueue + offset);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Returns the highest render queue among enabled renderers, including those on inactive
	/// children, or -1 if none is enabled. Reading r.material makes a per-renderer material
	/// instance.
	/// </summary>
	public static int GetMaxRenderQueue (GameObject gameObject)
	{
		int renderQueue = -1;
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			if (r.enabled) {
	 			renderQueue = Mathf.Max (r.material.renderQueue, renderQueue);
			}
		}
		return renderQueue;
	}
	
	
	/// <summary>
	/// Only enabled renderers are changed; disabled ones keep their queue.
	/// </summary>
	public static void SetRenderQueue (GameObject gameObject, int renderQueue)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			if (r.enabled) {
				r.material.renderQueue = renderQueue;
			}
		}
	}
		
	/// <summary>
	/// A null root is ignored. Inactive children are included, but only these three component types
	/// are toggled, and GameObject active states are left as they are.
	/// </summary>
	public static void EnableRecursive(GameObject root, bool enable)
	{
		if (root != null){
			
			UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(true);
			foreach( UIWidget widget in widgets){
				widget.enabled = enable;
			}
			
			BoxCollider[] boxColliders = root.GetComponentsInChildren<BoxCollider>(true);
			foreach( BoxCollider boxCol in boxColliders){
				boxCol.enabled = enable;
			}
			
			MeshRenderer[] meshRenderers = root.GetComponentsInChildren<MeshRenderer>(true);
			foreach( MeshRenderer rMeshRenderer in meshRenderers){
				rMeshRenderer.enabled = enable;
			}
		}
	}
	
	public static Color GetColorWithAlpha(Color prevColour, Color newColour, bool withAlpha)
	{
		if (withAlpha)
		{
			return newColour;
		}
		else
		{
			// Without withAlpha, the new colour's RGB is used with the previous alpha.
			return new Color(newColour.r, newColour.g, newColour.b, prevColour.a);
		}
	}
	
	/// <summary>
	/// Loads and instantiates the resource, renames it, moves it under the PopUpManager when one
	/// exists, and returns the first T that Tools.FindFirstChild finds in it. A missing resource or
	/// component logs an error and returns null; when only the component is missing, the popup
	/// stays in the scene.
	/// </summary>
	public static T InstantiatePopUp<T>(string resourcePath, string newName) where T : Component
	{
		T component = null;
		UnityEngine.Object resource = Resources.Load(resourcePath);
		GameObject popup = (resource != null) ? UnityEngine.Object.Instantiate(resource) as GameObject : null;
	    if (popup != null) {
	                    
	    	component = Tools.FindFirstChild<T>(popup);
			if (component == null) {
				Debug.LogError("InstantiateResource: Component not found: " + resourcePath);
			}
			popup.name = newName;

			if (PopUpManager.Instance != null) {
				Tools.ChangeParent(popup, PopUpManager.Instance.gameObject, true);
			}
		} else {
			Debug.LogError("InstantiateResource: Resource not found: " + resourcePath);
		}
		
		return component;
	}
}
