// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event, Gizmos): draws nothing and hands back the values it was given; replaces UnityEngine's GUI.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
		repaint = 7
	}

	// Outside OnGUI (which is never called here) there is no current event, as in Unity.
	public sealed class Event
	{
		public EventType type { get; set; }
		public static Event current { get; set; }
	}

	public class GUIStyle
	{
	}

	public sealed class GUILayoutOption
	{
		internal readonly string m_Kind;
		internal readonly float m_Value;
		internal GUILayoutOption(string kind, float value) { m_Kind = kind; m_Value = value; }
	}

	public class GUI
	{
		public static Color color { get; set; } = Color.white;

		/// <summary>
		/// Unity returns true on the frame the button is clicked; with no events here the result is
		/// always false.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { }
		/// <summary>
		/// As with GUI.Button, no click ever arrives, so this never returns true, where Unity would
		/// on a click.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
		}
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }

		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return Clip(text, maxLength); }
		public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return Clip(text, maxLength); }

		static string Clip(string text, int maxLength)
		{
			return text != null && maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
