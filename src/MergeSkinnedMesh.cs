using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combine multiple skinned meshes with different materials but the same shader into a single mesh
/// renderer with atlased textures. The purpose is to be able to combine cloth-simulated equipment
/// onto one mesh renderer.
/// </summary>

[AddComponentMenu("Common/Merge Skinned Mesh")]
public class MergeSkinnedMesh : MonoBehaviour
{
	void OnEnable ()	{ RemergeNextFrame(); }
	void OnDisable ()	{ Disable(); }

	void OnDestroy ()
	{
		// This reset happens before Release, so a stage method that runs later finds the pipeline
		// inactive.
		mFinal.Clear();
		Release();
	}

	/// <summary>
	/// Comparison function used to sort arrays by depth.
	/// </summary>

	static public int CompareFunc (SkinnedMeshRenderer r0, SkinnedMeshRenderer r1)
	{
		// Returns -1 when r0's bounds reach less far along Z than r1's, with a 0.0001 dead band so
		// near-equal depths compare as equal.
		float delta = r0.bounds.max.z - r1.bounds.max.z;
		if (delta < -0.0001f) return -1;
		if (delta >  0.0001f) return  1;
		return 0;
	}

	/// <summary>
	/// The parameters are swapped relative to CompareFunc, so this orders by depth in the opposite
	/// direction.
	/// </summary>
	static public int ReverseCompareFunc (SkinnedMeshRenderer r1, SkinnedMeshRenderer r0)
	{
		float delta = r0.bounds.max.z - r1.bounds.max.z;
		if (delta < -0.0001f) return -1;
		if (delta >  0.0001f) return  1;
		return 0;
	}

	void Start ()
	{
		// Some objects may never get started. Set it up to re-merge the mesh after a delay so that
		// it doesn't fail as much if the object uses this script, but never gets started.

		MergeSkinnedMesh mParent = null;

		if (mParent == null)
		{
			// Only the nearest ancestor carrying this component counts. If one is found, this
			// instance removes itself, since that ancestor merges these meshes too.
			for (Transform t = transform.parent; t != null && mParent == null; t = t.parent)
			{
				mParent = t.GetComponent<MergeSkinnedMesh>();
				if (mParent != null) break;
			}
			RemergeNextFrame();
		}

		if (mParent != null)
		{
			// If there is a parent that's merging this set of skinned meshes, then this component is redundant
			DestroyImmediate(this);
		}
	}

	void Update ()
	{
		// After merging, the merged material fades toward full alpha at a rate of 5 per second.
		// Disable resets the alpha to 0.
		if (mFinal.stage == Stage.Inactive && mMat != null)
		{
			mAlpha = Mathf.Lerp(mAlpha, 1f, Time.deltaTime * 5f);

			Color c = mMat.color;
			c.a = mAlpha;
			mMat.color = c;
		}
	}

	/// <summary>
	/// This operation can take a while, so it's restricted to a time slice.
	/// </summary>

