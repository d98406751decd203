// Stand-in for Unity's rendering classes (renderers, meshes, materials, shaders, textures, cameras): keep the values set on them and draw nothing; replaces UnityEngine's renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7
	}

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7
	}

	public enum CameraClearFlags
	{
		Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4
	}

	public class Renderer : Component
	{
		Material m_SharedMaterial;
		int m_MaterialOwner;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_MaterialOwner = 0; }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared material (a copied renderer makes its own again).
		public Material material
		{
			get
			{
				if (m_SharedMaterial != null && m_MaterialOwner != GetInstanceID())
				{
					Material copy = new Material(m_SharedMaterial);
					copy.name = m_SharedMaterial.name + " (Instance)";
					m_SharedMaterial = copy;
					m_MaterialOwner = GetInstanceID();
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; m_MaterialOwner = value != null ? GetInstanceID() : 0; }
		}

		internal virtual Mesh BoundsMesh { get { return null; } }

		// World-space box around the mesh this renderer shows.
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				Transform t = transform;
				if (mesh == null || t == null) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = t.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];

		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		int m_MeshOwner;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; m_MeshOwner = 0; }
		}

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_MeshOwner != GetInstanceID())
				{
					Mesh copy = Object.Instantiate(m_Mesh);
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					m_MeshOwner = GetInstanceID();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_MeshOwner = value != null ? GetInstanceID() : 0; }
		}
	}

	// Arrays are copied in and out (as Unity does), so a copy of a Mesh never shares changes with its original.
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Mesh() { }

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Vector3[] vertices
		{
			get { return Copy(m_Vertices); }
			// Setting vertices recomputes bounds here and setting triangles does not; in Unity it
			// is the other way round, since assigning triangles recalculates the bounding volume.
			set { m_Vertices = Copy(value); RecalculateBounds(); }
		}
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }

		public int[] triangles
		{
			get { return Copy(m_Triangles); }
			set
			{
				int[] t = Copy(value);
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Mesh.triangles: some indices are referencing out of bounds vertices.");
						return;
					}
				m_Triangles = t;
			}
		}

		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_UV = new Vector2[0];
			m_Triangles = new int[0];
			m_BoneWeights = new BoneWeight[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// No shaders are compiled here: any name gives the one Shader object kept for it.
		public static Shader Find(string name)
		{
			// Only a null or empty name gives null here; Unity's Shader.Find returns null for any
			// name that matches no shader.
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Shaders)
			{
				Shader s;
				if (!s_Shaders.TryGetValue(name, out s) || s == null)
				{
					s = new Shader();
					s.name = name;
					s_Shaders[name] = s;
				}
				return s;
			}
		}
	}

	public class Material : Object
	{
		// Property tables are copied before the first write by any copy (Instantiate copies fields as they are).
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		int m_TablesOwner;

		public Material(Shader shader)
		{
			this.shader = shader;
			m_TablesOwner = GetInstanceID();
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
			m_TablesOwner = GetInstanceID();
			name = source.name;
		}

		void Own()
		{
			if (m_TablesOwner == GetInstanceID()) return;
			m_Colors = new Dictionary<string, Color>(m_Colors);
			m_Floats = new Dictionary<string, float>(m_Floats);
			m_Textures = new Dictionary<string, Texture>(m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(m_Scales);
			m_TablesOwner = GetInstanceID();
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureOffset
		{
			get { Vector2 v; return m_Offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
			set { Own(); m_Offsets["_MainTex"] = value; }
		}

		public Vector2 mainTextureScale
		{
			get { Vector2 v; return m_Scales.TryGetValue("_MainTex", out v) ? v : Vector2.one; }
			set { Own(); m_Scales["_MainTex"] = value; }
		}

		public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string propertyName, Color color) { Own(); m_Colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { Own(); m_Floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { Own(); m_Textures[propertyName] = texture; }
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public float mipMapBias { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_Pixels = new Color[Math.Max(0, width * height)];
		}

		public TextureFormat format { get { return m_Format; } }

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Width * m_Height)
			{
				Debug.LogError("Texture2D.SetPixels: size of data to be filled was larger than the size of the texture.");
				return;
			}
			m_Pixels = (Color[])colors.Clone();
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
			// Out-of-range coordinates are always clamped to the edge pixel here; Unity clamps or
			// repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		/// <summary>
		/// Both Apply overloads do nothing here, and makeNoLongerReadable is ignored; in Unity,
		/// Apply uploads the pixels to the graphics card, and that flag drops the readable copy,
		/// after which GetPixels fails.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Copies from the active render target; nothing is drawn here, so the region reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width, h = (int)source.height;
			m_Pixels = (Color[])m_Pixels.Clone();
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int dx = destX + x, dy = destY + y;
					if (dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height) m_Pixels[dy * m_Width + dx] = Color.black;
				}
		}

		// Reads the size and pixels of a PNG (8-bit, not interlaced), or the size of a JPEG (its pixels stay blank).
		public bool LoadImage(byte[] data)
		{
			int w, h;
			Color[] px;
			// A JPEG only sets the size here, and every pixel becomes white; Unity decodes the
			// JPEG's real pixels.
			if (ImageCodec.DecodePng(data, out w, out h, out px) || ImageCodec.JpegSize(data, out w, out h, out px))
			{
				m_Width = w;
				m_Height = h;
				m_Pixels = px;
				return true;
			}
			m_Width = 8;
			m_Height = 8;
			m_Pixels = new Color[64];
			for (int i = 0; i < 64; i++) m_Pixels[i] = Color.white;
			return false;
		}

		public byte[] EncodeToPNG() { return ImageCodec.EncodePng(m_Width, m_Height, m_Pixels); }

		// Shelf packing into one atlas (scaled down by halves when it would pass maximumAtlasSize); returns each texture's rect in 0..1 UV space.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int n = textures.Length;
			Rect[] result = new Rect[n];
			int scale = 1;
			int[] px = new int[n], py = new int[n];
			int atlasW, atlasH;
			while (true)
			{
				if (TryPack(textures, padding, scale, maximumAtlasSize, px, py, out atlasW, out atlasH) || scale > 4096) break;
				scale *= 2;
			}
			m_Width = atlasW;
			m_Height = atlasH;
			m_Pixels = new Color[atlasW * atlasH];
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				if (t == null) continue;
				int w = Math.Max(1, t.m_Width / scale), h = Math.Max(1, t.m_Height / scale);
				for (int y = 0; y < h; y++)
					for (int x = 0; x < w; x++)
						m_Pixels[(py[i] + y) * atlasW + px[i] + x] = t.GetPixel(x * scale, y * scale);
				result[i] = new Rect(px[i] / (float)atlasW, py[i] / (float)atlasH, w / (float)atlasW, h / (float)atlasH);
			}
			return result;
		}

		static bool TryPack(Texture2D[] textures, int padding, int scale, int max, int[] px, int[] py, out int atlasW, out int atlasH)
		{
			int n = textures.Length;
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Func<int, int> hOf = i => textures[i] == null ? 0 : Math.Max(1, textures[i].m_Height / scale);
			Func<int, int> wOf = i => textures[i] == null ? 0 : Math.Max(1, textures[i].m_Width / scale);
			Array.Sort(order, (a, b) => hOf(b).CompareTo(hOf(a)));
			for (atlasW = 1; atlasW <= max; atlasW *= 2)
			{
				int x = 0, y = 0, shelf = 0;
				bool fits = true;
				foreach (int i in order)
				{
					int w = wOf(i), h = hOf(i);
					if (w > atlasW) { fits = false; break; }
					if (x + w > atlasW) { x = 0; y += shelf + padding; shelf = 0; }
					px[i] = x; py[i] = y;
					x += w + padding;
					shelf = Math.Max(shelf, h);
				}
				int used = y + shelf;
				if (!fits) continue;
				for (atlasH = 1; atlasH < used; atlasH *= 2) { }
				if (atlasH <= max && atlasH <= atlasW * 2) return true;
			}
			atlasW = atlasH = max;
			return false;
		}
	}

	public sealed class RenderTexture : Texture
	{
		bool m_Created;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Create only sets a flag and always returns true here; Unity allocates the texture on the
		/// graphics card and can fail.
		/// </summary>
		public bool Create() { m_Created = true; return true; }
		public bool IsCreated() { return m_Created; }
		public void Release() { m_Created = false; }
		public void DiscardContents() { }

		internal void MarkCreated() { m_Created = true; }
	}

	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		// Every enabled camera on an active object.
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled) list.Add(c);
				}
				return list.ToArray();
			}
		}

		Rect pixelRect
		{
			get
			{
				float sw = targetTexture != null ? targetTexture.width : Screen.width;
				float sh = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * sw, r.y * sh, r.width * sw, r.height * sh);
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}

		// Nothing is drawn; a target texture counts as created.
		public void Render()
		{
			if (targetTexture != null) targetTexture.MarkCreated();
		}

		// Half sizes of the view at distance z in front of the camera.
		void HalfExtents(float z, out float hw, out float hh)
		{
			hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			hw = hh * aspect;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hw, hh;
			HalfExtents(position.z, out hw, out hh);
			Vector3 local = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hw, hh;
			HalfExtents(local.z, out hw, out hh);
			if (hw == 0f || hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.rotation * Vector3.forward);
			// For a perspective camera the ray starts at the camera's position here; Unity starts
			// it on the near plane. The direction is the same in both cases, through the
			// near-plane point under the screen position.
			return new Ray(transform.position, near - transform.position);
		}
	}

	// Minimal PNG writer/reader for Texture2D (rows bottom-up in Unity, top-down in PNG).
	static class ImageCodec
	{
		static readonly uint[] s_Crc = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		static uint Crc(byte[] type, byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in type) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
			foreach (byte b in data) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static void WriteBE(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			WriteBE(s, (uint)data.Length);
			s.Write(t, 0, 4);
			s.Write(data, 0, data.Length);
			WriteBE(s, Crc(t, data));
		}

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static byte[] EncodePng(int w, int h, Color[] pixels)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = h - 1; y >= 0; y--)
				{
					row[0] = 0;
					for (int x = 0; x < w; x++)
					{
						Color c = pixels[y * w + x];
						row[1 + x * 4] = ToByte(c.r); row[2 + x * 4] = ToByte(c.g); row[3 + x * 4] = ToByte(c.b); row[4 + x * 4] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int ReadBE(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		public static bool DecodePng(byte[] d, out int w, out int h, out Color[] pixels)
		{
			w = h = 0; pixels = null;
			if (d == null || d.Length < 33 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71) return false;
			int depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			int p = 8;
			while (p + 8 <= d.Length)
			{
				int len = ReadBE(d, p);
				string type = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
				int start = p + 8;
				if (len < 0 || start + len > d.Length) return false;
				if (type == "IHDR") { w = ReadBE(d, start); h = ReadBE(d, start + 4); depth = d[start + 8]; colorType = d[start + 9]; interlace = d[start + 12]; }
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(d, start, palette, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(d, start, trns, 0, len); }
				else if (type == "IDAT") idat.Write(d, start, len);
				else if (type == "IEND") break;
				p = start + len + 4;
			}
			// PNGs with a bit depth other than 8, and interlaced PNGs, are rejected here, so
			// LoadImage returns false for them; Unity's decoder loads those PNG variants.
			if (w <= 0 || h <= 0 || depth != 8 || interlace != 0) return false;
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0) return false;
			int stride = w * channels;
			byte[] data;
			try
			{
				idat.Position = 0;
				var outStream = new MemoryStream();
				using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(outStream);
				data = outStream.ToArray();
			}
			catch (InvalidDataException) { return false; }
			if (data.Length < (stride + 1) * h) return false;
			byte[] prev = new byte[stride], cur = new byte[stride];
			pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = data[y * (stride + 1)];
				Array.Copy(data, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
					cur[i] = (byte)(cur[i] + pred);
				}
				for (int x = 0; x < w; x++)
				{
					Color col;
					int o = x * channels;
					switch (colorType)
					{
						case 0: col = new Color(cur[o] / 255f, cur[o] / 255f, cur[o] / 255f, 1f); break;
						case 2: col = new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, 1f); break;
						case 3:
							int k = cur[o];
							col = palette != null && k * 3 + 2 < palette.Length
								? new Color(palette[k * 3] / 255f, palette[k * 3 + 1] / 255f, palette[k * 3 + 2] / 255f, trns != null && k < trns.Length ? trns[k] / 255f : 1f)
								: Color.black;
							break;
						case 4: col = new Color(cur[o] / 255f, cur[o] / 255f, cur[o] / 255f, cur[o + 1] / 255f); break;
						default: col = new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, cur[o + 3] / 255f); break;
					}
					pixels[(h - 1 - y) * w + x] = col;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		public static bool JpegSize(byte[] d, out int w, out int h, out Color[] pixels)
		{
			w = h = 0; pixels = null;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int p = 2;
			while (p + 9 < d.Length)
			{
				if (d[p] != 0xFF) return false;
				int marker = d[p + 1];
				int len = (d[p + 2] << 8) | d[p + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[p + 5] << 8) | d[p + 6];
					w = (d[p + 7] << 8) | d[p + 8];
					if (w <= 0 || h <= 0) return false;
					pixels = new Color[w * h];
					for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
					return true;
				}
				p += 2 + len;
			}
			return false;
		}
	}
}
