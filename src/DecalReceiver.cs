/*
 * Tracks every enabled receiver in a shared static list and holds the mesh that decals are cut
 * from. At start, if no mesh is set, it reads one from the MeshFilter, waiting frame by frame when
 * the target is dynamic. It then recalculates each attached decal, and disables itself if it still
 * has no mesh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("bbDecals/Decal Receivers/Simple")]
public class DecalReceiver : MonoBehaviour {
  
  public LayerMask layers;
  public Mesh sharedMesh;
  public bool targetIsDynamic = false;
  public List<DecalBase> decals;
  
  
  static List<DecalReceiver> receivers;
  
  public static List<DecalReceiver> Receivers { get { return receivers; } }
  
  void OnEnable()
  {
    
    if(receivers==null) receivers = new List<DecalReceiver>();
    receivers.Add(this);
    
  }
  
  void OnDisable()
  {
    if(receivers==null) return;
    
    // Removes every entry for this receiver, duplicates included.
    receivers.RemoveAll(s=>s==this);
  }
  
  void Reset()
  {
    Init();
  }

  IEnumerator Start() {
    
    if(sharedMesh==null)
    {
      if(!targetIsDynamic)
        Init();
      else
        yield return StartCoroutine(DynamicInit());
      
      if(sharedMesh==null) enabled = false;
    }
  }
  
  public void AddDecal(DecalBase decal)
  {
    if(decals==null)decals= new List<DecalBase>();
    decals.RemoveAll(d=>d==null);
    // Null entries are purged first, and a decal already in the list is not added twice.
    if(!decals.Contains(decal))
      decals.Add(decal);
  }
    
  IEnumerator DynamicInit()
  {
    MeshFilter filter = GetComponent<MeshFilter>();
    if(filter!=null)
    {
      // Yields one frame per pass until the filter has a mesh.
      while(filter.sharedMesh==null)
      {
        yield return null;
      }
      sharedMesh = filter.sharedMesh;
    }
    
    if(decals!=null)
    {
      decals.RemoveAll(decal=>decal==null);
    
      if(sharedMesh!=null)
        decals.ForEach(decal =>
        {
          decal.CalculateDecal();
        });
    }
  }
    
  void Init()
  {
    MeshFilter filter = GetComponent<MeshFilter>();
    print(filter);
    if(filter!=null)
    {
      sharedMesh = filter.sharedMesh;
    }
    
    if(sharedMesh!=null && decals!=null)
      decals.ForEach(decal =>
      {
        decal.CalculateDecal();
      });
  }
  
  public bool Test(DecalBase decal)
  {
    // Compares only world bounding boxes, so an overlap does not mean any triangle lies inside the
    // decal.
    return renderer.bounds.Intersects(decal.bounds);
  }
}
