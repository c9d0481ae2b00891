// Stand-in for the engine's scripting API: cameras and their projections between world, viewport and screen.
namespace UnityEngine
{
	/// <summary>
	/// Looks down its transform's +z and fills the screen. The view space is right-handed (looking
	/// down -z) and the projection maps it to -1..1 on each axis, as the engine's are.
	/// </summary>
	public class Camera : Behaviour
	{
		[SerializeField] private bool _customProjection;
		[SerializeField] private Matrix4x4 _projection;

		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;

		/// <summary>
		/// The first live, enabled camera tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach(Camera c in FindObjectsOfType<Camera>())
				{
					if(c.enabled && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// The matrix set last, else the one made from the field of view or orthographic size,
		/// aspect and clip planes.
		/// </summary>
		public Matrix4x4 projectionMatrix
		{
			get { return _customProjection ? _projection : DefaultProjection(); }
			set
			{
				_projection = value;
				_customProjection = true;
			}
		}

		private Matrix4x4 DefaultProjection()
		{
			float near = nearClipPlane, far = farClipPlane;
			Matrix4x4 m = new Matrix4x4();
			if(orthographic)
			{
				m[0, 0] = 1f / (orthographicSize * aspect);
				m[1, 1] = 1f / orthographicSize;
				m[2, 2] = -2f / (far - near);
				m[2, 3] = -(far + near) / (far - near);
				m[3, 3] = 1f;
			}
			else
			{
				float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				m[0, 0] = f / aspect;
				m[1, 1] = f;
				m[2, 2] = -(far + near) / (far - near);
				m[2, 3] = -2f * far * near / (far - near);
				m[3, 2] = -1f;
			}
			return m;
		}

		private Vector3 WorldToView(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x, local.y, -local.z);
		}

		private Vector3 ViewToWorld(Vector3 v)
		{
			return transform.position + transform.rotation * new Vector3(v.x, v.y, -v.z);
		}

		private static Vector3 Unproject(Matrix4x4 inverse, float x, float y, float z)
		{
			float rx = inverse[0, 0] * x + inverse[0, 1] * y + inverse[0, 2] * z + inverse[0, 3];
			float ry = inverse[1, 0] * x + inverse[1, 1] * y + inverse[1, 2] * z + inverse[1, 3];
			float rz = inverse[2, 0] * x + inverse[2, 1] * y + inverse[2, 2] * z + inverse[2, 3];
			float rw = inverse[3, 0] * x + inverse[3, 1] * y + inverse[3, 2] * z + inverse[3, 3];
			return rw == 0f ? new Vector3(rx, ry, rz) : new Vector3(rx / rw, ry / rw, rz / rw);
		}

		/// <summary>
		/// Viewport x and y run 0..1 from the bottom left; z is the distance in front of the camera.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = WorldToView(position);
			Matrix4x4 p = projectionMatrix;
			float x = p[0, 0] * v.x + p[0, 1] * v.y + p[0, 2] * v.z + p[0, 3];
			float y = p[1, 0] * v.x + p[1, 1] * v.y + p[1, 2] * v.z + p[1, 3];
			float w = p[3, 0] * v.x + p[3, 1] * v.y + p[3, 2] * v.z + p[3, 3];
			if(w == 0f)
			{
				w = 1f;
			}
			return new Vector3((x / w + 1f) * 0.5f, (y / w + 1f) * 0.5f, -v.z);
		}

		/// <summary>
		/// The point on the line through the viewport point at z units in front of the camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 near = Unproject(inverse, x, y, -1f);
			Vector3 far = Unproject(inverse, x, y, 1f);
			float t = far.z == near.z ? 0f : (-position.z - near.z) / (far.z - near.z);
			return ViewToWorld(near + (far - near) * t);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// From the near plane through the screen point (its z is ignored).
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(near, far - near);
		}
	}
}
