using System;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// A value in a JSON document: a JsonObject, JsonArray, JsonPrimitive or JsonNull.
	/// </summary>
	public abstract class JsonElement
	{
		public bool IsJsonObject
		{
			get { return this is JsonObject; }
		}

		public bool IsJsonNull
		{
			get { return this is JsonNull; }
		}

		public bool IsJsonPrimitive
		{
			get { return this is JsonPrimitive; }
		}

		/// <summary>
		/// Throws InvalidCastException when this is not an object.
		/// </summary>
		public JsonObject AsJsonObject()
		{
			return (JsonObject)this;
		}

		/// <summary>
		/// Throws InvalidCastException when this is not a primitive.
		/// </summary>
		public float AsFloat()
		{
			return (float)((JsonPrimitive)this).ToValue(typeof(float));
		}

		/// <summary>
		/// Compact JSON text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			this.Write(text);
			return text.ToString();
		}

		internal abstract void Write(StringBuilder text);

		/// <summary>
		/// The value as the given type, or null when it cannot be one.
		/// </summary>
		internal abstract object ToValue(Type type);
	}
}
