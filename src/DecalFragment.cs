/*
 * Holds one piece of a decal's mesh on a hidden child object. CreateFragment puts a new object
 * under the decal with an identity local transform, has the parent build the mesh from the given
 * triangles, then copies the parent's material. The proxy properties read their settings straight
 * from the parent, so parent must be set before any of them are used.
 */
using UnityEngine;

[AddComponentMenu("bbDecals/Internals (here be dragons)/Decal Fragment")]
public class DecalFragment : MonoBehaviour {
  
  public DecalBase parent;

  public MeshFilter meshFilter;
  public MeshRenderer meshRenderer;
  
  public Mesh decalMesh;
  
  #region proxy variables
  
  public DecalUVOperation Uv1Operation { get { return parent.Uv1Operation; } }
  public DecalUVOperation Uv2Operation { get { return parent.Uv2Operation; } }
  
  public bool UseLightmap { get { return parent.UseLightmap; } }
  
  public DecalUVTransform Uv1Transform { get { return parent.Uv1Transform; } }
  public DecalUVTransform Uv2Transform { get { return parent.Uv2Transform; } }
  
  public DecalColourOperation ColourOperation { get { return parent.ColourOperation; } }
  public Color Colour { get { return parent.Colour; } }
  
  public DecalLibrary Library { get { return parent.Library; } }
  public string LibraryReference { get { return parent.LibraryReference; } }
  
  public float MaxAngle { get { return parent.MaxAngle; } }
  public float OffsetDistance { get { return parent.OffsetDistance; } }
  public bool SmoothNormals { get { return parent.SmoothNormals; } }
  
  public int LightmapIndex { get { return parent.LightmapIndex; } }
  
  #endregion
  
  public static DecalFragment CreateFragment(DecalBase parentDecal, DecalTriangle[] triangles)
  {
    GameObject go = new GameObject("DecalFragment", typeof(DecalFragment));
    DecalFragment df = go.GetComponent<DecalFragment>();
    
    df.parent = parentDecal;
    df.transform.parent = parentDecal.transform;
    // The identity local transform places the fragment's mesh exactly where the same triangles
    // would sit on the parent itself.
    df.transform.localPosition = Vector3.zero;
    df.transform.localRotation = Quaternion.identity;
    df.transform.localScale = Vector3.one;
  
    df.BuildFragment(triangles);
    
    // This must run after BuildFragment, because VerifyComponents adds the MeshRenderer that this
    // line assigns to. The parent decal also needs a renderer of its own.
    df.renderer.sharedMaterial = parentDecal.renderer.sharedMaterial;
    
    go.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
    
    return df;
  }
  
  protected void BuildFragment(DecalTriangle[] tris)
  {
    VerifyComponents();
    
    if(tris == null)
    {
      meshFilter.sharedMesh = null;
      return;
    }
    
    parent.BuildMeshFromTriangles(decalMesh, tris);
    // The whole fragment takes its lightmap index and tiling from the first triangle's source
    // renderer.
    renderer.lightmapIndex = tris[0].sourceRenderer.lightmapIndex;
    renderer.lightmapTilingOffset = tris[0].sourceRenderer.lightmapTilingOffset;
    
    meshFilter.sharedMesh = decalMesh;
    
  }
  
  #region utility functions

  void VerifyComponents()
  {
    if(meshFilter==null)
    {
      meshFilter = GetComponent<MeshFilter>();
      if(meshFilter==null)
      {
        meshFilter = gameObject.AddComponent<MeshFilter>();
      }
    }
    if(meshRenderer==null)
    {
      meshRenderer = GetComponent<MeshRenderer>();
      if(meshRenderer==null)
      {
        meshRenderer = gameObject.AddComponent<MeshRenderer>();
      }
    }
    // The mesh is created once per fragment and named after its instance ID, then reused on later
    // builds.
    if(decalMesh == null)
    {
      decalMesh = new Mesh();
      decalMesh.name = "DecalMesh" + GetInstanceID().ToString();
    }
    // Clearing even a reused mesh makes each rebuild start from no vertices.
    decalMesh.Clear();
  }
  
  #endregion

}
