/*
 * Shows an item picture rendered by Mannequin into a RenderTexture on this object's MeshRenderer.
 * DoVisible starts a render when itemID differs from the last rendered id, hiding the renderer and
 * showing spinningWheel; RenderCompleteCallback marks the texture ready and Update then fades the
 * material alpha in. DoInvisible and OnDestroy release the texture and material so the next
 * DoVisible builds them again.
 */
using UnityEngine;

[AddComponentMenu("UI/Item Thumbnail")]
[RequireComponent(typeof(MeshRenderer))]
public class ItemThumbnail : MonoBehaviour
{
	public GameObject spinningWheel = null;
	public int itemID = -1;
	public int size = 128;
	public bool manualRefresh = false;

	private MeshRenderer mRen = null;
	private float mAlpha = 0.0f;
	/// <summary>
	/// Id last sent for rendering; -1 forces the next DoVisible to render whatever itemID holds.
	/// </summary>
	private int mItemID = -1;
	
	bool m_isVisible = false;
	public bool isVisible
	{
		get
		{
			return m_isVisible;
		}
		set
		{
			m_isVisible = value;
		}
	}

	bool m_isRendering = false;
	public bool isRendering
	{
		get
		{
			return m_isRendering;
		}
	}

	class MaterialTexturePair
	{
		public MaterialTexturePair(int width, int height, int depth, RenderTextureFormat format)
		{
			m_texture = new RenderTexture(width, height, depth, format);

			var shader = Shader.Find("Unlit/Transparent Tint");
			m_material = new Material(shader);

			m_material.mainTexture = m_texture;

			m_renderReady = false;
		}

		public void Release()
		{
			if (m_texture != null)
			{
				Destroy(m_texture);
				m_texture = null;
			}

			if (m_material != null)
			{
				Destroy(m_material.mainTexture);
				m_material.mainTexture = null;
				Destroy(m_material);
				m_material = null;
			}
		}

		public RenderTexture m_texture = null;
		public Material m_material = null;
		public bool m_renderReady = false;
	}
	MaterialTexturePair m_textureMaterial = null;

	public void RenderCompleteCallback()
	{
		if (spinningWheel != null)
		{
			spinningWheel.SetActiveRecursively(false);
		}

		if (m_textureMaterial != null)
		{
			m_textureMaterial.m_renderReady = true;
		}

		m_isRendering = false;
	}

	void Start()
	{
		gameObject.renderer.enabled = true;
	}

	void Update()
	{
		if (manualRefresh)
		{
			m_isRendering = true;
			DoVisible();
			manualRefresh = false;
		}
		else if (m_isVisible && m_textureMaterial == null)
		{
			m_isRendering = true;
		}

		if (mAlpha != 1.0f && m_textureMaterial != null && m_textureMaterial.m_renderReady)
		{
			// Eases alpha toward 1 by a share of the gap each frame, about 17% at 60 frames per
			// second, and snaps to 1 above 0.99 so this block stops running.
			mAlpha = Mathf.Lerp(mAlpha, 1.0f, Mathf.Clamp01(Time.deltaTime * 10.0f));
			if (mAlpha > 0.99f) mAlpha = 1.0f;
			Color c = mRen.material.color;
			c.a = mAlpha;
			mRen.material.color = c;
			mRen.enabled = true;
		}
	}

	public void DoVisible()
	{
		DoVisible(false);
	}

	public void DoVisible(bool forceRefresh)
	{
		if (mItemID != itemID || forceRefresh)
		{
			if (spinningWheel != null)
			{
				spinningWheel.SetActiveRecursively(true);
			}

			mItemID = itemID;

			if (mRen == null)
			{
				mRen = GetComponent<MeshRenderer>();
			}

			if (Mannequin.instance != null)
			{
				if (m_textureMaterial == null)
				{
					// Created once and reused for later items; RGB565 has no alpha channel, so the
					// fade comes from the material tint.
					m_textureMaterial = new MaterialTexturePair(size, size, 16, RenderTextureFormat.RGB565);
					mRen.material = m_textureMaterial.m_material;
				}

				// Hidden until the render completes so the previous item's picture is not shown
				// meanwhile.
				mAlpha = 0.0f;
				m_textureMaterial.m_renderReady = false;
				mRen.enabled = false;

				m_textureMaterial.m_material.name = "[DT] " + itemID;				
				Mannequin.instance.RenderToTexture(m_textureMaterial.m_texture, itemID, this);
			}
		}
		else if (spinningWheel != null)
		{
			spinningWheel.SetActiveRecursively(false);
		}
	}

	void ReleaseMaterial()
	{
		if (m_textureMaterial != null)
		{
			m_textureMaterial.Release();
			m_textureMaterial = null;
		}

		if (mRen != null)
		{
			Destroy(mRen.material);
			mRen.material = null;
			mRen = null;
		}
	}

	public void DoInvisible()
	{
		ReleaseMaterial();
		
		mItemID = -1;
	}

	void OnDestroy()
	{
		ReleaseMaterial();
	}

	public void ManualRefresh()
	{
		m_isRendering = true;
		DoVisible(true);
	}

	public void DisableRenderer()
	{
		if (mRen == null) mRen = GetComponent<MeshRenderer>();
		if (mRen != null) mRen.enabled = false;
	}

	void OnApplicationPause(bool paused)
	{
		// On resume the thumbnail is re-rendered with forceRefresh even if the item is unchanged.
		if (paused == false)
		{
			ManualRefresh();
		}
	}
}
