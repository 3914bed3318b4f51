using System;
using System.Diagnostics;
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Version check and ads: the --version-server option, real-time waiting (the check
/// and the ads count wall-clock time), focus, and the version state.
/// </summary>
static partial class Program
{
	static VersionServer versionServer;

	/// <summary>--version-server MINBUILD: the game's version server on this machine answers MINBUILD.</summary>
	static void VersionServerOption(string minBuild)
	{
		Environment.SetEnvironmentVariable(ServerUDP.addressSetting, "127.0.0.1");
		versionServer = new VersionServer(int.Parse(minBuild));
	}

	/// <summary>wait SECONDS: frames of 1/60 s paced to the wall clock for that long.</summary>
	static void Wait(string[] a)
	{
		Stopwatch w = Stopwatch.StartNew();
		for (int i = 1; w.Elapsed.TotalSeconds < Float(a, 1); i++)
		{
			Frames(1);
			int ahead = (int)(i * 1000 / 60f - w.ElapsedMilliseconds);
			if (ahead > 0)
				System.Threading.Thread.Sleep(ahead);
		}
	}

	/// <summary>focus in|out: the game window gains or loses focus.</summary>
	static void Focus(string[] a)
	{
		Host.ApplicationFocus(a[0] == "in");
		Frames(1);
	}

	static void VersionState()
	{
		BuildVersion v = BuildVersion.me;
		Image badge = scene.Find("BuildVersionUI").GetComponent<Image>();
		string colour = badge.color.Equals(Color.blue) ? "blue (old)" : badge.color.Equals(Color.green) ? "green (current)" : badge.color.Equals(Color.grey) ? "grey (waiting)" : "red (none)";
		Console.WriteLine("version: badge " + colour + " '" + badge.GetComponentInChildren<Text>().text + "'" +
			(v ? " received " + v.isRecive() + " old " + v.isOldVersion() : "") +
			", ask box " + (UnityEngine.Object.FindObjectsOfType<AskBoxUI>().Length > 0 ? "shown (press AskBoxUI(Clone) AskBoxUI Yes|Cansel)" : "none") +
			(versionServer != null ? ", server requests " + versionServer.requests : "") +
			"\nads: " + string.Join(", ", Appodeal.calls) + "\nmoney " + Money.Count);
	}
}
