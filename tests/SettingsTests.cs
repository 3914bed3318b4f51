using System.Xml;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>Settings changed and saved come back when the next start builds them again.</summary>
	[Fact]
	public void SavedSettingsComeBackAtTheNextStart()
	{
		string prefs = StartTests.NewPrefs();
		SceneBuilder.Build(prefs);
		Host.Frame();   // Nuligine.Start builds SettingsValues
		SettingsValues first = SettingsValues.me;
		Assert.Equal("true", first.user.showGui.GetValue());
		Assert.Equal("100", first.sound.total.GetValue());
		Assert.Equal(KeyCode.W, first.keyboard.GetCode(InputControl.But.Car_Gaz));

		// As the settings page does: the widget named after a setting finds it, SetValue, Save.
		first.user.showGui.SetValue("false");
		first.sound.total.SetValue("35");
		first.FindValue(new GameObject("Car_Gaz").AddComponent<MenuButton>()).SetValue("G");
		first.Save();

		SceneBuilder.Build(prefs);   // Host.Reset(prefs): a new run on the same PlayerPrefs file
		Host.Frame();
		SettingsValues next = SettingsValues.me;
		Assert.NotSame(first, next);
		Assert.Equal("false", next.user.showGui.GetValue());
		Assert.Equal("35", next.sound.total.GetValue());
		Assert.Equal(KeyCode.G, next.keyboard.GetCode(InputControl.But.Car_Gaz));
	}

	/// <summary>nHelp's element helpers: the same calls write (NowSave true) and read back (false); missing keys give the fallbacks.</summary>
	[Fact]
	public void XmlHelpersRoundTripAndFallBack()
	{
		XmlDocument doc = new XmlDocument();
		XmlElement el = doc.Add("Settings").Get("Sound");
		bool b = true; int i = -7; float f = 0.25f; string s = "en"; Color c = new Color(0.5f, 0.25f, 1f, 0.75f);
		el.NowSave(true);
		el.Bool("b", ref b); el.Int("i", ref i); el.Float("f", ref f); el.String("s", ref s); el.Color("c", ref c);

		XmlElement back = ((XmlElement)doc.FirstChild).Get("Sound");
		bool b2 = false; int i2 = 0; float f2 = 0; string s2 = null; Color c2 = Color.black;
		back.NowSave(false);
		back.Bool("b", ref b2); back.Int("i", ref i2); back.Float("f", ref f2); back.String("s", ref s2); back.Color("c", ref c2);
		Assert.Equal(new object[] { true, -7, 0.25f, "en", c }, new object[] { b2, i2, f2, s2, c2 });

		// Missing keys: the given default (or the type's), and white for a colour.
		back.Bool("nb", ref b2, true); back.Int("ni", ref i2, 3); back.Float("nf", ref f2); back.String("ns", ref s2, "def"); back.Color("nc", ref c2);
		Assert.Equal(new object[] { true, 3, 0f, "def", new Color(1, 1, 1) }, new object[] { b2, i2, f2, s2, c2 });
		Assert.Equal(-7, back.GetInt("i", 0));
		Assert.Equal("x", back.GetString("none", "x"));
	}

	/// <summary>The car pool clones the car prefab under Created.Cars and hands a freed car out again.</summary>
	[Fact]
	public void CarArrayMakesACarAndReusesAFreedOne()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frame();
		ControlArray cars = ControlArray.byType(ControlArray.Type.Car);

		TrafficItem item = cars.GetOrCreate();
		Assert.NotNull(item);
		Assert.NotSame(scene.carPrefab, item.gameObject);
		Assert.Contains(cars.controls, c => c.name == item.name);   // Control drops the "(Clone)" suffix
		Assert.IsType<CarControl>(item.control);
		Assert.Same(Created.me.Cars, item.transform.parent);
		Assert.Equal(new[] { item }, cars.used_items);

		item.Disable();   // as the traffic recycles it: inactive, back to the free list
		Assert.Equal(new[] { item }, cars.free_items);

		// Made less than 5 s ago (nTime.Ms, the wall clock): the free car is taken, no new clone.
		Assert.Same(item, cars.GetOrCreate());
		Assert.Empty(cars.free_items);
		Assert.Equal(1, Created.me.Cars.childCount);
	}
}
