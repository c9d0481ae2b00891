using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// A JSON object; members keep the order they were added in. Adding a key again replaces its
	/// value.
	/// </summary>
	public class JsonObject : JsonElement, IEnumerable<KeyValuePair<string, JsonElement>>
	{
		private readonly Dictionary<string, JsonElement> m_Members = new Dictionary<string, JsonElement>();

		public void Add(string key, JsonElement value)
		{
			this.m_Members[key] = value;
		}

		public void Add(string key, int value)
		{
			this.Add(key, new JsonPrimitive(value));
		}

		public void Add(string key, float value)
		{
			this.Add(key, new JsonPrimitive(value));
		}

		public void Add(string key, bool value)
		{
			this.Add(key, new JsonPrimitive(value));
		}

		public void Add(string key, string value)
		{
			this.Add(key, new JsonPrimitive(value));
		}

		/// <summary>
		/// A missing key, or a JSON null or object where a value is expected, gives defaultValue.
		/// </summary>
		public T Get<T>(string key, T defaultValue)
		{
			JsonElement element;
			if (this.m_Members.TryGetValue(key, out element) == false)
			{
				return defaultValue;
			}

			object value = element.ToValue(typeof(T));
			return value is T ? (T)value : defaultValue;
		}

		public bool TryGetValue(string key, out JsonElement value)
		{
			return this.m_Members.TryGetValue(key, out value);
		}

		public IEnumerator<KeyValuePair<string, JsonElement>> GetEnumerator()
		{
			return this.m_Members.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		internal override void Write(StringBuilder text)
		{
			text.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JsonElement> pair in this.m_Members)
			{
				if (first == false)
				{
					text.Append(',');
				}
				first = false;
				Json.WriteString(text, pair.Key);
				text.Append(':');
				pair.Value.Write(text);
			}
			text.Append('}');
		}

		internal override object ToValue(Type type)
		{
			return null;
		}
	}
}