	bool MergeUpdate ()
	{
		if (mFinal.stage == Stage.Inactive)
		{
			return true;
		}

		// Prepare by gathering up and sorting all skinned meshes

		if (mFinal.stage == Stage.Start)
		{
			// Disable this object while it's being set up
			Disable();

			// If the object is no longer active than exit right away
			if (!gameObject.active || !enabled)
			{
				mFinal.Clear();
				return true;
			}

			// If no final shader was specified, choose one
			if (finalShader == null) finalShader = Shader.Find("Unlit/Transparent Tint");

			// Find all skinned meshes
			if (mRenderers == null)
				mRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

			// Initial setup: disable all renderers, keep track of active renderers
			if (!mInitialized)
			{
				mInitialized = true;

				foreach (SkinnedMeshRenderer ren in mRenderers)
				{
					if (ren == null) continue;

					// The mine window parts have their renderers disabled in a specific way that
					// ranks them higher than other meshes. Such meshes append [Active] to their name.

					if (ren.material != null && ren.material.mainTexture != null)
					{
						// Renderers named with [Active] are always collected. Others are collected
						// only while they are enabled and not already listed.
						if (ren.name.Contains("[Active]") ||
							(ren.enabled && !mActive.Contains(ren)))
						{
							mActive.Add(ren);
						}
					}
					// Every found renderer is hidden, including those skipped for lacking a
					// texture, so only the merged renderer shows.
					ren.enabled = false;
				}

				// Merging needs at least two meshes. With fewer, the state is cleared and the
				// merge stops.
				if (mActive.Count > 1)
				{
					mFinal.stage = depthSort ? Stage.Sort : Stage.TexturePrepare;
					return false;
				}
				else
				{
					Disable();
					mFinal.Clear();
					Debug.LogWarning("MergeSkinnedMesh failed on " + Tools.GetHierarchy(gameObject) + ": expected to find 2 or more skinned meshes on the object");
					return true;
				}
			}
			else mFinal.stage = depthSort ? Stage.Sort : Stage.TexturePrepare;
		}

		// Next step is to create an atlased texture
		if (mFinal.stage == Stage.Sort) SortMeshes();

		if (mFinal.stage == Stage.TexturePrepare) PrepareTexturesForAtlas();

		if (mFinal.stage == Stage.TextureShade) ShadeTextures();
		else if (mFinal.stage == Stage.TextureMask)
		{
			foreach (TextureEntry te in mFinal.te)
			{
				if (te.flag == 1) ProcessMaskedTexture(te);
			}
			mFinal.stage = Stage.TextureAtlas;
		}
		else if (mFinal.stage == Stage.TextureAtlas) CreateTextureAtlas();
		else if (mFinal.stage == Stage.TextureMipmap) CreateTextureMipmap();
		else
		{
			if (mFinal.stage == Stage.TextureSet) SetFinalTexture();

			// Next step is to combine all meshes into one
			if (mFinal.stage == Stage.MeshFill) FillMeshList();
			if (mFinal.stage == Stage.MeshMerge) MergeMeshes();

			// Set the final mesh information
			if (mFinal.stage == Stage.MeshSet)
			{
				SetMeshData();
				return true;
			}
		}
		return false;
	}

	class TextureEntry
	{
		public Material mat;
		public string texName;
		public Vector2 uvOffset;
		public Vector2 uvSize;

		public int flag;
		public Color c0, c1, c2;
		public Color[] pixels;
		public int width, height;

		public Texture2D materialTexture { get { return mat.mainTexture as Texture2D; } }

		public Vector2 TransformUV (Vector2 uv)
		{
			Vector2 v = uvOffset;
			v.x += uv.x * uvSize.x;
			v.y += uv.y * uvSize.y;
			return v;
		}
	}

	class MeshData
	{
		public Matrix4x4 localToWorld;
		public Matrix4x4 bindMat;
		public string texName;
		public Vector3[] vert;
		public Vector3[] norm;
		public Vector4[] tan;
		public Vector2[] uv;
		public int[] tri;
		public BoneWeight[] bw;
		public Transform[] bones;
		public Matrix4x4[] poses;
	}

	class FinalData
	{
		public Stage stage = Stage.Inactive;
		public GameObject go;

		public Matrix4x4 localToWorld;
		public Matrix4x4 worldToLocal;

		public List<TextureEntry> te = new List<TextureEntry>();
		public List<MeshData> raw = new List<MeshData>();

		public List<Vector3> vert = new List<Vector3>();
		public List<Vector3> norm = new List<Vector3>();
		public List<Vector4> tan = new List<Vector4>();
		public List<Vector2> uv = new List<Vector2>();
		public List<int> tri = new List<int>();
		public List<BoneWeight> bw = new List<BoneWeight>();

		public List<Transform> bones = new List<Transform>();
		public List<Matrix4x4> poses = new List<Matrix4x4>();

		public void Clear ()
		{
			stage = Stage.Inactive;
			go = null;

			localToWorld = Matrix4x4.identity;
			worldToLocal = Matrix4x4.identity;

			te.Clear();
			raw.Clear();

			vert.Clear();
			norm.Clear();
			tan.Clear();
			uv.Clear();
			tri.Clear();
			bw.Clear();

			bones.Clear();
			poses.Clear();
		}
	}

