/*
 * Describes a texture atlas. DecalAtlasRegion is a named rectangle of the atlas with a centre
 * offset. DecalTextureDefinition pairs a diffuse and a normal texture with either the whole
 * texture or a list of user regions. TransformPoint maps a 0–1 decal coordinate into its region's
 * rectangle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DecalAtlasRegion {
  public string name;
  public Rect region;
  public Vector2 centerOffset = Vector2.zero;
  
  public DecalAtlasRegion(string name, Rect region, Vector2 centerOffset) {
    this.name = name;
    this.region = region;
    this.centerOffset = centerOffset;
  }
  
  public Vector2 NormalisedCenterOffset {
    get {
      Vector2 offset = centerOffset;
      // Maps each offset component from -1..1 to 0..1, so -1 becomes 0 and 0 becomes 0.5.
      offset.x = offset.x * 0.5f + 0.5f;
      offset.y = offset.y * 0.5f + 0.5f;
      return offset;
    }
  }
  
  public Vector2 TransformPoint(Vector2 point)
  {
    Vector2 halfOffset = centerOffset * 0.5f;
    // Scales the point into the rectangle, then shifts it by half the offset times the size. With
    // a region at x 0.5 and width 0.25, offset.x 1 and point.x 0.5, the result is 0.125 + 0.5 +
    // 0.125 = 0.75. Y shifts the opposite way.
    point.x = point.x * region.width  + region.x + (region.width  * (halfOffset.x));
    point.y = point.y * region.height + region.y - (region.height * (halfOffset.y));
    return point;
  }
  
}

[Serializable]
public class DecalTextureDefinition {
  public Texture2D diffuseTexture;
  public Texture2D normalTexture;
  
  public string name {
    get { return (diffuseTexture) ? diffuseTexture.name : string.Empty; }
  }
  
  public bool useWholeRegion;
  public List<DecalAtlasRegion> userRegions;
  
  public int height = -1;
  public Vector2 centerOffset = Vector2.zero;
  
  public DecalTextureDefinition(Texture2D newDiffuseTexture) {
    diffuseTexture = newDiffuseTexture;
    useWholeRegion = true;
    height = diffuseTexture.height;
    centerOffset = Vector3.zero;
  }
  
  // editor use
  [NonSerialized] public bool expanded;
}
