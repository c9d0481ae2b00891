/*
 * Keeps a UI toggle in step with the profile's tutorials setting: enabling reads the setting, and
 * OnChange writes the toggle's value back only while enabled.
 */
using System;
using UnityEngine;

public class TutorialToggle : MonoBehaviour
{
	public UIToggle toggle;
	private Action<bool> callback;
	
	private void OnEnable()
	{
		toggle.value = ZBAProfileController.CurrentProfile.TutorialsEnabled;
		
		callback += Toggle;
	}
	
	private void OnDisable()
	{
		callback -= Toggle;
	}
	
	public void OnChange()
	{
		if(callback != null)
		{
			callback(toggle.value);
		}
	}
	
	private void Toggle(bool value)
	{
		ZBAProfileController.CurrentProfile.TutorialsEnabled = value;
	}
}
