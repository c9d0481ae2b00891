// Stand-in for the engine's scripting API: the immediate-mode GUI (stored values; nothing is drawn, no button is ever pressed).
using System;

namespace UnityEngine
{
	public enum EventType
	{
		Repaint = 7
	}

	public sealed class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public float fixedWidth;
		public float fixedHeight;
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle button = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle verticalScrollbarUpButton = new GUIStyle();
		public GUIStyle verticalScrollbarDownButton = new GUIStyle();
	}

	public static class GUI
	{
		private static GUISkin _skin;

		/// <summary>
		/// The skin in use; the built-in one when none was set.
		/// </summary>
		public static GUISkin skin
		{
			get
			{
				if(_skin == null)
				{
					_skin = ScriptableObject.CreateInstance<GUISkin>();
					_skin.name = "GameSkin";
				}
				return _skin;
			}
			set { _skin = value; }
		}

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }

		/// <summary>
		/// Always false, and the slider below returns its value unchanged, since no input reaches
		/// this stub; Unity returns true on a click and the dragged value.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}
	}
}
