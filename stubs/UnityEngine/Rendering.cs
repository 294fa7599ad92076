// Stand-in for the Unity engine: renderers, materials, meshes, text meshes, textures and gizmos.
// They keep their state (enabled, colour, text, mesh arrays) so scripts can read it back; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object { }

	public class Material : Object
	{
		internal Renderer m_owner;
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; renderQueue = source.renderQueue; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (sharedMaterial == null || sharedMaterial.m_owner != this)
					sharedMaterial = new Material(sharedMaterial ?? new Material()) { m_owner = this };
				return sharedMaterial;
			}
			set => sharedMaterial = value;
		}
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		internal MeshFilter m_owner;
		Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		// As in Unity, the arrays are copied in and out.
		public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = (Vector2[])value.Clone(); }
		public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = (Color[])value.Clone(); }
		public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = (int[])value.Clone(); }
		internal Mesh Copy() => new Mesh { name = name, m_vertices = m_vertices, m_normals = m_normals, m_uv = m_uv, m_colors = m_colors, m_triangles = m_triangles };
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.m_owner != this)
				{
					sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
					sharedMesh.m_owner = this;
				}
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
