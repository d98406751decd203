// Stand-in for Unity's Screen and Input: one fixed screen size and no touch, key or mouse input; replaces UnityEngine's display and input.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32
	}

	public enum PrimitiveType
	{
		Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4
	}

	public sealed class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }

		public static Resolution currentResolution
		{
			get { Resolution r = new Resolution(); r.width = width; r.height = height; r.refreshRate = 60; return r; }
		}
	}

	public sealed class Input
	{
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static Touch GetTouch(int index)
		{
			throw new UnityException("Index out of bounds.");
		}

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		/// <summary>
		/// Any axis name gives 0 here; Unity throws an ArgumentException for an axis name that is
		/// not set up in the project's input settings.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
	}
}
