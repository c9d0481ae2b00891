/*
 * Builds a flat strip mesh from polylines: each enabled segment with at least two points becomes
 * paired vertices, triangles, UVs and colours, appended into one SegmentMesh that is then written
 * into the MeshFilter's mesh. OnEnable caches the MeshFilter and rebuilds, and UpdateMesh can be
 * called again after segments change. Each point's w component scales the strip width at that
 * point. When selected, the points are drawn as gizmo lines in local space.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class SegmentRenderer : MonoBehaviour {

	public List<Segment> segments;

	private MeshFilter meshFilter;
	public float width = 1f;
	public Color colour = Color.white;

	/// <summary>
	/// Linear search by name that returns the first match, or logs an error and returns null.
	/// </summary>
	public Segment this[string segmentName]
	{
		get
		{
			for (int i = 0; i < segments.Count; i++) {
				if (segments[i].name == segmentName) {
					return segments[i];
				}
			}
			Debug.LogError(string.Format("Segment {0} not found", segmentName));
			return null;
		}
	}

	void OnEnable ()
	{
		meshFilter = GetComponent<MeshFilter>();
		UpdateMesh();
	}

	public void UpdateMesh()
	{
		SegmentMesh segmentMesh = new SegmentMesh();

		if (meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null) {
				return;
			}
		}

		if (segments == null) {
			return;
		}

		// Disabled segments and segments with fewer than two points add nothing to the mesh.
		foreach (Segment segment in segments) {
			if (segment.enabled && segment.segmentPoints.Length >= 2) {
				UpdateSegment(segment, segmentMesh);
			}
		}

		if (meshFilter.sharedMesh == null) {
			meshFilter.mesh = new Mesh();
		}
		segmentMesh.WriteToMesh(meshFilter.mesh);

	}

	void UpdateSegment (Segment segment, SegmentMesh segmentMesh)
	{
		Vector4[] concretePoints = segment.Points;
		// Two vertices per point, plus one more pair when closed, so the loop can end on its own
		// copy of the first pair; 4 closed points give 10 vertices.
		Vector3[] vertices = new Vector3[(concretePoints.Length + (segment.closed ? 1 : 0)) * 2];
		Vector2[] uv = new Vector2[(concretePoints.Length + (segment.closed ? 1 : 0)) * 2];
		Color[] colours = new Color[(concretePoints.Length + (segment.closed ? 1 : 0)) * 2];
		// One quad of 6 indices per gap: 4 open points give 18 indices, 4 closed points give 24.
		int[] triangles = new int[((concretePoints.Length - (segment.closed ? 0 : 1))) * 6];

		Vector3 next = Vector3.zero;
		Vector3 prev = Vector3.zero;
		Vector3 current = Vector3.zero;

		// These defaults stand in for the missing side at the ends of an open segment.
		Vector3 prevDir = Vector3.up;
		Vector3 nextDir = Vector3.up;
		Vector3 tangent = Vector3.right;

		float prevDist;
		float nextDist;
		float crossSectionFactor;

		float stripWidth = segment.baseWidth * width;

		float segmentLength = segment.Length;

		// calculate mesh vertices
		float totalLength = 0f;
		for (int i = 0; i < concretePoints.Length; i++) {
			// In a closed segment every point has both neighbours, wrapping around the array.
			bool hasPrev = i > 0 || segment.closed;
			bool hasNext = i < concretePoints.Length - 1 || segment.closed;

			// Assigning the Vector4 to a Vector3 drops w, which is used only as the width
			// multiplier.
			current = concretePoints[i];

			if (hasPrev) {
				if (i > 0) {
					prev = concretePoints[i - 1];
				}
				else {
					prev = concretePoints[concretePoints.Length - 1];
				}

				// get path direction
				prevDir = prev - current;
				prevDist = prevDir.magnitude;
				prevDir /= prevDist;
			}

			if (hasNext) {
				// get next line segment
				if (i < concretePoints.Length - 1) {
					next = concretePoints[i + 1];
				}
				else {
					next = concretePoints[0];
				}

				// Both prevDir and nextDir point back towards the start of the path, so their sum
				// gives the averaged tangent at the joint.
				nextDir = current - next;
				nextDist = nextDir.magnitude;
				nextDir /= nextDist;
			}

			if (hasPrev && hasNext) {
				// get line junction
				tangent = prevDir + nextDir;
				if (segment.constantCrossSection) {
					// On a straight run the factor is 1; at a right angle the dot product is 0.5,
					// so the factor is about 0.707 and the width grows about 1.41 times to keep
					// the strip's thickness.
					crossSectionFactor = Mathf.Sqrt(Vector3.Dot((prevDir + nextDir) / 2f, prevDir));
				}
				else {
					crossSectionFactor = 1;
				}
			}
			else {
				if (hasPrev) {
					tangent = prevDir;
				}
				else if (hasNext) {
					tangent = nextDir;
				}
				crossSectionFactor = 1;
			}

			tangent.Normalize();

			Vector3 normal = segment.normal;
			// The side direction is perpendicular to both the tangent and the segment normal,
			// scaled by width and the point's w; w of 0 pinches the strip to a point.
			Vector3 perpDir = Vector3.Cross(tangent, normal) * stripWidth / crossSectionFactor * concretePoints[i].w;

			// bias shifts the strip: 0 centres it on the path, -1 puts the first vertex on the
			// path and the whole width on the + side, and 1 does the opposite.
			vertices[i * 2] = current - ((segment.bias * 0.5f + 0.5f) * perpDir);
			vertices[i * 2 + 1] = current + ((1f - (segment.bias * 0.5f + 0.5f)) * perpDir);

			// UV assignments
			if (segment.uvMapping == SegmentUVMapping.StretchToFit) {
				// track run length
				if (i == 0) {
					// nextDist is reused here as the step length, and the first point gets u of 0.
					nextDist = 0;
				}
				else {
					nextDist = (current - prev).magnitude;
					totalLength += nextDist;
				}

				// E.g. 4 units along the path with stripWidth 2 and uLength 1 gives u = 2.
				float uRange = totalLength / stripWidth / segment.uLength;

				uv[i * 2] = new Vector2(uRange, segment.vRange.x);
				uv[i * 2 + 1] = new Vector2(uRange, segment.vRange.y);
			}

			colours[i * 2] = colours[i * 2 + 1] = colour;

			// Planar mapping is done at a later stage

			// triangles
			if (i < concretePoints.Length - 1) {

				// Two triangles per quad between pair i and pair i+1, always in this winding
				// order.
				triangles[i * 6] = i * 2 + 2;
				triangles[i * 6 + 1] = i * 2 + 1;
				triangles[i * 6 + 2] = i * 2;
				triangles[i * 6 + 3] = i * 2 + 2;
				triangles[i * 6 + 4] = i * 2 + 3;
				triangles[i * 6 + 5] = i * 2 + 1;

			}
		}

		// close
		if (segment.closed) {
			// The closing quad joins the last real pair (p-2, p-1) to a duplicate of the first
			// pair, so the end can carry the full-length u instead of the 0 at the start.
			int p = vertices.Length - 2;
			int t = triangles.Length - 6;
			vertices[p] = vertices[0];
			vertices[p + 1] = vertices[1];

			// UV assignments
			if (segment.uvMapping == SegmentUVMapping.StretchToFit) {

				// Uses the full closed length, which includes the gap back to the first point.
				float uRange = segmentLength / stripWidth / segment.uLength;

				uv[p] = new Vector2(uRange, segment.vRange.x);
				uv[p + 1] = new Vector2(uRange, segment.vRange.y);
			}

			colours[p] = colours[0];
			colours[p + 1] = colours[1];

			triangles[t] = p;
			triangles[t + 1] = p - 1;
			triangles[t + 2] = p - 2;

			triangles[t + 3] = p;
			triangles[t + 4] = p + 1;
			triangles[t + 5] = p - 1;
		}


		// planar mapping
		if (segment.uvMapping != SegmentUVMapping.StretchToFit) {
			// get bounds
			Vector2 min = new Vector2(vertices[0].x, vertices[0].y);
			Vector2 max = new Vector2(vertices[0].x, vertices[0].y);

			// Bounds use only x and y, so the planar mappings project onto the XY plane and ignore
			// z.
			for (int i = 0; i < vertices.Length; i++) {
				min.x = Mathf.Min(vertices[i].x, min.x);
				min.y = Mathf.Min(vertices[i].y, min.y);

				max.x = Mathf.Max(vertices[i].x, max.x);
				max.y = Mathf.Max(vertices[i].y, max.y);
			}
			Vector2 range = new Vector2(max.x - min.x, max.y - min.y);

			// normalize vertices
			switch (segment.uvMapping) {
			// Maps the bounds onto 0 to uvScale; with x spanning 2 to 6 and uvScale.x of 1, a
			// vertex at x 4 gets u 0.5.
			case SegmentUVMapping.RelativePlanarMapping:
				for (int i = 0; i < vertices.Length; i++) {
					uv[i] = new Vector2((vertices[i].x - min.x) / range.x * segment.uvScale.x, (vertices[i].y - min.y) / range.y * segment.uvScale.y) + segment.uvOffset;
				}
				break;
			// Here uvScale is units per UV step; x 4 with min x 2 and uvScale.x 2 gives u 1.
			case SegmentUVMapping.AbsolutePlanarMapping:
				for (int i = 0; i < vertices.Length; i++) {
					uv[i] = new Vector2((vertices[i].x - min.x) / segment.uvScale.x, (vertices[i].y - min.y) / segment.uvScale.y) + segment.uvOffset;
				}
				break;
			}
		}

		// add mesh
		segmentMesh.AddMesh(vertices, triangles, uv, colours);
	}

	void OnDrawGizmosSelected ()
	{
		if (segments == null) {
			return;
		}
		// Uses the object's local space so the lines match the mesh.
		Gizmos.matrix = transform.localToWorldMatrix;

		foreach (Segment segment in segments) {
			Vector4[] concretePoints = segment.Points;
			// Draws consecutive points only; w is dropped by the conversion to Vector3.
			for (int i = 0; i < concretePoints.Length - 1; i++) {
				Gizmos.DrawLine(concretePoints[i], concretePoints[i + 1]);
			}
		}
	}

	#region Classes

	[System.Serializable]
	public class Segment
	{
		public string name;
		/// <summary>
		/// New segments are off by default and add nothing to the mesh until enabled.
		/// </summary>
		public bool enabled = false;

		public Vector4 [] segmentPoints;

		/// <summary>
		/// Multiplied by the renderer's width to give the strip width.
		/// </summary>
		public float baseWidth;
		public int materialIndex = 0;

		public bool constantCrossSection = false;
		public bool closed = false;

		public float bias = 0f;

		public SegmentUVMapping uvMapping;
		public SegmentNormal normalMethod = SegmentNormal.Local;
		public Vector3 normal = Vector3.up;

		// length of 1 block of the mapping in non-normalised units
		public float uLength = 1f;

		// min and max heights for each block of the mapping, again non-normalised
		public Vector2 vRange = Vector2.up;
		public Vector2 uvScale = Vector2.one;
		public Vector2 uvOffset = Vector2.zero;

		/// <summary>
		/// Sums xyz distances between consecutive points, plus the closing gap when closed.
		/// </summary>
		public float Length {
			get {
				float totalLength = 0f;
				for (int i = 0; i < segmentPoints.Length - 1; i++) {
					totalLength += ((Vector3)segmentPoints[i+1] - (Vector3)segmentPoints[i]).magnitude;
				}
				if (closed) {
					totalLength += ((Vector3)segmentPoints[0] - (Vector3)segmentPoints[segmentPoints.Length - 1]).magnitude;
				}
				return totalLength;
			}
		}

		public Vector4 [] Points {
			get {
				if (segmentPoints == null) {
					segmentPoints = new Vector4[0];
				}
				// Returns a copy, so editing the result leaves the stored points unchanged; a null
				// array is first replaced with an empty one.
				return (Vector4 [])segmentPoints.Clone();
			}

			set {
				// Stores the given array itself, not a copy.
				segmentPoints = value;
			}
		}
	}

	/// <summary>
	/// Gathers the mesh arrays of several segments into one set of combined arrays.
	/// </summary>
	public class SegmentMesh
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		public Color[] colours;

		public void WriteToMesh(Mesh mesh)
		{
			// Clearing first, then setting triangles last, keeps the indices from pointing past
			// the new vertex count during assignment.
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.colors = colours;
			mesh.uv = uv;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}

		public void AddMesh(Vector3[] newVertices, int[] newTriangles, Vector2[] newUv, Color[] newColours)
		{
			// Input with mismatched vertex and UV counts or a triangle count that is not a
			// multiple of 3 is dropped silently; colours are not checked.
			if (newVertices.Length != newUv.Length || newTriangles.Length % 3 != 0) {
				return;
			}

			int vIndex = 0;
			if (vertices == null) {
				// The first call adopts the caller's arrays directly.
				vertices = newVertices;
			}
			else {
				// vIndex is the offset where the new vertices start.
				vIndex = vertices.Length;
				System.Array.Resize(ref vertices, vIndex + newVertices.Length);
				newVertices.CopyTo(vertices, vIndex);
			}

			if (uv == null) {
				uv = newUv;
			}
			else {
				int uvIndex = uv.Length;
				System.Array.Resize(ref uv, uvIndex + newUv.Length);
				newUv.CopyTo(uv, uvIndex);
			}

			if (colours == null) {
				colours = newColours;
			}
			else {
				int cIndex = colours.Length;
				System.Array.Resize(ref colours, cIndex + newColours.Length);
				newColours.CopyTo(colours, cIndex);
			}

			if (triangles == null) {
				triangles = newTriangles;
			}
			else {
				for (int i = 0; i < newTriangles.Length; i++) {
					// Shifts indices past the existing vertices, changing the caller's array in
					// place: after 6 vertices, index 0 becomes 6.
					newTriangles[i] += vIndex;
				}
				int tIndex = triangles.Length;
				System.Array.Resize(ref triangles, tIndex + newTriangles.Length);
				newTriangles.CopyTo(triangles, tIndex);
			}
		}


	}

	#endregion

}
