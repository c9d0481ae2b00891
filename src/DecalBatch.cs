/*
 * At start, statically combines the meshes of every batchable DecalBase under this object,
 * inactive ones included, with this object as the root. It then disables those decal components.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Decal Utilities/Decal Batch")]
public class DecalBatch : MonoBehaviour {
  
  public DecalBase[] Decals { get {
      List<DecalBase> decals = new List<DecalBase>(GetComponentsInChildren<DecalBase>(true));
      decals.RemoveAll(s=>!s.Batchable); // remove ones that are not batchable
      return decals.ToArray();  // return them as array
    }
  }
  
  public GameObject[] DecalObjects { get {
      DecalBase[] decals = Decals;
      GameObject[] go = new GameObject[decals.Length];
      for(int i = 0; i < decals.Length; i++)
        go[i] = decals[i].gameObject;
      return go;
    }
  }
  
  void Batch()
  {
    // Decals rebuilds its filtered list on every read, so the children are gathered once for the
    // combine and again for disabling.
    StaticBatchingUtility.Combine(DecalObjects, gameObject);
    foreach(DecalBase dec in Decals)
      dec.enabled = false;
  }
  

  // Use this for initialization
  void Start () {
    Batch();
  }
}
