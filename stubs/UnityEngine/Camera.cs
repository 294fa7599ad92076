// Stand-in for the Unity engine: Camera. Keeps its settings and projects points for real
// (orthographic, or perspective by fieldOfView) from its transform's position and rotation. Draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public Rect rect = new Rect(0, 0, 1, 1);

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float pixelWidth => pixelRect.width;
		public float pixelHeight => pixelRect.height;
		public float aspect => pixelHeight > 0 ? pixelWidth / pixelHeight : 1;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Half extents of the view at distance z in front of the camera.
		float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			float h = HalfHeight(p.z);
			Vector3 local = new Vector3(((p.x - r.x) / r.width * 2 - 1) * h * aspect, ((p.y - r.y) / r.height * 2 - 1) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Rect r = pixelRect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3(r.x + (local.x / (h * aspect) + 1) * 0.5f * r.width, r.y + (local.y / h + 1) * 0.5f * r.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}
