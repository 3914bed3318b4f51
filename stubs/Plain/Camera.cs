// Stand-in for UnityEngine.Camera (Unity engine): settings are kept, nothing is drawn; matrices and point mapping are real math.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredShading = 3 }
	public enum DepthTextureMode { None = 0, DepthNormals = 2 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic, hdr, useOcclusionCulling = true;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;
		float _aspect = -1f;   // below 0: follows the target's size
		List<KeyValuePair<CameraEvent, CommandBuffer>> buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		// the enabled, active camera tagged MainCamera (null when there is none)
		public static Camera main
		{
			get { foreach (Camera c in Object.AllLive<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; return null; }
		}
		// the camera being rendered: nothing is ever rendered here
		public static Camera current { get { return null; } }

		// the path asked for; UsePlayerSettings gives Forward
		public RenderingPath actualRenderingPath { get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; } }

		// the whole screen, or the target texture
		float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect
		{
			get { return _aspect >= 0f ? _aspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
			set { _aspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
		}
		// view space looks down -Z: the inverse of the camera's pose (no scale), Z flipped
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		// p in pixels, p.z the distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorld(p.x / pixelWidth, p.y / pixelHeight, p.z);
		}
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorld(v.x, v.y, nearClipPlane);
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}

		Vector3 ViewportToWorld(float vx, float vy, float z)
		{
			float hy = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((vx * 2f - 1f) * hy * aspect, (vy * 2f - 1f) * hy, z);
			return transform.position + transform.rotation * local;
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
		}
		public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
		{
			List<CommandBuffer> r = new List<CommandBuffer>();
			foreach (var b in buffers) if (b.Key == evt) r.Add(b.Value);
			return r.ToArray();
		}
	}
}
