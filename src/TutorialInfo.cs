/*
 * Tutorial entry that, unless already shown or disabled, is sent as a MessageTutorial and held in
 * the static current field while showing. Hide records it as shown in the profile and clears
 * current.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialInfo
{
	public static TutorialInfo current = null;

	public string title;
	
	[Multiline(9)]
	public string description;
	
	public GameObject center;
	
	public string identifier;

	public void Show(float delay = 0f)
	{
		if(string.IsNullOrEmpty(identifier) || !ZBAProfileController.CurrentProfile.TutorialsEnabled) return;

		if(delay == 0f)
		{
			ShowInternal();
		}
		else
		{
			// A tween with an empty step serves as a timer for the delay.
			BBJuice.Juice(this, t => {}, delay, BBJuice.Options.CallbackEnd(obj => ShowInternal()));
		}
	}
	
	private void ShowInternal()
	{
		current = this;
		
		// A null result means it was already shown, so current is cleared.
		if(MessageTutorial.Send(this) == null)
		{
			current = null;
		}
	}
	
	public void Hide()
	{
		ZBAProfileController.CurrentProfile.TutorialShown(identifier);
		
		current = null;
	}

	public Vector3 Position(Camera gameCamera, Camera uiCamera)
	{
		Vector3 pos = gameCamera.WorldToViewportPoint(center.transform.position);
		
		// Zeroing depth maps the viewport point onto the UI camera's own plane.
		pos.z = 0f;
		
		return uiCamera.ViewportToWorldPoint(pos);
	}
	
	public bool Shown()
	{
		return ZBAProfileController.CurrentProfile.WasTutorialShown(identifier);
	}
}

public class MessageTutorial : Message
{
	public TutorialInfo info;

	public MessageTutorial(TutorialInfo info)
	{
		this.info = info;

		SendMessage();
	}
	
	// send if not already shown
	public static MessageTutorial Send(TutorialInfo info)
	{
		if(!ZBAProfileController.CurrentProfile.WasTutorialShown(info.identifier))
		{
			return new MessageTutorial(info);
		}
		
		return null;
	}
}
