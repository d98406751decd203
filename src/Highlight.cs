/*
 * Animates a renderer between its normal look and highlighted, disabled or slightly darkened
 * tints. Each target look is a clone of the renderer's shared material using one tint shader. The
 * clones are cached per original material in a static list and shared, reference-counted, by all
 * instances. A property setter switches the renderer to the tint shader, and Update lerps its
 * color toward the target. Once every channel is within 0.001, Update swaps in the cached
 * material. The emulated mouse handlers drive the highlighted property.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script to any object you want to have highlighted while it is pressed.
/// </summary>

[AddComponentMenu("Game/Highlight")]
public class Highlight : MonoBehaviour
{
	class MaterialGroup
	{
		public Material original;
		public Material highlight;
		public Material disabled;
		public Material slightlyDarkened;
		/// <summary>
		/// Number of instances using this group; OnDestroy removes the group from the cache when it
		/// drops to zero.
		/// </summary>
		public int count;
	}

	static Shader mGlobalShader = null;
	static List<MaterialGroup> mGroups = new List<MaterialGroup>();
	public Transform root;
	public Color highlightColor = new Color(1.0f, 0.4f, 1.0f, 1.0f);
	public GameObject ExternObjectToHighlight;

	Renderer mRenderer;
	Material mTargetMat;
	MaterialGroup mGroup;
	Color mColor = Color.white;
	Color mTargetColor = Color.white;
	bool mChanging = false;
	bool mActive = true;
	bool mHighlighted = false;
	bool mDarkened = false;

	/// <summary>
	/// Whether the highlight can be interacted with
	/// </summary>

	public bool reactive
	{
		get
		{
			return mActive;
		}
		set
		{
			if (mActive != value)
			{
				// The renderer and group are found lazily; if no renderer is found the change is
				// dropped and the flag keeps its old value.
				if (mRenderer == null && !FindRenderer()) return;
				mActive = value;
				
				// While highlighted only the flag changes; the highlighted setter applies it when
				// the highlight ends.
				if (!mHighlighted)
				{
					mChanging = true;
					mRenderer.material.shader = mGlobalShader;
					mRenderer.material.color = mColor;

					if (value)
					{
						mTargetMat = mGroup.original;
						mTargetColor = Color.white;
					}
					else
					{
						mTargetMat = mGroup.disabled;
						mTargetColor = mTargetMat.color;
					}
				}
			}
		}
	}

	public bool slightlyDarkened
	{
		get
		{
			return mDarkened;
		}
		set
		{
			if (mDarkened != value)
			{
				if (mRenderer == null && !FindRenderer()) return;
				mDarkened = value;

				mChanging = true;
				mRenderer.material.shader = mGlobalShader;
				mRenderer.material.color = mColor;

				if (value)
				{
					mTargetMat = mGroup.slightlyDarkened;
					mTargetColor = mTargetMat.color;
				}
				else
				{
					mTargetMat = mGroup.original;
					mTargetColor = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Whether the game object is currently highlighted or not
	/// </summary>

	public bool highlighted
	{
		get
		{
			return mHighlighted;
		}
		set
		{
			if (mHighlighted != value)
			{
				if (mRenderer == null && !FindRenderer()) return;
				mHighlighted = value;
				mChanging = true;
				mRenderer.material.shader = mGlobalShader;
				mRenderer.material.color = mColor;

				// When the highlight ends the look is chosen in this order: darkened, then
				// original if reactive, else disabled.
				if (value)
				{
					mTargetMat = mGroup.highlight;
					mTargetColor = mTargetMat.color;
				}
				else if (mDarkened)
				{
					mTargetMat = mGroup.slightlyDarkened;
					mTargetColor = mTargetMat.color;
				}
				else if (mActive)
				{
					mTargetMat = mGroup.original;
					mTargetColor = Color.white;
				}
				else
				{
					mTargetMat = mGroup.disabled;
					mTargetColor = mTargetMat.color;
				}
			}
		}
	}

	static MaterialGroup GetGroup (Material mat, Color highlight)
	{
		foreach (MaterialGroup group in mGroups)
		{
			if (group.original == mat)
				return group;
		}

		MaterialGroup mg = new MaterialGroup();
		mg.original = mat;
		// The highlight color comes from the first instance that creates the group; later
		// instances sharing the material reuse that color.
		mg.highlight = Instantiate(mat) as Material;
		mg.disabled = Instantiate(mat) as Material;
		mg.slightlyDarkened = Instantiate(mat) as Material;
		mg.highlight.name = mat.name + " - Highlighted";
		mg.disabled.name = mat.name + " - Disabled";
		mg.slightlyDarkened.name = mat.name + " - Slightly Darkened";

		if (mGlobalShader == null)
			mGlobalShader = Shader.Find("Unlit/Transparent Tint");

		mg.highlight.shader = mGlobalShader;
		mg.disabled.shader = mGlobalShader;
		mg.slightlyDarkened.shader = mGlobalShader;
		mg.highlight.color = highlight;
		mg.disabled.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		mg.slightlyDarkened.color = new Color(0.5f, 0.2f, 0.5f, 1f);
		mGroups.Add(mg);
		return mg;
	}
	
	void Start ()
	{
		if (root == null)
		{
			root = transform.parent;
			if (root == null) root = transform;
		}
	}

	void OnDestroy ()
	{
		if (mGroup != null)
		{
			if (--mGroup.count == 0)
				mGroups.Remove(mGroup);
		}
	}

	bool FindRenderer ()
	{
		if (mRenderer == null)
		{
			// Search order: a MeshRenderer on root, then any Renderer on ExternObjectToHighlight,
			// then the first Renderer in this object's children.
			mRenderer = root.GetComponent<MeshRenderer>();
			if (mRenderer == null && ExternObjectToHighlight != null)
			{
				Renderer otherRenderer = ExternObjectToHighlight.GetComponent(typeof(Renderer)) as Renderer;
				if (otherRenderer != null) mRenderer = otherRenderer;
			}
			if (mRenderer == null)
				mRenderer = GetComponentInChildren<Renderer>();
			if (mRenderer == null || mRenderer.sharedMaterial == null)
			{
				Debug.LogWarning("Expected to find a MeshRenderer");
				return false;
			}
			
			mGroup = GetGroup(mRenderer.sharedMaterial, highlightColor);
			++mGroup.count;
		}
		return true;
	}

	void Update ()
	{
		if (mChanging)
		{
			if (Mathf.Abs(mColor.r - mTargetColor.r) > 0.001f ||
				Mathf.Abs(mColor.g - mTargetColor.g) > 0.001f ||
				Mathf.Abs(mColor.b - mTargetColor.b) > 0.001f ||
				Mathf.Abs(mColor.a - mTargetColor.a) > 0.001f)
			{
				// With a factor of deltaTime times 10, at 60 fps about 0.17, a red channel going
				// from 1 to 0.5 reaches about 0.92 after one frame.
				mColor = Color.Lerp(mColor, mTargetColor, Time.deltaTime * 10f);
				mRenderer.material.color = mColor;
			}
			else
			{
				// Assigning the shared cached material ends the per-renderer tint animation.
				mRenderer.material = mTargetMat;
				mChanging = false;
			}
		}
	}
	
	void EmulatedOnMouseDown ()
	{
		// A press highlights only when reactive; release or exit always clears the highlight.
		if (reactive) highlighted = true;
	}
	
	void EmulatedOnMouseUp ()
	{
		highlighted = false;
	}
	
	void EmulatedOnMouseExit ()
	{
		highlighted = false;
	}
}
