using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DamageTests
{
	static SceneBuilder scene;

	/// <summary>The scene's parked DamageCar, a second after the start.</summary>
	static CarControl ParkedCar()
	{
		scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		return scene.Find("DamageCar").GetComponent<CarControl>();
	}

	/// <summary>Player 1 gets into the DamageCar beside it (EnterToVehice, F).</summary>
	static CarControl PlayerCar()
	{
		CarControl car = ParkedCar();
		Input.SetKey(KeyCode.F, true);
		Host.Frame();
		Input.SetKey(KeyCode.F, false);
		Host.Frame();
		Assert.Same(car, SceneBuilder.Player(0).current);
		return car;
	}

	/// <summary>As WeaponRoket: a rocket flying in from ahead hits the front.</summary>
	static bool Rocket(CarControl car)
	{
		Vector3 pos = car.transform.position + car.transform.rotation * new Vector3(0, 0.5f, 2.1f);
		car.GetComponent<CarDamage>().Roket(pos, car.transform.forward);
		return car.MinusLive(pos, 36, null, Bonus.BonusType.BonusRoket);
	}

	/// <summary>The deepest dent of the body: its vertices against the mesh as built.</summary>
	static float Dent(CarControl car)
	{
		Vector3[] now = car.GetComponentInChildren<CarDamageMesh>().GetComponent<MeshFilter>().sharedMesh.vertices;
		return SceneBuilder.carBodyMesh.vertices.Select((v, i) => (now[i] - v).magnitude).Max();
	}

	static CarWindow.State Window(CarControl car, string name)
	{
		CarWindow w = car.windows.First(x => x.name == "Window_" + name);
		return (CarWindow.State)typeof(CarWindow).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
	}

	/// <summary>A car driven hard into the fence is dented and its windscreen breaks (glass flies); fixing restores both.</summary>
	[Fact]
	public void HardHitDentsAndBreaksTheWindscreenAndFixRestores()
	{
		CarControl car = ParkedCar();
		Vector3 fence = scene.Find("Fence").transform.position;
		car.transform.position = new Vector3(fence.x, 0.65f, fence.z - 3);
		car.body.velocity = car.transform.forward * 12;
		Host.Frames(30);

		Assert.True(Dent(car) > 0.1f, "dent " + Dent(car));
		Assert.Equal(CarWindow.State.Destroed, Window(car, "Front"));
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "GlassBig(Clone)" && p.isPlaying);

		car.FixIt();
		Host.Frame();
		Assert.Equal(0, Dent(car));
		Assert.All(new[] { "Front", "Back", "Left", "Right" }, w => Assert.Equal(CarWindow.State.Normal, Window(car, w)));
	}

	/// <summary>
	/// Health at zero wrecks player 1's car (no drive, the camera freezes on it); after the
	/// wreck time it is back with full health as a ghost, and after 2 s it is a plain car again.
	/// </summary>
	[Fact]
	public void DeathWrecksTheCarThenItComesBackAsAGhostWithFullHealth()
	{
		CarControl car = PlayerCar();
		Host.Frames(60);   // the camera settles behind the car
		Transform cam = SceneBuilder.Player(0).unityCam.transform;
		Material paint = car.GetComponentInChildren<CarDamageMesh>().GetComponent<MeshRenderer>().sharedMaterial;
		car.live = 10;
		Assert.True(Rocket(car));
		Assert.NotNull(car.kill);
		Assert.Equal(0, car.live);

		Vector3 at = car.transform.position;
		float camY = cam.position.y;
		Input.SetKey(KeyCode.W, true);
		Host.Frames(60);
		Input.SetKey(KeyCode.W, false);
		Assert.True((car.transform.position - at).magnitude < 0.1f, "a wreck drove to " + car.transform.position);
		Assert.True(cam.position.y > camY + 0.5f, "camera did not rise: " + camY + " -> " + cam.position.y);
		Assert.True(Vector3.Dot(cam.forward, (car.transform.position - cam.position).normalized) > 0.99f, "camera looks away");

		Host.Frames(150);   // 3.5 s after the kill
		Assert.Null(car.kill);
		Assert.Equal(100, car.live);
		Assert.NotNull(car.resp);
		Assert.Equal(LayerMask.NameToLayer("CarRespaum"), car.gameObject.layer);
		Assert.Same(RaceSettings.me.RespauMaterial, car.GetComponentInChildren<CarDamageMesh>().GetComponent<MeshRenderer>().sharedMaterial);

		Host.Frames(130);
		Assert.False(car.resp);
		Assert.Equal(LayerMask.NameToLayer("Car"), car.gameObject.layer);
		Assert.Same(paint, car.GetComponentInChildren<CarDamageMesh>().GetComponent<MeshRenderer>().sharedMaterial);
	}

	/// <summary>The shield (CarBron.Use, as the bron bonus does) blocks rockets and mines while shown; once it fades they hurt again.</summary>
	[Fact]
	public void ShieldBlocksRocketsAndMinesWhileShown()
	{
		CarControl car = ParkedCar();
		car.bron.Use();
		Assert.False(Rocket(car));
		car.GetComponent<CarDamage>().Mine(car.transform.position);
		car.MinusLive(car.transform.position, 25, null, Bonus.BonusType.BonusMine);
		Host.Frame();
		Assert.Equal(85, car.live);
		Assert.Equal(0, Dent(car));
		Assert.Equal(CarWindow.State.Normal, Window(car, "Front"));

		Host.Frames(250);   // the shield hides after 4 s
		Rocket(car);
		Host.Frame();
		Assert.Equal(49, car.live);
		Assert.True(Dent(car) > 0.1f);
		Assert.Equal(CarWindow.State.Destroed, Window(car, "Front"));
	}

	/// <summary>A respawned car stays a ghost past 2 s while another car overlaps it, and turns plain once that one moves off.</summary>
	[Fact]
	public void GhostStaysWhileAnotherCarOverlapsIt()
	{
		CarControl car = PlayerCar();
		car.live = 1;
		Rocket(car);
		Host.Frames(200);
		Assert.NotNull(car.resp);

		CarControl other = Object.Instantiate(scene.carPrefab).GetComponent<CarControl>();
		other.transform.position = car.transform.position + new Vector3(1.5f, 0, 1);
		Host.Frames(150);
		Assert.NotNull(car.resp);

		other.transform.position += new Vector3(6, 0, 0);
		other.body.WakeUp();
		Host.Frames(2);
		Assert.False(car.resp);
	}

	/// <summary>While wrecked a car takes no more damage and is not killed twice; one without input is restored where it stands.</summary>
	[Fact]
	public void NoSecondKillWhileWreckedAndAParkedWreckIsRestoredInPlace()
	{
		CarControl car = ParkedCar();
		Vector3 at = car.transform.position;
		car.live = 30;
		Assert.True(Rocket(car));
		Assert.False(Rocket(car));
		Assert.Equal(0, car.live);
		Assert.Equal(1, car.dead_count);
		Assert.Single(car.GetComponents<CarKill>());

		Host.Frames(200);
		Assert.Null(car.kill);
		Assert.Equal(100, car.live);
		Assert.Null(car.resp);
		Assert.Equal(0, Dent(car));
		Assert.True((car.transform.position - at).magnitude < 0.1f);
	}
}
