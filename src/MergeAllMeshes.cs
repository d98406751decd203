using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a utility class that will take all child game objects and replace their Mesh Renderer objects with singular
/// renderers sharing one mesh.
/// 
/// This should not be used if you need to preserve the mesh separation.... like if you need to break part of your mesh off.
/// However it will significantly speed up performance by cutting draw calls and increasing vertex coherency.
/// 
/// This can not work with skinned meshes
/// </summary>

[AddComponentMenu("Common/Merge All Meshes")]
public class MergeAllMeshes : MonoBehaviour
{
	public enum Action
	{
		KeepOldRenderers,
		HideOldRenderers,
		ReplaceOldRenderers,
	}
	
	class Entry
	{
		public Material mat;
		public List<MeshRenderer> rens;
	}

	MeshFilter mFilter;
	MeshRenderer mRenderer;
	List<Entry> mList = new List<Entry>();
	
	public Action action = Action.ReplaceOldRenderers;
	public bool destroyAfterMerging = true;

	bool mMerged = false;
	
	bool MergeUpdate ()
	{
		Merge(false);
		return mMerged;
	}

	void Awake ()
	{
		// Loading stays incomplete until MergeUpdate reports that a merge has run.
		if (enabled) LoadingResourceTracker.AddResource(this, MergeUpdate);
	}
	
	void OnDestroy ()
	{
		if (!destroyAfterMerging)
		{
			if (mRenderer != null) Destroy(mRenderer);

			if (mFilter != null)
			{
				mFilter.mesh.Clear();
				DestroyImmediate(mFilter.mesh);
				DestroyImmediate(mFilter);
			}
		}
	}

	public void Merge (bool forceMerge)
	{
		if (!forceMerge && mMerged) return;
		// The flag is set before child merges run, so recursion cannot reach this component a
		// second time.
		mMerged = true;

		// MergeAllMeshes comps below the current one should merge first
		MergeAllMeshes[] merges = gameObject.GetComponentsInChildren<MergeAllMeshes>(true);
		// Nested merge components merge first, so their combined meshes are picked up here as
		// single renderers.
		foreach (MergeAllMeshes ma in merges) if (ma != this) ma.Merge(false);

		// Delete all zdepth comps
		SetZDepthByHeight[] zdepths = gameObject.GetComponentsInChildren<SetZDepthByHeight>(true);
		// Z-depth components on children are removed because the renderers they act on are about
		// to be merged.
		foreach (SetZDepthByHeight zd in zdepths) if (zd.gameObject != gameObject) Destroy(zd);

		// Get meshes in all children
		MeshRenderer[] rends = gameObject.GetComponentsInChildren<MeshRenderer>(false);
		
		foreach (MeshRenderer child in rends)
		{
			// If there is no material, skip the renderer
			if (child.sharedMaterial == null) continue;
			
			// See if it's already in the list, so we can group these vertices together
			bool found = false;
			foreach (Entry ent in mList)
			{
				if (ent.mat == child.sharedMaterial)
				{
					found = true;
					ent.rens.Add(child);
					break;
				}
			}
			
			if (!found)
			{
				Entry ent = new Entry();
				ent.mat = child.sharedMaterial;
				ent.rens = new List<MeshRenderer>();
				ent.rens.Add(child);
				mList.Add(ent);
			}
		}
		
		// Run through our organized list, and add each vertex to the new main bank
		foreach (Entry ent in mList)
		{
			// A material used by only one renderer is left unmerged.
			if (ent.rens.Count > 1)
			{
				Merge(ent.mat, ent.rens);

				foreach (MeshRenderer r in ent.rens)
				{
					if (action == Action.HideOldRenderers)
					{
						r.enabled = false;
					}
					else if (action == Action.ReplaceOldRenderers)
					{
						MeshFilter f = r.GetComponent<MeshFilter>();
						if (f != null) Destroy(f);
						DestroyImmediate(r);
					}
				}
			}
		}
	}
	
	static int CompareFunc (MeshRenderer r0, MeshRenderer r1)
	{
		// Sorting by maximum z with a 0.0001 tolerance fixes the order of merged parts, which
		// matters for blending.
		float z = r0.bounds.max.z - r1.bounds.max.z;
		if (z < -0.0001f) return -1;
		if (z >  0.0001f) return 1;
		return 0;
	}

	void Merge (Material mat, List<MeshRenderer> rens)
	{
		rens.Sort(CompareFunc);
		// Each vertex goes from its own local space to world space and then into this object's
		// space.
		Matrix4x4 m1 = transform.worldToLocalMatrix;
		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> indices = new List<int>();

		foreach (MeshRenderer r in rens)
		{
			MeshFilter filt = r.GetComponent<MeshFilter>();
			if (filt == null) continue;
				
			Mesh m = filt.sharedMesh;
			if (m == null) continue;
		
			// Indices are shifted by the vertex count so far; for example, a second mesh that
			// follows 24 vertices has its index 0 become 24.
			int offset = verts.Count;
			Matrix4x4 m0 = r.transform.localToWorldMatrix;

			foreach (Vector3 v in m.vertices)
			{
				Vector3 v2 = m0.MultiplyPoint(v);
				v2 = m1.MultiplyPoint(v2);
				verts.Add(v2);
			}
				
			foreach (Vector2 u in m.uv) uvs.Add(u);
					
			int[] tris = m.triangles;
			
			if (r.transform.localScale.x < 0f)
			{
				// A negative x scale mirrors the mesh, so the triangle winding is reversed to keep
				// the faces pointing forward.
				for (int x = 0; x < tris.Length; x += 3)
				{
					indices.Add(offset + tris[x+2]);
					indices.Add(offset + tris[x+1]);
					indices.Add(offset + tris[x+0]);
				}
			}
			else
			{
				foreach (int i in tris) indices.Add(offset + i);
			}
		}

		if (verts.Count > 0)
		{
			// The first material merges into this object; each further material gets its own child,
			// so that every group keeps its geometry.
			MeshFilter filter = mFilter;
			MeshRenderer ren = mRenderer;
			if (ren != null && ren.sharedMaterial != mat)
			{
				GameObject group = new GameObject("[Merged] " + name + " " + mat.name);
				group.layer = gameObject.layer;
				group.transform.parent = transform;
				group.transform.localPosition = Vector3.zero;
				group.transform.localRotation = Quaternion.identity;
				group.transform.localScale = Vector3.one;
				filter = group.AddComponent<MeshFilter>();
				ren = group.AddComponent<MeshRenderer>();
			}
			if (filter == null) filter = mFilter = gameObject.AddComponent<MeshFilter>();

			Mesh mesh = filter.sharedMesh;

			if (mesh == null)
			{
				mesh = new Mesh();
				mesh.name = "[Merged] " + name;
				filter.mesh = mesh;
			}
			else
			{
				mesh.Clear();
			}

			mesh.vertices = verts.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = indices.ToArray();
		
			if (ren == null) ren = mRenderer = gameObject.AddComponent<MeshRenderer>();
			ren.sharedMaterial = mat;
		}
	}
}
