/*
 * Base for the game's cameras: caches its transform and camera, strips any AudioListener and
 * GUILayer from the object, and starts disabled until Activate. Subclasses drive timed blends
 * through the helpers below, which all share m_timer, so a camera runs one blend at a time, and
 * Activate or a finished blend resets the timer to zero.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	//protected fields
	protected Transform m_transform;
	protected Camera m_camera;
	/// <summary>
	/// Seconds elapsed in the current blend; each helper adds Time.deltaTime, clamps it to the
	/// duration and resets it to 0 on completion.
	/// </summary>
	protected float m_timer;
	
	//protected methods
	protected virtual void Awake()
	{
		m_transform = transform;
		m_camera = camera;
		
		if(null == m_camera)
		{
			Debug.LogError("Missing Camera in "+name);
		}
		
		AudioListener al = GetComponent<AudioListener>();
		if(al)
		{
			Debug.LogWarning("Need to remove Audio Listener component in "+name);
		}
		Destroy(al);
		
		GUILayer guiL = GetComponent<GUILayer>();
		if(guiL)
		{
			Debug.LogWarning("Need to remove GUI Layer component in "+name);
		}
		Destroy(guiL);
		
		// Rendering starts off; Activate must be called to show the camera.
		Deactivate();
	}
	public virtual void Activate()
	{
		m_timer = 0;
		m_camera.enabled = true;
	}
	public virtual void Deactivate()
	{
		m_camera.enabled = false;
	}
	protected bool InterpolatePosZoomRectYRectH(float duration,
			Vector3 startPos, Vector3 endPos,
			float startZoom, float endZoom,
			float startRectY, float endRectY,
			float startRectH, float endRectH)
	{
		// With a duration of 1 and frames of 0.4 s, the timer goes 0.4, 0.8, then 1.2 clamped to
		// 1, so t is 1 on the third call, which returns true and resets the timer; a duration of 0
		// gives t = 0/0, which is NaN.
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		Vector3 newPos;
		float tPos = m_timer/duration;
		Utils.InterpolateVec3(tPos, startPos, endPos, out newPos);
		float newSize = Utils.InterpolateFloat(tPos, startZoom, endZoom);
		float newY = Utils.InterpolateFloat(tPos, startRectY, endRectY);
		float newH = Utils.InterpolateFloat(tPos, startRectH, endRectH);
		
		m_transform.position = newPos;
		m_camera.orthographicSize = newSize;
		
		// Rect is a struct, so a copy is edited and assigned back; only y and height change,
		// keeping x and width.
		Rect r = camera.rect;
		r.y = newY;
		r.height = newH;
		m_camera.rect = r;
		
		// Exact equality works because the clamp above set m_timer to the duration itself.
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
	protected bool InterpolateZoomRectYRectH(float duration,
			float startZoom, float endZoom,
			float startRectY, float endRectY,
			float startRectH, float endRectH)
	{
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		float tPos = m_timer/duration;
		float newSize = Utils.InterpolateFloat(tPos, startZoom, endZoom);
		float newY = Utils.InterpolateFloat(tPos, startRectY, endRectY);
		float newH = Utils.InterpolateFloat(tPos, startRectH, endRectH);
		
		m_camera.orthographicSize = newSize;
		
		Rect r = camera.rect;
		r.y = newY;
		r.height = newH;
		m_camera.rect = r;
		
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
	protected bool InterpolateRectYRectH(float duration,
			float startRectY, float endRectY,
			float startRectH, float endRectH)
	{
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		float tPos = m_timer/duration;
		float newY = Utils.InterpolateFloat(tPos, startRectY, endRectY);
		float newH = Utils.InterpolateFloat(tPos, startRectH, endRectH);
		
		Rect r = camera.rect;
		r.y = newY;
		r.height = newH;
		m_camera.rect = r;
		
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Unlike the rect helpers, this one and InterpolateZoom leave timing to InterpolateVec3Float
	/// or InterpolateFloat and then apply the results to the transform and camera.
	/// </summary>
	protected bool InterpolatePosZoom(float duration,
			Vector3 startPos, Vector3 endPos,
			float startZoom, float endZoom)
	{
		Vector3 newPos;
		float newSize;
		bool result = InterpolateVec3Float(duration,
			startPos, endPos, startZoom, endZoom,
			out newPos, out newSize);

		m_transform.position = newPos;
		m_camera.orthographicSize = newSize;
		return result;
	}
	protected bool InterpolateZoom(float duration,
			float startZoom, float endZoom)
	{
		float newSize;
		bool result = InterpolateFloat(duration,
			startZoom, endZoom, out newSize);

		m_camera.orthographicSize = newSize;
		return result;
	}
	/// <summary>
	/// Computes the values without touching the camera and leaves callers to apply them, as
	/// FallingCamera does for its offset.
	/// </summary>
	protected bool InterpolateVec3Float(float duration,
			Vector3 v0, Vector3 v1, float f0, float f1,
			out Vector3 vOut, out float fOut)
	{
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		float t = m_timer/duration;
		Utils.InterpolateVec3(t, v0, v1, out vOut);
		fOut = Utils.InterpolateFloat(t, f0, f1);
		
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
	protected bool InterpolateVec3(float duration,
			Vector3 v0, Vector3 v1, out Vector3 vOut)
	{
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		float t = m_timer/duration;
		Utils.InterpolateVec3(t, v0, v1, out vOut);
		
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
	protected bool InterpolateFloat(float duration, float f0, float f1, out float fOut)
	{
		m_timer += Time.deltaTime;
		if(m_timer > duration)
		{
			m_timer = duration;
		}
		
		float t = m_timer/duration;
		fOut = Utils.InterpolateFloat(t, f0, f1);
		
		if(m_timer == duration)
		{
			m_timer = 0;
			return true;
		}
		return false;
	}
};