	enum Stage
	{
		Inactive,
		Start,
		Sort,
		TexturePrepare,
		TextureShade,
		TextureMask,
		TextureAtlas,
		TextureMipmap,
		TextureSet,
		MeshFill,
		MeshMerge,
		MeshSet,
	}

	public enum TextureRes
	{
		Default,
		Max512,
		Max1024,
		Max2048,
	}

	public enum UseMipmaps
	{
		Default,
		False,
		True,
	}

	public Shader finalShader;
	public TextureRes textureResolution;
	public UseMipmaps createMipmaps;
	public bool depthSort = true;
	public bool useMultithreading = false;

	FinalData mFinal = new FinalData();
	Mesh mMesh;
	Material mMat;
	Rect[] mRects;
	Texture2D mTex;
	SkinnedMeshRenderer mRen;
	SkinnedMeshRenderer[] mRenderers;
	bool mInitialized = false;
	float mAlpha = 1f;

	List<SkinnedMeshRenderer> mActive = new List<SkinnedMeshRenderer>();
	Dictionary<Material, string> mTexNames = new Dictionary<Material, string>();

	void OnApplicationPause (bool paused) { if (!paused) RemergeNextFrame(); }

	/// <summary>
	/// Restarts the pipeline from Start. The stages then run from LoadingResourceTracker once
	/// loading has finished.
	/// </summary>
	public void RemergeNextFrame ()
	{
		mFinal.stage = Stage.Start;

		// Disable all meshes until the merge is fully complete
		LoadingResourceTracker.AddOnFinished(this, OnFinishedLoading);
	}

	void OnFinishedLoading () { LoadingResourceTracker.AddResource(this, MergeUpdate); }

	/// <summary>
	/// Shows the original renderers again and hides the merged one. Their list is cleared, so the
	/// next Start stage collects them afresh.
	/// </summary>
	void Disable ()
	{
		mAlpha = 0f;

		if (mRen != null) mRen.enabled = false;

		foreach (SkinnedMeshRenderer ren in mActive)
		{
			if (ren != null) ren.enabled = true;
		}

		mActive.Clear();
		mInitialized = false;
	}

	public void Activate (Renderer ren)
	{
		SkinnedMeshRenderer smr = ren as SkinnedMeshRenderer;

		if (smr != null && !mActive.Contains(smr))
		{
			mActive.Add(smr);
			RemergeNextFrame();
		}
	}

	public void Deactivate (Renderer ren)
	{
		SkinnedMeshRenderer smr = ren as SkinnedMeshRenderer;

		if (smr != null)
		{
			mActive.Remove(smr);
			// The renderer is hidden at once because Disable only re-enables renderers that are
			// still in mActive.
			smr.enabled = false;
			RemergeNextFrame();
		}
	}

	public void Release ()
	{
		if (mRen != null) Destroy(mRen);
		mRen = null;

		if (mMesh != null) Destroy(mMesh);
		mMesh = null;

		if (mMat != null) Destroy(mMat);
		mMat = null;

		if (mTex != null) Destroy(mTex);
		mTex = null;
	}

	/// <summary>
	/// Convert the specified bone to a local index.
	/// </summary>

	static int GetBone (FinalData final, MeshData mesh, int index)
	{
		// Negative indices pass through unchanged. Otherwise the index is looked up in final.bones
		// by a linear scan and appended if absent, so each transform appears once and the cost
		// grows with the bone count.
		if (index < 0) return index;

		int count = 0;
		Transform t = mesh.bones[index];

		foreach (Transform bone in final.bones)
		{
			if (t == bone) return count;
			++count;
		}

		final.bones.Add(t);
		// The stored pose carries the source renderer's bindMat, so vertices that stay in that
		// renderer's space skin against the merged root. A bone shared by several meshes keeps the
		// pose of the first mesh that referenced it.
		final.poses.Add(mesh.poses[index] * mesh.bindMat);
		return count;
	}

	/// <summary>
	/// Modify the passed UV values based on the specified rect, then return them.
	/// </summary>

