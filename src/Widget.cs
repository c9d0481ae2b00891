/*
 * Builds and keeps up to date the quad mesh that draws one UI element. It makes either a
 * nine-slice grid, where the corners and edges keep the border size and the middle stretches, or a
 * single quad with scaled and offset UVs. Each property setter stores its value, raises a dirty
 * flag and calls Validate. OnEnable, OnValidate and every Update call Validate too. Validate
 * clamps the size, rebuilds the geometry or the vertex colours as the flags ask, binds the texture
 * through a MaterialPropertyBlock and hands the component's single reused Mesh to the MeshFilter.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("DorreFen Toolkit/UI/Widget")]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Widget : MonoBehaviour
{
	/// <summary>
	/// Shader property that SetTexture writes the texture into; a null or empty name leaves the
	/// texture stored but unbound.
	/// </summary>
	[SerializeField] protected string _textureName = "_MainTex";
	
	[SerializeField] protected Texture _texture;
	/// <summary>
	/// Simple mode only: multiplies the quad's UVs by _size, so UV values run in widget units
	/// rather than 0..1.
	/// </summary>
	[SerializeField] protected bool _uvMapToWidgetSize;
	
	[SerializeField] protected Color _colour = Color.grey;
	[SerializeField] protected Vector2 _size;
	[SerializeField] protected Vector2 _border;
	[SerializeField] protected Vector2 _padding;
	/// <summary>
	/// Fractions of the mesh size subtracted from every vertex. Anchor (0.5,0.5) with size (100,40)
	/// gives offset (50,-20), which moves the quad from (0,0)..(100,-40) to (-50,20)..(50,-20),
	/// centred on the pivot.
	/// </summary>
	[SerializeField] protected Vector2 _anchor;
	[SerializeField] protected float _zOffset;
	
	/// <summary>
	/// _uvSize and _uvOffset are read only by GenerateSimpleMesh; the nine-slice UVs ignore them.
	/// </summary>
	[SerializeField] protected Vector2 _uvSize = Vector2.one;
	[SerializeField] protected Vector2 _uvOffset = Vector2.zero;
	[SerializeField] protected bool _simple;
	
	protected Mesh _mesh;
	
	/// <summary>
	/// _dirty asks Validate to rebuild geometry, colours and the MeshFilter link; _colourDirty asks
	/// only for a colour rewrite.
	/// </summary>
	protected bool _dirty;
	protected bool _colourDirty;

	/// <summary>
	/// Vertex count of the last generated mesh (16 or 4), so UpdateColours builds a colour array of
	/// matching length.
	/// </summary>
	private int _numVerts;
	
	#region OnEnable
	void OnEnable()
	{
		_dirty = true;
		
		Validate();
	}
	#endregion
	
	#region GetBounds
	/// <summary>
	/// Local-space bounds of the current mesh; before any mesh exists it returns a zero-size box at
	/// the origin.
	/// </summary>
	public Bounds GetBounds()
	{
		if (_mesh != null)
			return _mesh.bounds;
		
		return new Bounds(Vector3.zero, Vector3.zero);
	}
	#endregion
	
	#region Accessors
	public Vector2 border
	{
		get { return _border; }
		set 
		{ 
			_border = value;
			_dirty = true;
			
			Validate();
		}
	}
	
	/// <summary>
	/// Raises only _colourDirty, so Validate rewrites the vertex colours without rebuilding the
	/// vertices.
	/// </summary>
	public Color colour
	{
		get { return _colour; }
		set 
		{
			_colour = value;
			_colourDirty = true;
			
			Validate();
		}
	}
	
	/// <summary>
	/// Public name for the anchor fraction held in _anchor.
	/// </summary>
	public Vector2 offset
	{
		get { return _anchor; }
		set
		{
			_anchor = value;
			_dirty = true;
			
			Validate();
		}
	}

	public Vector2 uvOffset
	{
		get { return _uvOffset; }
		set 
		{ 
			_uvOffset = value;
			_dirty = true;
			
			Validate();
		}
	}
	
	public Vector2 uvSize
	{
		get { return _uvSize; }
		set 
		{ 
			_uvSize = value;
			_dirty = true;
			
			Validate();
		}
	}
	
	public Vector2 padding
	{
		get { return _padding; }
		set 
		{ 
			_padding = value;
			_dirty = true;
			
			Validate();
		}
	}
	
	public bool simple
	{
		get { return _simple; }
		set 
		{ 
			_simple = value;
			_dirty = true;
			
			Validate();
		}
	}

	public Vector2 size
	{
		get { return _size; }
		set 
		{ 
			_size = value;
			
			Validate();
		}
	}

	public Texture texture
	{
		get { return _texture; }
		set 
		{
			_texture = value;
			_dirty = true;
			
			Validate();
		}
	}
	
	public string textureName 
	{ 
		get { return _textureName; }
		set 
		{ 
			_textureName = value;
			_dirty = true;
			
			Validate();
		}
	}

	public float zOffset
	{
		get { return _zOffset; }
		set 
		{ 
			_zOffset = value;
			
			Validate();
		}
	}
	#endregion
	
	#region Validate
	/// <summary>
	/// Runs every step in a fixed order: size clamp, geometry, colours, texture, then MeshFilter
	/// assignment. Returns whether a mesh exists. Subclasses override it to build their own
	/// geometry.
	/// </summary>
	public virtual bool Validate ()
	{
		// Nine-slice needs a size of at least twice the border so the inner grid lines do not
		// cross. Border.x 10 with size.x 15 makes size.x 20.
		if (_simple == false)
		{
			_size.x = Mathf.Max(_size.x, _border.x*2);
			_size.y = Mathf.Max(_size.y, _border.y*2);
		}

		if (_dirty)
		{
			if (_simple)
				GenerateSimpleMesh(_size);
			else
				GenerateMesh(_size);
		}
		
		// Colours come after generation so a rebuilt mesh gets the current colour on all of its
		// vertices.
		if (_dirty || _colourDirty)
			UpdateColours();
		
		// The texture is bound on every call, whatever the dirty flags say.
		SetTexture(_texture);
			
		// The components are re-fetched and added if absent before the mesh is assigned, so the
		// link also works on an object without them.
		if (_dirty)
		{
			MeshRenderer r = renderer as MeshRenderer;
			
			if (r == null)
				r = gameObject.AddComponent<MeshRenderer>();
			
			MeshFilter f = GetComponent<MeshFilter>();
			
			if (f == null)
				f = gameObject.AddComponent<MeshFilter>();
			
			f.sharedMesh = _mesh;
		}
		
		return (_mesh != null);
	}
	#endregion
	
	#region Update
	void Update()
	{
		Validate();
	}
	#endregion
	
	#region SetTexture
	/// <summary>
	/// Reads the renderer's existing property block, adds the texture and writes the block back, so
	/// other values already in the block are kept.
	/// </summary>
	protected void SetTexture(Texture texture)
	{
		_texture = texture;
		
		if (texture != null && string.IsNullOrEmpty(_textureName) == false)
		{
			MaterialPropertyBlock b = new MaterialPropertyBlock();
			
			renderer.GetPropertyBlock(b);
			b.AddTexture(_textureName, texture);
			renderer.SetPropertyBlock(b);
		}
	}
	#endregion
	
	#region GenerateMesh
	/// <summary>
	/// Builds a 4x4 vertex grid, 9 cells and 18 triangles, for the given size; WidgetProgressBar
	/// passes a size other than _size.
	/// </summary>
	protected void GenerateMesh(Vector2 argSize)
	{
		Vector3[] 	verts 	= new Vector3[16];
		Vector2[] 	uvs 	= new Vector2[16]; 
		Vector3[] 	normals = new Vector3[16]; 
		Color[] 	colors 	= new Color[16];
		int[] 		tris 	= new int[6*3*3];
		
		int i, j;

		Vector3 anchorOffset = new Vector3(_anchor.x * argSize.x, -_anchor.y * argSize.y, 0);
		
		// Grid lines: x runs right and y runs down as negative values. Size (100,40) with border
		// (10,8) gives x {0,10,90,100} and y {0,-8,-32,-40}. UVs are inset by _padding in the same
		// pattern.
		float[] 	x 	= {0, _border.x, argSize.x-_border.x, argSize.x				};
		float[] 	y 	= {0, -_border.y, -argSize.y+_border.y, -argSize.y			};
		float[]		u	= {0, _padding.x, 1-_padding.x		, 1 					};
		float[]		v	= {1, 1-_padding.y	, _padding.y		, 0 					};

		for (i=0; i<4; i++)
		{
			for (j=0; j<4; j++)
			{
				// Vertex index i*4+j is row i, column j.
				verts[(i*4+j)]	 = new Vector3(x[j], y[i], _zOffset) - anchorOffset;
				uvs[(i*4+j)]	 = new Vector2(u[j], v[i]);
				colors[(i * 4 + j)] = _colour;
			}
		}
		
		for (i=0; i<16; i++)
			normals[i] = Vector3.forward;	
		
		// Each cell uses vertices base, base+1, base+4 and base+5. After every third cell base
		// skips one more vertex to leave the row's last column, so the cells start at 0,1,2, then
		// 4,5,6, then 8,9,10.
		int base_ = 0;
		for (i=0; i<3*3; i++)
		{
			if (i > 0 && i % 3 == 0)
				base_++;
			
			tris[i*6]  	= base_;
			tris[i*6+1] = base_+1;
			tris[i*6+2] = base_+4;
			
			tris[i*6+3] = base_+1;
			tris[i*6+4] = base_+5;
			tris[i*6+5] = base_+4;
			base_++;
		}
		
		if (_mesh == null)
			_mesh = new Mesh();
		
		// Kept for UpdateColours, which sizes its colour array from it.
		_numVerts	    = verts.Length;
		_mesh.vertices 	= verts;
		_mesh.uv 		= uvs;
		_mesh.colors 	= colors;
		_mesh.normals 	= normals;
		_mesh.triangles = tris;
		_mesh.RecalculateBounds();
		
		_dirty = true;
	}
	#endregion

	#region GenerateSimpleMesh
	/// <summary>
	/// Builds one quad of 4 vertices. UV = corner/_uvSize + _uvOffset, so uvSize (0.5,0.5) with
	/// offset 0 gives UVs from 0 to 2.
	/// </summary>
	protected void GenerateSimpleMesh(Vector2 argSize)
	{
		Vector3[] 	verts 	= new Vector3[4];
		Vector2[] 	uvs 	= new Vector2[4]; 
		Vector3[] 	normals = new Vector3[4]; 
		Color[] 	colors 	= new Color[4];
		int[] 		tris 	= new int[6];
		
		int i, j;

		Vector3 anchorOffset = new Vector3(_anchor.x * argSize.x, -_anchor.y * argSize.y, 0);
		
		float[] 	x 	= {0, argSize.x				};
		float[] 	y 	= {0, -argSize.y			};
		float[]		u	= {0, 1					};
		float[]		v	= {1, 0 					};

		for (i=0; i<2; i++)
		{
			for (j=0; j<2; j++)
			{
				verts[(i*2+j)]	 = new Vector3(x[j], y[i], _zOffset) - anchorOffset;
				
				// With the flag set, size (100,40) and uvSize 1 give u from 0 to 100 and v from 0
				// to 40. This uses _size, not argSize.
				if (_uvMapToWidgetSize)
					uvs[(i*2+j)]	 = new Vector2((u[j]/_uvSize.x + _uvOffset.x)*_size.x, (v[i]/_uvSize.y + _uvOffset.y)*_size.y);
				else
					uvs[(i*2+j)]	 = new Vector2((u[j]/_uvSize.x + _uvOffset.x), (v[i]/_uvSize.y + _uvOffset.y));
				
				colors[(i * 2 + j)] = _colour;
			}
		}
		
		for (i=0; i<4; i++)
			normals[i] = Vector3.forward;	
		
		// The vertices are ordered top-left, top-right, bottom-left, bottom-right, so the two
		// triangles are 0,1,2 and 1,3,2.
		tris[0] = 0;
		tris[1] = 1;
		tris[2] = 2;
		
		tris[3] = 1;
		tris[4] = 3;
		tris[5] = 2;
		
		if (_mesh == null)
			_mesh = new Mesh();
		
		_numVerts	    = verts.Length;
		// Clearing first lets a mesh that held 16 vertices and nine-slice triangles take 4
		// vertices without old indices pointing past the new vertex array.
		_mesh.Clear();
		_mesh.vertices 	= verts;
		_mesh.uv 		= uvs;
		_mesh.colors 	= colors;
		_mesh.normals 	= normals;
		_mesh.triangles = tris;
		_mesh.RecalculateBounds();
		
		_dirty = true;
	}
	#endregion
	
	#region UpdateColours
	/// <summary>
	/// Writes _colour into a fresh array of _numVerts entries; does nothing while no mesh exists.
	/// </summary>
	private void UpdateColours ()
	{
		if (_mesh == null)
			return;
		
		Color[] colors = new Color[_numVerts];
		bbArrayUtility<Color>.Fill(colors, _colour);
		
		_mesh.colors = colors;
	}
	#endregion
	
	#region OnValidate
	void OnValidate()
	{
		_dirty = true;
		
		Validate();
	}
	#endregion
	
	#region OnDrawGizmos
	/// <summary>
	/// Draws a fully transparent cube over the mesh bounds in the widget's local space.
	/// </summary>
	void OnDrawGizmos()
	{
		if (_mesh == null)
			return;
		
		Bounds b = _mesh.bounds;
		
		Gizmos.color = Color.clear;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(b.center, b.size);
	}
	#endregion
}
