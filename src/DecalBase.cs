using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The settings and shared steps of a projected decal. The subclass gives the projection box and
/// builds the mesh; this class finds the receivers, reads their triangles into the decal's local
/// space, splits off lightmap fragments and drives the builds.
/// </summary>
public abstract class DecalBase : MonoBehaviour
{
	public DecalUpdateInterval updateInterval = DecalUpdateInterval.OnStart;
	public DecalFindTargetMeshes findTargetMeshes = DecalFindTargetMeshes.FindOnStartReplace;
	public List<DecalReceiver> targetMeshes = new List<DecalReceiver>();

	public DecalLibrary library;
	public string libraryReference;

	public DecalUVOperation uv1Operation = DecalUVOperation.UseAtlas;
	public DecalUVOperation uv2Operation = DecalUVOperation.UseReceiverUV2;
	public DecalUVTransform uv1Transform = new DecalUVTransform();
	public DecalUVTransform uv2Transform = new DecalUVTransform();

	public DecalColourOperation colourOperation = DecalColourOperation.UserColour;
	public Color colour = Color.white;

	/// <summary>
	/// Degrees from the projection direction; receiver triangles turned further away are dropped.
	/// </summary>
	public float maxAngle = 90f;
	/// <summary>
	/// The power of the alpha fade toward maxAngle; 0 turns the fade off.
	/// </summary>
	public float fadeAtMaxAngle = 0f;
	/// <summary>
	/// World distance the vertices are pushed out along their normals, against depth fighting.
	/// </summary>
	public float offsetDistance = 0.001f;
	public bool smoothNormals = false;

	[HideInInspector]
	public MeshFilter meshFilter;
	[HideInInspector]
	public MeshRenderer meshRenderer;
	/// <summary>
	/// Stays null until the first build that found receiver triangles.
	/// </summary>
	[HideInInspector]
	public Mesh decalMesh;

	List<DecalFragment> fragments = new List<DecalFragment>();

	#region properties

	public DecalUVOperation Uv1Operation { get { return uv1Operation; } }
	public DecalUVOperation Uv2Operation { get { return uv2Operation; } }

	/// <summary>
	/// A second uv taken from the receivers is their lightmap uv, so the decal must use their
	/// lightmaps.
	/// </summary>
	public bool UseLightmap { get { return uv2Operation == DecalUVOperation.UseReceiverUV2; } }

	public DecalUVTransform Uv1Transform { get { return uv1Transform; } }
	public DecalUVTransform Uv2Transform { get { return uv2Transform; } }

	public DecalColourOperation ColourOperation { get { return colourOperation; } }
	public Color Colour { get { return colour; } }

	public DecalLibrary Library { get { return library; } }
	public string LibraryReference { get { return libraryReference; } }

	public float MaxAngle { get { return maxAngle; } }
	public float OffsetDistance { get { return offsetDistance; } }
	public bool SmoothNormals { get { return smoothNormals; } }

	public int LightmapIndex { get { return meshRenderer != null ? meshRenderer.lightmapIndex : -1; } }

	/// <summary>
	/// The centre offset (-1..1) of the current library region; zero without one.
	/// </summary>
	public Vector2 CenterOffset
	{
		get
		{
			DecalAtlasRegion region = library != null ? library[libraryReference] : null;
			return region != null ? region.centerOffset : Vector2.zero;
		}
	}

	/// <summary>
	/// A decal built once at start, and already built, can be merged into a static batch.
	/// </summary>
	public bool Batchable { get { return updateInterval == DecalUpdateInterval.OnStart && decalMesh != null; } }

	#endregion

	public abstract Bounds bounds { get; }

	public abstract void CalculateLocalDecal();

	public abstract void BuildMeshFromTriangles(Mesh targetMesh, DecalTriangle[] tris);

	void Start()
	{
		CalculateDecal();
	}

	void Update()
	{
		if (updateInterval == DecalUpdateInterval.OnUpdate)
		{
			CalculateDecal();
		}
	}

	/// <summary>
	/// Finds the enabled receivers whose boxes touch the decal (replacing or adding to the targets,
	/// as findTargetMeshes says; Off and Locked keep the targets as given), registers with them so
	/// they rebuild it once their meshes are known, then builds.
	/// </summary>
	public void CalculateDecal()
	{
		if (findTargetMeshes == DecalFindTargetMeshes.FindOnStartReplace)
		{
			targetMeshes.Clear();
		}
		if (findTargetMeshes > DecalFindTargetMeshes.Off && DecalReceiver.Receivers != null)
		{
			foreach (DecalReceiver receiver in DecalReceiver.Receivers)
			{
				if (receiver != null && receiver.renderer != null && !targetMeshes.Contains(receiver) && receiver.Test(this))
				{
					targetMeshes.Add(receiver);
				}
			}
		}
		foreach (DecalReceiver receiver in targetMeshes)
		{
			if (receiver != null)
			{
				receiver.AddDecal(this);
			}
		}
		CalculateLocalDecal();
	}

	#region utility functions

	protected void VerifyComponents()
	{
		if (meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		if (meshRenderer == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer == null)
			{
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}
		}
		if (meshRenderer.sharedMaterial == null && library != null)
		{
			meshRenderer.sharedMaterial = library.simpleMaterial;
		}
		if (decalMesh == null)
		{
			decalMesh = new Mesh();
			decalMesh.name = "DecalMesh" + GetInstanceID().ToString();
		}
		decalMesh.Clear();
	}

