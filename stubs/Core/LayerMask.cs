// Stand-in for UnityEngine.LayerMask (Unity engine): layer names get indices from 8 up as they are first named.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		// kept across Host.Reset: the game caches the indices in static fields
		public static int NameToLayer(string name)
		{
			if (name == null) return -1;
			int i = names.IndexOf(name);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(name);
			return names.Count - 1;
		}
	}
}
