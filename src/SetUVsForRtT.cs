using UnityEngine;

// Set the UV's for director body in place of the TextMesh
// for vehicle bubble text.
//
public class SetUVsForRtT : MonoBehaviour
{
	void Awake() {

		// Calculate UV's based on local position and scale.
		Vector3 localPosition = transform.localPosition;
		// The plane mesh spans 100 units, so a scale of 0.01 maps it to one unit.
		Vector3 localScale = transform.localScale * 0.01f; // Plane has size 100x100

		// Maps local positions in the range -1.2 to 1.2 onto UV 0 to 1; for example x = 0 gives a
		// U centre of 0.5.
		Vector2 center = new Vector2((localPosition.x + 1.2f)/2.4f, (localPosition.y + 1.2f)/2.4f);
		// The half-width is scale / 4.8 because the full 2.4 width maps to one UV unit; a unit
		// scale covers 1/2.4 of the texture, about 0.208 either side of 0.417 wide.
		float left = center.x - localScale.x / 4.8f;
		float right = center.x + localScale.x / 4.8f;
		float bottom = center.y - localScale.y / 4.8f;
		float top = center.y + localScale.y / 4.8f;
 
		// Replace the UV's
		MeshFilter mf = GetComponent<MeshFilter>();
		// Reading mf.mesh makes a per-instance copy, so changing its UVs does not affect other
		// objects sharing the mesh.
		Mesh mesh = mf.mesh;
        // UV order must match the plane's four vertices: bottom-left, bottom-right, top-left,
        // top-right.
        mesh.uv = new Vector2[] { new Vector2(left, bottom),
                                  new Vector2(right, bottom),
                                  new Vector2(left, top), 
                                  new Vector2(right, top) };
    }
}
