using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One screen of a controller, kept as a plain field; its root object is active while it shows.
/// </summary>
[Serializable]
public class InterfacePage
{
	public GameObject root;

	private bool shown;

	public virtual void InitializePage()
	{
	}

	public virtual void ShowPage()
	{
	}

	public virtual void HidePage()
	{
	}

	public virtual void ConnectButtons()
	{
	}

	/// <summary>
	/// Leaves the page hidden without HidePage, since nothing was shown yet to undo.
	/// </summary>
	public void Initialize()
	{
		InitializePage();
		root.SetActive(false);
	}

	/// <summary>
	/// Showing a page already shown does nothing, so its buttons are connected once.
	/// </summary>
	public void Show()
	{
		if(shown) return;
		shown = true;
		root.SetActive(true);
		ShowPage();
		ConnectButtons();
	}

	/// <summary>
	/// Hiding a page not shown does nothing.
	/// </summary>
	public void Hide()
	{
		if(!shown) return;
		shown = false;
		HidePage();
		root.SetActive(false);
	}

	public static void InitializeController<TC, TP>(TC controller, Action<TP> action) where TP : InterfacePage
	{
		ProcessPages(controller, action);
	}

	/// <summary>
	/// Calls the action on each of the controller's fields whose type is a TP; a list of pages is
	/// not a page.
	/// </summary>
	public static void ProcessPages<TC, TP>(TC controller, Action<TP> action) where TP : InterfacePage
	{
		foreach(FieldInfo field in typeof(TC).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if(typeof(TP).IsAssignableFrom(field.FieldType))
			{
				action((TP)field.GetValue(controller));
			}
		}
	}
}
