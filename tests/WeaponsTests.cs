using UnityEngine;
using Xunit;

public class WeaponsTests
{
	static void Tap(KeyCode k)
	{
		Input.SetKey(k, true);
		Host.Frames(1);
		Input.SetKey(k, false);
		Host.Frames(1);
	}

	/// <summary>Player 1 steps beside "Car" and gets in with the enter key.</summary>
	static CarControl Drive(SceneBuilder scene)
	{
		Host.Frames(60);
		InputControl input = SceneBuilder.Player(0);
		CarControl car = scene.Find("Car").GetComponent<CarControl>();
		input.current.transform.position = car.transform.position + new Vector3(-2, -0.65f, 0);
		Tap(KeyCode.F);
		Assert.Same(car, input.current);
		return car;
	}

	/// <summary>Gun, rockets and mines from the car's WeaponeSetup children, as the wheel fills them.</summary>
	static void Arm(CarControl car)
	{
		foreach (WeaponeSetup s in car.GetComponentsInChildren<WeaponeSetup>())
			if (!(s.SelectPrefab is WeaponeAzot1))
				s.Create();
	}

	/// <summary>Holds Select, moves the mouse towards the item until the wheel shows it, lets go (unless letGo is false).</summary>
	static void PickOnWheel(string name, bool letGo = true)
	{
		WeaponeSelect wheel = SceneBuilder.Player(0).weaponeSelect;
		Input.SetKey(KeyCode.Q, true);
		Host.Frames(1);
		Assert.Equal(0, Time.timeScale);
		WeaponeSelectItem item = wheel.transform.Find(name).GetComponent<WeaponeSelectItem>();
		Vector2 dir = item.rect.anchoredPosition.normalized;
		Input.SetAxis("Mouse X", dir.x * 3);
		Input.SetAxis("Mouse Y", dir.y * 3);
		for (int i = 0; i < 60 && wheel.txt.text != name; i++)
			Host.Frames(1);
		Assert.Equal(name, wheel.txt.text);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse Y", 0);
		if (!letGo)
			return;
		Input.SetKey(KeyCode.Q, false);
		Host.Frames(1);
		Assert.Equal(1, Time.timeScale);
	}

	/// <summary>Held fire empties the gun into the car ahead: 3 health a hit, a kill at zero, and the empty gun hands on.</summary>
	[Fact]
	public void GunKillsTheCarAheadAndHandsTheSelectionOnWhenEmpty()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = Drive(scene);
		CarControl target = scene.Find("TargetCar").GetComponent<CarControl>();
		Arm(car);
		Weapone gun = car.GetWeapone(Weapone.Type.CarBullet);
		Assert.True(gun.isNowSelect);
		Assert.Equal(30, gun.itemCount);

		Tap(KeyCode.LeftControl);
		Host.Frames(10);
		Assert.Equal(29, gun.itemCount);
		Assert.Equal(82, target.live);

