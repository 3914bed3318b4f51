// Stand-in for UnityEngine.SceneManagement (Unity engine): the one scene the host builds.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get { return ""; } }
	}
}
