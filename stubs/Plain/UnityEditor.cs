// Stand-in for the UnityEditor namespace (Unity editor): src only imports it (TexSizes); no editor type is called, so it holds nothing public.
namespace UnityEditor
{
	// keeps the namespace present in the assembly
	static class EditorNamespace { }
}
