/*
 * Wraps a Unity Vector3 for JsonObject storage under x, y and z keys, with implicit conversions
 * both ways.
 */
using System;
using UnityEngine;

namespace PelviVio
{
	[Serializable]
	public class JsonVector3 : IJsonSerializable
	{
		/// <summary>
		/// Serialized by Unity even though it is private.
		/// </summary>
		[SerializeField] private Vector3 m_Value;

		public JsonVector3()
		{
			this.m_Value = new Vector3();
		}

		/// <summary>
		/// The two-argument form leaves z at 0.
		/// </summary>
		public JsonVector3(float x, float y)
		{
			this.m_Value = new Vector3(x, y);
		}

		public JsonVector3(float x, float y, float z)
		{
			this.m_Value = new Vector3(x, y, z);
		}

		public void FromJsonObject(JsonObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Missing keys read as 0, so {x:1, y:2} gives (1,2,0).
			this.m_Value.x = obj.Get("x", 0f);
			this.m_Value.y = obj.Get("y", 0f);
			this.m_Value.z = obj.Get("z", 0f);
		}

		public JsonObject ToJsonObject()
		{
			return new JsonObject()
			{
				{ "x", this.m_Value.x },
				{ "y", this.m_Value.y },
				{ "z", this.m_Value.z }
			};
		}

		public static implicit operator Vector3(JsonVector3 vector3)
		{
			// A null wrapper throws NullReferenceException.
			return vector3.m_Value;
		}

		public static implicit operator JsonVector3(Vector3 vector3)
		{
			return new JsonVector3()
			{
				m_Value = vector3
			};
		}
	}
}
