using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	/// <summary>A PlayerPrefs file of its own for each test, in the temp folder.</summary>
	internal static string NewPrefs()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests");
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, Guid.NewGuid().ToString("N") + ".prefs");
	}

	/// <summary>The exceptions the engine logged while run ran (a script's exception is logged and the loop goes on, as in Unity).</summary>
	internal static string LoggedExceptions(Action run)
	{
		TextWriter was = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { run(); }
		finally { Console.SetError(was); }
		return string.Join("\n", Array.FindAll(log.ToString().Split('\n'), l => l.StartsWith("Exception:")));
	}

	/// <summary>Player 1 gets a person at Only_Player1, on the ground, and its camera looks at it.</summary>
	[Fact]
	public void StartSpawnsPlayer1AtItsPointWithTheCameraOnIt()
	{
		SceneBuilder scene = SceneBuilder.Build(NewPrefs());
		Host.Frames(60);

		InputControl input = SceneBuilder.Player(0);
		Assert.NotNull(input);
		PlayerControl person = Assert.IsAssignableFrom<PlayerControl>(input.current);
		Vector3 p = person.transform.position;
		Vector3 spawn = scene.Find("Only_Player1").transform.position;
		Assert.True(new Vector2(p.x - spawn.x, p.z - spawn.z).magnitude < 0.1f, "person at " + p + ", spawn at " + spawn);
		Assert.True(Mathf.Abs(p.y) < 0.1f, "person not on the ground: " + p);

		Transform cam = input.unityCam.transform;
		Vector3 toPerson = p + Vector3.up - cam.position;
		Assert.InRange(toPerson.magnitude, 1f, 15f);
		Assert.True(Vector3.Dot(cam.forward, toPerson.normalized) > 0.9f, "camera at " + cam.position + " looks along " + cam.forward);
	}
}
