using UnityEngine;

/// <summary>
/// Start also runs in the editor, so vertex colours are written without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class Sky : MonoBehaviour {

	public Color m_bottomColour = new Color (161.0f / 255.0f, 150.0f / 255.0f, 255.0f / 255.0f);
	public Color m_topColour = new Color (25.0f / 255.0f, 0.0f / 255.0f, 78.0f / 255.0f);

	void Start () 
	{
		// Writing to sharedMesh alters the mesh asset itself, affecting every object using it.
		Mesh mesh = GetComponent<MeshFilter> ().sharedMesh;
		Vector2[] uv = mesh.uv;
		Color[] colours = new Color[uv.Length];
		for (int i = 0; i < uv.Length; i++) 
		{
			// Each vertex's UV v coordinate sets its blend position between the bottom and top
			// colours.
			Utils.InterpolateColor (uv[i].y, m_bottomColour, m_topColour, out colours[i]);
		} 
		mesh.colors = colours;
	}
}
