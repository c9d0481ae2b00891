// Stand-in for the analytics SDK: design events, recorded in memory and printed; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class GA
{
	public class DesignEvent
	{
		public string name;
		public float? value;
		public Vector3? position;

		public override string ToString()
		{
			string s = name;
			if(value.HasValue)
			{
				s += " value=" + value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			if(position.HasValue)
			{
				s += " position=" + position.Value;
			}
			return s;
		}
	}

	public static class API
	{
		public static class Design
		{
			public static readonly List<DesignEvent> events = new List<DesignEvent>();

			public static void NewEvent(string eventName)
			{
				Record(eventName, null, null);
			}

			public static void NewEvent(string eventName, float eventValue)
			{
				Record(eventName, eventValue, null);
			}

			public static void NewEvent(string eventName, Vector3 trackPosition)
			{
				Record(eventName, null, trackPosition);
			}

			public static void NewEvent(string eventName, float eventValue, Vector3 trackPosition)
			{
				Record(eventName, eventValue, trackPosition);
			}

			private static void Record(string eventName, float? eventValue, Vector3? trackPosition)
			{
				DesignEvent e = new DesignEvent { name = eventName, value = eventValue, position = trackPosition };
				events.Add(e);
				System.Console.WriteLine("GA design event: " + e);
			}
		}
	}
}
