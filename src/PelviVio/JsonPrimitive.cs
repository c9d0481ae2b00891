using System;
using System.Globalization;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// A bool, number or string. A number is kept as its invariant text, so it reads back exactly
	/// as whichever numeric type is asked for.
	/// </summary>
	public class JsonPrimitive : JsonElement
	{
		private readonly object m_Value;
		private readonly bool m_IsNumber;

		public JsonPrimitive(bool value)
		{
			this.m_Value = value;
		}

		public JsonPrimitive(int value)
		{
			this.m_Value = value.ToString(CultureInfo.InvariantCulture);
			this.m_IsNumber = true;
		}

		public JsonPrimitive(float value)
		{
			this.m_Value = value.ToString("R", CultureInfo.InvariantCulture);
			this.m_IsNumber = true;
		}

		public JsonPrimitive(string value)
		{
			this.m_Value = value;
		}

		internal JsonPrimitive(string number, bool isNumber)
		{
			this.m_Value = number;
			this.m_IsNumber = isNumber;
		}

		internal override void Write(StringBuilder text)
		{
			if (this.m_Value is bool)
			{
				text.Append((bool)this.m_Value ? "true" : "false");
			}
			else if (this.m_IsNumber)
			{
				text.Append((string)this.m_Value);
			}
			else
			{
				Json.WriteString(text, (string)this.m_Value);
			}
		}

		/// <summary>
		/// Throws FormatException when the text is not of the type asked for.
		/// </summary>
		internal override object ToValue(Type type)
		{
			return Convert.ChangeType(this.m_Value, type, CultureInfo.InvariantCulture);
		}
	}
}
