/*
 * Maps names to lists of prefab variants in a ScriptableObject asset and spawns them. The first
 * enabled instance becomes the static _instance that every static call goes through. FindRegister
 * refreshes a name-keyed Hashtable from the registers array and returns the match or null. Spawn
 * overloads pick a variant, either at random or by clamped index, and create it through
 * ObjectFactory keyed by the prefab's name. Some overloads then place, rotate, push or message the
 * new object. Precache instantiates every variant once.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
public class ObjectRegistry : ScriptableObject
{
	[Serializable]
	public class ObjectVariant
	{
		public GameObject gameObject = null;
		public int variantId = -1;
		public ObjectVariant(GameObject argGameObject)
		{
			this.gameObject = argGameObject;
			this.variantId = -1;
		}
	}
	[Serializable]
	public class ObjectRegister
	{
		public string name;
		public ObjectVariant[] variants;
		public GameObject[] gameObjects;
		public int[] variantIds;
		public string variantMessage;
		[NonSerializedAttribute] public bool expanded = false;
		
		public ObjectRegister(string argName)
		{
			this.name = argName;
			this.variants = null;
		}
		
		public ObjectVariant GetObject()
		{
			if (this.variants == null || this.variants.Length == 0) return null;
			// Random.Range with int bounds leaves out the upper bound, so any index from 0 to
			// Length-1 can come back.
			return this.variants[UnityEngine.Random.Range(0, this.variants.Length)];
		}
		
		public ObjectVariant GetObject(int argVariant)
		{
			if (this.variants == null || this.variants.Length == 0) return null;
			// Indices out of range snap to the ends: with 5 variants, 9 picks index 4 and -2 picks
			// 0.
			int variantIndex = Mathf.Clamp(argVariant, 0, this.variants.Length-1);
			return this.variants[variantIndex];
		}
		
		public int GetObjectVariants()
		{
			if (this.variants == null) return 0;
			return this.variants.Length;
		}
		
		public List<string> GetObjectVariantNames()
		{
			if (this.variants == null) return new List<string>();
			List<string> variantList = new List<string>();
			for (int i = 0; i < this.variants.Length; ++i)
			{
				// These prefab names matter elsewhere, because Spawn passes them to ObjectFactory
				// as lookup keys.
				variantList.Add(this.variants[i].gameObject.name);
			}
			return variantList;
		}
	}
	
	private static ObjectRegistry _instance = null;
	public ObjectRegister[] registers;
	
	private Hashtable _registers;
	
	private static ObjectRegister FindRegister(string argName)
	{
		if (_instance != null && _instance.registers != null)
		{
			_instance.HashRegister();
			// A missing name is only logged. The Hashtable indexer then returns null, which every
			// caller treats as nothing to spawn.
			if (_instance._registers.Contains(argName) == false)
			{
				Debug.Log(argName + " does not exist in the object registry");
			}

			return (ObjectRegister)_instance._registers[argName];
		}
		else return null;
	}
	
	public static int GetVariantCount(string argName)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.variants != null) return register.GetObjectVariants();
		else return 0;
	}
	
	public static List<string> GetVariantNames(string argName)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.variants != null) return register.GetObjectVariantNames();
		else return new List<string>();
	}
	
	public static GameObject Spawn(string argName)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			return ObjectFactory.Prefetch(register.GetObject().gameObject.name).Spawn().gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, int argVariant)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			ObjectVariant variant = register.GetObject(argVariant);
			GameObject gameObject = null;
			// Outside play mode the prefab is instantiated directly instead of through
			// ObjectFactory.
			if (Application.isPlaying) gameObject = ObjectFactory.Prefetch(variant.gameObject.name).Spawn().gameObject;
			else gameObject = GameObject.Instantiate(variant.gameObject) as GameObject;
			if (register.variantMessage != string.Empty)
			{
				// Sends the variant's own id, or else the index as requested before clamping:
				// asking for 9 of 5 variants spawns index 4 but sends 9.
				bbMessageUtility.Send(gameObject, register.variantMessage, variant.variantId < 0 ? argVariant : variant.variantId);
			}
			gameObject.SetActive(true);
			return gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, int argVariant, Vector3 position)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			ObjectVariant variant = register.GetObject(argVariant);
			// Takes its rotation from the prefab's own transform, so the placed copy keeps the
			// prefab's orientation.
			GameObject gameObject = ObjectFactory.Prefetch(variant.gameObject.name).Position(position).Rotation(variant.gameObject.transform.rotation).Spawn().gameObject;
			if (register.variantMessage != string.Empty) bbMessageUtility.Send(gameObject, register.variantMessage, variant.variantId < 0 ? argVariant : variant.variantId);
			return gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, Vector3 argPosition)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			GameObject prefab = register.GetObject().gameObject;
			return ObjectFactory.Prefetch(prefab.name).Position(argPosition).Rotation(prefab.transform.rotation).Spawn().gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			return ObjectFactory.Prefetch(register.GetObject().gameObject.name).Position(argPosition).Rotation(argRotation).Spawn().gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation, Vector3 argForce)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			GameObject gameObject = ObjectFactory.Prefetch(register.GetObject().gameObject.name).Position(argPosition).Rotation(argRotation).Spawn().gameObject;
			// The force is applied in the default force mode, and only when the spawned object has
			// a rigidbody; otherwise it is ignored.
			if (gameObject.rigidbody != null) gameObject.rigidbody.AddForce(argForce);
			return gameObject;
		}
		return null;
	}
	
	public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation, Vector3 argForce, Vector3 argTorque)
	{
		ObjectRegister register = ObjectRegistry.FindRegister(argName);
		if (register != null && register.GetObjectVariants() > 0)
		{
			GameObject gameObject = ObjectFactory.Prefetch(register.GetObject().gameObject.name).Position(argPosition).Rotation(argRotation).Spawn().gameObject;
			if (gameObject.rigidbody != null)
			{
				gameObject.rigidbody.AddForce(argForce);
				gameObject.rigidbody.AddTorque(argTorque);
			}
			return gameObject;
		}
		return null;
	}

	public static void Precache()
	{
		// Needs _instance to have been set by OnEnable. Each copy is destroyed 0.1 seconds after
		// creation, and null variants are skipped with a warning that names the register.
		foreach(ObjectRegister register in _instance.registers)
		{
			foreach(ObjectVariant variant in register.variants)
			{
				if (variant.gameObject == null)
				{
					Debug.LogWarning(register.name + " has null gameObjects, consider deletion", _instance);
					continue;
				}
				
				GameObject obj = GameObject.Instantiate(variant.gameObject) as GameObject;
				GameObject.Destroy(obj, 0.1f);
			}
		}
	}
	
	void OnEnable()
	{
		// Only the first enabled asset claims the static instance. Later ones build their own
		// table, but static calls ignore them.
		if (_instance == null) _instance = this;
		this.HashRegister();
	}

	private void HashRegister()
	{
		// Rebuilds when the array length differs from the cached count (a duplicate name, which is
		// skipped, keeps it rebuilding).
		if (_registers != null && _registers.Count == registers.Length) return;
		if (registers == null) return;
		_registers = new Hashtable();
		foreach(ObjectRegister register in registers)
		{
			// Later registers with an already-used name are skipped, so the first one keeps that
			// name for lookups.
			if (!_registers.Contains(register.name))
			{
				_registers.Add(register.name, register);
			}
		}
	}
}
