using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsPageTests
{
	static Vector2 Centre(Component c, float fx = 0.5f)
	{
		RectTransform r = c.GetComponent<RectTransform>();
		return r.TransformPoint(r.rect.position + Vector2.Scale(r.rect.size, new Vector2(fx, 0.5f)));
	}

	static void Click(Transform widget, float fx = 0.5f)
	{
		Input.SetMousePosition(Centre(widget, fx));
		Input.SetMouseButton(0, true);
		Host.Frame();
		Input.SetMouseButton(0, false);
		Host.Frame();
	}

	static void Tap(KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Frame();
		Input.SetKey(key, false);
		Host.Frame();
	}

	/// <summary>One finger on the screen for a frame (none once it has ended).</summary>
	static void Finger(int id, Vector2 p, TouchPhase phase, int taps = 1)
	{
		Input.touchSupported = true;
		Input.SetTouches(new Touch { fingerId = id, position = p, tapCount = taps, phase = phase });
		Host.Frame();
		if (phase == TouchPhase.Ended)
			Input.SetTouches();
	}

	/// <summary>Player 1's touch controls, made by a first tap.</summary>
	static Touchs FirstTouch()
	{
		Finger(0, new Vector2(640, 360), TouchPhase.Began);
		Finger(0, new Vector2(640, 360), TouchPhase.Ended);
		return SceneBuilder.Player(0).touchs;
	}

	static TouchItem Item(Touchs touchs, string name) { return touchs.GetComponentsInChildren<TouchItem>(true).First(i => i.name == name); }

	static Values.Value Setting(string name) { return SettingsValues.me.FindValue(new GameObject(name).AddComponent<MenuButton>()); }

	/// <summary>Clicks on the settings page apply language, difficulty, volume, a key, quality, animation and display at once; the next start loads them.</summary>
	[Fact]
	public void SettingsPageAppliesSavesAndTheNextStartLoads()
	{
		string prefs = StartTests.NewPrefs();
		try
		{
			SceneBuilder.Build(prefs);
			Display.displays = new[] { new Display(), new Display() };   // two monitors: the display choice is shown
			Host.Frame();
			Tap(KeyCode.Escape);
			MenuEsc.me.ShowPage(MenuEsc.pageSettings);
			Transform page = MenuEsc.me.pages[MenuEsc.pageSettings].transform;
			Text label = page.Find("HardLevel Label").GetComponent<Text>();
			Assert.Equal("Difficulty", label.text);
			Click(page.Find("Language"));             // the data's languages: en -> ru
			Assert.Equal("Сложность", label.text);
			Click(page.Find("HardLevel"));            // Normal -> Hard
			Click(page.Find("Sound_Total"), 0.3f);    // the slider (0..100) at 30 %
			Click(page.Find("Car_Gaz"));              // then the next key pressed
			Tap(KeyCode.G);
			Click(page.Find("Quality"));              // Good -> Beautiful, its render options with it
			Host.Frames(3);
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.Equal("Medium", page.Find("SSAO").GetComponent<MenuSettingText>().GetValue());
			Click(page.Find("Animation"));            // Normal -> Low: one bone, then back: two
			Assert.Equal(BlendWeights.OneBone, QualitySettings.blendWeights);
			Click(page.Find("Animation"));
			Assert.Equal(BlendWeights.TwoBones, QualitySettings.blendWeights);
			Click(page.Find("FullScrean"));           // windowed, then the second display: the quality comes back
			Host.Frames(3);
			Click(page.Find("ActiveDisplay"));
			Host.Frames(12);
			Assert.Equal(2, QualitySettings.GetQualityLevel());

			Assert.Equal(1.5f, Settings.curHardLevelMul);
			float db;
			Assert.True(Settings.me.master.audioMixer.GetFloat("Master", out db));
			Assert.Equal((1 - Mathf.Pow(0.3f, 0.2f)) * -80, db, 3);
			Assert.Equal("G", page.Find("Car_Gaz").GetComponent<MenuSettingText>().GetValue());
			Input.SetKey(KeyCode.G, true);
			Assert.Equal(1f, SceneBuilder.Player(0).GetVal(InputControl.But.Car_Gaz));

			Settings.hardLevel = Settings.HardLevel.Normal;   // a static: only the save brings it back
			SceneBuilder.Build(prefs);
			Host.Frame();
			Assert.Equal(Settings.HardLevel.Hard, Settings.hardLevel);
			Assert.Equal(new[] { "ru", "30" }, new[] { Setting("Language").GetValue(), Setting("Sound_Total").GetValue() });
			Input.SetKey(KeyCode.G, true);
			Assert.Equal(1f, SceneBuilder.Player(0).GetVal(InputControl.But.Car_Gaz));
		}
		finally
		{
			Settings.hardLevel = Settings.HardLevel.Normal;
		}
	}

	/// <summary>The gas button drives the car; a layout moved in the editor is saved, loaded by the next start, and ToDef restores it.</summary>
	[Fact]
	public void TouchGasDrivesTheCarAndAnEditedLayoutIsKept()
	{
		string prefs = StartTests.NewPrefs();
		SceneBuilder.Build(prefs);
		TrafficItem car = ControlArray.byType(ControlArray.Type.Car).GetOrCreate();
		car.transform.position = new Vector3(0, 0.7f, 0);
		Nuligine.g_createControlFrom = car.control;   // player 1 starts in it
		Host.Frames(30);
		Touchs touchs = FirstTouch();
		Vector2 gas = Centre(Item(touchs, "Car_Gaz"));
		Finger(1, gas, TouchPhase.Began);
		Input.SetTouches(new Touch { fingerId = 1, position = gas, tapCount = 1, phase = TouchPhase.Stationary });
		Host.Frames(60);
		Assert.True(Vector3.Dot(car.control.body.velocity, car.transform.forward) > 3, "speed " + car.control.body.velocity);
		Finger(1, gas, TouchPhase.Ended);

		Finger(2, new Vector2(640, 680), TouchPhase.Ended, 3);   // triple tap at the top
		Assert.True(TouchsEdit.isOpen);
		Finger(3, gas, TouchPhase.Began);
		Finger(3, new Vector2(1000, 300), TouchPhase.Moved);
		Finger(3, new Vector2(1000, 300), TouchPhase.Ended);
		TouchsEdit edit = touchs.GetComponentInChildren<TouchsEdit>();
		edit.ShowEditButtons();
		Finger(4, Centre(edit.size, 1), TouchPhase.Began);   // the size slider at its end: 2
		Finger(4, Centre(edit.size, 1), TouchPhase.Ended);
		edit.EditFinish();
		TouchItem item = Item(touchs, "Car_Gaz");
		Vector2 moved = item.pos;
		Assert.False(TouchsEdit.isOpen);
		Assert.True((moved - new Vector2(0.93f, 0.8f)).magnitude > 0.2f, "moved to " + moved);
		Assert.Equal(2f, item.size);

		SceneBuilder.Build(prefs);
		Host.Frames(2);
		touchs = FirstTouch();
		item = Item(touchs, "Car_Gaz");
		Assert.Equal(new object[] { moved, 2f }, new object[] { item.pos, item.size });
		Transform person = SceneBuilder.Player(0).current.transform;
		Vector3 start = person.position;
		Vector2 stick = Centre(Item(touchs, "dPad"));
		Finger(5, stick, TouchPhase.Began);
		Input.SetTouches(new Touch { fingerId = 5, position = stick + new Vector2(100, -150), tapCount = 1, phase = TouchPhase.Stationary });   // the stick right and back
		Host.Frames(20);
		Assert.True(person.position.x > start.x + 0.15f && person.position.z < start.z - 0.3f, "walked from " + start + " to " + person.position);
		Finger(5, stick, TouchPhase.Ended);
		touchs.StartEdit();
		touchs.GetComponentInChildren<TouchsEdit>().ToDef();
		Assert.Equal(new object[] { new Vector2(0.93f, 0.8f), 0.55f }, new object[] { item.pos, item.size });
		Assert.False(PlayerPrefs.HasKey("Touchs"));
	}

	/// <summary>Two players get two views (top and bottom half), two cameras and two people; player 2's joystick walks only player 2.</summary>
	[Fact]
	public void TwoPlayersGetTwoViewsAndTwoPeople()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		Input.SetJoystickNames("Pad");
		Host.Frames(2);
		SplitScreen.me.count = 2;
		Host.Frames(30);
		InputControl p1 = SceneBuilder.Player(0), p2 = SceneBuilder.Player(1);
		Assert.IsAssignableFrom<PlayerControl>(p1.current);
		Assert.IsAssignableFrom<PlayerControl>(p2.current);
		Assert.NotSame(p1.current, p2.current);
		Assert.NotSame(p1.unityCam, p2.unityCam);
		Assert.Equal(new Vector2(1280, 360), p1.rectUI.sizeDelta);
		Assert.Equal(new Vector2(0, -360), p2.rectUI.anchoredPosition);
		Assert.True(p1.isInputKeyBoard && !p1.isJoyInput && !p2.isInputKeyBoard);
		Assert.Same(JoyStick.instances[0], p2.inputFromJoy);

		Vector3 a = p1.current.transform.position, b = p2.current.transform.position;
		Input.SetAxis("joystick 1 axis 2", 1);   // left stick forward
		Host.Frames(60);
		Assert.True((p1.current.transform.position - a).magnitude < 0.1f);
		Assert.True((p2.current.transform.position - b).magnitude > 0.5f);
	}

	/// <summary>Unknown values fall back (language to the first, difficulty to Normal, quality to Good...), an unknown key is refused, a broken save keeps the defaults.</summary>
	[Fact]
	public void UnknownValuesFallBack()
	{
		string prefs = StartTests.NewPrefs();
		SceneBuilder.Build(prefs);
		Host.Frame();
		string[] names = { "Language", "HardLevel", "Quality", "SSAO", "ColorCorrection", "Car_Gaz" };
		string[] set = { "ru", "Hard", "Fast", "High", "Off", "G" };
		for (int i = 0; i < names.Length; i++)
		{
			Setting(names[i]).SetValue(set[i]);
			Setting(names[i]).SetValue("Nonsense");
		}
		Assert.Equal(new[] { "en", "Normal", "Good", "Medium", "High", "G" }, names.Select(n => Setting(n).GetValue()).ToArray());
		Assert.Equal(Settings.HardLevel.Normal, Settings.hardLevel);

		PlayerPrefs.SetString("Settings", "<Settings><User");
		SceneBuilder.Build(prefs);
		Host.Frame();
		Assert.Equal("100", SettingsValues.me.sound.total.GetValue());
	}

	/// <summary>On a phone the defaults are light: Fast quality, no SSAO, medium colour correction, forward rendering, a 1200 px wide render.</summary>
	[Fact]
	public void MobileDefaults()
	{
		try
		{
			SceneBuilder.Build(StartTests.NewPrefs(), RuntimePlatform.Android, 1920, 1080);
			Host.Frames(5);
			string[] names = { "Quality", "SSAO", "ColorCorrection", "DefferedRendering", "Resolution" };
			Assert.Equal(new[] { "Fast", "Off", "Medium", "false", "62" }, names.Select(n => Setting(n).GetValue()).ToArray());
			RenderTexture view = SceneBuilder.Player(0).unityCam.targetTexture;
			Assert.Equal(new[] { 1190, 669 }, new[] { view.width, view.height });   // 62 % of the screen
		}
		finally
		{
			Settings.isDefferedRendering = true;
		}
	}

	/// <summary>The layout follows the screen's size in inches (diagonal / dpi; each half with two players): a new size loads its default layout.</summary>
	[Fact]
	public void TouchLayoutFollowsTheScreenInches()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(2);
		Touchs touchs = FirstTouch();
		Assert.Equal(Touchs.Inches.inc12, touchs.curInches);   // 1280x720 at 96 dpi: 15.3"
		float[] dpi = { 200, 150, 300 };
		Touchs.Inches[] want = { Touchs.Inches.inc7, Touchs.Inches.inc10, Touchs.Inches.inc5 };
		float[] size = { 0.85f, 0.7f, 1 };
		for (int i = 0; i < dpi.Length; i++)
		{
			Screen.dpi = dpi[i];
			Host.Frame();
			Assert.Equal(want[i], touchs.curInches);
			Assert.Equal(size[i], Item(touchs, "Car_Gaz").size);
		}
		Screen.dpi = 150;
		SplitScreen.me.count = 2;   // 9.8" shared by two: 4.9" each
		Host.Frame();
		Assert.Equal(Touchs.Inches.inc5, touchs.curInches);
	}

	/// <summary>Joysticks follow Input's names; each reads its own buttons through the joystick settings' mapping; lastJoy is the last used until the mouse moves.</summary>
	[Fact]
	public void JoysticksAreFoundMappedAndRead()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		Input.SetJoystickNames("Pad A", "Pad B");
		Host.Frame();
		Assert.Equal(new[] { "Pad A", "Pad B" }, JoyStick.instances.Select(j => j.name).ToArray());
		Input.SetKey(KeyCode.Joystick1Button0 + 20 + (int)JoyStick.But.RB, true);   // pad B fires
		Host.Frame();
		Assert.Same(JoyStick.instances[1], JoyStick.lastJoy);
		Assert.Equal(0f, JoyStick.GetValue(InputControl.But.Car_Fire, JoyStick.instances[0]));
		Assert.Equal(1f, SceneBuilder.Player(0).GetVal(InputControl.But.Car_Fire));   // one player: any joystick

		SettingsValues.me.joystick.values.First(v => v.GetName() == "Car_Fire").SetValue("A");
		Assert.Equal(0f, JoyStick.GetValue(InputControl.But.Car_Fire, null));
		Input.SetMousePosition(new Vector3(10, 10, 0));
		Host.Frame();
		Assert.False(JoyStick.lastJoy);
		Input.SetJoystickNames("Pad A");
		Host.Frame();
		Assert.Single(JoyStick.instances);
	}
}
