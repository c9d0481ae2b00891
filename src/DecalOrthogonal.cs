/*
 * Projects a decal through a unit box that spans z 0 to 1 in the decal's local space, shifted
 * sideways by half of CenterOffset. CalculateLocalDecal gathers triangles from every receiver in
 * targetMeshes, drops those whose bounds miss the box, and clips the rest against its six faces.
 * BuildMeshFromTriangles then fills in colours and UVs and writes the mesh. AlignAndRecalculate
 * repeats that after turning the box against the average surface normal, and the gizmos draw the
 * same box.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Decals/Orthogonal")]
public class DecalOrthogonal : DecalBase {
  
  void DoNothing()
  {
  }
  
  public override Bounds bounds {
    get {
      // These are the world bounds of the projection box's eight corners. The x shift is negated,
      // so CenterOffset (1,0) places the box from x -1 to 0.
      Bounds b = new Bounds(transform.position, Vector3.zero);
      Vector3 center_offset = CenterOffset;
      center_offset.x *= -0.5f;
      center_offset.y *= 0.5f;
      center_offset.z = 0f;
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3( 0.5f, 0.5f, 0f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3(-0.5f, 0.5f, 0f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3(-0.5f,-0.5f, 0f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3( 0.5f,-0.5f, 0f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3( 0.5f, 0.5f, 1f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3(-0.5f, 0.5f, 1f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3(-0.5f,-0.5f, 1f)));
      b.Encapsulate(transform.TransformPoint(center_offset + new Vector3( 0.5f,-0.5f, 1f)));
      return b;
    }
  }
  
  public override void CalculateLocalDecal ()
  {
    DecalTriangle[] tris = null;
    DecalTriangle[] newTris;

    targetMeshes.RemoveAll(s=>s==null);
    
    foreach(DecalReceiver dr in targetMeshes)
    {
    
      if(dr==null || dr.sharedMesh==null)
      {
        continue;
      }
      
      if(tris==null)
      {
        tris = DecalTrianglesFromMesh(dr.transform, dr.sharedMesh, dr.sharedMesh.triangles);
      }
      else
      {
        newTris = DecalTrianglesFromMesh(dr.transform, dr.sharedMesh, dr.sharedMesh.triangles);
        int oldLength = tris.Length;
        System.Array.Resize<DecalTriangle>(ref tris, oldLength + newTris.Length);
        newTris.CopyTo(tris, oldLength);
      }
    }
    
    if(tris==null) return;
    
    // remove any huge or useless triangles
    DecalTriangle[] kept = new DecalTriangle[tris.Length];
    int count = 0;
    // This is the same box the gizmos draw. Its bounds test is only a coarse pre-filter; the
    // clipping below makes the exact cut.
    Bounds b = new Bounds(new Vector3(CenterOffset.x * -0.5f, CenterOffset.y * 0.5f, 0.5f), Vector3.one); // the local box for pre-verification
    Bounds b2 = new Bounds(Vector3.forward * 0.5f * transform.localScale.z, transform.localScale); // the scaled box for worldspace verification
    foreach(DecalTriangle tri in tris)
    {
      // make a bounds to test the triangle
      b2.size = Vector3.zero;
      b2.center = tri.verts[0].position;
      b2.Encapsulate(tri.verts[1].position);
      b2.Encapsulate(tri.verts[2].position);
      if(b.Intersects(b2))
      {
        kept[count++] = tri;
      }
    }
    
    System.Array.Resize<DecalTriangle>(ref kept, count);
    tris = kept;
    
    // clip triangles to the box drawn by the gizmo
    if(tris!=null)
    {
      // off is the normalised offset and rup its complement. The planes keep x from -off.x to
      // rup.x and y from -rup.y to off.y, so CenterOffset (1,1) keeps x -1..0 and y 0..1, which
      // matches the gizmo box.
      Vector2 off = CenterOffset;
      off.x = off.x * 0.5f + 0.5f;
      off.y = off.y * 0.5f + 0.5f;
      Vector2 rup = new Vector2(1f - off.x, 1f - off.y);
      
      // The front and back planes keep z between 0 and 1, and each pass runs only while triangles
      // remain.
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.forward, Vector3.forward), tris);
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.back, Vector3.zero), tris);
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.right, Vector3.right * rup.x), tris);
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.left, Vector3.left * off.x), tris);
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.down, Vector3.down * rup.y), tris);
      if(tris.Length>0) tris = DecalFunctions.ClipDecalTriangles(new Plane(Vector3.up, Vector3.up * off.y), tris);
    }

    VerifyComponents();
    
    if(tris==null)
    {
      meshFilter.sharedMesh = null;
    }
    else
    {
      tris = ProcessLightmappedDecal(tris);
      BuildMeshFromTriangles(decalMesh, tris);
      meshFilter.sharedMesh = decalMesh;
    }
    
  }
  
  public override void BuildMeshFromTriangles(Mesh targetMesh, DecalTriangle[] tris)
  {
  
    // Every triangle gets its own three vertices and the index buffer simply counts up from 0, so
    // no vertices are shared at this stage.
    Vector3[] verts = new Vector3[tris.Length*3];
    Vector3[] normals = new Vector3[tris.Length*3];
    Vector2[] uvs = new Vector2[tris.Length*3];
    Vector2[] uv2s = new Vector2[tris.Length*3];
    Vector4[] tangents = new Vector4[tris.Length*3];
    Color[] colours = new Color[tris.Length*3];
    int[] indices = new int[tris.Length*3];
    int index;
    
    // Converts maxAngle in degrees to a fraction of a half turn, so 90 gives 0.5.
    float max_a = maxAngle * (Mathf.PI / 180f) / Mathf.PI;
    
    for(int t = 0; t < tris.Length; t++)
    {
      for(int v = 0; v < 3; v++)
      {
        index = t*3+v;
        indices[index] = index;
        verts[index] = tris[t].verts[v].position;
        normals[index] = tris[t].verts[v].normal;
        tangents[index] = tris[t].verts[v].tangent;
        
        switch(colourOperation)
        {
          case DecalColourOperation.ReceiverColour: colours[index] = tris[t].verts[v].colour;               break;
          case DecalColourOperation.UserColour:     colours[index] = colour;                                break;
          case DecalColourOperation.UserColourXReceiverColour:  colours[index] = tris[t].verts[v].colour * colour;    break;
        }
        
        // Overwrites the alpha set above. The angle between the normal and -forward, as a fraction
        // of a half turn, is divided by max_a and raised to fadeAtMaxAngle. With maxAngle 90, a
        // 45-degree normal and a fade of 2, this gives 1 - (0.25/0.5)^2 = 0.75.
        if(fadeAtMaxAngle>0f)
          colours[index].a = 1f - Mathf.Pow(Mathf.Acos(Vector3.Dot(normals[index], -Vector3.forward)) / Mathf.PI / max_a, fadeAtMaxAngle);
      }
    }
    
    // texture coords
    
    switch(uv1Operation)
    {
      case DecalUVOperation.UseAtlas:
      // An unknown libraryReference falls back to the first region's name, which is stored back on
      // the decal.
      if(library!=null && library[libraryReference]==null)
      {
        libraryReference = library.regions[0].name;
      }
      
      for(int t = 0; t < tris.Length; t++)
      {
        for(int v = 0; v < 3; v++)
        {
          // This is a planar projection. Local x and y are shifted by 0.5 so the box maps to 0..1,
          // then passed through uv1Transform and then the named atlas region, so a vertex at x 0
          // gets u 0.5 before the transforms.
          uvs[t * 3 + v] = uv1Transform.TransformUV(new Vector2(verts[t*3+v].x + 0.5f, verts[t*3+v].y + 0.5f));
          if(library)
            uvs[t * 3 + v] = library[libraryReference].TransformPoint(uvs[t * 3 + v]);
        }
      }
      break;
      
      case DecalUVOperation.UseReceiverUV1: // unwrapped uv
      for(int t = 0; t < tris.Length; t++)
        for(int v = 0; v < 3; v++)
          uvs[t * 3 + v] = tris[t].verts[v].uv;
      break;
      
      case DecalUVOperation.UseReceiverUV2: // lightmap uv
      for(int t = 0; t < tris.Length; t++)
        for(int v = 0; v < 3; v++)
          uvs[t * 3 + v] = tris[t].verts[v].uv2;
      break;
    }
    
    switch(uv2Operation)
    {
      case DecalUVOperation.UseAtlas:
      // Uses the same atlas fallback and projection as UV1, but with uv2Transform.
      if(library!=null && library[libraryReference]==null)
      {
        libraryReference = library.regions[0].name;
      }
      
      for(int t = 0; t < tris.Length; t++)
      {
        for(int v = 0; v < 3; v++)
        {
          uv2s[t * 3 + v] = uv2Transform.TransformUV(new Vector2(verts[t*3+v].x + 0.5f, verts[t*3+v].y + 0.5f));
          if(library)
            uv2s[t * 3 + v] = library[libraryReference].TransformPoint(uv2s[t * 3 + v]);
        }
      }
      break;
      
      case DecalUVOperation.UseReceiverUV1: // unwrapped uv
      for(int t = 0; t < tris.Length; t++)
        for(int v = 0; v < 3; v++)
          uv2s[t * 3 + v] = tris[t].verts[v].uv;
      break;
      
      case DecalUVOperation.UseReceiverUV2: // lightmap uv
      for(int t = 0; t < tris.Length; t++)
        for(int v = 0; v < 3; v++)
          uv2s[t * 3 + v] = tris[t].verts[v].uv2;
      break;
    }
    
    // vertex deformation
    WeldAndOffset(ref verts, ref normals);
    
    // Clearing first drops the old triangle indices, which could otherwise point past the end of a
    // shorter vertex array.
    targetMesh.Clear();
    targetMesh.vertices = verts;
    targetMesh.normals = normals;
    targetMesh.tangents = tangents;
    targetMesh.uv = uvs;
    targetMesh.uv2 = uv2s;
    targetMesh.colors = colours;
    targetMesh.triangles = indices;
  }
  
  public void AlignAndRecalculate()
  {
    if(decalMesh==null)
    {
      CalculateLocalDecal();
    }
    
    // Runs a fixed 20 passes, each re-aiming the box against the latest mesh and rebuilding it;
    // there is no early exit once the direction settles.
    for(int attempt  = 0; attempt < 20; attempt ++)
    {
      // The mesh stays null when no receiver produced triangles, and is empty when clipping left none.
      if(decalMesh==null || decalMesh.vertexCount==0) return;
      Vector3[] normals = decalMesh.normals;
      Vector3 normal_sum = Vector3.zero;
      for(int n = 0; n < normals.Length; n++)
      {
        normal_sum += transform.TransformDirection(normals[n]);
      }
      // Dividing by minus the count both averages the world normals and reverses them, so the
      // box's forward axis points into the surface. Normals that are all (0,1,0) give (0,-1,0).
      normal_sum /= (float)-normals.Length;
      
      transform.rotation = Quaternion.LookRotation(normal_sum, transform.up);
      CalculateLocalDecal();
    }
  }
  
  void OnDrawGizmosSelected()
  {
    Gizmos.matrix = transform.localToWorldMatrix;
    Gizmos.color = new Color(1f,1f,1f,0.125f);
    // The centre matches the pre-filter box and the clip planes, including CenterOffset's
    // x-negated shift.
    Gizmos.DrawCube(new Vector3(CenterOffset.x*-0.5f,CenterOffset.y * 0.5f,0.5f), Vector3.one);
    
    Gizmos.color = Color.white;
    Gizmos.DrawWireCube(new Vector3(CenterOffset.x*-0.5f,CenterOffset.y * 0.5f,0.5f), Vector3.one);
    
    Gizmos.matrix = Matrix4x4.identity;
    Gizmos.color = Color.blue;
    // The blue wire box is the world-space bounds property, drawn with an identity matrix.
    Gizmos.DrawWireCube(bounds.center, bounds.size);
  }
  
  void OnDrawGizmos()
  {
    Gizmos.matrix = transform.localToWorldMatrix;
    Gizmos.color = new Color(0f,0f,0f,0.5f);
    Gizmos.DrawWireCube(new Vector3(CenterOffset.x*-0.5f,CenterOffset.y * 0.5f,0.5f), Vector3.one);
    Gizmos.color = new Color(0f,0f,0f,0.01f);
    Gizmos.DrawCube(new Vector3(CenterOffset.x*-0.5f,CenterOffset.y * 0.5f,0.5f), Vector3.one);
  }
}
