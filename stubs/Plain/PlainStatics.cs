// Stand-in helper (Unity engine state): puts the plain parts' statics back to their start state, for Host.Reset to call.
using UnityEngine.VR;

namespace UnityEngine
{
	internal static class PlainStatics
	{
		internal static void Reset()
		{
			RenderSettings.Reset();
			QualitySettings.Reset();
			Cursor.Reset();
			Gizmos.matrix = Matrix4x4.identity;
			VRSettings.enabled = false;
			AppodealAds.Unity.Api.Appodeal.Reset();
		}
	}
}
