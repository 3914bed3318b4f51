// Stand-in for UnityEngine.Material and Shader (Unity engine): properties are kept by name, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		// one Shader per name, as the built-in shaders are always there
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || !s) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		// copied on write, so a shallow copy (Instantiate) never shares changes with its original
		Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer instanceOf;   // the renderer whose `material` made this copy

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = source.props; name = source.name; }

		public Color color { get { return (Color)Get("_Color", Color.white); } set { Set("_Color", value); } }
		public Texture mainTexture { get { return (Texture)Get("_MainTex", null); } set { Set("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return (Vector2)Get("_MainTex_Offset", Vector2.zero); } set { Set("_MainTex_Offset", value); } }
		public Vector2 mainTextureScale { get { return (Vector2)Get("_MainTex_Scale", Vector2.one); } set { Set("_MainTex_Scale", value); } }
		public void SetTexture(string name, Texture value) { Set(name, value); }
		public void SetFloat(string name, float value) { Set(name, value); }

		object Get(string n, object def) { object v; return props.TryGetValue(n, out v) ? v : def; }
		void Set(string n, object v) { props = new Dictionary<string, object>(props); props[n] = v; }
	}
}
