// Stand-in for the engine's scripting API: renderers, their materials and property blocks, trails and lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private Material[] _materials = new Material[0];
		[NonSerialized] private MaterialPropertyBlock _block;

		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public int lightmapIndex { get; set; } = -1;
		[field: SerializeField] public Vector4 lightmapTilingOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if(_materials.Length == 0)
				{
					_materials = new Material[1];
				}
				_materials[0] = value;
			}
		}

		/// <summary>
		/// The renderer's own copy of the first material, made on first access; it replaces the shared one.
		/// </summary>
		public Material material
		{
			get { return _materials.Length > 0 ? Instanced(0) : null; }
			set { sharedMaterial = value; }
		}

		/// <summary>
		/// A copy of the array of the renderer's own material copies.
		/// </summary>
		public Material[] materials
		{
			get
			{
				for(int i = 0; i < _materials.Length; i++)
				{
					Instanced(i);
				}
				return (Material[])_materials.Clone();
			}
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		private Material Instanced(int index)
		{
			Material m = _materials[index];
			if(m != null && !ReferenceEquals(m.owner, this))
			{
				Material copy = new Material(m);
				copy.name = m.name + " (Instance)";
				copy.owner = this;
				_materials[index] = copy;
				m = copy;
			}
			return m;
		}

		/// <summary>
		/// The world-space box around the mesh of the object's MeshFilter; an empty box at the
		/// object's position when there is none.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if(mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for(int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return world;
			}
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.CopyFrom(_block);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			_block = new MaterialPropertyBlock();
			_block.CopyFrom(properties);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void AddTexture(string name, Texture value)
		{
			values[name] = value;
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			values.Clear();
			if(other != null)
			{
				foreach(KeyValuePair<string, object> pair in other.values)
				{
					values[pair.Key] = pair.Value;
				}
			}
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		/// <summary>
		/// Time and autodestruct are only stored: no trail is drawn and the object is never
		/// destroyed, unlike Unity, where autodestruct removes the object once its trail has gone.
		/// </summary>
		[field: SerializeField] public float time { get; set; } = 5f;
		[field: SerializeField] public bool autodestruct { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] _positions = new Vector3[0];
		[SerializeField] private Color _startColor = Color.white;
		[SerializeField] private Color _endColor = Color.white;

		public void SetVertexCount(int count)
		{
			Array.Resize(ref _positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			if(index < 0 || index >= _positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			_positions[index] = position;
		}

		public void SetColors(Color start, Color end)
		{
			_startColor = start;
			_endColor = end;
		}
	}
}