	static Vector2 GetUV (FinalData final, string texName, Vector2 uv)
	{
		foreach (TextureEntry entry in final.te)
		{
			if (entry.texName == texName) return entry.TransformUV(uv);
		}
		return uv;
	}

	/// <summary>
	/// Sort the mActive list by depth in preparation for combining the meshes.
	/// </summary>

	void SortMeshes ()
	{
		// HACK: Depth sorting will use Z position as the source for sorting the meshes. For equipment on FPC mode,
		// it looks better if they're using Movement's rot property instead of the root object's rotation.
		// So before sorting, run through the parent hierarchy node and, if a Movement is found, set its rot to identity.

		Movement movement = null;

		for (Transform t = transform;
			t != null && movement == null;
			movement = t.GetComponent<Movement>(), t = t.parent) { }

		Quaternion rot = Quaternion.identity;

		if (movement != null)
		{
			rot = movement.transform.localRotation;
			movement.transform.localRotation = Quaternion.identity;
		}

		// After it's sorted, change the rotation back
		mActive.Sort(CompareFunc);

		if (movement != null)
		{
			movement.transform.localRotation = rot;
		}
		mFinal.stage = Stage.TexturePrepare;
	}

	/// <summary>
	/// Gather all active textures into the active textures list.
	/// </summary>

	void PrepareTexturesForAtlas ()
	{
		mFinal.te.Clear();
		mTexNames.Clear();

		foreach (SkinnedMeshRenderer ren in mActive)
		{
			Material mat = ren.material;
			bool addTexture = false;

			// An active renderer shares an existing entry when it has the same material, or the
			// same texture and shader. For Mask shaders, all three tint colors must match as well.
			foreach (TextureEntry entry in mFinal.te)
			{
				if (entry.mat == mat)
				{
					mTexNames[mat] = entry.texName;
					addTexture = true;
					break;
				}

				// Mask materials need exact colors, not just textures. This allows masks of different colors to be combined.
				if (entry.mat.mainTexture != mat.mainTexture) continue;
				if (entry.mat.shader != mat.shader) continue;

				if (entry.mat.shader.name.Contains("Mask"))
				{
					if (entry.mat.GetColor("_Color") == mat.GetColor("_Color") &&
						entry.mat.GetColor("_Color1") == mat.GetColor("_Color1") &&
						entry.mat.GetColor("_Color2") == mat.GetColor("_Color2"))
					{
						mTexNames[mat] = entry.texName;
						addTexture = true;
						break;
					}
				}
				else
				{
					mTexNames[mat] = entry.texName;
					addTexture = true;
					break;
				}
			}

			if (!addTexture)
			{
				TextureEntry tex = new TextureEntry();
				tex.mat = mat;
				tex.texName = mat.mainTexture.name + "#" + mFinal.te.Count;
				mTexNames[mat] = tex.texName;
				tex.uvOffset = Vector2.zero;
				tex.uvSize = Vector2.one;
				mFinal.te.Add(tex);
			}
		}

		// With a single distinct texture no atlas is built. SetMeshData then uses that entry's own
		// material and skips the fade-in material.
		if (mFinal.te.Count < 2)
		{
			// No atlasing needed -- skip directly to setting the material
			DestroyImmediate(mMat);
			mMat = null;
			mFinal.stage = Stage.MeshFill;
		}
		else
		{
			if (mMat == null)
			{
				mMat = new Material(finalShader);
				mMat.name = "[MergeSkinnedMesh] Material";
			}
			mFinal.stage = Stage.TextureShade;
		}
	}

	/// <summary>
	/// Create an empty texture that we'll build the atlas on.
	/// </summary>

