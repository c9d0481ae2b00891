using UnityEngine;

/// <summary>
/// Scene component that spawns a random variant of a registered name on Start.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Object Registry/Registered Object Spawner")]
// Add as a component
public class RegisterObjectSpawner : MonoBehaviour
{
	public enum Action
	{
		Add,
		AddAsSibling,
		AddAsChild
	}
	
	public enum PostAction
	{
		Nothing,
		RemoveObject,
		RemoveComponent
	}
	
	public Action action = Action.Add;
	public string objectName = string.Empty;
	public PostAction postAction = PostAction.Nothing;
	public bool propigateLayers = false;
	
	// When the object starts, take the string and look up the 'register'
	// The register will return a 'random' object in the gameobject array
	// The spawner will create the gameobject at the spawner location
	void Start()
	{
		// An empty name spawns nothing, but the post action still runs.
		if (this.objectName != string.Empty)
		{
			GameObject spawn = ObjectRegistry.Spawn(this.objectName);
			if (spawn != null)
			{
				spawn.transform.position = this.transform.position;
				spawn.transform.rotation = this.transform.rotation;
				// The spawner's world transform is copied before reparenting, so the object keeps
				// its pose after the parent changes.
				spawn.transform.localScale = this.transform.localScale;
				
				if (this.action == Action.AddAsChild) spawn.transform.parent = this.transform;
				else if (this.action == Action.AddAsSibling) spawn.transform.parent = this.transform.parent;
				
				if (propigateLayers)
				{
					// Passing true includes inactive children, so hidden parts also get the
					// spawner's layer.
					Transform[] transformList = spawn.GetComponentsInChildren<Transform>(true);
					foreach(Transform child in transformList)	child.gameObject.layer = this.gameObject.layer;
				}
			}
		}
		
		// Self-annihilate the component or the complete gameobject
		if (this.postAction == PostAction.RemoveComponent) GameObject.Destroy(this);
		else if (this.postAction == PostAction.RemoveObject) GameObject.Destroy(this.gameObject);
	}
}