	/// <summary>
	/// The receiver's triangles in this decal's local space (positions through both transforms,
	/// normals and tangents as directions), with its uvs and colours (white when it has none).
	/// Triangles turned more than maxAngle away from the projection direction are left out.
	/// </summary>
	protected DecalTriangle[] DecalTrianglesFromMesh(Transform receiverTransform, Mesh mesh, int[] tris)
	{
		Vector3[] verts = mesh.vertices;
		Vector3[] normals = mesh.normals;
		Vector4[] tangents = mesh.tangents;
		Vector2[] uvs = mesh.uv;
		Vector2[] uv2s = mesh.uv2;
		Color[] colours = mesh.colors;
		MeshRenderer source = receiverTransform.GetComponent<MeshRenderer>();

		List<DecalTriangle> result = new List<DecalTriangle>();
		DecalVertex[] v = new DecalVertex[3];
		for (int t = 0; t + 2 < tris.Length; t += 3)
		{
			for (int i = 0; i < 3; i++)
			{
				int index = tris[t + i];
				v[i] = new DecalVertex(transform.InverseTransformPoint(receiverTransform.TransformPoint(verts[index])));
				if (normals.Length > 0)
				{
					v[i].normal = transform.InverseTransformDirection(receiverTransform.TransformDirection(normals[index]));
				}
				if (tangents.Length > 0)
				{
					Vector3 tangent = transform.InverseTransformDirection(receiverTransform.TransformDirection(tangents[index]));
					v[i].tangent = new Vector4(tangent.x, tangent.y, tangent.z, tangents[index].w);
				}
				v[i].uv = uvs.Length > 0 ? uvs[index] : Vector2.zero;
				v[i].uv2 = uv2s.Length > 0 ? uv2s[index] : Vector2.zero;
				v[i].colour = colours.Length > 0 ? colours[index] : Color.white;
			}
			// The face normal, from the clockwise winding of front faces, stands in for missing
			// vertex normals.
			Vector3 face = Vector3.Cross(v[1].position - v[0].position, v[2].position - v[0].position);
			if (normals.Length == 0)
			{
				v[0].normal = v[1].normal = v[2].normal = face.normalized;
			}
			else
			{
				face = v[0].normal + v[1].normal + v[2].normal;
			}
			if (Vector3.Angle(face, Vector3.back) > maxAngle)
			{
				continue;
			}
			result.Add(new DecalTriangle(v[0], v[1], v[2], source));
		}
		return result.ToArray();
	}

	/// <summary>
	/// With receiver lightmaps in use, the triangles are grouped by their receiver's lightmap and
	/// tiling: this decal keeps the first group and takes its lightmap, and each other group goes to
	/// a child fragment. Fragments from the last build are removed.
	/// </summary>
	protected DecalTriangle[] ProcessLightmappedDecal(DecalTriangle[] tris)
	{
		foreach (DecalFragment fragment in fragments)
		{
			if (fragment != null)
			{
				Destroy(fragment.gameObject);
			}
		}
		fragments.Clear();

		if (!UseLightmap || tris.Length == 0)
		{
			return tris;
		}

		List<List<DecalTriangle>> groups = new List<List<DecalTriangle>>();
		foreach (DecalTriangle tri in tris)
		{
			List<DecalTriangle> group = groups.Find(g => SameLightmap(g[0].sourceRenderer, tri.sourceRenderer));
			if (group == null)
			{
				group = new List<DecalTriangle>();
				groups.Add(group);
			}
			group.Add(tri);
		}

		MeshRenderer main = groups[0][0].sourceRenderer;
		if (main != null)
		{
			meshRenderer.lightmapIndex = main.lightmapIndex;
			meshRenderer.lightmapTilingOffset = main.lightmapTilingOffset;
		}
		for (int g = 1; g < groups.Count; g++)
		{
			fragments.Add(DecalFragment.CreateFragment(this, groups[g].ToArray()));
		}
		return groups[0].ToArray();
	}

	static bool SameLightmap(MeshRenderer a, MeshRenderer b)
	{
		if (a == null || b == null)
		{
			return a == b;
		}
		return a.lightmapIndex == b.lightmapIndex && a.lightmapTilingOffset == b.lightmapTilingOffset;
	}

	/// <summary>
	/// Keeps the array lengths and order. Smoothing averages the normals of vertices that share a
	/// position; then every vertex moves offsetDistance (world units) along its normal.
	/// </summary>
	protected void WeldAndOffset(ref Vector3[] verts, ref Vector3[] normals)
	{
		if (smoothNormals)
		{
			Vector3[] smoothed = new Vector3[normals.Length];
			for (int i = 0; i < verts.Length; i++)
			{
				for (int j = 0; j < verts.Length; j++)
				{
					if ((verts[i] - verts[j]).sqrMagnitude < DecalFunctions.EPSILON * DecalFunctions.EPSILON)
					{
						smoothed[i] += normals[j];
					}
				}
				smoothed[i].Normalize();
			}
			normals = smoothed;
		}
		for (int i = 0; i < verts.Length; i++)
		{
			verts[i] = transform.InverseTransformPoint(transform.TransformPoint(verts[i]) + transform.TransformDirection(normals[i]) * offsetDistance);
		}
	}

	#endregion
}
