// Stand-in for the engine's scripting API: meshes, mesh combining and mesh filters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		[SerializeField] private Vector3[] _vertices = new Vector3[0];
		[SerializeField] private Vector3[] _normals = new Vector3[0];
		[SerializeField] private Vector4[] _tangents = new Vector4[0];
		[SerializeField] private Vector2[] _uv = new Vector2[0];
		[SerializeField] private Vector2[] _uv2 = new Vector2[0];
		[SerializeField] private Color[] _colors = new Color[0];
		[SerializeField] private int[] _triangles = new int[0];
		[SerializeField] private Bounds _bounds;

		public int vertexCount
		{
			get { return _vertices.Length; }
		}

		/// <summary>
		/// A new vertex count resizes the other filled channels; fewer vertices than the triangles
		/// reference are refused, as the engine does.
		/// </summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				foreach(int index in _triangles)
				{
					if(index >= v.Length)
					{
						Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
						return;
					}
				}
				if(v.Length != _vertices.Length)
				{
					_normals = Resized(_normals, v.Length);
					_tangents = Resized(_tangents, v.Length);
					_uv = Resized(_uv, v.Length);
					_uv2 = Resized(_uv2, v.Length);
					_colors = Resized(_colors, v.Length);
				}
				_vertices = v;
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = Channel(value, "normals") ?? _normals; }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])_tangents.Clone(); }
			set { _tangents = Channel(value, "tangents") ?? _tangents; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = Channel(value, "uv") ?? _uv; }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])_uv2.Clone(); }
			set { _uv2 = Channel(value, "uv2") ?? _uv2; }
		}

		public Color[] colors
		{
			get { return (Color[])_colors.Clone(); }
			set { _colors = Channel(value, "colors") ?? _colors; }
		}

		/// <summary>
		/// Indices are checked against the current vertex count; a bad array is refused.
		/// </summary>
		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				int[] t = value == null ? new int[0] : (int[])value.Clone();
				if(t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach(int index in t)
				{
					if(index < 0 || index >= _vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				_triangles = t;
			}
		}

		public Bounds bounds
		{
			get { return _bounds; }
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_tangents = new Vector4[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			_bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if(_vertices.Length == 0)
			{
				_bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach(Vector3 v in _vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			_bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>
		/// Each vertex gets the normalised sum of its faces' normals weighted by their areas; faces
		/// are clockwise seen from the front.
		/// </summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for(int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for(int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			_normals = n;
		}

		/// <summary>
		/// The body is empty in this stub, so the mesh is left exactly as it was; in Unity this
		/// call reorders the mesh's vertex and triangle data to make it faster to render.
		/// </summary>
		public void Optimize()
		{
		}

		/// <summary>
		/// The body is empty in this stub and changes nothing; in Unity it tells the engine to keep
		/// the mesh in a dynamic buffer because its data will be updated often.
		/// </summary>
		public void MarkDynamic()
		{
		}

		/// <summary>
		/// Replaces this mesh with the given meshes, each moved by its matrix when useMatrices; a
		/// channel that only some meshes have is filled with defaults for the others.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			// mergeSubMeshes is never read: every instance's indices always go into one triangle
			// list. In Unity, passing false keeps each combined instance as its own submesh.
			bool hasNormals = false, hasTangents = false, hasUv = false, hasUv2 = false, hasColors = false;
			foreach(CombineInstance ci in combine)
			{
				if(ci.mesh == null)
				{
					continue;
				}
				hasNormals |= ci.mesh._normals.Length > 0;
				hasTangents |= ci.mesh._tangents.Length > 0;
				hasUv |= ci.mesh._uv.Length > 0;
				hasUv2 |= ci.mesh._uv2.Length > 0;
				hasColors |= ci.mesh._colors.Length > 0;
			}
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector4> tans = new List<Vector4>();
			List<Vector2> uvs = new List<Vector2>(), uv2s = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int> tris = new List<int>();
			foreach(CombineInstance ci in combine)
			{
				Mesh src = ci.mesh;
				if(src == null)
				{
					continue;
				}
				Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
				int offset = verts.Count;
				for(int i = 0; i < src._vertices.Length; i++)
				{
					verts.Add(m.MultiplyPoint3x4(src._vertices[i]));
					if(hasNormals)
					{
						norms.Add(src._normals.Length > 0 ? NormalThrough(m, src._normals[i]) : Vector3.zero);
					}
					if(hasTangents)
					{
						Vector4 t = src._tangents.Length > 0 ? src._tangents[i] : new Vector4(0f, 0f, 0f, 0f);
						Vector3 d = m.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
						tans.Add(new Vector4(d.x, d.y, d.z, t.w));
					}
					if(hasUv)
					{
						uvs.Add(src._uv.Length > 0 ? src._uv[i] : Vector2.zero);
					}
					if(hasUv2)
					{
						uv2s.Add(src._uv2.Length > 0 ? src._uv2[i] : Vector2.zero);
					}
					if(hasColors)
					{
						cols.Add(src._colors.Length > 0 ? src._colors[i] : Color.white);
					}
				}
				foreach(int index in src._triangles)
				{
					tris.Add(index + offset);
				}
			}
			_vertices = verts.ToArray();
			_normals = norms.ToArray();
			_tangents = tans.ToArray();
			_uv = uvs.ToArray();
			_uv2 = uv2s.ToArray();
			_colors = cols.ToArray();
			_triangles = tris.ToArray();
			RecalculateBounds();
		}

		/// <summary>
		/// A normal moved by the inverse transpose of the matrix's 3x3 part (through its cofactors,
		/// sign-corrected for mirroring matrices).
		/// </summary>
		private static Vector3 NormalThrough(Matrix4x4 m, Vector3 n)
		{
			float c00 = m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1];
			float c01 = m[1, 2] * m[2, 0] - m[1, 0] * m[2, 2];
			float c02 = m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0];
			float c10 = m[0, 2] * m[2, 1] - m[0, 1] * m[2, 2];
			float c11 = m[0, 0] * m[2, 2] - m[0, 2] * m[2, 0];
			float c12 = m[0, 1] * m[2, 0] - m[0, 0] * m[2, 1];
			float c20 = m[0, 1] * m[1, 2] - m[0, 2] * m[1, 1];
			float c21 = m[0, 2] * m[1, 0] - m[0, 0] * m[1, 2];
			float c22 = m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
			float det = m[0, 0] * c00 + m[0, 1] * c01 + m[0, 2] * c02;
			Vector3 r = new Vector3(
				c00 * n.x + c01 * n.y + c02 * n.z,
				c10 * n.x + c11 * n.y + c12 * n.z,
				c20 * n.x + c21 * n.y + c22 * n.z).normalized;
			return det < 0f ? -r : r;
		}

		private T[] Channel<T>(T[] value, string channel)
		{
			if(value == null || value.Length == 0)
			{
				return new T[0];
			}
			if(value.Length != _vertices.Length)
			{
				Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return null;
			}
			return (T[])value.Clone();
		}

		private static T[] Resized<T>(T[] channel, int count)
		{
			if(channel.Length == 0)
			{
				return channel;
			}
			T[] resized = new T[count];
			Array.Copy(channel, resized, Math.Min(count, channel.Length));
			return resized;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		[SerializeField] private Mesh _sharedMesh;
		[NonSerialized] private Mesh _instance;

		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set { _sharedMesh = value; }
		}

		/// <summary>
		/// The filter's own copy of the shared mesh, made on first access (a new mesh when there is
		/// none); the copy then becomes the shared mesh.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if(_sharedMesh == null)
				{
					_sharedMesh = _instance = new Mesh();
				}
				else if(!ReferenceEquals(_sharedMesh, _instance))
				{
					_instance = Instantiate(_sharedMesh);
					_instance.name = _sharedMesh.name + " Instance";
					_sharedMesh = _instance;
				}
				return _instance;
			}
			set
			{
				_sharedMesh = value;
				_instance = value;
			}
		}
	}
}
