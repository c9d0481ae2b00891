/*
 * Button for one save slot. Setting profile shows the slot number and bail count, loads that
 * slot's data and styles the button as used or empty. Clicking sends the profile-selected message,
 * and delete removes the slot's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileButton : MonoBehaviour 
{
	public List<GameObject> usedContainers;
	public UILabel slot;
	public UILabel bails;
	public Color slotUsed;
	public Color slotEmpty;
	public UIButtonCallback button;
	public UIButtonCallback delete;
	public ZBAProfileData profileData;
	
	private int _profile;
	
	public int profile
	{
		get
		{
			return _profile;
		}
		
		set
		{
			_profile = value;
			// Slots are zero-based but shown from one, so profile 0 reads "1".
			slot.text = (value + 1).ToString();
			
			profileData = ZBAProfileController.GetProfile(_profile);

			if(profileData != null)
			{
				bails.text = profileData.bails.ToString();
			}
			else
			{
				// A slot with no saved profile shows a dash.
				bails.text = "-";
			}
			
			// Tilts by up to one degree either way.
			transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(-1f, 1f);
			
			RefreshButton();
		}
	}
	
	private void OnProfileClick()
	{
		MessageProfileSelected.Send(profile);
		
		// to fire off profile change
		profile = _profile;
	}
	
	private void OnDeleteProfileClick()
	{
		ZBAProfileController.DeleteProfile(profileData);
		
		profileData = null;
		
		RefreshButton();
	}
	
	private void OnEnable()
	{
		button.onClick += OnProfileClick;
		delete.onClick += OnDeleteProfileClick;
	}
	
	private void OnDisable()
	{
		button.onClick -= OnProfileClick;
		delete.onClick -= OnDeleteProfileClick;
	}
	
	private void RefreshButton()
	{
		if(profileData != null)
		{
			usedContainers.ForEach(u => u.SetActive(true));
			
			slot.color = slotUsed;
			
			Color color = slotUsed;
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			
			// The outline is the slot colour at half brightness with alpha unchanged, so (1, 0.8,
			// 0.2) gives (0.5, 0.4, 0.1).
			slot.effectColor = color;
		}
		else
		{
			usedContainers.ForEach(u => u.SetActive(false));
			
			slot.color = slotEmpty;
			
			Color color = slotEmpty;
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			
			slot.effectColor = color;
		}
	}
}
