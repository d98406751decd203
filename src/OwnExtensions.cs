using UnityEngine;

/// <summary>
/// The game's extension methods on engine types.
/// </summary>
public static class OwnExtensions
{
	/// <summary>
	/// The colour newColor; with withAlpha its alpha too, otherwise the alpha of self is kept.
	/// </summary>
	public static Color GetColorWithAlpha(this Color self, Color newColor, bool withAlpha)
	{
		return new Color(newColor.r, newColor.g, newColor.b, withAlpha ? newColor.a : self.a);
	}

	/// <summary>
	/// True for the layers the GUI camera draws ("GUI" and "GUI Scroll View").
	/// </summary>
	public static bool IsUILayer(this int layer)
	{
		return layer == LayerMask.NameToLayer("GUI") || layer == LayerMask.NameToLayer("GUI Scroll View");
	}
}
