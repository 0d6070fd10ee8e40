// Stand-in for the Unity engine: mesh and texture data done for real; cameras, lights, materials,
// sound and animation keep the values set on them, and nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightType { Spot, Directional, Point }
	public enum LightShadows { None, Hard, Soft }
	public enum TextureFormat { RGBA32 = 4 }

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] u = new Vector2[0];
		Vector4[] tan = new Vector4[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Bounds bounds { get; private set; }
		public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])n.Clone(); } set { n = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])u.Clone(); } set { u = (Vector2[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])tan.Clone(); } set { tan = (Vector4[])value.Clone(); } }
		public int[] triangles
		{
			get { return subMeshes.SelectMany(s => s).ToArray(); }
			set { subMeshes = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); }
		}
		public int vertexCount { get { return v.Length; } }
		public int subMeshCount { get { return subMeshes.Count; } }
		public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
		/// <summary>
		/// Both are empty here; in Unity, Optimize reorders the mesh's triangles and vertices for
		/// drawing, while here the indices stay exactly as set.
		/// </summary>
		public void MarkDynamic() { }
		public void Optimize() { }

		public void RecalculateBounds()
		{
			Bounds b = new Bounds(v.Length > 0 ? v[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 p in v) b.Encapsulate(p);
			bounds = b;
		}

		// Each vertex gets the sum of its faces' area-weighted normals, normalized.
		public void RecalculateNormals()
		{
			Vector3[] acc = new Vector3[v.Length];
			foreach (int[] t in subMeshes)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
					acc[t[i]] += f; acc[t[i + 1]] += f; acc[t[i + 2]] += f;
				}
			n = acc.Select(a => a.normalized).ToArray();
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vs = new List<Vector3>(), ns = new List<Vector3>();
			List<Vector2> us = new List<Vector2>();
			List<int[]> subs = new List<int[]>();
			foreach (CombineInstance c in combine)
			{
				int offset = vs.Count;
				Matrix4x4 m = useMatrices ? c.transform : Matrix4x4.identity;
				vs.AddRange(c.mesh.v.Select(p => m.MultiplyPoint3x4(p)));
				ns.AddRange(c.mesh.n.Length == c.mesh.v.Length ? c.mesh.n.Select(d => m.MultiplyVector(d).normalized) : new Vector3[c.mesh.v.Length]);
				us.AddRange(c.mesh.u.Length == c.mesh.v.Length ? c.mesh.u : new Vector2[c.mesh.v.Length]);
				subs.AddRange(c.mesh.subMeshes.Select(s => s.Select(i => i + offset).ToArray()));
			}
			v = vs.ToArray(); n = ns.ToArray(); u = us.ToArray();
			subMeshes = mergeSubMeshes ? new List<int[]> { subs.SelectMany(s => s).ToArray() } : subs;
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Any name gives a shader here, made and cached on its first request, so Find never
			// returns null; Unity returns null for a shader it cannot find.
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader.name; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			values = new Dictionary<string, object>(source.values);
		}

		T Get<T>(string key) { return values.TryGetValue(key, out object o) ? (T)o : default(T); }
		public Color color { get { return values.ContainsKey("_Color") ? GetColor("_Color") : new Color(1, 1, 1, 1); } set { SetColor("_Color", value); } }
		public void SetColor(string key, Color c) { values[key] = c; }
		public Color GetColor(string key) { return Get<Color>(key); }
		public void SetFloat(string key, float f) { values[key] = f; }
		public float GetFloat(string key) { return Get<float>(key); }
		public void SetVector(string key, Vector4 v) { values[key] = v; }
		public void SetMatrix(string key, Matrix4x4 m) { values[key] = m; }
		public Matrix4x4 GetMatrix(string key) { return Get<Matrix4x4>(key); }
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
		HashSet<Material> Own { get; } = new HashSet<Material>();

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		// The first read gives this renderer its own copies of its materials.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < sharedMaterials.Length; i++)
					if (sharedMaterials[i] != null && !Own.Contains(sharedMaterials[i]))
					{
						sharedMaterials[i] = new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
						Own.Add(sharedMaterials[i]);
					}
				return (Material[])sharedMaterials.Clone();
			}
		}

		public Material material { get { return materials.FirstOrDefault(); } }

		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
				return Collider.WorldBounds(transform, local.center, local.size);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture2D : Object
	{
		Color32[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipmap and linear flags are ignored here, unlike Unity, which builds a mip chain
		/// when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return GetPixels32(0); }
		/// <summary>
		/// miplevel is ignored here, so every level returns the full-size pixels; in Unity a higher
		/// level returns that smaller mip.
		/// </summary>
		public Color32[] GetPixels32(int miplevel) { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Compress does nothing here, so format stays RGBA32; in Unity it converts the texture to
		/// a compressed format.
		/// </summary>
		public void Compress(bool highQuality) { }

		// Rows are stored bottom-up and written top-down, as PNG wants.
		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		public static Camera main
		{
			get
			{
				return GameObject.all.Where(g => g.activeInScene && g.tag == "MainCamera")
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public Color color;
		public LightShadows shadows;
		public int cullingMask = -1;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float time;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public List<AudioClip> played { get; } = new List<AudioClip>();
		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, float> Floats { get; } = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { Floats[name] = value; }
		public float GetFloat(string name) { return Floats.TryGetValue(name, out float f) ? f : 0f; }
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public AnimationClip GetClip(string name) { return clips.FirstOrDefault(c => c.name == name); }
		public void CrossFade(string animation, float fadeLength) { }
	}
}
