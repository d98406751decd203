// Unity Standard Assets stand-in: the base of full-screen image effects and its blit, which draws nothing (replaces ImageEffectBase and ImageEffects).
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	/// <summary>
	/// The shader the effect's material is made from.
	/// </summary>
	public Shader shader;

	Material m_Material;

	/// <summary>
	/// Made from the shader the first time it is asked for, then kept.
	/// </summary>
	protected Material material
	{
		get
		{
			if (m_Material == null)
				m_Material = new Material(shader);
			return m_Material;
		}
	}
}

public class ImageEffects
{
	/// <summary>
	/// Would draw the source through the material into the destination; there is no renderer.
	/// </summary>
	public static void BlitWithMaterial(Material material, RenderTexture source, RenderTexture destination)
	{
	}
}