	void ShadeTextures ()
	{
		if (mTex != null) { DestroyImmediate(mTex); mTex = null; }

		if (mFinal.te.Count < 2)
		{
			mFinal.stage = Stage.TextureSet;
		}
		else
		{
			mTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			mTex.name = "[MergeSkinnedMesh] Texture";

			// Change any referenced masks into their true source textures
			foreach (TextureEntry te in mFinal.te)
			{
				if (te.mat.shader.name.Contains("Mask"))
				{
					Texture2D tex = te.materialTexture;
					te.c0 = te.mat.GetColor("_Color");
					te.c1 = te.mat.GetColor("_Color1");
					te.c2 = te.mat.GetColor("_Color2");
					// The pixels are copied on the main thread so that ProcessMaskedTexture never
					// needs the Texture2D itself.
					te.pixels = tex.GetPixels();
					te.width = tex.width;
					te.height = tex.height;
					te.flag = 1;
					if (useMultithreading) WorkerThread.Add(ProcessMaskedTexture, te);
				}
				else te.flag = 0;
			}
			// With multithreading the worker jobs are already queued, so the synchronous mask
			// stage is skipped and the atlas stage waits on the flags.
			mFinal.stage = useMultithreading ? Stage.TextureAtlas : Stage.TextureMask;
		}
	}

	/// <summary>
	/// Apply the mask colors to the texture's pixels.
	/// </summary>

	bool ProcessMaskedTexture (object param)
	{
		TextureEntry te = (TextureEntry)param;
		Color[] pixels = te.pixels;

		for (int i = 0; i < pixels.Length; ++i)
		{
			Color m = pixels[i];
			Color c = te.c0;

			c = Color.Lerp(c, te.c1, m.g);
			c = Color.Lerp(c, te.c2, m.b);
			c *= m.r;
			c.a = m.a;

			pixels[i] = c;
		}
		// Flag 2 tells CreateTextureAtlas to build a temporary texture from the tinted pixels.
		te.flag = 2;
		return false;
	}

	/// <summary>
	/// Process the textures and return a combined texture atlas.
	/// </summary>

	void CreateTextureAtlas ()
	{
		foreach (TextureEntry te in mFinal.te)
		{
			// Flag 1 means the mask tint is still pending. This stage only runs once every masked
			// texture has been processed.
			if (te.flag == 1) return;
		}

		// Generate the texture array
		int idx = 0;
		Texture2D[] tex = new Texture2D[mFinal.te.Count];
		List<Texture2D> generated = new List<Texture2D>();
		bool mips = false;

		foreach (TextureEntry te in mFinal.te)
		{
			if (te.flag == 2)
			{
				Texture2D tex2d = new Texture2D(te.width, te.height,
					TextureFormat.ARGB32, mips = (createMipmaps == UseMipmaps.True));

				tex2d.SetPixels(te.pixels);
				tex2d.Apply(false, false);

				tex[idx++] = tex2d;
				generated.Add(tex2d);
				te.pixels = null;
				tex2d = null;
			}
			else tex[idx++] = te.materialTexture;
		}

		// Settings resolved here are written back to the fields, so later merges start from the
		// already-resolved values.
		if (textureResolution == TextureRes.Default) textureResolution = TextureRes.Max1024;

		// Android builds use a lower resolution
		bool android = (Application.platform == RuntimePlatform.Android);

		if (android)
		{
			if (textureResolution == TextureRes.Max1024) textureResolution = TextureRes.Max512;
			if (textureResolution == TextureRes.Max2048) textureResolution = TextureRes.Max1024;
		}

		// See if the scene-wide texture restrictions limit this to a lower resolution
		if (SceneRoot.instance != null && SceneRoot.instance.textureRes != MergeSkinnedMesh.TextureRes.Default)
		{
			// This relies on the TextureRes and SceneRoot.MaxTexture members being in the same
			// ascending order, since the smaller cast value is taken.
			textureResolution = (MergeSkinnedMesh.TextureRes)Mathf.Min((int)textureResolution, (int)SceneRoot.instance.textureRes);
		}

		// Decide on the mipmap usage
		if (createMipmaps == MergeSkinnedMesh.UseMipmaps.Default)
			createMipmaps = (textureResolution == MergeSkinnedMesh.TextureRes.Max512) ? MergeSkinnedMesh.UseMipmaps.False : MergeSkinnedMesh.UseMipmaps.True;

		int max = 1024;

		if (textureResolution == MergeSkinnedMesh.TextureRes.Max512) max = 512;
		else if (textureResolution == MergeSkinnedMesh.TextureRes.Max2048) max = 2048;
		// The textures are packed with no padding. When mipmaps are False, the atlas is made
		// unreadable.
		mRects = mTex.PackTextures(tex, 0, max, (createMipmaps == UseMipmaps.False));

		// Release the memory we generated to save on memory usage
		for (int i = 0; i < tex.Length; ++i) tex[i] = null;
		foreach (Texture2D t in generated) DestroyImmediate(t);
		generated.Clear();

		// When mipmaps are wanted but none were built, a separate pass creates a mipmapped copy of
		// the atlas.
		mFinal.stage = (mips || createMipmaps == UseMipmaps.False) ? Stage.TextureSet : Stage.TextureMipmap;
	}

