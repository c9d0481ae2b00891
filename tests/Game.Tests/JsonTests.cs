/*
 * Tests the JSON layer by writing values to text and parsing them back. Reparse is the shared
 * round trip: ToString, DeserializeToElement, a check that the result is an object, then
 * AsJsonObject. The tests cover the Unity vector and rect wrappers, numbers under another culture,
 * escaped strings and unusual keys, nested parsing with nulls and defaults, malformed input, and
 * rebuilding a ProfileData.Metric from its element.
 */
using System.Collections.Generic;
using System.Globalization;
using PelviVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class JsonTests
	{
		/// <summary>
		/// Fails the test at once if the text written by ToString does not parse back as an object.
		/// </summary>
		private static JsonObject Reparse(JsonObject obj)
		{
			JsonElement element = Json.DeserializeToElement(obj.ToString());
			Assert.True(element.IsJsonObject);
			return element.AsJsonObject();
		}

		[Fact]
		public void WrappersRoundTripThroughText()
		{
			// Values such as 0.1f, 1/3 and 1e-7 are compared for exact equality, so the written
			// text must keep enough digits to give back the same floats.
			JsonVector2 v2 = new JsonVector2();
			v2.FromJsonObject(Reparse(new JsonVector2(0.1f, -2.5f).ToJsonObject()));
			// The wrapper converts implicitly to the Unity type.
			Vector2 a = v2;
			Assert.Equal(new[] { 0.1f, -2.5f }, new[] { a.x, a.y });

			JsonVector3 v3 = new JsonVector3();
			v3.FromJsonObject(Reparse(new JsonVector3(1f / 3f, 1e-7f, 123456.7f).ToJsonObject()));
			Vector3 b = v3;
			Assert.Equal(new[] { 1f / 3f, 1e-7f, 123456.7f }, new[] { b.x, b.y, b.z });

			JsonVector4 v4 = new JsonVector4();
			v4.FromJsonObject(Reparse(new JsonVector4(1f, 2f, 3.25f, -4f).ToJsonObject()));
			Vector4 c = v4;
			Assert.Equal(new[] { 1f, 2f, 3.25f, -4f }, new[] { c.x, c.y, c.z, c.w });

			JsonRect r = new JsonRect();
			r.FromJsonObject(Reparse(new JsonRect(0.7f, 8f, 640f, 0.3f).ToJsonObject()));
			Rect d = r;
			Assert.Equal(new[] { 0.7f, 8f, 640f, 0.3f }, new[] { d.x, d.y, d.width, d.height });
		}

		[Fact]
		public void NumbersAreInvariantAndExactInAnyCulture()
		{
			// CurrentCulture is thread-wide state, and the finally block restores it so later code
			// does not run under German settings.
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// de-DE formats 1234.5 with a decimal comma. The assert below requires the dot,
				// and 1/3 must still survive exactly.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				JsonObject obj = new JsonObject() { { "f", 1234.5f }, { "third", 1f / 3f }, { "i", -42 } };
				string text = obj.ToString();
				Assert.Contains("\"f\":1234.5", text);
				JsonObject back = Reparse(obj);
				Assert.Equal(1234.5f, back.Get("f", 0f));
				Assert.Equal(1f / 3f, back.Get("third", 0f));
				Assert.Equal(-42, back.Get("i", 0));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void StringsAndOddKeysSurviveRoundTrip()
		{
			// Holds a quote, backslashes, a newline and a tab, each of which must be escaped on
			// writing and unescaped on reading.
			string tricky = "say \"hi\" \\ C:\\path\n\tend";
			// The keys contain a colon, spaces and brackets. The array mixes the tricky string, an
			// empty string and unbalanced brackets.
			JsonObject obj = new JsonObject()
			{
				{ "Late : Cut", tricky },
				{ "[allcards]", true },
				{ "list", new JsonArray(new List<string>() { tricky, "", "{]" }) }
			};
			JsonObject back = Reparse(obj);
			Assert.Equal(tricky, back.Get("Late : Cut", ""));
			Assert.True(back.Get("[allcards]", false));
			Assert.Equal(new[] { tricky, "", "{]" }, back.Get("list", new string[0]));
		}

		[Fact]
		public void NestedObjectsAndArraysAreParsed()
		{
			// Whitespace before and after tokens must be skipped.
			string text = " { \"a\" : { \"b\" : [ 1, 2 , 3 ], \"c\": {\"d\": false} }, \"e\": [\"x\", \"y\"], \"n\": null } ";
			JsonElement element = Json.DeserializeToElement(text);
			Assert.True(element.IsJsonObject);
			JsonObject obj = element.AsJsonObject();
			JsonElement a;
			Assert.True(obj.TryGetValue("a", out a));
			Assert.Equal(new[] { 1, 2, 3 }, a.AsJsonObject().Get("b", new int[0]));
			JsonElement c;
			Assert.True(a.AsJsonObject().TryGetValue("c", out c));
			Assert.False(c.AsJsonObject().Get("d", true));
			Assert.Equal(new[] { "x", "y" }, obj.Get("e", new string[0]));
			// A null value gives the default, just as a missing key does.
			Assert.Equal(7, obj.Get("n", 7));
			Assert.Equal(7, obj.Get("missing", 7));
		}

		[Theory]
		[InlineData("")]
		[InlineData("{")]
		[InlineData("{\"a\":1")]
		[InlineData("{\"a\":}")]
		[InlineData("{\"a\" 1}")]
		[InlineData("{\"a\":1,}")]
		[InlineData("{'a':1}")]
		[InlineData("{\"a\":1}x")]
		[InlineData("{\"a\":[1,2}")]
		[InlineData("{\"a\":\"open}")]
		public void MalformedDocumentIsNotAnObject(string text)
		{
			// Each case is cut short, left unclosed, has a stray or trailing token, uses single
			// quotes or has a trailing comma. The parser still returns an element, just not an
			// object.
			JsonElement element = Json.DeserializeToElement(text);
			Assert.NotNull(element);
			Assert.False(element.IsJsonObject);
		}

		[Fact]
		public void MetricIsRebuiltFromItsJsonObject()
		{
			// The keys repeat the odd shapes from the string test, and 0.1f must round-trip
			// exactly for Equal to pass.
			Dictionary<string, float> metrics = new Dictionary<string, float>()
			{
				{ "Late : Cut", 3f },
				{ "[allcards]", 1f },
				{ "best score", 0.1f }
			};
			// ElementFromObject(null) still yields an element, so the "none" key is present after
			// reparsing.
			JsonObject obj = new JsonObject() { { "metrics", Json.ElementFromObject(metrics) }, { "none", Json.ElementFromObject(null) } };
			JsonObject back = Reparse(obj);
			JsonElement element;
			Assert.True(back.TryGetValue("metrics", out element));
			Assert.Equal(metrics, new ProfileData.Metric(element).metrics);
			Assert.True(back.TryGetValue("none", out element));
			// A Metric built from the null element has an empty dictionary rather than a null one.
			Assert.Empty(new ProfileData.Metric(element).metrics);
		}
	}
}
