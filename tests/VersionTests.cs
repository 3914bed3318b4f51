using System;
using System.Diagnostics;
using System.Threading;
using AppodealAds.Unity.Api;
using UnityEngine;
using Xunit;

/// <summary>Version check, update prompt and ads. The check and the ads count wall-clock time.</summary>
public class VersionTests : IDisposable
{
	VersionServer server;

	/// <summary>The version server on a loopback address of its own (runs side by side do not meet), the game pointed at it.</summary>
	void Serve(int minBuild)
	{
		string ip = "127.0." + new System.Random().Next(1, 255) + "." + new System.Random().Next(1, 255);
		Environment.SetEnvironmentVariable(ServerUDP.addressSetting, ip);
		server = new VersionServer(minBuild, ip);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable(ServerUDP.addressSetting, null);
		if (server != null)
			server.Dispose();
	}

	/// <summary>Frames paced to the wall clock until done (at most 15 s).</summary>
	static bool RunUntil(Func<bool> done)
	{
		Stopwatch w = Stopwatch.StartNew();
		while (!done() && w.Elapsed.TotalSeconds < 15)
		{
			Host.Frame();
			Thread.Sleep(15);
		}
		return done();
	}

	static AskBoxUI Prompt() { AskBoxUI[] a = UnityEngine.Object.FindObjectsOfType<AskBoxUI>(); return a.Length > 0 ? a[0] : null; }

	/// <summary>The server's minimum is newer: ads start (their video pays), the prompt asks, No shows a paying video.</summary>
	[Fact]
	public void OldBuildIsPromptedAndNoPaysARewardedVideo()
	{
		Serve(11);
		SceneBuilder.Build(StartTests.NewPrefs());
		Assert.True(RunUntil(() => Prompt() != null), "no update prompt");
		Assert.Equal("upMsg", Prompt().msg.text);
		Assert.Contains("initialize 129", Appodeal.calls);
		Assert.Equal(5000, Money.Count);

		Prompt().Cansel();
		Assert.Equal(10000, Money.Count);
	}

	[Fact]
	public void OlderMinimumShowsNothing()
	{
		Serve(9);
		SceneBuilder.Build(StartTests.NewPrefs());
		Assert.True(RunUntil(() => BuildVersion.me.isRecive() && nTime.Ms - Loading.loadingFinish > 5500f));
		Host.Frame();
		Assert.Equal(9, BuildVersion.me.minVersion);
		Assert.False(BuildVersion.me.isOldVersion());
		Assert.Null(Prompt());
		Assert.Empty(Appodeal.calls);
	}

	[Fact]
	public void NoReplyIsNotOld()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		Assert.False(BuildVersion.me.isRecive());
		Assert.False(BuildVersion.me.isOldVersion());
		Assert.Equal("b 10 m 0", scene.Find("BuildVersionUI").GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Empty(Appodeal.calls);
	}

	[Fact]
	public void ReleaseCheckRefusesTestingOrConfirm()
	{
		Ads ads = SceneBuilder.Build(StartTests.NewPrefs()).Find("Ads").GetComponent<Ads>();
		Assert.True(ads.CheckOnRelease());
		ads.Testing = true;
		Assert.False(ads.CheckOnRelease());
		ads.Testing = false;
		ads.Confirm = true;
		Assert.False(ads.CheckOnRelease());
	}
}
