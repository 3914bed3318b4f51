using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Garage and showroom. Every car of the level gets a look the garage can change
/// (CarMaterial with two body textures, CarPaintItems). The garage ("Garage", a trigger) opens
/// its CarGarageUI prefab for a player's car that drives in; the paint sprites ("CarPaintSprites")
/// fill its sprite grid. The showroom area ("Showroom") shows two cars for sale, "Sport" and
/// "Jeep": prefabs copied from the finished car prefab and added to the cars' ControlArray. Both
/// face west, on player 1's line (z = 20): walking west from the spawn reaches the showroom's
/// Sport spot; the car bought there drives on west into the garage.
/// </summary>
public partial class SceneBuilder
{
	public static readonly Vector3 garagePos = new Vector3(-70, 0, 20);
	public static readonly Vector3 showroomPos = new Vector3(-40, 0, 24);
	static readonly Quaternion facingWest = Quaternion.Euler(0, -90, 0);

	void GaragePart()
	{
		Texture[] textures = { new Texture2D(512, 512) { name = "Plain" }, new Texture2D(512, 512) { name = "Stripes" } };
		foreach (CarControl car in Resources.FindObjectsOfTypeAll<CarControl>())
			CarLook(car.gameObject, textures);

		CarPaintSprites.Folder folder = new CarPaintSprites.Folder { name = "Shapes" };
		foreach (string name in new[] { "Star", "Flame", "Skull", "Stripe" })
		{
			Sprite sp = Sprite.Create(new Texture2D(256, 256), new Rect(0, 0, 256, name == "Stripe" ? 64 : 256), Center);
			sp.name = name;
			folder.sprites.Add(sp);
		}
		Root("CarPaintSprites", Vector3.zero).AddComponent<CarPaintSprites>().folders.Add(folder);

		GameObject garage = Root("Garage", garagePos);
		garage.transform.rotation = facingWest;
		TriggerBox(garage, new Vector3(0, 1.5f, 0), new Vector3(6, 3, 8));
		garage.AddComponent<EventCarGarage>().garageUI = GarageUIPrefab();

		ControlArray cars = named["Cars"].GetComponent<ControlArray>();
		cars.controls = cars.controls.Concat(new[] { SaleCar("Sport", 20), SaleCar("Jeep", 35) }).ToArray();
		GameObject area = Root("Showroom", showroomPos);
		area.transform.rotation = facingWest;
		TriggerBox(area, new Vector3(0, 1, 0), new Vector3(16, 2, 14));
		area.AddComponent<CarSellArea>();
		CarSellUI ui = CarSellUIPrefab();
		SellSpot(area, "Sport", new Vector3(-4, 0, 2), ui);
		SellSpot(area, "Jeep", new Vector3(4, 0, 2), ui);
	}

	static void CarLook(GameObject car, Texture[] textures)
	{
		CarMaterial mat = car.GetComponent<CarMaterial>() ? car.GetComponent<CarMaterial>() : car.AddComponent<CarMaterial>();
		if (mat.textures == null || mat.textures.Length == 0)
			mat.textures = textures;
		if (!car.GetComponent<CarPaintItems>())
		{
			CarPaintItems paint = car.AddComponent<CarPaintItems>();
			paint.CarPaintShader = Shader.Find("CarPaint");
			paint.baseColor = Color.white;
		}
	}

	static void TriggerBox(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = center;
		box.size = size;
	}

	/// <summary>A car prefab for sale: a copy of the car prefab with its name and price (thousands).</summary>
	Control SaleCar(string name, int costK)
	{
		carPrefab.SetActive(false);
		GameObject go = Object.Instantiate(carPrefab);
		carPrefab.SetActive(true);
		Host.MarkAsset(go);
		go.SetActive(true);
		go.name = name;
		go.GetComponent<CarControl>().CostK = costK;
		return go.GetComponent<Control>();
	}

	/// <summary>A showroom spot: the car stands at CarPos; its trigger (the car and 4 m behind it, with the price stand "mesh") opens the buy menu.</summary>
	static void SellSpot(GameObject area, string car, Vector3 pos, CarSellUI ui)
	{
		GameObject go = Child(area, "Sell" + car, pos);
		TriggerBox(go, new Vector3(0, 1, -2), new Vector3(3, 2, 8));
		GameObject carPos = Child(go, "CarPos", Vector3.zero);
		carPos.AddComponent<MeshFilter>();
		carPos.AddComponent<MeshRenderer>();
		Child(go, "mesh", new Vector3(0, 0, -4)).AddComponent<MeshRenderer>();
		CarSell sell = go.AddComponent<CarSell>();
		sell.useUI = ui;
		sell.file_name = car;
	}