	void CreateTextureMipmap ()
	{
		Texture2D tex = new Texture2D(mTex.width, mTex.height, mTex.format, true);
		tex.SetPixels(mTex.GetPixels());
		tex.Apply(true, true);
		tex.name = mTex.name;
		DestroyImmediate(mTex);
		mTex = tex;
		mFinal.stage = Stage.TextureSet;
	}

	/// <summary>
	/// Save the texture rects so that the UVs can be changed later.
	/// </summary>

	void SetFinalTexture ()
	{
		if (mRects != null)
		{
			// Everything went okay, apply the results
			int idx = 0;

			foreach (Rect r in mRects)
			{
				// Rects come back in the same order as the texture array built from mFinal.te, so
				// the index pairs each rect with its entry.
				TextureEntry te = mFinal.te[idx++];
				te.uvOffset.x = r.xMin;
				te.uvOffset.y = r.yMin;
				te.uvSize.x = r.width;
				te.uvSize.y = r.height;
			}
		}
		mRects = null;
		mMat.mainTexture = mTex;
		mFinal.stage = Stage.MeshFill;
	}

	/// <summary>
	/// Gather all meshes into a master list.
	/// </summary>

	void FillMeshList ()
	{
		Animation anim = GetComponentInChildren<Animation>();
		GameObject go = (anim == null) ? gameObject : anim.gameObject;

		mFinal.go = go;
		mFinal.localToWorld = go.transform.localToWorldMatrix;
		mFinal.worldToLocal = go.transform.worldToLocalMatrix;

		foreach (SkinnedMeshRenderer ren in mActive)
		{
			if (ren.sharedMesh == null)
			{
				Debug.LogWarning(ren.name + " has no mesh!");
				continue;
			}

			if (ren.material.mainTexture == null)
			{
				Debug.LogWarning(ren.name + " has no texture!");
				continue;
			}

			MeshData data = new MeshData();
			// This maps from the merged root's space into this renderer's local space. GetBone
			// multiplies it into the bind poses.
			data.bindMat = ren.transform.worldToLocalMatrix * mFinal.localToWorld;
			data.localToWorld = ren.transform.localToWorldMatrix;
			data.vert = ren.sharedMesh.vertices;
			data.norm = ren.sharedMesh.normals;
			data.tan = ren.sharedMesh.tangents;
			data.uv = ren.sharedMesh.uv;
			data.bw = ren.sharedMesh.boneWeights;
			data.tri = ren.sharedMesh.triangles;

			string texName;
			data.texName = mTexNames.TryGetValue(ren.material, out texName) ? texName : ren.material.mainTexture.name;
			data.bones = ren.bones;
			data.poses = ren.sharedMesh.bindposes;

			mFinal.raw.Add(data);
			ren.enabled = false;
		}
		mFinal.stage = Stage.MeshMerge;
	}

