using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One scattered point, in the cloud's local space.
/// </summary>
[System.Serializable]
public class DetailCloudInstanceData
{
	public Vector3 position;
	/// <summary>
	/// The surface normal at the point.
	/// </summary>
	public Vector3 direction;
	public Vector2 uv;
	public Vector2 uv2;
	/// <summary>
	/// Seeds whatever is placed on the point, so it looks the same on every rebuild.
	/// </summary>
	public int seed;
}

/// <summary>
/// Scatters count points over a mesh, repeatably for a seed, and tells its user (buildDetailMesh)
/// whenever the points change.
/// </summary>
public class DetailCloud : MonoBehaviour
{
	/// <summary>
	/// The surface the points lie on, in this object's space; this object's MeshFilter mesh when not
	/// set. Without a mesh the points are left as they are.
	/// </summary>
	public Mesh mesh;
	public int count = 100;
	public int seed = 0;

	public List<DetailCloudInstanceData> instanceData = new List<DetailCloudInstanceData>();

	[System.NonSerialized]
	public System.Action buildDetailMesh;

	Mesh scatteredMesh;
	int scatteredCount;
	int scatteredSeed;

	void Awake()
	{
		if (mesh == null)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null)
			{
				mesh = filter.sharedMesh;
			}
		}
	}

	void OnEnable()
	{
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	/// <summary>
	/// Scatters again when the mesh, count or seed differ from the last scatter.
	/// </summary>
	void Refresh()
	{
		if (mesh == null || (mesh == scatteredMesh && count == scatteredCount && seed == scatteredSeed))
		{
			return;
		}
		scatteredMesh = mesh;
		scatteredCount = count;
		scatteredSeed = seed;
		Scatter();
		if (buildDetailMesh != null)
		{
			buildDetailMesh();
		}
	}

	/// <summary>
	/// Each point picks a triangle with a chance in proportion to its area, then a uniform spot on
	/// it, and takes the normal, uv and uv2 there.
	/// </summary>
	void Scatter()
	{
		Vector3[] verts = mesh.vertices;
		Vector3[] normals = mesh.normals;
		Vector2[] uvs = mesh.uv;
		Vector2[] uv2s = mesh.uv2;
		int[] tris = mesh.triangles;

		float[] area = new float[tris.Length / 3];
		float total = 0f;
		for (int t = 0; t < area.Length; t++)
		{
			total += Vector3.Cross(verts[tris[t * 3 + 1]] - verts[tris[t * 3]], verts[tris[t * 3 + 2]] - verts[tris[t * 3]]).magnitude;
			area[t] = total;
		}

		instanceData.Clear();
		if (total <= 0f)
		{
			return;
		}
		Random.seed = seed;
		for (int p = 0; p < count; p++)
		{
			float pick = Random.value * total;
			int t = 0;
			while (t < area.Length - 1 && area[t] < pick)
			{
				t++;
			}
			int a = tris[t * 3], b = tris[t * 3 + 1], c = tris[t * 3 + 2];
			// Folding the square onto the triangle keeps the spots uniform.
			float u = Random.value;
			float v = Random.value;
			if (u + v > 1f)
			{
				u = 1f - u;
				v = 1f - v;
			}
			float w = 1f - u - v;

			DetailCloudInstanceData data = new DetailCloudInstanceData();
			data.position = verts[a] * w + verts[b] * u + verts[c] * v;
			if (normals.Length > 0)
			{
				data.direction = (normals[a] * w + normals[b] * u + normals[c] * v).normalized;
			}
			else
			{
				data.direction = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]).normalized;
			}
			if (uvs.Length > 0)
			{
				data.uv = uvs[a] * w + uvs[b] * u + uvs[c] * v;
			}
			if (uv2s.Length > 0)
			{
				data.uv2 = uv2s[a] * w + uv2s[b] * u + uv2s[c] * v;
			}
			data.seed = Random.Range(0, int.MaxValue);
			instanceData.Add(data);
		}
	}
}
