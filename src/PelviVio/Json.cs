/*
 * Parses JSON text with a recursive descent reader and builds elements from plain values.
 * DeserializeToElement hands the text to ReadValue, which looks at the first non-space character
 * and dispatches to the object, array, string, literal or number reader. Every reader advances one
 * index shared by reference. A null from any reader passes straight up and becomes a JsonNull at
 * the top. WriteString escapes a string for output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PelviVio
{
	/// <summary>
	/// Reads JSON text into elements and turns plain values into elements.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Never returns null: text that is not one whole JSON value gives a JsonNull.
		/// </summary>
		public static JsonElement DeserializeToElement(string text)
		{
			int index = 0;
			JsonElement element = ReadValue(text, ref index);
			// Trailing text fails the whole parse: for "1 2", ReadNumber stops after 1, Peek finds
			// '2' rather than '\0', and a JsonNull is returned.
			if (element == null || Peek(text, ref index) != '\0')
			{
				return new JsonNull();
			}
			return element;
		}

		/// <summary>
		/// Takes null, an element, a bool, int, float or string, or a dictionary (which gives a
		/// JsonObject keyed by its keys' text).
		/// </summary>
		public static JsonElement ElementFromObject(object value)
		{
			if (value == null)
			{
				return new JsonNull();
			}
			if (value is JsonElement)
			{
				return (JsonElement)value;
			}
			if (value is bool)
			{
				return new JsonPrimitive((bool)value);
			}
			if (value is int)
			{
				return new JsonPrimitive((int)value);
			}
			// Only float is accepted here; a double, a long or a list matches no case and reaches
			// the ArgumentException below.
			if (value is float)
			{
				return new JsonPrimitive((float)value);
			}
			if (value is string)
			{
				return new JsonPrimitive((string)value);
			}
			if (value is IDictionary)
			{
				JsonObject obj = new JsonObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					// Values convert recursively, so a dictionary nested in a dictionary becomes a
					// nested JsonObject.
					obj.Add(entry.Key.ToString(), ElementFromObject(entry.Value));
				}
				return obj;
			}
			throw new ArgumentException("No JSON element for " + value.GetType().Name, "value");
		}

		internal static void WriteString(StringBuilder text, string value)
		{
			text.Append('"');
			foreach (char c in value)
			{
				if (c == '"' || c == '\\')
				{
					text.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					text.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					text.Append(c);
				}
			}
			text.Append('"');
		}

		// The readers below return null for malformed text and leave index after what they read.

		/// <summary>
		/// Skips white space and returns the next character, or '\0' at the end.
		/// </summary>
		private static char Peek(string text, ref int index)
		{
			while (index < text.Length && char.IsWhiteSpace(text[index]))
			{
				index++;
			}
			return index < text.Length ? text[index] : '\0';
		}

		private static JsonElement ReadValue(string text, ref int index)
		{
			char c = Peek(text, ref index);
			if (c == '{')
			{
				return ReadObject(text, ref index);
			}
			if (c == '[')
			{
				return ReadArray(text, ref index);
			}
			if (c == '"')
			{
				string value = ReadString(text, ref index);
				return value == null ? null : new JsonPrimitive(value);
			}
			// Each literal is matched by an ordinal compare of exactly its length, so "trueX"
			// reads as true and leaves 'X' for the caller to reject.
			if (ReadWord(text, ref index, "true"))
			{
				return new JsonPrimitive(true);
			}
			if (ReadWord(text, ref index, "false"))
			{
				return new JsonPrimitive(false);
			}
			if (ReadWord(text, ref index, "null"))
			{
				return new JsonNull();
			}
			// Anything that does not start an object, array, string or literal is tried as a
			// number, so a stray '}' gives an empty number and therefore null.
			return ReadNumber(text, ref index);
		}

		private static JsonObject ReadObject(string text, ref int index)
		{
			JsonObject obj = new JsonObject();
			// Steps past the '{' that ReadValue has peeked at.
			index++;
			if (Peek(text, ref index) == '}')
			{
				index++;
				return obj;
			}
			while (true)
			{
				if (Peek(text, ref index) != '"')
				{
					return null;
				}
				string key = ReadString(text, ref index);
				if (key == null || Peek(text, ref index) != ':')
				{
					return null;
				}
				index++;
				JsonElement value = ReadValue(text, ref index);
				if (value == null)
				{
					return null;
				}
				obj.Add(key, value);
				char c = Peek(text, ref index);
				// The separator is consumed before it is checked. At the end of the text Peek
				// gives '\0', which fails both checks and returns null.
				index++;
				if (c == '}')
				{
					return obj;
				}
				if (c != ',')
				{
					return null;
				}
			}
		}

		private static JsonArray ReadArray(string text, ref int index)
		{
			List<JsonElement> items = new List<JsonElement>();
			index++;
			if (Peek(text, ref index) == ']')
			{
				index++;
				return new JsonArray(items);
			}
			while (true)
			{
				JsonElement item = ReadValue(text, ref index);
				if (item == null)
				{
					return null;
				}
				items.Add(item);
				char c = Peek(text, ref index);
				index++;
				if (c == ']')
				{
					return new JsonArray(items);
				}
				if (c != ',')
				{
					return null;
				}
			}
		}

		private static string ReadString(string text, ref int index)
		{
			StringBuilder value = new StringBuilder();
			index++;
			while (index < text.Length)
			{
				// On success the index is left just past the closing quote.
				char c = text[index++];
				if (c == '"')
				{
					return value.ToString();
				}
				if (c != '\\')
				{
					value.Append(c);
					continue;
				}
				if (index >= text.Length)
				{
					return null;
				}
				c = text[index++];
				switch (c)
				{
					case '"':
					case '\\':
					case '/':
						value.Append(c);
						break;
					case 'b':
						value.Append('\b');
						break;
					case 'f':
						value.Append('\f');
						break;
					case 'n':
						value.Append('\n');
						break;
					case 'r':
						value.Append('\r');
						break;
					case 't':
						value.Append('\t');
						break;
					case 'u':
						int code;
						if (index + 4 > text.Length || int.TryParse(text.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code) == false)
						{
							return null;
						}
						value.Append((char)code);
						index += 4;
						break;
					default:
						return null;
				}
			}
			// Text that ends before the closing quote is malformed.
			return null;
		}

		private static bool ReadWord(string text, ref int index, string word)
		{
			if (string.CompareOrdinal(text, index, word, 0, word.Length) != 0)
			{
				return false;
			}
			index += word.Length;
			return true;
		}

		private static JsonPrimitive ReadNumber(string text, ref int index)
		{
			int start = index;
			// Collects a run of number characters without checking their order, then lets
			// double.TryParse judge the run, so "1e5" passes while "1-2" fails and gives null.
			while (index < text.Length && "+-.0123456789eE".IndexOf(text[index]) >= 0)
			{
				index++;
			}
			string number = text.Substring(start, index - start);
			double parsed;
			if (number.Length == 0 || double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) == false)
			{
				return null;
			}
			// The parsed double only validates the text; the element is built from the original
			// characters, so the digits are kept exactly as written.
			return new JsonPrimitive(number, true);
		}
	}
}
