/*
 * Holds the geometry used when cutting decals out of receiver meshes. DecalVertex carries every
 * per-vertex attribute and can interpolate them. DecalTriangle groups three vertices with their
 * source renderer and tests them against a plane. ClipDecalTriangles uses both to cut a triangle
 * list one plane at a time, and the rest are small vector and tolerance helpers.
 */
using UnityEngine;
using System;

public class DecalVertex {
	
	public Vector3 position;
	public Vector3 normal;
  public Vector2 uv;
  public Vector2 uv2;
  public Color colour;
  public Vector4 tangent;
	
	#region constructors
	
	public DecalVertex(Vector3 inPosition, Vector2 inUv) {
		position = inPosition;
    uv = inUv;
	}
	
  public DecalVertex(Vector3 inPosition) {
    position = inPosition;
  }
  
  public DecalVertex(Vector3 inPosition, Vector3 inNormal, Vector2 inUv, Vector2 inUv2, Color inColor, Vector4 inTangent) {
    position = inPosition;
    normal = inNormal;
    uv = inUv;
    uv2 = inUv2;
    colour = inColor;
    tangent = inTangent;
  }
	
  /// <summary>
  /// Interpolates every attribute with the same factor, so a vertex created on a clipped edge keeps
  /// a matching normal, UVs, colour and tangent.
  /// </summary>
  public static DecalVertex Lerp(DecalVertex v1, DecalVertex v2, float t) {
    return new DecalVertex(
        Vector3.Lerp(v1.position, v2.position, t),
        Vector3.Lerp(v1.normal, v2.normal, t),
        Vector2.Lerp(v1.uv, v2.uv, t),
        Vector2.Lerp(v1.uv2, v2.uv2, t),
        Color.Lerp(v1.colour, v2.colour, t),
        Vector4.Lerp(v1.tangent, v2.tangent, t)
        );
  }
  
	#endregion
}

public class DecalTriangle {
	
	public DecalVertex[] verts;
  
  public MeshRenderer sourceRenderer;
	
	public DecalTriangle(DecalVertex v0, DecalVertex v1, DecalVertex v2, MeshRenderer renderer) {
		verts = new DecalVertex[] {v0,v1,v2};
    sourceRenderer = renderer;
	}

	public DecalTriangle(Vector3 v0, Vector3 v1, Vector3 v2, MeshRenderer renderer) {
		verts = new DecalVertex[] {new DecalVertex(v0), new DecalVertex(v1), new DecalVertex(v2)};
    sourceRenderer = renderer;
	}
	
	/// <summary>
	/// sides[i] is true when vertex i lies on the plane's normal side; the return value counts the
	/// vertices that are not.
	/// </summary>
	public int Sides(Plane plane, out bool[] sides) {
		int numSidesBehind = 0;
    sides = new bool[verts.Length];
		
		for (int i=0; i<verts.Length; i++) {
			sides[i] = plane.GetSide(verts[i].position);
			
			if (!sides[i]) {
				numSidesBehind += 1;
			}
		}
		
		return numSidesBehind;
	}
  
  public void AlignToNormal(Vector3 alignNormal)
  {
    // Takes the face normal from the first two edges. When it points against alignNormal,
    // reversing the array flips the winding so the face turns round.
    Vector3 normal = Vector3.Cross(verts[0].position-verts[1].position, verts[1].position-verts[2].position).normalized;
    
    if(Vector3.Dot(normal, alignNormal.normalized) < 0f)
    {
      Array.Reverse(verts);
    }
  }
}

public class DecalFunctions {
	
