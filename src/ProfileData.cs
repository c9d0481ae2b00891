/*
 * Provides the base profile record, which holds only its slot index and serializes to an empty
 * JSON object, and Metric, a table of named floats. Subclasses override Initialize, FromJsonObject
 * and ToJsonObject to add their own data; on load, Initialize runs before FromJsonObject. Metric's
 * setters change one entry and report the old and new values through MessageProfileMetricChanged.
 */
using System;
using System.Collections.Generic;
using PelviVio;
using UnityEngine;

[Serializable]
public class ProfileData : IJsonSerializable {
	public int index;
	
	public ProfileData() {
	
	}
	
	public virtual void Initialize(int index) {
		this.index = index;
	}
	
	public virtual void FromJsonObject(JsonObject obj) {
	}
	
	public virtual JsonObject ToJsonObject() {
		JsonObject obj = new JsonObject();
		return obj;
	}
	
	/// <summary>
	/// Every change through these methods sends MessageProfileMetricChanged. The exceptions are
	/// Maximum and Minimum calls that leave the value as it was.
	/// </summary>
	[Serializable]
	public class Metric {
		public Dictionary<string, float> metrics;
		
		public Metric() {
			metrics = new Dictionary<string, float>();
		}
		
		public Metric(JsonElement jsonElement) : this() {
			// A JSON null gives an empty table. Only primitive values are kept, so nested objects
			// or arrays are dropped.
			if(jsonElement.IsJsonNull == true) {
				return;
			}
			JsonObject obj = jsonElement.AsJsonObject();
			foreach(KeyValuePair<string, JsonElement> pair in obj) {
				if(pair.Value.IsJsonPrimitive == true) {
					metrics.Add(pair.Key, pair.Value.AsFloat());
				}
			}
		}
		
		public float MetricAdd(string metricName, float metricValue) {
			// A missing name falls back to MetricSet, so the first add reports a change from 0.
			// For example, adding 2 to a stored 3 gives 5 and reports 5 from 3.
			if(metrics == null || metrics.ContainsKey(metricName) == false) {
				return MetricSet(metricName, metricValue);
			}
			float lastMetricValue = metrics[metricName];
			metrics[metricName] += metricValue;
			MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastMetricValue);
			return metrics[metricName];
		}
		
		public float MetricSet(string metricName, float metricValue) {
			if(metrics == null) {
				metrics = new Dictionary<string, float>();
			}
			
			// New names report a last value of 0. The message is sent even when the value did not
			// change.
			float lastMetricValue = 0f;
			if(metrics.ContainsKey(metricName)) {
				lastMetricValue = metrics[metricName];
				metrics[metricName] = metricValue;
			} else {
				metrics.Add(metricName, metricValue);
			}
			MessageProfileMetricChanged.Send(metricName, metricValue, lastMetricValue);
			return metricValue;
		}
		
		public float MetricSetMaximum(string metricName, float metricValue) {
			if(metrics == null || metrics.ContainsKey(metricName) == false) {
				return MetricSet(metricName, metricValue);
			}
			float lastMetricValue = metrics[metricName];
			// With 7 stored, passing 5 keeps 7 and sends nothing; passing 9 stores 9 and reports 9
			// from 7.
			metrics[metricName] = Mathf.Max(metrics[metricName], metricValue);
			if(lastMetricValue != metrics[metricName]) {
				MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastMetricValue);
			}
			return metrics[metricName];
		}
		
		public float MetricSetMinimum(string metricName, float metricValue) {
			if(metrics == null || metrics.ContainsKey(metricName) == false) {
				return MetricSet(metricName, metricValue);
			}
			float lastMetricValue = metrics[metricName];
			// This mirrors the maximum case: a larger value leaves the entry unchanged and sends
			// no message.
			metrics[metricName] = Mathf.Min(metrics[metricName], metricValue);
			if(lastMetricValue != metrics[metricName]) {
				MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastMetricValue);
			}
			return metrics[metricName];
		}
		
		public float MetricGet(string metricName, float defaultValue) {
			// A missing name is not added; only defaultValue is returned.
			if(metrics == null || metrics.ContainsKey(metricName) == false) {
				return defaultValue;
			}
			return metrics[metricName];
		}
		
		public void Dump() {
			List<string> words = new List<string>();
			foreach(KeyValuePair<string, float> pair in metrics) {
				words.Add(string.Format("{0} : {1}", pair.Key, pair.Value));
			}
			Debug.Log(string.Format("Dump: {0}", string.Join(", ", words.ToArray())));
		}
	}
}
