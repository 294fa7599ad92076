/*
 * Holds a serialized width, height and scale; Match requires both sizes to be equal.
 */
using UnityEngine;
using System;

[Serializable]
public class tk2dCameraResolutionOverride
{
	public int width;
	public int height;
	public float scale;
	
	
	public bool Match( int pixelWidth, int pixelHeight )
	{
		return pixelWidth == this.width && pixelHeight == this.height;
	}
}
