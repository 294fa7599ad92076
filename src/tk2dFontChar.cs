using UnityEngine;
using System;

/// <summary>
/// Serializable so Unity can save these fields with the owning object.
/// </summary>
[Serializable]
public class tk2dFontChar {
	public Vector3 p0, p1; // offsets
	public Vector3 uv0, uv1;
	public bool flipped; // this is for the tk2dTextMeshData only
	
	public Vector2[] gradientUv; // per-character gradient uvs
	public float advance; // override xadvance
}
