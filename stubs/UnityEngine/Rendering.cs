// Stand-in for the Unity engine: cameras, renderers, materials, shaders and textures as plain holders.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Plain holders of rendering data; nothing is drawn.
	/// </summary>
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum RenderTextureFormat { ARGB32 }

	public class Texture : Object
	{
		[SerializeField] internal int m_nWidth, m_nHeight;
		public FilterMode filterMode;
		public virtual int width { get { return m_nWidth; } }
		public virtual int height { get { return m_nHeight; } }
	}

	public class Texture2D : Texture
	{
		readonly Color[] m_Pixels;
		public Texture2D(int width, int height)
		{
			m_nWidth = width;
			m_nHeight = height;
			m_Pixels = new Color[width * height];
			for (int i = 0; i < m_Pixels.Length; i++)
				m_Pixels[i] = Color.white;
		}
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, m_nWidth - 1);
			y = Mathf.Clamp(y, 0, m_nHeight - 1);
			return m_Pixels[y * m_nWidth + x];
		}
		// For the host, which paints the textures an unwritten scene holds (e.g. a river mask).
		public void SetPixel(int x, int y, Color color) { m_Pixels[y * m_nWidth + x] = color; }
	}

	public class RenderTexture : Texture
	{
		public bool isPowerOfTwo;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth) { m_nWidth = width; m_nHeight = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity returns null for an unknown shader; this always makes one.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		public Shader shader;
		public Texture mainTexture { get { return m_Textures.TryGetValue("_MainTex", out Texture t) ? t : null; } set { m_Textures["_MainTex"] = value; } }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_bEnabled = true;
		[SerializeField] Material m_Material;
		public bool enabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity's defaults are size 5 and a perspective view.
		/// </summary>
		public float orthographicSize = 384f;
		public bool isOrthoGraphic = true;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Matches by the name Main Camera, where Unity matches the MainCamera tag.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.name == "Main Camera")
						return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures { get { return true; } }
	}
}