	/// <summary>
	/// Keeps only the parts of triangles on the side opposite the plane normal. Each input yields
	/// at most two outputs, so the triple-size buffer cannot fill before it is trimmed to the count
	/// written.
	/// </summary>
	public static DecalTriangle[] ClipDecalTriangles (Plane plane, DecalTriangle[] triangles) {
		if (triangles.Length == 0) return triangles;
		
		DecalTriangle[] newTriangles = new DecalTriangle[triangles.Length*3];
  
		int t = 0;
  
		bool[] sides;
  
		DecalVertex[] newVerts;
		DecalVertex v0;
		DecalVertex v1;
  
		Vector3 diff;
		float magnitude;
		float dist;
  
    int newVert = 0;
  
		foreach (DecalTriangle tri in triangles) {
			int numSidesBehind = tri.Sides(plane, out sides);
			if (numSidesBehind == 0) continue;

			if (numSidesBehind == 3) {
				newTriangles[t++] = tri;
				continue;
			}
			
			// Two kept vertices plus two edge crossings form a quad; one kept vertex plus two
			// crossings form a triangle.
			if (numSidesBehind == 2)
				newVerts = new DecalVertex[4];
			else 
				newVerts = new DecalVertex[3];
			
			newVert = 0;
			for (int i=0; i<3; i++) {
				// Walks each edge from the previous vertex to vertex i, emitting crossings and
				// kept vertices in order, so the output keeps the input winding.
				int lastIndex = (i==0) ? 2 : (i-1);
				
				if (!sides[i]) {
					v0 = tri.verts[i];
					v1 = tri.verts[lastIndex];
					if (sides[lastIndex]) {
						diff = v1.position - v0.position;
						magnitude = diff.magnitude;
						diff /= magnitude;
						
						plane.Raycast(new Ray(v0.position, diff), out dist);
						
						// The ray runs from the kept vertex toward the discarded one, so
						// dist/magnitude is the crossing factor. With v0 at z 0, v1 at z 2 and a
						// plane at z 1, the factor is 0.5.
						newVerts[newVert++] = DecalVertex.Lerp(v0, v1, dist/magnitude);
					}
  
					newVerts[newVert++] = v0;
				} else if (!sides[lastIndex]) {
					v0 = tri.verts[lastIndex];
					v1 = tri.verts[i];
					
					diff = v1.position - v0.position;
					magnitude = diff.magnitude;
					diff /= magnitude;
					
					plane.Raycast(new Ray(v0.position, diff), out dist);
					
					newVerts[newVert++] = DecalVertex.Lerp(v0, v1, dist/magnitude);
				}
			}
			
			
			
			if (newVerts.Length == 3) {
				newTriangles[t++] = new DecalTriangle(newVerts[0],newVerts[1],newVerts[2], tri.sourceRenderer);
			} else {
				// Splits the quad along its shorter diagonal. For example, diagonal 0–2 with
				// squared length 4 beats diagonal 1–3 at 9.
				if ((newVerts[0].position - newVerts[2].position).sqrMagnitude
					< (newVerts[1].position - newVerts[3].position).sqrMagnitude) {
					newTriangles[t++] = new DecalTriangle(newVerts[0],newVerts[1],newVerts[2], tri.sourceRenderer);
					newTriangles[t++] = new DecalTriangle(newVerts[2],newVerts[3],newVerts[0], tri.sourceRenderer);
				} else {
					newTriangles[t++] = new DecalTriangle(newVerts[3],
                         newVerts[0],
                         newVerts[1], tri.sourceRenderer);
					newTriangles[t++] = new DecalTriangle(newVerts[1],
                         newVerts[2],
                         newVerts[3], tri.sourceRenderer);
				}
			}
		}
		
		Array.Resize<DecalTriangle>(ref newTriangles, t);
		
		return newTriangles;
	}	
  
  public UnityEngine.Vector3 BarycentricCoordinate(Vector3 point, Vector3 v1, Vector3 v2, Vector3 v3)
  {
    Vector3 v23 = v3 - v2;
    Vector3 v13 = v1 - v3;
    
    float area = Vector3.Cross(v23, v13).magnitude;
    // Each component is the area of the sub-triangle that the point forms with one edge, divided
    // by the whole area; taking magnitudes keeps all three non-negative.
    float nv1 = Vector3.Cross((v1 - point), (v2 - point)).magnitude / area;
    float nv2 = Vector3.Cross((v2 - point), (v3 - point)).magnitude / area;
    float nv3 = Vector3.Cross((v3 - point), (v1 - point)).magnitude / area;
    
    return new UnityEngine.Vector3(nv1, nv2, nv3);
  }
  
  /// <summary>
  /// Returns the nearest point on the segment, not a distance, because Vector3.Lerp clamps the
  /// factor. From (0,0,0) to (2,0,0), the point (3,1,0) gives a factor of 1.5, which is clamped to
  /// the end (2,0,0).
  /// </summary>
  public static Vector3 DistancePointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
     float magnitudeMax = Vector3.Distance(lineEnd, lineStart);
     //Do projection from the point but clamp it
     float dotP = ((point.x - lineStart.x) * (lineEnd.x - lineStart.x) + (point.y - lineStart.y) * (lineEnd.y - lineStart.y) + (point.z - lineStart.z) * (lineEnd.z - lineStart.z)) / (magnitudeMax * magnitudeMax);
   
     return Vector3.Lerp(lineStart, lineEnd, dotP);
  }

  public const float EPSILON = 0.001f;

  static bool InRange(float val, float range_min, float range_max)
  {
    // Widens both ends by EPSILON, so 1.0005 counts as inside 0..1.
    return val + EPSILON >= range_min && val - EPSILON <= range_max;
  }

  static float Vector2Cross(Vector2 v1, Vector2 v2)
  {
    return v1.x * v2.y - v1.y * v2.x;
  }
  
  public static bool Approximately(float f, float target)
  {
    // Compares magnitudes only, so -1 and 1 count as approximately equal.
    return Mathf.Abs(Mathf.Abs(f) - Mathf.Abs(target)) < EPSILON;
  }

}
