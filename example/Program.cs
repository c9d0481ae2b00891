using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The engine's part of the start: registers the scenes and resources, loads the main menu, turns
/// standard input into the device's input and prints what the screen shows that changed.
/// </summary>
public static class Program
{
	private static readonly Dictionary<UILabel, string> shown = new Dictionary<UILabel, string>();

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

	/// <summary>Runs one command line: click NAME, swipe up|down|left|right, tap, key NAME, wait SECONDS.</summary>
	public static void Command(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0)
		{
			return;
		}
		string argument = words.Length > 1 ? words[1] : "";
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
				Touches(direction * 40f, 6);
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

	private static GameObject Find(string name)
	{
		foreach(GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if(go.name == name)
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>Prints each visible label whose text is new on the screen.</summary>
	public static void PrintScreen()
	{
		HashSet<UILabel> visible = new HashSet<UILabel>();
		foreach(UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if(!label.isVisible)
			{
				continue;
			}
			visible.Add(label);
			string text;
			if(!shown.TryGetValue(label, out text) || text != label.text)
			{
				System.Console.WriteLine("  [" + label.name + "] " + label.text);
				shown[label] = label.text;
			}
		}
		foreach(UILabel label in new List<UILabel>(shown.Keys))
		{
			if(!visible.Contains(label))
			{
				shown.Remove(label);
			}
		}
	}
}
