// Stand-in for the engine's scripting API: the base object, with destroyed-equals-null, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	public class Object
	{
		private static int nextInstanceID;
		private readonly int instanceID = ++nextInstanceID;
		internal bool destroyed;
		private string _name;

		public virtual string name
		{
			// Reading the name of a destroyed object still gives its stored name in this stub,
			// whereas Unity throws a MissingReferenceException.
			get { return _name ?? ""; }
			set { _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return instanceID;
		}

		private static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public override bool Equals(object other)
		{
			if(other == null)
			{
				return destroyed;
			}
			// As ==: a destroyed object still equals itself (so lists can remove it), and other destroyed objects.
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		public override string ToString()
		{
			// Uses the short type name, so a transform reads as "Cube (Transform)", unlike Unity,
			// which gives the namespace-qualified name such as "Cube (UnityEngine.Transform)".
			return name + " (" + GetType().Name + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		#region Instantiate
		public static Object Instantiate(Object original)
		{
			return Clone.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone.Instantiate(original, null, null);
		}
		#endregion

		#region Destroy
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if(!IsNull(obj))
			{
				Engine.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if(!IsNull(obj))
			{
				obj.DestroyNow();
			}
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored here, so an asset is destroyed like a scene object,
			// unlike Unity, which refuses to destroy an asset unless the flag is true.
			DestroyImmediate(obj);
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if(go != null)
			{
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			}
		}
		#endregion

		#region Find
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(!go.activeInHierarchy)
				{
					continue;
				}
				if(type.IsAssignableFrom(typeof(GameObject)))
				{
					found.Add(go);
				}
				foreach(Component c in go.components)
				{
					if(type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for(int i = 0; i < found.Count; i++)
			{
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}
		#endregion
	}

	/// <summary>
	/// The serializer's copy: clones a hierarchy with its components, copies serialized fields, deep
	/// copies serializable values, and points references into the original at the clone.
	/// </summary>
	internal static class Clone
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if(original is GameObject go)
			{
				return CloneGameObject(go, position, rotation);
			}
			if(original is Component component)
			{
				GameObject clone = CloneGameObject(component.gameObject, position, rotation);
				int index = component.gameObject.components.IndexOf(component);
				return clone.components[index];
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// A null original falls through to here and throws a NullReferenceException at
			// GetType, unlike Unity, which throws an ArgumentException for a null original.
			Object copy = (Object)New(original.GetType());
			map[original] = copy;
			CopyFields(original, copy, map);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		private static GameObject CloneGameObject(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> clones = new List<GameObject>();
			GameObject root = Shell(original, map, clones);
			root.name = original.name + "(Clone)";
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if(pair.Key is Component source && !(source is Transform))
				{
					CopyFields(source, pair.Value, map);
					if(source is Behaviour behaviour)
					{
						((Behaviour)pair.Value).enabled = behaviour.enabled;
					}
				}
			}
			Transform t = root.transform;
			t.SetLocal(original.transform.localPosition, original.transform.localRotation, original.transform.localScale);
			if(position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			foreach(GameObject clone in clones)
			{
				Engine.Register(clone);
			}
			if(root.activeInHierarchy)
			{
				root.Activate();
			}
			return root;
		}

		private static GameObject Shell(GameObject original, Dictionary<object, object> map, List<GameObject> clones)
		{
			GameObject clone = new GameObject(original.name, false);
			clone.activeSelf = original.activeSelf;
			clone.layer = original.layer;
			clone.tag = original.tag;
			clone.hideFlags = original.hideFlags;
			map[original] = clone;
			clones.Add(clone);
			map[original.transform] = clone.transform;
			foreach(Component c in original.components)
			{
				if(c is Transform)
				{
					continue;
				}
				Component copy = (Component)New(c.GetType());
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach(Transform child in original.transform.children)
			{
				GameObject childClone = Shell(child.gameObject, map, clones);
				childClone.transform.SetParentRaw(clone.transform);
				childClone.transform.SetLocal(child.localPosition, child.localRotation, child.localScale);
			}
			return clone;
		}

		internal static object New(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch(MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for(Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if(t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
				{
					break;
				}
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					yield return f;
				}
			}
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach(FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map));
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if(value == null)
			{
				return null;
			}
			object mapped;
			if(map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			Type type = value.GetType();
			if(value is Object || type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
			{
				return value;
			}
			if(type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for(int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return copy;
			}
			if(value is IList list && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach(object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if(type.IsValueType)
			{
				object boxed = value;
				if(!type.IsSerializable || type.Namespace == "UnityEngine")
				{
					return boxed;
				}
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach(FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					f.SetValue(copy, CopyValue(f.GetValue(boxed), map));
				}
				return copy;
			}
			if(type.IsSerializable)
			{
				object copy = New(type);
				// Recording the copy keeps one instance that two serialized fields share as a
				// single shared instance in the clone, whereas Unity's serializer, without
				// SerializeReference, gives each field its own copy of a plain serializable class.
				map[value] = copy;
				for(Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if(!f.IsNotSerialized)
						{
							f.SetValue(copy, CopyValue(f.GetValue(value), map));
						}
					}
				}
				return copy;
			}
			return value;
		}

		/// <summary>
		/// Like the serializer: a null serialized field of a [Serializable] class, list or array type
		/// gets an empty instance.
		/// </summary>
		internal static void FillNulls(object target, int depth = 0)
		{
			if(depth > 6)
			{
				return;
			}
			foreach(FieldInfo f in SerializedFields(target.GetType()))
			{
				if(f.GetValue(target) != null)
				{
					continue;
				}
				Type type = f.FieldType;
				if(type.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(target, Activator.CreateInstance(type));
				}
				else if(type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract)
				{
					object value = New(type);
					FillNulls(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}
	}
}
