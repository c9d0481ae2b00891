/*
 * Declares inspector lists of upgrade items and machine unlocks, binds the generic profile
 * controller to ZBAProfileData, and turns achievement progress into unlocks.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UpgradeItem {
	public string name;
	public ModifierType type;
	public ModifierSubType subType;
	public Texture2D image;
}

[System.Serializable]
public class MachineUnlock {
	[Multiline(2)]
	public string name;
	public MachineType machineType;
	public Texture2D image;
}

public class ZBAProfileController : ProfileController<ZBAProfileController, ZBAProfileData> {
	
	public List<UpgradeItem> upgradeItems;
	public List<MachineUnlock> machineUnlock;
	
	public ZBAProfileController() {
	}
	
	public static void TestAchievement(string achievement, float total) {
		// Passing total as current gives a ratio of 1, so the achievement unlocks at once.
		TestAchievement(achievement, total, total);
	}
	
	public static void TestAchievement(string achievement, float total, float current) {
		float metricValue = CurrentProfile.achievements.MetricGet(achievement, 0f);
		// Progress is stored as a 0 to 1 fraction, and once it reaches 1 later calls do nothing.
		// For example, total 10 with current 4 stores 0.4; current 12 clamps to 1 and unlocks.
		if(metricValue < 1f) {
			metricValue = CurrentProfile.achievements.MetricSet(achievement, Mathf.Clamp01(current / total));
			if(metricValue >= 1f) {
				MessageAchievementUnlocked.Send(achievement);
				// Square brackets are removed from the event name, so "[a]b" becomes "ab".
				GA.API.Design.NewEvent("Achievement:" + achievement.Replace("[", string.Empty).Replace("]", string.Empty));
				SaveCurrentProfile();
			} 
		}
	}
	
	protected override void Awake() {
		base.Awake();
		// Keeps the screen from sleeping.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
