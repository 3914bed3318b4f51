// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity engine): input state the host sets between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector2 mouseDelta;
		static Touch[] touchList = new Touch[0];
		static string[] joysticks = new string[0];

		public static Vector3 mousePosition { get; private set; }
		public static bool touchSupported;

		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }

		// "Mouse X"/"Mouse Y" also carry this frame's mouse movement (0.1 per pixel); other names as set by SetAxis
		public static float GetAxis(string name)
		{
			float v;
			axes.TryGetValue(name, out v);
			if (name == "Mouse X") v += mouseDelta.x * 0.1f;
			if (name == "Mouse Y") v += mouseDelta.y * 0.1f;
			return v;
		}
		/// <summary>
		/// This stub gives the same value as GetAxis; in Unity only GetAxis applies smoothing to
		/// keyboard and joystick axes.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int i) { return touchList[i]; }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

		// --- stand-in setters for the host ---
		public static void SetKey(KeyCode k, bool pressed)
		{
			if (pressed) { if (held.Add(k)) down.Add(k); }
			else held.Remove(k);
		}
		public static void SetMouseButton(int b, bool pressed) { SetKey(KeyCode.Mouse0 + b, pressed); }
		public static void SetMousePosition(Vector3 p) { mouseDelta += (Vector2)(p - mousePosition); mousePosition = p; }
		public static void SetAxis(string name, float v) { axes[name] = v; }
		public static void SetTouches(params Touch[] t) { touchList = (Touch[])t.Clone(); }
		public static void SetJoystickNames(params string[] names) { joysticks = (string[])names.Clone(); }

		internal static void EndFrame() { down.Clear(); mouseDelta = Vector2.zero; }
		internal static void Reset()
		{
			held.Clear(); EndFrame(); axes.Clear(); touchList = new Touch[0]; joysticks = new string[0];
			mousePosition = Vector3.zero; touchSupported = false;
		}
	}
}
