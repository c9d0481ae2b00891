using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// A JSON array; each item is turned into an element by Json.ElementFromObject.
	/// </summary>
	public class JsonArray : JsonElement
	{
		private readonly List<JsonElement> m_Items = new List<JsonElement>();

		public JsonArray(IEnumerable items)
		{
			foreach (object item in items)
			{
				this.m_Items.Add(Json.ElementFromObject(item));
			}
		}

		internal override void Write(StringBuilder text)
		{
			text.Append('[');
			for (int i = 0; i < this.m_Items.Count; i++)
			{
				if (i > 0)
				{
					text.Append(',');
				}
				this.m_Items[i].Write(text);
			}
			text.Append(']');
		}

		/// <summary>
		/// Only array types, such as int[] or string[], can be read from an array.
		/// </summary>
		internal override object ToValue(Type type)
		{
			if (type.IsArray == false)
			{
				return null;
			}

			Type itemType = type.GetElementType();
			Array array = Array.CreateInstance(itemType, this.m_Items.Count);
			for (int i = 0; i < this.m_Items.Count; i++)
			{
				array.SetValue(this.m_Items[i].ToValue(itemType), i);
			}
			return array;
		}
	}
}
