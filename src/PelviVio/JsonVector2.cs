/*
 * Wraps a Unity Vector2 for JsonObject storage under x and y keys, converting implicitly to and
 * from Vector2.
 */
using System;
using UnityEngine;

namespace PelviVio
{
	[Serializable]
	public class JsonVector2 : IJsonSerializable
	{
		[SerializeField] private Vector2 m_Value;

		public JsonVector2()
		{
			this.m_Value = new Vector2();
		}

		public JsonVector2(float x, float y)
		{
			this.m_Value = new Vector2(x, y);
		}

		public void FromJsonObject(JsonObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Each missing key reads as 0, so an empty object gives (0,0).
			this.m_Value.x = obj.Get("x", 0f);
			this.m_Value.y = obj.Get("y", 0f);
		}

		public JsonObject ToJsonObject()
		{
			return new JsonObject()
			{
				{ "x", this.m_Value.x },
				{ "y", this.m_Value.y }
			};
		}

		public static implicit operator Vector2(JsonVector2 vector2)
		{
			// Throws NullReferenceException when the wrapper is null.
			return vector2.m_Value;
		}

		public static implicit operator JsonVector2(Vector2 vector2)
		{
			return new JsonVector2()
			{
				m_Value = vector2
			};
		}
	}
}
