// Stand-in for Unity's rendering objects: renderers, meshes, materials, textures, lights and the
// render settings. Nothing is drawn; each object keeps the data the scripts give it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Materials as assigned; a slot is replaced by this renderer's own copy on first access.
		Material[] slots = new Material[0];
		bool[] owned = new bool[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		Material Own(int i)
		{
			if (!owned[i] && slots[i] != null)
			{
				slots[i] = new Material(slots[i]);
				owned[i] = true;
			}
			return slots[i];
		}

		public Material material
		{
			get { return slots.Length > 0 ? Own(0) : null; }
			set
			{
				if (slots.Length == 0) { slots = new Material[1]; owned = new bool[1]; }
				slots[0] = value;
				owned[0] = false;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < slots.Length; i++) Own(i);
				return (Material[])slots.Clone();
			}
			set
			{
				slots = value != null ? (Material[])value.Clone() : new Material[0];
				owned = new bool[slots.Length];
			}
		}

		// The materials as assigned, without making copies.
		public Material[] sharedMaterials { get { return slots; } }

		protected internal override Component CloneComponent()
		{
			var r = (Renderer)base.CloneComponent();
			r.slots = (Material[])slots.Clone();
			r.owned = new bool[slots.Length];
			return r;
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh shared;
		bool owned;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; owned = false; }
		}

		// This filter's own mesh: the shared one is copied on first access, or a new one made, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (shared == null) shared = new Mesh();
				else if (!owned) shared = (Mesh)shared.Duplicate();
				owned = true;
				return shared;
			}
			set { shared = value; owned = true; }
		}

		protected internal override Component CloneComponent()
		{
			var f = (MeshFilter)base.CloneComponent();
			f.owned = false;
			return f;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];
		internal Vector3 boundsMin, boundsMax;

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Copy(value); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
		/// <summary>
		/// Assigning triangles leaves boundsMin and boundsMax as they were, where Unity
		/// recalculates the bounds on this assignment.
		/// </summary>
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = Copy(value); } }

		internal int VertexCount { get { return verts.Length; } }

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public void Clear()
		{
			verts = new Vector3[0];
			norms = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			tris = new int[0];
			boundsMin = boundsMax = Vector3.zero;
		}

		// Replaces the contents with the instances' meshes, each moved by its matrix.
		public void CombineMeshes(CombineInstance[] combine)
		{
			var v = new List<Vector3>();
			var u = new List<Vector2>();
			var t = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = v.Count;
				foreach (Vector3 p in m.verts) v.Add(ci.transform.MultiplyPoint(p));
				for (int i = 0; i < m.verts.Length; i++) u.Add(i < m.uvs.Length ? m.uvs[i] : new Vector2());
				foreach (int i in m.tris) t.Add(i + offset);
			}
			// Normals and colours of the source meshes are dropped here, where Unity's
			// CombineMeshes carries them into the result.
			Clear();
			verts = v.ToArray();
			uvs = u.ToArray();
			tris = t.ToArray();
			RecalculateBounds();
		}

		// Vertex normals as the sum of the faces' normals around each vertex.
		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
				Vector3 f = Physics.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] = n[a] + f; n[b] = n[b] + f; n[c] = n[c] + f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		public void RecalculateBounds()
		{
			var (lo, hi) = VertexBounds();
			boundsMin = lo;
			boundsMax = hi;
		}

		/// <summary>
		/// Does nothing here; Unity's Optimize reorders the mesh's triangles and vertices for
		/// rendering.
		/// </summary>
		public void Optimize() { }

		// Local box of the vertices (zero when there are none).
		internal (Vector3 min, Vector3 max) VertexBounds()
		{
			if (verts.Length == 0) return (Vector3.zero, Vector3.zero);
			Vector3 lo = verts[0], hi = verts[0];
			foreach (Vector3 p in verts)
			{
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return (lo, hi);
		}

		protected internal override Object Duplicate()
		{
			var m = (Mesh)base.Duplicate();
			m.verts = (Vector3[])verts.Clone();
			m.norms = (Vector3[])norms.Clone();
			m.uvs = (Vector2[])uvs.Clone();
			m.cols = (Color[])cols.Clone();
			m.tris = (int[])tris.Clone();
			return m;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		/// <summary>
		/// Unity's Material has no parameterless constructor; it takes a shader or a source
		/// material.
		/// </summary>
		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Color color { get; set; } = Color.white;

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		internal Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		internal Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
		}

		internal Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}

		protected internal override Object Duplicate()
		{
			var m = (Material)base.Duplicate();
			m.textures = new Dictionary<string, Texture>(textures);
			m.offsets = new Dictionary<string, Vector2>(offsets);
			m.scales = new Dictionary<string, Vector2>(scales);
			return m;
		}
	}

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public enum TextureFormat { ARGB32 = 5 }

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		internal TextureFormat format = TextureFormat.ARGB32;
		internal bool mipmap = true;
		// The bytes of the last LoadImage.
		internal byte[] imageBytes;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[Math.Max(0, width * height)];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
			this.format = format;
			this.mipmap = mipmap;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			pixels[y * w + x] = color;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Texture2D.SetPixels: block does not fit the texture");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}

		/// <summary>
		/// Does nothing here, where Unity's Apply uploads the set pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		// Keeps the bytes and takes the size from a PNG or JPEG header.
		public bool LoadImage(byte[] data)
		{
			imageBytes = data != null ? (byte[])data.Clone() : null;
			int iw, ih;
			if (data == null || !(PngSize(data, out iw, out ih) || JpegSize(data, out iw, out ih)))
				return false;
			w = iw;
			h = ih;
			// The image is not decoded: the pixels stay at the default colour, where Unity fills
			// them from the image data.
			pixels = new Color[iw * ih];
			return true;
		}

		static int Be16(byte[] b, int i) { return (b[i] << 8) | b[i + 1]; }
		static int Be32(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

		static bool PngSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (b.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (b[i] != sig[i]) return false;
			if (b[12] != 'I' || b[13] != 'H' || b[14] != 'D' || b[15] != 'R') return false;
			width = Be32(b, 16);
			height = Be32(b, 20);
			return width > 0 && height > 0;
		}

		static bool JpegSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
			int p = 2;
			while (p + 3 < b.Length)
			{
				if (b[p] != 0xFF) return false;
				int marker = b[p + 1];
				if (marker == 0xFF) { p++; continue; }
				if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { p += 2; continue; }
				if (marker == 0xD9 || marker == 0xDA) return false;
				int len = Be16(b, p + 2);
				bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (sof)
				{
					if (p + 8 >= b.Length) return false;
					height = Be16(b, p + 5);
					width = Be16(b, p + 7);
					return width > 0 && height > 0;
				}
				p += 2 + len;
			}
			return false;
		}

		protected internal override Object Duplicate()
		{
			var t = (Texture2D)base.Duplicate();
			t.pixels = (Color[])pixels.Clone();
			if (imageBytes != null) t.imageBytes = (byte[])imageBytes.Clone();
			return t;
		}
	}

	public sealed class RenderTexture : Texture { }

	public enum LightShadows { None = 0 }

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; }
	}

	public sealed class RenderSettings : Object
	{
		RenderSettings() { }
		public static Material skybox { get; set; }
	}
}
