// Stand-in for UnityEngine.Resources (Unity engine): every live Object, assets included.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var r = new List<T>();
			foreach (Object o in Object.all) if (o is T && !o.destroyed) r.Add((T)o);
			return r.ToArray();
		}
	}
}
