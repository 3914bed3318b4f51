// Stand-in for UnityEngine.Analytics and UnityEngine.VR (Unity engine): events are logged to the console, VR is off.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
		}
	}
}

namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static bool enabled;
	}
}
