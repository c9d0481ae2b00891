/// <summary>
/// Reports a metric moving from metricLastValue to metricValue, with their difference, and sends
/// itself on construction. Encompasses tells whether the change crossed a threshold upward: for a
/// change from 4 to 6, thresholds 5 and 6 give true, 4 gives false, and any decrease gives false.
/// </summary>
public class MessageProfileMetricChanged : Message {
	
	public string metricName;
	public float metricValue;
	public float metricLastValue;
	public float metricValueDifference;

	public MessageProfileMetricChanged(string metricName, float metricValue, float metricLastValue) {
		this.metricName = metricName;
		this.metricValue = metricValue;
		this.metricLastValue = metricLastValue;
		metricValueDifference = this.metricValue - this.metricLastValue;
		SendMessage();
	}
	
	public bool Encompasses(float value) {
		return metricLastValue < value && metricValue >= value;
	}
	
	public static MessageProfileMetricChanged Send(string metricName, float metricValue, float metricLastValue) {
		return new MessageProfileMetricChanged(metricName, metricValue, metricLastValue);
	}
}
