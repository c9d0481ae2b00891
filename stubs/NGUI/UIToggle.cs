// Stand-in for the UI kit: toggles (a click flips the value; a change calls onChange).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	[SerializeField] private bool mValue;

	public List<Action> onChange = new List<Action>();

	public bool value
	{
		get { return mValue; }
		set
		{
			if(mValue == value)
			{
				return;
			}
			mValue = value;
			foreach(Action callback in onChange.ToArray())
			{
				if(callback != null)
				{
					callback();
				}
			}
		}
	}

	private void OnClick()
	{
		if(enabled)
		{
			value = !value;
		}
	}
}
