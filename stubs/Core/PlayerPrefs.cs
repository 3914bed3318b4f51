// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keys kept in the file the host names (Host.Reset), written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> keys = new Dictionary<string, object>();

		public static bool HasKey(string key) { return keys.ContainsKey(key); }
		public static int GetInt(string key, int def = 0) { object v; return keys.TryGetValue(key, out v) && v is int ? (int)v : def; }
		public static string GetString(string key, string def = "") { object v; return keys.TryGetValue(key, out v) && v is string ? (string)v : def; }
		/// <summary>
		/// Each set or delete writes the whole file here; Unity keeps changes in memory until Save
		/// is called or the player quits.
		/// </summary>
		public static void SetInt(string key, int v) { keys[key] = v; Save(); }
		public static void SetString(string key, string v) { keys[key] = v ?? ""; Save(); }
		public static void DeleteKey(string key) { keys.Remove(key); Save(); }

		// one line per key: type letter, tab, escaped key, tab, escaped value
		public static void Save()
		{
			if (path == null) return;
			var sb = new StringBuilder();
			foreach (var kv in keys)
			{
				string t = kv.Value is int ? "i" : "s";
				sb.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(kv.Value.ToString())).Append('\n');
			}
			File.WriteAllText(path, sb.ToString());
		}

		internal static void Load(string prefsPath)
		{
			path = prefsPath;
			keys.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string v = Unesc(p[2]);
				keys[Unesc(p[1])] = p[0] == "i" ? (object)int.Parse(v) : v;
			}
		}

		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unesc(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