	static CarSellUI CarSellUIPrefab()
	{
		GameObject go = Prefab("CarSellUI", true);
		Rect(go, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		go.AddComponent<MenuGroup>();
		CarSellUI ui = go.AddComponent<CarSellUI>();
		ui.cost = Child(go, "Cost", Vector3.zero, true).AddComponent<Text>();
		ui.resume = UIControl<MenuButton>(go, "Resume", 0, 1, ui.Resume);
		UIControl<MenuButton>(go, "Buy", 0, 2, ui.Buy);
		return ui;
	}

	/// <summary>
	/// The garage screen: tabs (Body, Wheel, Paint pages; Fix, Finish) over the pages, the colour
	/// picker and the paint sprite grid, all under one MenuGroup ("GarageRoot").
	/// </summary>
	static CarGarageUI GarageUIPrefab()
	{
		GameObject go = Prefab("GarageUI", true);
		Rect(go, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		GameObject root = Child(go, "GarageRoot", Vector3.zero, true);
		Rect(root, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		root.AddComponent<MenuGroup>();
		CarGarageUI ui = go.AddComponent<CarGarageUI>();
		ui.root = root.GetComponent<RectTransform>();
		ui.camOffset = new Vector3(1.5f, 0, 0);

		// The tabs come first: the first button of the group takes the focus when the garage opens.
		MenuButtonGroup[] tabs = { UIControl<MenuButtonGroup>(root, "Body", 0, 0), UIControl<MenuButtonGroup>(root, "Wheel", 1, 0), UIControl<MenuButtonGroup>(root, "Paint", 2, 0, ui.PaintOnShow) };
		UIControl<MenuButton>(root, "Fix", 3, 0, ui.FixCar);
		UIControl<MenuButton>(root, "Finish", 4, 0, ui.Finish);
		GameObject body = tabs[0].content = GaragePage(root, "BodyPage", true), wheel = tabs[1].content = GaragePage(root, "WheelPage", false), paint = tabs[2].content = GaragePage(root, "PaintPage", false);

		GameObject picker = Child(root, "ColorPicker", Vector3.zero, true);
		Rect(picker, Vector2.one, Vector2.one, Vector2.one, Vector2.zero, new Vector2(256, 128));
		MenuColorPicker colorPicker = picker.AddComponent<MenuColorPicker>();
		picker.SetActive(false);

		ui.bodyColor = GarageColor(body, "BodyColor", 1, colorPicker);
		ui.bodyTextures = GarageText(body, "BodyTexture", 2);
		ui.bodyMettalic = GarageSlider(body, "BodyMetal", 3, 0, 1);
		ui.bodyGloss = GarageSlider(body, "BodyGloss", 4, 0, 1);

		ui.wheelColor = GarageColor(wheel, "WheelColor", 1, colorPicker);
		ui.wheelType = GarageText(wheel, "WheelType", 2);
		ui.wheelMettalic = GarageSlider(wheel, "WheelMetal", 3, 0, 1);
		ui.wheelGloss = GarageSlider(wheel, "WheelGloss", 4, 0, 1);

		ui.paintBaseColor = GarageColor(paint, "PaintBase", 1, colorPicker);
		ui.paintColor = GarageColor(paint, "PaintColor", 2, colorPicker);
		ui.paintRotate = GarageSlider(paint, "PaintRotate", 3, 0, 360);
		ui.paintSize = GarageSlider(paint, "PaintSize", 4, 0.05f, 2);
		ui.paintAcpect = GarageSlider(paint, "PaintAspect", 5, 0.25f, 4);
		ui.paintDepth = GarageSlider(paint, "PaintDepth", 6, 0.05f, 2);
		ui.paintSymetry = GarageBool(paint, "PaintSymmetry", 7);
		ui.paintFlipX = GarageBool(paint, "PaintFlipX", 8);
		ui.paintFlipY = GarageBool(paint, "PaintFlipY", 9);
		string[] names = { "PaintAdd", "PaintSprite", "PaintClone", "PaintDelete", "PaintUp", "PaintDown", "PaintNext", "PaintPrev" };
		UnityAction[] actions = { ui.PaintAddNew, ui.PaintShowSelect, ui.CarPaint_Clone, ui.CarPaint_Delete, ui.CarPaint_MoveUp, ui.CarPaint_MoveDown, ui.CarPaint_SelectNext, ui.CarPaint_SelectPrev };
		for (int i = 0; i < names.Length; i++)
			UIControl<MenuButton>(paint, names[i], 1 + i / 5, 1 + i % 5, actions[i]);
		// Leaves the layer editor: hides the pages (no content of its own).
		ui.paintFinish = UIControl<MenuButtonGroup>(paint, "PaintDone", 2, 6, ui.CarPaint_Finish);
		ui.paintLayerText = Child(paint, "PaintLayer", Vector3.zero, true).AddComponent<Text>();
		ui.paintLayerImg = Child(paint, "PaintLayerImg", Vector3.zero, true).AddComponent<Image>();

		// The sprite grid, ten cells a row; the template cell is copied for each sprite.
		GameObject grid = Child(root, "PaintSprites", Vector3.zero, true);
		Rect(grid, Center, Center, Center, Vector2.zero, new Vector2(500, 200));
		ui.paintSprites = grid.GetComponent<RectTransform>();
		GameObject cell = Child(grid, "PaintSpriteCell", Vector3.zero, true);
		Rect(cell, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), Vector2.zero, new Vector2(50, 50));
		CarPaintSprite src = cell.AddComponent<CarPaintSprite>();
		src.panel = Child(cell, "Panel", Vector3.zero, true).AddComponent<RawImage>();
		GameObject img = Child(cell, "Image", Vector3.zero, true);
		Rect(img, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), Vector2.zero, new Vector2(44, 44));
		src.image = img.AddComponent<Image>();
		ui.paintSpriteSrc = src;
		return ui;
	}

	static GameObject GaragePage(GameObject root, string name, bool shown)
	{
		GameObject go = Child(root, name, Vector3.zero, true);
		Rect(go, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, -40), new Vector2(600, 400));
		go.SetActive(shown);
		return go;
	}

