// Stand-in for UnityEngine.GUI, GUILayout, Gizmos and Cursor (Unity engine): nothing is drawn, buttons are never pressed, state is kept.
namespace UnityEngine
{
	public enum CursorLockMode { None = 0, Locked = 1 }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;
		internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
	}

	public static class Gizmos
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
