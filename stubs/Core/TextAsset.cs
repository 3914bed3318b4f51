// Stand-in for UnityEngine.TextAsset (Unity engine): a text file shipped with the game, made by the host.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}
}