		Input.SetKey(KeyCode.LeftControl, true);
		Host.Frames(240);
		Assert.Equal(0, gun.itemCount);
		Assert.True(target.kill);
		Assert.Equal(1, target.dead_count);
		Assert.Equal(1, car.kill_count);
		Assert.InRange(Object.FindObjectsOfType<WeaponeBullet>().Length, 1, 2);   // spent bullets are reused
		// The fullest other weapon takes the selection (rockets and mines hold 4: the earlier wins).
		Assert.False(gun.isNowSelect || gun.gameObject.activeSelf);
		Assert.True(car.GetWeapone(Weapone.Type.CarRocket).isNowSelect);
	}

	/// <summary>The wheel pauses the game; Car_Fix is paid from Money; with too little the escape menu's money page opens.</summary>
	[Fact]
	public void WheelFixIsPaidOrOpensTheMoneyPage()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Drive(scene);
		Money.Add(300, "test");
		PickOnWheel("Car_Fix");
		Assert.Equal(100, Money.Count);
		Assert.False(MenuEsc.me);

		PickOnWheel("Car_Fix");
		Assert.Equal(100, Money.Count);
		Assert.True(MenuEsc.me.pages[MenuEsc.pageMoney].activeSelf);
		Assert.True(Cursor.visible);
		Tap(KeyCode.Escape);
		Assert.False(MenuEsc.me);
		Assert.False(Cursor.visible);

		Money.Add(200, "test");
		PickOnWheel("Car_Catapulta");   // thrown out ahead, flying on forward until it lands
		Host.Frames(30);
		Assert.True(SceneBuilder.Player(0).current.transform.position.z > scene.Find("Car").transform.position.z + 4.5f);
	}

	/// <summary>
	/// The weapon wheel across scene loads (a second Build): a pick made before is not paid again, a wheel held
	/// open is paid once, and the next scene's wheel opens.
	/// </summary>
	[Fact]
	public void WheelPicksArePaidOnceAndItOpensAfterTheSceneIsLoadedAgain()
	{
		string prefs = StartTests.NewPrefs();
		SceneBuilder.Build(prefs);
		Host.Frames(60);
		Money.Add(300, "test");
		PickOnWheel("Human_Skin");
		SceneBuilder.Build(prefs);
		Host.Frames(60);
		Assert.Equal(200, Money.Count);
		PickOnWheel("Human_Skin", false);
		SceneBuilder.Build(prefs);
		Host.Frames(60);
		Assert.Equal(100, Money.Count);
		PickOnWheel("Human_Faint");
	}

	/// <summary>A rocket flies straight without a target and turns onto the car in to_fire.</summary>
	[Fact]
	public void RocketHomesOnToFire()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = Drive(scene);
		CarControl target = scene.Find("TargetCar").GetComponent<CarControl>();
		car.transform.position += new Vector3(-6, 0, 0);
		Arm(car);
		Weapone rockets = car.GetWeapone(Weapone.Type.CarRocket);

		rockets.Fire();
		Host.Frames(200);
		Assert.Equal(85, target.live);

		car.to_fire = target;
		rockets.Fire();
		Host.Frames(200);
		Assert.Equal(2, rockets.itemCount);
		Assert.Equal(85 - 36, target.live);
		Assert.Single(Object.FindObjectsOfType<WeaponRoket>());   // the spent rocket is reused
	}

	/// <summary>A mine spares everyone while the car that dropped it is over it, then hurts the next car to touch it; a kill is the dropping car's.</summary>
	[Fact]
	public void MineWaitsUntilItsLayerHasLeft()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = Drive(scene);
		CarControl target = scene.Find("TargetCar").GetComponent<CarControl>();
		Arm(car);
		car.GetWeapone(Weapone.Type.CarMine).Fire();
		WeaponMine mine = Object.FindObjectsOfType<WeaponMine>()[0];
		Assert.Equal(0, mine.transform.position.y, 2);
		target.transform.position = car.transform.position + new Vector3(0.5f, 0, 0);
		Host.Frames(10);
		Assert.Equal(85, car.live);
		Assert.Equal(85, target.live);

		car.transform.position += new Vector3(0, 0, 10);
		target.transform.position += new Vector3(0, 0, -10);
		Host.Frames(10);
		target.transform.position += new Vector3(0, 0, 10);
		Host.Frames(10);
		Assert.Equal(85 - 25, target.live);
		Assert.Equal(85, car.live);
		Assert.False(mine.enabled);

		target.live = 20;   // the next mine (drops are 0.8 s apart) kills it: the kill is the dropping car's
		car.Align(car.transform.position, car.transform.rotation);   // the body's cached position follows the moves above
		Host.Frames(30);
		car.GetWeapone(Weapone.Type.CarMine).Fire();
		Host.Frames(10);
		car.transform.position += new Vector3(0, 0, 10);
		Host.Frames(10);
		target.transform.position += new Vector3(0, 0, 10);
		Host.Frames(10);
		Assert.True(target.kill);
		Assert.Equal(1, car.kill_count);
	}

	/// <summary>The gun, rocket and mine cases again, each in a scene loaded after the one before (a second Build): the spent bullets, rockets and mines of the scene before are not taken for reuse.</summary>
	[Fact]
	public void WeaponsWorkAfterTheSceneIsLoadedAgain()
	{
		for (int load = 0; load < 2; load++)
		{
			GunKillsTheCarAheadAndHandsTheSelectionOnWhenEmpty();
			RocketHomesOnToFire();
			MineWaitsUntilItsLayerHasLeft();
		}
	}

	/// <summary>Nitro bought on the wheel doubles the drive while it burns (2.5 s), then ends.</summary>
	[Fact]
	public void NitroDoublesTheDriveUntilItEnds()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = Drive(scene);
		Host.Frames(120);   // nitro shows for 2.5 s of game time from its last use (0 at first)
		Money.Add(300, "test");
		PickOnWheel("Car_Nitro");
		Weapone nitro = car.GetWeapone(Weapone.Type.CarAzot);
		Assert.Equal(5, nitro.itemCount);

		Tap(KeyCode.LeftShift);
		Assert.Equal(2, car.azot_mul);
		Assert.Equal(4, nitro.itemCount);
		Host.Frames(120);
		Assert.Equal(2, car.azot_mul);
		Host.Frames(60);
		Assert.Equal(1, car.azot_mul);
	}
}
