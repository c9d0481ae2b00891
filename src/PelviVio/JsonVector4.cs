/*
 * Wraps a Unity Vector4 for JsonObject storage under x, y, z and w keys, converting implicitly to
 * and from Vector4.
 */
using System;
using UnityEngine;

namespace PelviVio
{
	[Serializable]
	public class JsonVector4 : IJsonSerializable
	{
		/// <summary>
		/// Kept by Unity's serializer through SerializeField even though it is private.
		/// </summary>
		[SerializeField] private Vector4 m_Value;

		public JsonVector4()
		{
			this.m_Value = new Vector4();
		}

		/// <summary>
		/// Components not given, here z and w, start at 0.
		/// </summary>
		public JsonVector4(float x, float y)
		{
			this.m_Value = new Vector4(x, y);
		}

		/// <summary>
		/// Here w starts at 0.
		/// </summary>
		public JsonVector4(float x, float y, float z)
		{
			this.m_Value = new Vector4(x, y, z);
		}

		public JsonVector4(float x, float y, float z, float w)
		{
			this.m_Value = new Vector4(x, y, z, w);
		}

		public void FromJsonObject(JsonObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Each missing key reads as 0, so {w:1} gives (0,0,0,1).
			this.m_Value.x = obj.Get("x", 0f);
			this.m_Value.y = obj.Get("y", 0f);
			this.m_Value.z = obj.Get("z", 0f);
			this.m_Value.w = obj.Get("w", 0f);
		}

		public JsonObject ToJsonObject()
		{
			return new JsonObject()
			{
				{ "x", this.m_Value.x },
				{ "y", this.m_Value.y },
				{ "z", this.m_Value.z },
				{ "w", this.m_Value.w }
			};
		}

		public static implicit operator Vector4(JsonVector4 vector4)
		{
			// A null wrapper throws NullReferenceException.
			return vector4.m_Value;
		}

		public static implicit operator JsonVector4(Vector4 vector4)
		{
			return new JsonVector4()
			{
				m_Value = vector4
			};
		}
	}
}
