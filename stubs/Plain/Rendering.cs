// Stand-in for UnityEngine.Rendering (Unity engine): command buffers that record nothing, and the rendering enums and SH probe type.
namespace UnityEngine.Rendering
{
	public enum CameraEvent { AfterEverything = 21 }
	public enum ShadowCastingMode { Off = 0, On = 1, ShadowsOnly = 3 }
	public enum AmbientMode { Skybox = 0 }
	public enum DefaultReflectionMode { Skybox = 0 }

	// the ambient light probe: a plain value that is only copied around
	public struct SphericalHarmonicsL2 { }

	// nothing is drawn, so the commands are not kept
	public class CommandBuffer
	{
		public string name = "";
		public void Clear() { }
		public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public void SetGlobalMatrix(string name, Matrix4x4 value) { }
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) { }
	}
}
