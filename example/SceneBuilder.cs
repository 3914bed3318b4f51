using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds in code, on the stand-in engine, the scene that the game's classes expect: what Unity
/// would load from the level and its prefabs. The example and the tests both start the game
/// through Build. Scene objects are made inactive, filled in, then activated together (Nuligine
/// last), as a level load would wake them; prefabs are marked as assets before anything is added.
/// </summary>
public partial class SceneBuilder
{
	public Nuligine nuligine;
	public GameObject carPrefab, personPrefab;
	public Camera cameraPrefab;
	/// <summary>The scene's root objects by name.</summary>
	public readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	readonly List<GameObject> roots = new List<GameObject>();

	static readonly Vector3 player1Pos = new Vector3(10, 0, 20);

	/// <summary>
	/// Resets the engine (PlayerPrefs kept in prefsPath), sets the platform and screen, builds
	/// the scene and wakes it. Frames are left to the caller.
	/// </summary>
	public static SceneBuilder Build(string prefsPath, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int width = 1280, int height = 720)
	{
		Host.Reset(prefsPath);
		Application.SetPlatform(platform);
		Screen.SetResolution(width, height, false);

		SceneBuilder b = new SceneBuilder();
		b.Ground();
		b.SpawnPoints();
		b.WaterPlane();
		b.CreatedParents();
		b.MainCamera();
		b.Globals();
		b.ControlArrays();
		b.SplitScreenRoot();
		b.DamagePart();
		b.DrivingPart();
		b.WeaponsPart();
		b.VersionPart();
		b.RacePart();
		b.TrafficPart();
		b.WorldPart();
		b.GaragePart();     // after the parts that add to the car prefab: every car gets its look
		b.NuligineRoot();   // made last, so it wakes after every other object of the level
		foreach (GameObject go in b.roots)
			go.SetActive(true);
		return b;
	}

	/// <summary>Player index (0 = player 1) of the split screen, or null.</summary>
	public static InputControl Player(int index)
	{
		return SplitScreen.me ? SplitScreen.GetUserInputByIndex(index) : null;
	}