	void MergeMeshes ()
	{
		foreach (MeshData data in mFinal.raw)
		{
			// Read before this mesh adds its vertices, so its triangle indices are shifted past
			// every earlier mesh. For example, after 300 vertices, index 5 becomes 305.
			int vertexOffset = mFinal.vert.Count;

			// Combine the vertices
			foreach (Vector3 pos in data.vert)
			{
				// Positions go through world space into the merged root's local space, so all
				// meshes share one coordinate frame.
				Vector3 v = data.localToWorld.MultiplyPoint(pos);
				v = mFinal.worldToLocal.MultiplyPoint(v);
				mFinal.vert.Add(v);
			}

			if (data.norm != null)
			{
				// Combine the normals
				foreach (Vector3 nrm in data.norm)
				{
					Vector3 n = data.localToWorld.MultiplyVector(nrm);
					n = mFinal.worldToLocal.MultiplyVector(n);
					mFinal.norm.Add(n);
				}
			}

			if (data.tan != null)
			{
				// Add all tangents as-is
				foreach (Vector4 tn in data.tan) mFinal.tan.Add(tn);
			}

			if (data.uv != null)
			{
				// Combine the UVs
				foreach (Vector2 uv in data.uv)
				{
					// Meshes are matched to atlas entries by texture entry name. When no entry
					// matches, the UV is kept as is.
					Vector2 v = GetUV(mFinal, data.texName, uv);
					mFinal.uv.Add(v);
				}
			}

			// Combine the bone weights (BoneWeight is a struct, so adjusting it here won't change the original data)
			foreach (BoneWeight w in data.bw)
			{
				BoneWeight bw = w;
				bw.boneIndex0 = GetBone(mFinal, data, w.boneIndex0);
				bw.boneIndex1 = GetBone(mFinal, data, w.boneIndex1);
				bw.boneIndex2 = GetBone(mFinal, data, w.boneIndex2);
				bw.boneIndex3 = GetBone(mFinal, data, w.boneIndex3);
				mFinal.bw.Add(bw);
			}

			// Combine the triangle list
			foreach (int index in data.tri)
				mFinal.tri.Add(vertexOffset + index);
		}
		mFinal.stage = Stage.MeshSet;
	}

	void SetMeshData ()
	{
		// Sanity test
		if (mFinal.norm.Count > 0 && mFinal.norm.Count != mFinal.vert.Count)
		{
			Debug.LogError("Mismatched number of normals!");
			mFinal.norm.Clear();
		}

		if (mFinal.tan.Count > 0 && mFinal.tan.Count != mFinal.vert.Count)
		{
			Debug.LogError("Mismatched number of tangents!");
			mFinal.tan.Clear();
		}

		if (mFinal.uv.Count > 0 && mFinal.uv.Count != mFinal.vert.Count)
		{
			Debug.LogError("Mismatched number of UV coordinates!");
			mFinal.uv.Clear();
		}

		// Make sure to clear the old mesh first so that the new mesh takes its place
		if (mRen != null) mRen.sharedMesh = null;

		// Destroy the old mesh. The garbage collector just won't clean it up fast enough,
		// and we end up with a memory leak.
		if (mMesh != null) DestroyImmediate(mMesh);

		if (mFinal.vert.Count > 0)
		{
			mMesh = new Mesh();
			mMesh.name = "[MergeSkinnedMesh] " + name;

			mMesh.vertices = mFinal.vert.ToArray();
			if (mFinal.norm.Count > 0) mMesh.normals = mFinal.norm.ToArray();
			if (mFinal.tan.Count > 0) mMesh.tangents = mFinal.tan.ToArray();
			if (mFinal.uv.Count > 0) mMesh.uv = mFinal.uv.ToArray();
			if (mFinal.bw.Count > 0) mMesh.boneWeights = mFinal.bw.ToArray();
			if (mFinal.poses.Count > 0) mMesh.bindposes = mFinal.poses.ToArray();

			if (mRen == null) mRen = mFinal.go.GetComponent<SkinnedMeshRenderer>();
			if (mRen == null) mRen = mFinal.go.AddComponent<SkinnedMeshRenderer>();

			mRen.sharedMesh = mMesh;

			if (mFinal.bones.Count > 0) mRen.bones = mFinal.bones.ToArray();

			if (mMat != null)
			{
				mRen.material = mMat;
				// The merged material starts fully transparent, and Update fades it in.
				mMat.color = new Color(1f, 1f, 1f, 0f);
			}
			else if (mFinal.te.Count == 1) mRen.material = mFinal.te[0].mat;

			// Triangles are assigned last, after all vertex streams are in place.
			mMesh.triangles = mFinal.tri.ToArray();
			mRen.enabled = true;
		}
		else Debug.LogError("No vertices to work with");

		// Clear arrays to free up some memory
		mFinal.Clear();
	}
}
