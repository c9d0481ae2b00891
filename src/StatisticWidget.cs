/*
 * Shows a named statistic from the current profile's metrics, formatted with layout, each time the
 * widget is enabled. When overStatistic is set, it shows statistic divided by overStatistic; for
 * example, 30 over 60 with multiplier 100 and layout "0.0" shows 50.0. It falls back to zero when
 * there is no profile or the divisor is zero.
 */
using UnityEngine;
using System;



public class StatisticWidget : MonoBehaviour {
	public int          index;

	public string 		niceName;
	public string 		statistic;

	public string 		overStatistic;

	public UILabel		label;
	public UILabel		stats;

	public Single		multiplier = 1f;
	public string		layout = "0.0";

	void OnEnable() {
		UpdateStats();
	}

	void UpdateStats() {
		label.text = niceName;

		if ( GlobalObject<ZBAProfileController>.Instance == null || ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile == null ) {
			stats.text = (0f).ToString( layout );
		} else if ( String.IsNullOrEmpty( overStatistic ) ) {
			stats.text = (ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricGet( statistic, 0f ) * multiplier ).ToString( layout );
		} else {
			if ( ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricGet( overStatistic, 0f ) != 0f ) {
				stats.text = ( ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricGet( statistic, 0f ) / ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricGet( overStatistic, 0f ) * multiplier ).ToString( layout );
			} else {
				stats.text = ( 0f ).ToString( layout );
			}
		}
	}
}
