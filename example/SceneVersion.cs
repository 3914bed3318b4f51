using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The version check and the ads: BuildVersion with the build number data, its badge
/// BuildVersionUI, and Ads.
/// </summary>
public partial class SceneBuilder
{
	void VersionPart()
	{
		Root("BuildVersion", Vector3.zero).AddComponent<BuildVersion>().buildVersionAsset = new TextAsset(File.ReadAllText(SrcFile("BuildVersion.xml")));
		GameObject badge = Root("BuildVersionUI", Vector3.zero);
		badge.AddComponent<RectTransform>();
		badge.AddComponent<Image>();
		Child(badge, "Text", Vector3.zero, true).AddComponent<Text>();
		badge.AddComponent<BuildVersionUI>();
		// The game's wall clock starts before Ads reads it (in a fresh program Ads would touch it
		// first, mid-read, and get a start time below 0 that its one-off video never passes).
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(nTime).TypeHandle);
		Root("Ads", Vector3.zero).AddComponent<Ads>();
	}

	/// <summary>A data file of the game, found in src/ beside the program or the current folder.</summary>
	public static string SrcFile(string name)
	{
		foreach (string dir in new[] { System.AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "src", name)))
					return Path.Combine(d.FullName, "src", name);
		throw new FileNotFoundException("src/" + name);
	}
}