	/// <summary>A UI control at column col, row row (from the top-left), pressing runs action.</summary>
	static T UIControl<T>(GameObject parent, string name, int col, int row, UnityAction action = null) where T : MenuButton
	{
		GameObject go = Child(parent, name, Vector3.zero, true);
		Rect(go, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(col * 120, -row * 40), new Vector2(110, 36));
		T w = go.AddComponent<T>();
		if (action != null)
			w.onClick.AddListener(action);
		return w;
	}

	static MenuColor GarageColor(GameObject parent, string name, int row, MenuColorPicker picker)
	{
		MenuColor w = UIControl<MenuColor>(parent, name, 0, row);
		w.image = w.gameObject.AddComponent<Image>();
		w.picker = picker;
		return w;
	}

	static MenuSettingText GarageText(GameObject parent, string name, int row)
	{
		MenuSettingText w = UIControl<MenuSettingText>(parent, name, 0, row);
		w.text = w.gameObject.AddComponent<Text>();
		return w;
	}

	static MenuSettingBool GarageBool(GameObject parent, string name, int row)
	{
		MenuSettingBool w = UIControl<MenuSettingBool>(parent, name, 0, row);
		w.check = Child(w.gameObject, "Check", Vector3.zero, true);
		w.check.SetActive(false);
		return w;
	}

	static MenuSliderOver GarageSlider(GameObject parent, string name, int row, float min, float max)
	{
		MenuSliderOver w = UIControl<MenuSliderOver>(parent, name, 0, row);
		w.text = w.gameObject.AddComponent<Text>();
		GameObject panel = Child(w.gameObject, "Slider", Vector3.zero, true);
		Rect(panel, new Vector2(1, 0.5f), new Vector2(1, 0.5f), new Vector2(0, 0.5f), Vector2.zero, new Vector2(200, 20));
		w.slider = panel.AddComponent<MenuSliderPanel>();
		w.slider.fill = panel.AddComponent<Image>();
		w.slider.min = min;
		w.slider.max = max;
		return w;
	}
}
