using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The engine's part of the start: registers the scenes and resources, loads the main menu, turns
/// standard input into the device's input and prints what the screen shows that changed.
/// </summary>
public static class Program
{
	private static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();

	public static void Main(string[] args)
	{
		Start(Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "game.prefs"));
		string line;
		while((line = System.Console.ReadLine()) != null)
		{
			System.Console.WriteLine("> " + line);
			Command(line);
			PrintScreen();
		}
		Engine.Quit();
	}

	/// <summary>Resets the engine with preferences kept in the given file, registers everything and loads the main menu.</summary>
	public static void Start(string prefsPath)
	{
		Engine.Reset(prefsPath);
		shown.Clear();
		Scenes.Register();
		Engine.LoadScene("MainMenu");
		Engine.Run(1f);
		PrintScreen();
	}

	/// <summary>Runs one command line: click NAME[#N], swipe up|down|left|right, tap, key NAME, wait SECONDS; "#" starts a comment.</summary>
	public static void Command(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch(words[0])
		{
			case "click":
				GameObject target = Find(argument);
				if(target == null)
				{
					System.Console.WriteLine("no object named " + argument);
					return;
				}
				Engine.Click(target);
				Engine.Step();
				break;
			case "swipe":
				Vector2 direction = argument == "up" ? Vector2.up : argument == "down" ? -Vector2.up : argument == "left" ? -Vector2.right : Vector2.right;
				Touches(direction * 120f, 3);
				break;
			case "tap":
				Touches(Vector2.zero, 2);
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), argument, true);
				Engine.SetKey(key, true);
				Engine.Step();
				Engine.SetKey(key, false);
				Engine.Step();
				break;
			case "wait":
				Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			default:
				System.Console.WriteLine("unknown command " + words[0]);
				break;
		}
	}

	/// <summary>A touch at the screen centre, moved by step each frame over the given frames, then lifted.</summary>
	private static void Touches(Vector2 step, int frames)
	{
		Vector2 position = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Engine.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Began));
		Engine.Step();
		for(int i = 1; i < frames; i++)
		{
			position += step;
			Engine.SetTouches(new Touch(0, position, step, step == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved));
			Engine.Step();
		}
		Engine.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Ended));
		Engine.Step();
		Engine.SetTouches();
		Engine.Step();
	}

	/// <summary>
	/// The active object called NAME (a clone answers to its original's name); NAME#N is the N-th
	/// of them, in the order they were made.
	/// </summary>
	public static GameObject Find(string name)
	{
		int index = 1;
		int hash = name.LastIndexOf('#');
		if(hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
		{
			name = name.Substring(0, hash);
		}
		foreach(GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if((go.name == name || go.name == name + "(Clone)") && --index == 0)
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Prints each screen or panel (a bare object holding widgets) shown or hidden, each visible label
	/// whose text is new (without the UI kit's colour tags), each visible bar or toggle whose value
	/// changed, each camera whose fade changed, and each of these hidden (or the part of the screen
	/// hiding it).
	/// </summary>
	public static void PrintScreen()
	{
		HashSet<Component> seen = new HashSet<Component>();
		foreach(Transform screen in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if(screen.GetComponents<Component>().Length == 1 && (screen.parent == null || screen.parent.GetComponents<Component>().Length == 1))
			{
				Show(seen, screen, "shown");
			}
		}
		foreach(UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if(label.isVisible && label.text.Length > 0)
			{
				Show(seen, label, Regex.Replace(label.text, @"\[([0-9a-fA-F]{6}|-)\]", "").Replace("\n", " "));
			}
		}
		foreach(UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
		{
			if(sprite.isVisible && (shown.ContainsKey(sprite) || sprite.fillAmount < 1f))
			{
				Show(seen, sprite, "fill " + sprite.fillAmount.ToString("0.00"));
			}
		}
		foreach(UIToggle toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
		{
			Show(seen, toggle, toggle.value ? "on" : "off");
		}
		foreach(CameraFade.Overlay overlay in UnityEngine.Object.FindObjectsOfType<CameraFade.Overlay>())
		{
			Show(seen, overlay, overlay.color.a > 0.99f ? "faded out" : overlay.color.a < 0.01f ? "faded in" : "fading " + overlay.color.a.ToString("0.00"));
		}
		HashSet<Transform> hidden = new HashSet<Transform>();
		foreach(Component c in new List<Component>(shown.Keys))
		{
			if(!seen.Contains(c))
			{
				shown.Remove(c);
				// A widget hidden with a part of its screen is told as that part hidden, once.
				Transform part = c != null ? c.transform : null;
				for(Transform t = part; t != null; t = t.parent)
				{
					part = t.gameObject.activeSelf ? part : t;
				}
				if(part != null && (part.parent == null || part.parent.gameObject.activeInHierarchy) && hidden.Add(part))
				{
					System.Console.WriteLine("  [" + Name(part) + "] hidden");
				}
			}
		}
	}

	private static void Show(HashSet<Component> seen, Component c, string text)
	{
		seen.Add(c);
		string before;
		if(!shown.TryGetValue(c, out before) || before != text)
		{
			System.Console.WriteLine("  [" + Name(c) + "] " + text);
			shown[c] = text;
		}
	}

	/// <summary>Unnamed widgets (the game blanks some) go by their parent's name.</summary>
	private static string Name(Component c)
	{
		return c.name.Length > 0 || c.transform.parent == null ? c.name : c.transform.parent.name;
	}
}
