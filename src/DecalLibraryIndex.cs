/*
 * Holds the list of DecalLibrary assets, loaded once from a Resources asset named bbDecalIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalLibraryIndex : ScriptableObject
{
	static DecalLibraryIndex instance ;
	public List<DecalLibrary> libraries ;

	public static DecalLibraryIndex Instance {
		get {
			if(instance == null){
				instance = (DecalLibraryIndex)Resources.Load("bbDecalIndex");
			}
			if(instance != null){
				// Destroyed libraries compare equal to null under Unity's == operator, so this
				// drops them on every access.
				instance.libraries.RemoveAll(s => s == null);
			}
			return instance ;
		}
	}
	public void Add(DecalLibrary addLibrary){
		if(libraries == null){
			libraries = new List<DecalLibrary>();
		}
		// Drops destroyed entries and later duplicates, keeping the first occurrence. Then adds
		// the library only if it is absent.
		libraries.RemoveAll(s => s == null);
		//Remove dups
		for(int t = 0; t < libraries.Count ;t++){
			for(int i = libraries.Count-1; i > t ;i--){
				if(libraries[i] == libraries[t] && t != i){
					libraries.RemoveAt(i);
				}
			}
		}
		if(!libraries.Contains(addLibrary)){
			libraries.Add(addLibrary);
		}
	}

	public DecalLibrary GetByIndex(int index){
		return libraries[index];
	}

	public int IndexOf(DecalLibrary library){
		// A null library maps to 0 when any library exists. Otherwise FindIndex gives -1 for an
		// unknown library.
		if(library == null && libraries != null && libraries.Count > 0){
			return 0;
		}
		return libraries.FindIndex(s => s == library);
	}

	public string[] LibraryNames(){
		string[] names = new string[libraries.Count] ;
		for(int i = 0 ; i < names.Length ; i++){
			names[i] = libraries[i].name ;
		}
		return names;
	}

}
