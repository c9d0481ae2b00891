/*
 * Keeps a list of Resource records, each holding an object's name and short type name, with a
 * GameObject's components stored as nested sub-resources. The shared instance is loaded on first
 * access of collector from an asset named resourceCollector in Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceCollector : ScriptableObject {

	private static ResourceCollector _collector;
	public static ResourceCollector collector
	{
		get
		{
			// A failed load leaves the field null, so the load is tried again on the next access.
			if(_collector == null) {
				_collector = Resources.Load("resourceCollector", typeof(ResourceCollector)) as ResourceCollector;
			}
			return _collector;
		}
	}

	public List<Resource> resources;

	[System.Serializable]
	public class Resource
	{
		public string name;
		public string type;
		public List<Resource> subResources;

		public Resource(Object newObject) {
			name = newObject.name;
			// Strips the namespace prefix, so UnityEngine.Transform is stored as Transform.
			type = newObject.GetType().ToString().Replace("UnityEngine.", string.Empty);

			GameObject gObject = newObject as GameObject;
			// subResources stays unset for objects that are not GameObjects.
			if (gObject != null) {

				Component[] components = gObject.GetComponents<Component>();
				if (components.Length > 0) {
					subResources = new List<Resource>(components.Length);
					for (int i = 0; i < components.Length; i++) {
						subResources.Add(new Resource(components[i]));
					}
				}
			}
		}
	}
}
