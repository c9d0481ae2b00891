/*
 * Stores named decal atlas regions in two lists, built-in regions and userRegions, together with
 * the atlas textures and materials. Name lookups always search regions before userRegions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class DecalLibrary : ScriptableObject {

	[HideInInspector]
	public List<DecalAtlasRegion> regions ;
	[HideInInspector]
	public List<DecalAtlasRegion> userRegions ;

	[HideInInspector] 
	public Material simpleMaterial ;
	[HideInInspector] 
	public Material specularMaterial ;
	[HideInInspector] 
	public Material bumpedMaterial ;
	[HideInInspector] 
	public Material bumpedSpecularMaterial ;

	public Texture2D atlas ;

	public Texture2D bumpAtlas ;

	/// <summary>
	/// Width over height: for example, a 1024x512 atlas gives 2.0. With no atlas it gives 1.0.
	/// </summary>
	public float Aspect {
		get {
			if (atlas == null) {return 1.0f;}
			return (((float)atlas.width) / atlas.height);
		}
	}

	/// <summary>
	/// Builds a new list on each get, with built-in regions first and then user regions, so adding
	/// to or removing from the result leaves the library unchanged.
	/// </summary>
	public List<DecalAtlasRegion> Regions
	{
		get{
			List<DecalAtlasRegion> allRegions = new List<DecalAtlasRegion>();
			if(regions != null){allRegions.AddRange(regions);}
			if(userRegions != null){allRegions.AddRange(userRegions);}
			return allRegions;
		}
	}

	/// <summary>
	/// Picks only from regions, never from userRegions.
	/// </summary>
	public string RandomDecal(){
		return regions[UnityEngine.Random.Range(0, regions.Count)].name;
	}

	public void Clear(){
		regions = null;
	}

	/// <summary>
	/// Returns the first region whose name matches, or null if neither list has one.
	/// </summary>
	public DecalAtlasRegion this[string reference]{
		get{
			DecalAtlasRegion tReg ;

			if(regions != null){
				tReg = regions.Find(s => s.name == reference);
				if(tReg != null){
					return tReg;
				}
			}
			if(userRegions != null){
				tReg = userRegions.Find(s => s.name == reference);
				if(tReg != null){
					return tReg;
				}
			}
			//No good
			return null;
		}
	}


	/// <summary>
	/// The index is relative to whichever list matched, so a userRegions hit is not offset by
	/// regions.Count. It is -1 when the name is absent.
	/// </summary>
	public int GetRectByName(string textureName){
		int index = -1 ;

		if(regions != null){
			index = regions.FindIndex(s => s.name == textureName);
			if(index >= 0){
				return index;
			}
		}
		if(userRegions != null){
			index = userRegions.FindIndex(s => s.name == textureName);
			if(index >= 0){
				return index;
			}
		}
		
		return index;
	}

}
