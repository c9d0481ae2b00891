/*
 * Holds an array of scene entries, each an object reference with an enabled flag, and lists the
 * names of entries that have a level set. Copy clones only the array, so both builders share the
 * same LevelObject instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class RetroBuilder : ScriptableObject {

	public const string tempScriptname = "/_RetroBuilderDefines.cs";
	public const string defineName = "/smcs.rsp";
	public const string defineEditorName = "/gmcs.rsp";

	[HideInInspector]
	public LevelObject [] scenes;

	public List<string> LevelNames {
		get {
			List<LevelObject> filteredScenes = new List<LevelObject>(scenes);
			// Null entries and entries with no level are dropped, so the names come back in array
			// order with gaps closed.
			filteredScenes.RemoveAll(s => s == null || s.Level == null);
			return filteredScenes.ConvertAll(s => s.Level.name);
		}
	}

	public void Copy(RetroBuilder other)
	{
		scenes = (LevelObject[])other.scenes.Clone();
	}

	[System.Serializable]
	public class LevelObject {

		[SerializeField]
		Object level;

		public bool enabled;

		public static bool IsSceneFile(Object testObject)
		{
			return true;
		}

		public Object Level {
			get {
				return this.level;
			}

			set {
				if (IsSceneFile(value)) {
					this.level = value;
				}
			}
		}
	}
}
