using System;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// The JSON null value.
	/// </summary>
	public sealed class JsonNull : JsonElement
	{
		internal override void Write(StringBuilder text)
		{
			text.Append("null");
		}

		internal override object ToValue(Type type)
		{
			return null;
		}
	}
}