	/// <summary>A scene object by name: a built one, else any in the scene (active ones first).</summary>
	public GameObject Find(string name)
	{
		GameObject go;
		if (named.TryGetValue(name, out go) && go)
			return go;
		return Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject)
			.OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
	}

	// ---------------------------------------------------------------- helpers

	GameObject Root(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		roots.Add(go);
		named[name] = go;
		return go;
	}

	static GameObject Prefab(string name, bool ui = false)
	{
		GameObject go = new GameObject(name);
		if (ui)
			go.AddComponent<RectTransform>();
		Host.MarkAsset(go);
		return go;
	}

	/// <summary>A child made under parent before it gets components, so it wakes with the parent.</summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPos, bool ui = false)
	{
		GameObject go = new GameObject(name);
		if (ui)
			go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPos;
		return go;
	}

	static readonly Vector2 Center = new Vector2(0.5f, 0.5f);

	static RectTransform Rect(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 pos, Vector2 size)
	{
		RectTransform r = go.GetComponent<RectTransform>();
		r.anchorMin = anchorMin;
		r.anchorMax = anchorMax;
		r.pivot = pivot;
		r.anchoredPosition = pos;
		r.sizeDelta = size;
		return r;
	}

	// ---------------------------------------------------------------- the level

	/// <summary>A flat 2 km square whose top is at y = 0.</summary>
	void Ground()
	{
		GameObject go = Root("Ground", new Vector3(0, -0.5f, 0));
		go.AddComponent<BoxCollider>().size = new Vector3(2000, 1, 2000);
	}

	void SpawnPoints()
	{
		SpawnPoint("Only_Player1", SpawnPos.Type.Only_Player1, player1Pos);
		SpawnPoint("Player_Any", SpawnPos.Type.Player_Any, new Vector3(-10, 0, 20));
		// One point for each further split-screen player, so that none stand on another.
		SpawnPoint("Player_Any2", SpawnPos.Type.Player_Any, new Vector3(-10, 0, 14));
		SpawnPoint("Player_Any3", SpawnPos.Type.Player_Any, new Vector3(-10, 0, 26));
		SpawnPoint("Hospital", SpawnPos.Type.Hospital, new Vector3(0, 0, -30));
	}

	void SpawnPoint(string name, SpawnPos.Type type, Vector3 pos)
	{
		GameObject go = Root(name, pos);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<SpawnPos>().type = type;
	}

	/// <summary>Water 10 m under the ground: units below its fall-down height are recovered.</summary>
	void WaterPlane()
	{
		GameObject go = Root("Water", new Vector3(0, -10, 0));
		go.AddComponent<UnityStandardAssets.Water.Water>();
		go.AddComponent<WaterSettings>();
	}

	void CreatedParents()
	{
		GameObject go = Root("Created", Vector3.zero);
		Created c = go.AddComponent<Created>();
		c.Sleds = Child(go, "Sleds", Vector3.zero).transform;
		c.WeaponeItems = Child(go, "WeaponeItems", Vector3.zero).transform;
		c.Cars = Child(go, "Cars", Vector3.zero).transform;
		c.Humans = Child(go, "Humans", Vector3.zero).transform;
	}

	/// <summary>The scene's own camera: it draws the split-screen images.</summary>
	void MainCamera()
	{
		GameObject go = Root("Main Camera", new Vector3(0, 10, -10));
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
	}

	/// <summary>Settings (audio mixer groups) and the language data.</summary>
	void Globals()
	{
		GameObject go = Root("Settings", Vector3.zero);
		Settings s = go.AddComponent<Settings>();
		AudioMixer mixer = new AudioMixer();
		mixer.name = "Mixer";
		s.master = new AudioMixerGroup(mixer, "Master");
		s.effects = new AudioMixerGroup(mixer, "Effects");
		s.music = new AudioMixerGroup(mixer, "Music");

		GameObject loc = Root("LocalizationManager", Vector3.zero);
		loc.AddComponent<LocalizationManager>().data = DataFile("Localization.txt");
	}

	/// <summary>A data file that ships with the game (src/NAME), found above the program or the current folder.</summary>
	static TextAsset DataFile(string name)
	{
		foreach (string dir in new[] { System.AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "src", name);
				if (File.Exists(path))
					return new TextAsset(File.ReadAllText(path));
			}
		return null;
	}

	void ControlArrays()
	{
		personPrefab = PersonPrefab();
		carPrefab = CarPrefab();
		ControlArray("Humans", global::ControlArray.Type.Human, personPrefab.GetComponent<Control>());
		ControlArray("Cars", global::ControlArray.Type.Car, carPrefab.GetComponent<Control>());
	}

	void ControlArray(string name, ControlArray.Type type, params Control[] controls)
	{
		GameObject go = Root(name, Vector3.zero);
		ControlArray a = go.AddComponent<ControlArray>();
		a.type = type;
		a.controls = controls;
	}

	void SplitScreenRoot()
	{
		GameObject go = Root("SplitScreen", Vector3.zero);
		go.AddComponent<SplitScreen>().SplitScreenUI = SplitScreenUIPrefab();
	}

	void NuligineRoot()
	{
		cameraPrefab = CameraPrefab();
		GameObject go = Root("Nuligine", Vector3.zero);
		nuligine = go.AddComponent<Nuligine>();
		nuligine.game.useCameraFrom = cameraPrefab;
		nuligine.temp_ControlTriggers = ControlTriggersPrefab();
		nuligine.ui.PupuMessage = PopupMessagePrefab();
		nuligine.ui.menuTouchs = TouchsPrefab();
		nuligine.ui.askBoxUI = AskBoxPrefab();
		nuligine.ui.menuEsc = MenuEscPrefab();
		nuligine.weapones = weaponPrefabs;
	}

	// ---------------------------------------------------------------- prefabs

	/// <summary>
	/// A player's camera: the listener and the image effects that SplitScreen sets up.
	/// </summary>
	static Camera CameraPrefab()
	{
		GameObject go = Prefab("Player Camera");
		Camera cam = go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		go.AddComponent<ScreenSpaceAmbientOcclusion>();
		go.AddComponent<VignetteAndChromaticAberration>();
		go.AddComponent<Tonemapping>();
		go.AddComponent<BloomOptimized>();
		go.AddComponent<ColorCorrectionLookup>();
		go.AddComponent<GlobalFog>();
		go.AddComponent<BloomAndFlares>();
		return cam;
	}

	/// <summary>
	/// One player's interface: a canvas whose child 0 is the view (its rect is laid out by
	/// SplitScreen from the top-left), holding the weapon wheel.
	/// </summary>
	static GameObject SplitScreenUIPrefab()
	{
		GameObject go = Prefab("SplitScreenUI", true);
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasToMainCamera>();
		Rect(go, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
		GameObject view = Child(go, "View", Vector3.zero, true);
		Rect(view, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), Vector2.zero, new Vector2(Screen.width, Screen.height));
		view.AddComponent<RawImage>();
		WeaponeSelectUI(view);
		return go;
	}

	/// <summary>The weapon wheel: a hidden canvas with the cursor, slot images and items.</summary>
	static void WeaponeSelectUI(GameObject parent)
	{
		GameObject go = Child(parent, "WeaponeSelect", Vector3.zero, true);
		go.AddComponent<Canvas>();
		GameObject cursor = Child(go, "Cursor", Vector3.zero, true);
		GameObject txt = Child(go, "Text", Vector3.zero, true);
		txt.AddComponent<Text>();
		GameObject cost = Child(go, "Cost", Vector3.zero, true);

		// One ring of slots; the person's items and the car's items each take it from slot 0
		// (only the items that fit the current control are shown).
		string[] items = { "Human_Arm", "Human_Skin", "Human_Faint", "Human_Car_Delivery", "Car_Catapulta", "Car_Respaum", "Car_Fix", "Car_Nitro", "Car_Weapones" };
		int[] costs = { 0, 100, 0, 500, 300, 200, 200, 300, 500 };
		GameObject baseSphere = Child(go, "base Sphere", Vector3.zero, true);
		Image[] images = new Image[5];
		for (int i = 0; i < images.Length; i++)
		{
			GameObject slot = Child(baseSphere, "Slot" + i, Vector3.zero, true);
			Rect(slot, Center, Center, Center, nVec2.Rot(Vector2.up, i * Mathf.PI * 2 / images.Length) * 200, new Vector2(100, 100));
			images[i] = slot.AddComponent<Image>();
		}
		for (int i = 0; i < items.Length; i++)
		{
			GameObject it = Child(go, items[i], Vector3.zero, true);
			Rect(it, Center, Center, Center, images[i < 4 ? i : i - 4].rectTransform.anchoredPosition, new Vector2(90, 90));
			it.AddComponent<Image>();
			WeaponeSelectItem item = it.AddComponent<WeaponeSelectItem>();
			item.SubTypeStr = items[i];
			item.txt = items[i];
			item.cost = costs[i];
		}

		WeaponeSelect ws = go.AddComponent<WeaponeSelect>();
		ws.tempCursor = cursor.GetComponent<RectTransform>();
		ws.baseImages = images;
		ws.txt = txt.AddComponent<Localize>();
		ws.cost = cost.AddComponent<Text>();
		// Hidden until SetVisible opens it.
		ws.enabled = false;
	}

	static PopupMessage PopupMessagePrefab()
	{
		GameObject go = Prefab("PopupMessage", true);
		return go.AddComponent<PopupMessage>();
	}

	/// <summary>
	/// The touch controls, made on a player's view at the first touch: the stick, the buttons of
	/// a person and of a car, and the layout editor. The default layouts (prefsFile) put each at
	/// a share of the view from its top-left corner, smaller on bigger screens; they ship with the
	/// game as src/TouchLayouts.xml, whose first size names the controls.
	/// </summary>
	static Touchs TouchsPrefab()
	{
		GameObject go = Prefab("Touchs", true);
		Rect(go, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		go.AddComponent<Canvas>();   // its own canvas, that Touchs.Init fits to the view
		TextAsset layouts = DataFile("TouchLayouts.xml");
		System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
		xml.LoadXml(layouts.text);

		GameObject pad = TouchItemUI(go, "dPad");
		GameObject cursor = Child(pad, "Cursor", Vector3.zero, true);
		Rect(cursor, Center, Center, Center, Vector2.zero, new Vector2(60, 60));
		cursor.AddComponent<Image>();
		pad.AddComponent<TouchDpad>().Cursor = cursor.GetComponent<RectTransform>();
		foreach (System.Xml.XmlNode n in xml.DocumentElement.FirstChild.ChildNodes)
			if (n.Name != "dPad")
				TouchItemUI(go, n.Name).AddComponent<TouchBut>().but = (InputControl.But)System.Enum.Parse(typeof(InputControl.But), n.Name);

		GameObject edit = Child(go, "TouchsEdit", Vector3.zero, true);
		Rect(edit, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		GameObject under = Child(edit, "EditUnder", Vector3.zero, true);
		GameObject show = Child(edit, "Show", Vector3.zero, true);
		GameObject rootButtons = Child(edit, "Buttons", Vector3.zero, true);
		GameObject size = Child(rootButtons, "Size", Vector3.zero, true);
		GameObject fill = Child(size, "Fill", Vector3.zero, true);
		MenuSliderPanel slider = size.AddComponent<MenuSliderPanel>();
		slider.fill = fill.AddComponent<Image>();
		slider.max = 2;
		TouchsEdit te = edit.AddComponent<TouchsEdit>();
		te.EditUnder = under.AddComponent<Image>();
		te.showImg = show.AddComponent<Image>();
		te.rootButtons = rootButtons.GetComponent<RectTransform>();
		te.size = slider;

		Touchs touchs = go.AddComponent<Touchs>();
		touchs.prefsFile = layouts;
		return touchs;
	}

	/// <summary>An on-screen control, placed from the top-left corner of the view by its centre.</summary>
	static GameObject TouchItemUI(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, Vector3.zero, true);
		Rect(go, new Vector2(0, 1), new Vector2(0, 1), Center, Vector2.zero, new Vector2(100, 100));
		go.AddComponent<Image>();
		return go;
	}

	/// <summary>A yes/no question; the pressed answer's method (Yes, Cansel) closes it.</summary>
	static AskBoxUI AskBoxPrefab()
	{
		GameObject go = Prefab("AskBoxUI", true);
		GameObject msg = Child(go, "Msg", Vector3.zero, true);
		msg.AddComponent<Text>();
		GameObject yes = Child(go, "Yes", Vector3.zero, true);
		Child(go, "No", Vector3.zero, true).AddComponent<MenuButton>();
		AskBoxUI box = go.AddComponent<AskBoxUI>();
		box.msg = msg.AddComponent<Localize>();
		box.firstBut = yes.AddComponent<MenuButton>();
		return box;
	}

	/// <summary>The escape menu: its main, settings and money pages.</summary>
	static MenuEsc MenuEscPrefab()
	{
		GameObject go = Prefab("MenuEsc", true);
		Rect(go, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		MenuEsc menu = go.AddComponent<MenuEsc>();
		menu.pages = new[] { Child(go, "Main", Vector3.zero, true), Child(go, "Settings", Vector3.zero, true), Child(go, "Money", Vector3.zero, true) };
		SettingsPage(menu.pages[MenuEsc.pageSettings]);
		return menu;
	}

	/// <summary>
	/// The trigger a car gets when it has none: it notes the units around it, from 4 m behind the
	/// car's centre to 12 m ahead, so that a traffic car sees the one ahead in time to stop.
	/// </summary>
	static ControlTriggers ControlTriggersPrefab()
	{
		GameObject go = Prefab("ControlTriggers");
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 0, 4);
		box.size = new Vector3(3, 2, 16);
		return go.AddComponent<ControlTriggers>();
	}

	/// <summary>
	/// A person: its pivot at the feet, a body that the physics moves (it stands by its own ground
	/// ray), and a head for the first person camera.
	/// </summary>
	static GameObject PersonPrefab()
	{
		GameObject go = Prefab("Person");
		go.AddComponent<Rigidbody>().mass = 80;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.9f, 0);
		box.size = new Vector3(0.5f, 1.8f, 0.4f);
		GameObject head = Child(go, "Head", new Vector3(0, 1.65f, 0));
		head.AddComponent<MeshRenderer>();
		go.AddComponent<PlayerHead>().headTr = head.transform;
		go.AddComponent<PlayerControl>();
		go.AddComponent<PlayerPhysics>();
		return go;
	}

	/// <summary>
	/// A car: body with its pivot 0.65 m above the ground when it stands on its wheels, a Bottom
	/// point, four wheels (the front ones steer), the camera slots named after Cam's types and
	/// the engine sound.
	/// </summary>
	static GameObject CarPrefab()
	{
		GameObject go = Prefab("Car");
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 1200;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.15f, 0);
		box.size = new Vector3(1.8f, 1.0f, 4.2f);

		Child(go, "Bottom", new Vector3(0, -0.5f, 0));
		Wheel(go, "Wheel_FL", new Vector3(-0.8f, -0.3f, 1.3f), true);
		Wheel(go, "Wheel_FR", new Vector3(0.8f, -0.3f, 1.3f), true);
		Wheel(go, "Wheel_BL", new Vector3(-0.8f, -0.3f, -1.3f), false);
		Wheel(go, "Wheel_BR", new Vector3(0.8f, -0.3f, -1.3f), false);

		CamSlot(go, "Cam_BackLow", new Vector3(0, 2.0f, -5.5f), 10, 60);
		CamSlot(go, "Cam_BackHi", new Vector3(0, 3.5f, -7.5f), 20, 60);
		CamSlot(go, "Cam_Hood", new Vector3(0, 0.9f, 0.6f), 0, 65);
		CamSlot(go, "Bumper", new Vector3(0, 0.1f, 2.2f), 0, 70);

		GameObject engine = Child(go, "Engine", Vector3.zero);
		engine.AddComponent<AudioSource>();
		engine.AddComponent<CarSoundEngine>();

		go.AddComponent<CarPh>();
		go.AddComponent<CarControl>();
		return go;
	}

	static void Wheel(GameObject car, string name, Vector3 pos, bool steering)
	{
		GameObject go = Child(car, name, pos);
		go.AddComponent<CarPhWheel>().is_steering = steering;
		go.AddComponent<CarWheel>();
	}

	static void CamSlot(GameObject car, string name, Vector3 pos, float pitch, float fov)
	{
		GameObject go = Child(car, name, pos);
		go.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
		go.AddComponent<Camera>().fieldOfView = fov;
	}
}
