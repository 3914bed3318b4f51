using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Garage and showroom, driven through the UI controls' own methods.</summary>
public class GarageTests
{
	static readonly Color red = new Color(1, 0, 0);

	/// <summary>A new run on prefs; CarSell's bought list is static, as in a fresh process it starts empty.</summary>
	static SceneBuilder Run(string prefs)
	{
		CarSell.alreadyBuy.Clear();
		SceneBuilder scene = SceneBuilder.Build(prefs);
		Host.Frames(30);
		return scene;
	}

	/// <summary>A car of the prefab named name, made and put down as a delivery does.</summary>
	static CarControl MakeCar(string name, Vector3 pos)
	{
		TrafficItem item = ControlArray.byType(ControlArray.Type.Car).GetOrCreate(null, name);
		item.EnalbeCar(null, pos, Quaternion.Euler(0, -90, 0));
		Host.Frames(2);
		return (CarControl)item.control;
	}

	/// <summary>Player 1 takes a new "Car" 12 m east of the garage and drives west into it.</summary>
	static CarGarageUI DriveIntoGarage(bool withPaint = true)
	{
		CarControl car = MakeCar("Car", SceneBuilder.garagePos + new Vector3(12, 0, 0));
		if (!withPaint)
			Object.DestroyImmediate(car.GetComponent<CarPaintItems>());
		SceneBuilder.Player(0).SetCurrent(car);
		Input.SetKey(KeyCode.W, true);
		for (int i = 0; i < 300 && CarGarageUI.createdCount == 0; i++)
			Host.Frame();
		Input.SetKey(KeyCode.W, false);
		Host.Frames(2);
		Assert.Equal(1, CarGarageUI.createdCount);
		Assert.Same(car, CarGarageUI.lastCreate.car);
		return CarGarageUI.lastCreate;
	}

	/// <summary>A mouse click on the control named name (a paint sprite cell by its sprite's name).</summary>
	static void Click(Component ui, string name)
	{
		ui.GetComponentsInChildren<MenuButton>().First(b => b.name == name || b is CarPaintSprite && ((CarPaintSprite)b).sprite && ((CarPaintSprite)b).sprite.name == name).MakeActive(true);
		Host.Frame();
	}

	static void AddLayer(CarGarageUI ui, string sprite)
	{
		Click(ui, "PaintAdd");
		Click(ui, sprite);
	}

	/// <summary>The garage opens for the car driven in; its colour and paint layer are kept when it is made again.</summary>
	[Fact]
	public void GarageLookIsKeptWhenTheCarIsMadeAgain()
	{
		string prefs = StartTests.NewPrefs();
		Run(prefs);
		CarGarageUI ui = DriveIntoGarage();
		InputControl input = SceneBuilder.Player(0);
		Assert.True(input.isInputBlocked);
		ui.bodyColor.SetColor(red);
		Click(ui, "Paint");       // no layers yet: the sprite grid opens
		Click(ui, "Star");
		Click(ui, "Finish");
		Host.Frames(2);
		Assert.Equal(0, CarGarageUI.createdCount);
		Assert.False(input.isInputBlocked);
		Assert.True(input.cam.canRoateByMouse);

		Run(prefs);
		CarControl again = MakeCar("Car", Vector3.zero);
		Assert.Equal(red, again.GetComponent<CarMaterial>().body.color);
		Assert.Equal("Star", again.GetComponent<CarPaintItems>().items.Single().sprite.name);
		SceneBuilder.Player(0).SetCurrent(again);   // the camera takes its slots, not its paint camera

		// The layer's sprite is gone from the game: the layer loads without it and the look is still saved.
		Run(prefs);
		Resources.FindObjectsOfTypeAll<Sprite>().Single(s => s.name == "Star").name = "OldStar";
		DriveIntoGarage().bodyColor.SetColor(Color.blue);
		Host.Frame();
		Click(CarGarageUI.lastCreate, "Finish");
		Run(prefs);
		Assert.Equal(Color.blue, MakeCar("Car", Vector3.zero).GetComponent<CarMaterial>().body.color);
	}

