/*
 * Builds one mesh of flat textured ribbons, one quad per segment that joins two transforms, turned
 * by the main camera's forward direction. UpdateMesh runs only from OnEnable. It feeds each
 * two-point segment's quad into a SegmentMesh, which appends the arrays and renumbers triangle
 * indices. It then writes the result into the MeshFilter's mesh, so moving the transforms changes
 * nothing until the component is enabled again.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[ExecuteInEditMode]
public class LineSegments : MonoBehaviour
{
	[System.Serializable]
	public class Segment
	{
		public Transform[] points;
		public float width;
		public float uLength;
	}

	public Segment[] segments;
	public float width;
	public float uLength;

	private MeshFilter meshFilter;
	private Camera gameCamera;
	
	public class SegmentMesh
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		
		public void WriteToMesh (Mesh mesh)
		{
			// Cleared first: Unity checks the new vertices against the old triangles.
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uv;
			mesh.RecalculateNormals();
		}
		
		public void AddMesh (Vector3[] newVertices, int[] newTriangles, Vector2[] newUv)
		{
			// Input with mismatched vertex and UV counts, or a triangle count not divisible by
			// three, is dropped without notice. The first accepted call keeps the caller's arrays
			// by reference.
			if (newVertices.Length != newUv.Length || newTriangles.Length % 3 != 0) return;
			
			int vertexOffset = 0;
			if (this.vertices == null) this.vertices = newVertices;
			else
			{
				vertexOffset = this.vertices.Length;
				System.Array.Resize (ref this.vertices, vertexOffset + newVertices.Length);
				newVertices.CopyTo (this.vertices, vertexOffset);
			}
			if (this.uv == null) this.uv = newUv;
			else
			{
				int uvOffset = uv.Length;
				System.Array.Resize (ref this.uv, uvOffset + newUv.Length);
				newUv.CopyTo (this.uv, uvOffset);
			}
			if (this.triangles == null) this.triangles = newTriangles;
			else
			{
				int triOffset = this.triangles.Length;
				for (int i = 0; i < newTriangles.Length; i++)
				{	
					// Shifts the incoming indices past the vertices already stored, changing the
					// caller's array in place: for a second quad, offset 4 turns 0..3 into 4..7.
					newTriangles[i] += vertexOffset;
				}
				triOffset = this.triangles.Length;
				System.Array.Resize (ref this.triangles, triOffset + newTriangles.Length);
				newTriangles.CopyTo (triangles, triOffset);
			}
		}
		
	}
	
	void OnEnable ()
	{
		this.meshFilter = this.GetComponent<MeshFilter>();
		this.gameCamera = Camera.main;
		this.UpdateMesh ();
	}
	
	void Update ()
	{
	}
	
	void UpdateMesh ()
	{
		SegmentMesh mesh = new SegmentMesh ();
		foreach (Segment segment in this.segments)
		{
			if (segment.points.Length == 2) this.UpdateSegment (segment, mesh);
		}
		
		if (this.meshFilter.sharedMesh == null) this.meshFilter.mesh = new Mesh();
		mesh.WriteToMesh (this.meshFilter.mesh);
	}
	
	void UpdateSegment (Segment segment, SegmentMesh segmentMesh)
	{
		Vector3[] newVertices = new Vector3[4];
		Vector2[] newUv = new Vector2[4];
		int[] newTriangles = new int[6];
		
		Vector3 v1 = transform.InverseTransformPoint (segment.points[0].position);
		Vector3 v2 = transform.InverseTransformPoint (segment.points[1].position);
		Vector3 d = v2 - v1;
		float mag = d.magnitude;
		float thisWidth = segment.width * width;
		float uRange = 0;
		
		d /= mag;
		Vector3 viewDirection = this.gameCamera.transform.forward;
		// The cross product of the segment direction and the view direction is perpendicular to
		// both. Scaled to half the width, it sets the quad's width across the view.
		Vector3 corner = Vector3.Cross (d, viewDirection) * thisWidth * 0.5f;
		
		newVertices[0] = v1 + corner;
		newVertices[1] = v1 - corner;
		newVertices[2] = v2 + corner;
		newVertices[3] = v2 - corner;
		
		// The texture repeats along u by the segment's length over its width: length 10, width 0.5
		// and a uLength product of 2 give 10/0.5/2 = 10 repeats, while v spans the width from 0 to
		// 1.
		uRange = mag / thisWidth / (segment.uLength * uLength);
		newUv[0] = new Vector2 (0, 0);
		newUv[1] = new Vector2 (0, 1);
		newUv[2] = new Vector2 (uRange, 0);
		newUv[3] = new Vector2 (uRange, 1);
		
		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 2;
		newTriangles[3] = 1;
		newTriangles[4] = 3;
		newTriangles[5] = 2;
		
		segmentMesh.AddMesh (newVertices, newTriangles, newUv);
	}
}