	/// <summary>A car without paint layers opens the garage too, and its screen runs without errors.</summary>
	[Fact]
	public void GarageOpensForACarWithoutPaint()
	{
		Run(StartTests.NewPrefs());
		CarGarageUI ui = null;
		Assert.Equal("", StartTests.LoggedExceptions(() => { ui = DriveIntoGarage(false); Host.Frames(10); }));
		Click(ui, "Finish");
		Assert.Equal(0, CarGarageUI.createdCount);
	}

	/// <summary>Walking to a showroom spot shows its locked car and price; buying unlocks it for good.</summary>
	[Fact]
	public void BuyingAShowroomCarUnlocksItForGood()
	{
		string prefs = StartTests.NewPrefs();
		SceneBuilder scene = Run(prefs);
		Money.Add(30000, "test");
		CarSellUI ui = StepToSpot(scene);
		CarControl sport = ShownCar("Sport");
		Assert.True(sport.isLocked);
		Assert.Equal("20 000 $", ui.cost.text);
		Click(ui, "Buy");
		Assert.Equal(10000, Money.Count);
		Assert.False(sport.isLocked);
		Assert.Null(Object.FindObjectsOfType<CarSellUI>().FirstOrDefault());
		Assert.Equal("Sport", PlayerPrefs.GetString("CarSell"));

		scene = Run(prefs);
		Assert.Null(StepToSpot(scene));
		Assert.False(ShownCar("Sport").isLocked);
		Assert.True(ShownCar("Jeep").isLocked);
	}

	/// <summary>Player 1's person steps onto the Sport spot (inside the showroom area); the buy menu it opens, or null.</summary>
	static CarSellUI StepToSpot(SceneBuilder scene)
	{
		Control person = SceneBuilder.Player(0).current;
		person.transform.position = scene.Find("Showroom").transform.TransformPoint(new Vector3(-4, 0, -2));
		Host.Frames(5);
		return Object.FindObjectsOfType<CarSellUI>().FirstOrDefault();
	}

	static CarControl ShownCar(string name)
	{
		return Object.FindObjectsOfType<CarControl>().Single(c => c.name == name);
	}

	/// <summary>With too little money Buy does nothing: the menu stays, the car stays locked, nothing is saved.</summary>
	[Fact]
	public void BuyWithTooLittleMoneyDoesNothing()
	{
		SceneBuilder scene = Run(StartTests.NewPrefs());
		Money.Add(19999, "test");
		CarSellUI ui = StepToSpot(scene);
		Click(ui, "Buy");
		Assert.Equal(19999, Money.Count);
		Assert.True(ui);
		Assert.True(ShownCar("Sport").isLocked);
		Assert.False(PlayerPrefs.HasKey("CarSell"));
	}

	/// <summary>
	/// Layers move one step (not past the end), select next/previous wraps around, and deleting
	/// the last layer leaves the layer editor.
	/// </summary>
	[Fact]
	public void PaintLayersMoveSelectWrapAndDeleteTheLast()
	{
		Run(StartTests.NewPrefs());
		CarGarageUI ui = DriveIntoGarage();
		Click(ui, "Paint");
		Click(ui, "Star");
		AddLayer(ui, "Flame");
		AddLayer(ui, "Skull");
		System.Func<string> order = () => string.Join(" ", ui.carPaint.items.Select(i => i.sprite.name));
		Assert.Equal("Skull", ui.editItem.sprite.name);
		Click(ui, "PaintUp");       // already at the end
		Assert.Equal("Star Flame Skull", order());
		Click(ui, "PaintDown");
		Assert.Equal("Star Skull Flame", order());
		Click(ui, "PaintNext");
		Click(ui, "PaintNext");     // past the end: back to the first
		Assert.Equal("Star", ui.editItem.sprite.name);
		Click(ui, "PaintPrev");     // before the first: the last
		Assert.Equal("Flame", ui.editItem.sprite.name);

		Click(ui, "PaintDelete");
		Click(ui, "PaintDelete");
		Assert.Equal("Star", ui.editItem.sprite.name);
		Click(ui, "PaintDelete");
		Assert.Empty(ui.carPaint.items);
		Assert.Null(ui.editItem);
		Assert.False(ui.paintFinish.gameObject.activeInHierarchy);   // the layer editor is left
	}
}
