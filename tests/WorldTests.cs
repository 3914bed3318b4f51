using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Weather, car looks, release checks.</summary>
public class WorldTests
{
	/// <summary>The night preset sets fog and ambient, lights only its own light, and the street lamps shine.</summary>
	[Fact]
	public void WeatherPresetSetsFogLightsAndNightLights()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(5);
		Weather night = scene.Find("Night").GetComponent<Weather>();
		Weather.MakeCurrentByName("Night");
		Host.Frames(2);

		Assert.True(RenderSettings.fog);
		Assert.Equal(night.fogColor, RenderSettings.fogColor);
		Assert.Equal(night.fogEndDistance, RenderSettings.fogEndDistance);
		Assert.Equal(night.ambientLight, RenderSettings.ambientLight);
		Assert.Equal(new[] { "Night" }, Weather.instances.Where(w => w.GetComponent<Light>().enabled).Select(w => w.name));
		Assert.All(DayNight.instances, d => Assert.True(d.GetComponent<Light>().enabled));
		Assert.Same(night.cameraSettingFrom.GetComponent<ColorCorrectionLookup>().arr, SceneBuilder.Player(0).unityCam.GetComponent<ColorCorrectionLookup>().arr);

		Weather.MakeCurrentByName("Day");
		Host.Frames(2);
		Assert.All(DayNight.instances, d => Assert.False(d.GetComponent<Light>().enabled));
	}

	/// <summary>Traffic cars and people come with a colour from the palette, cars with their own paint and tyre materials.</summary>
	[Fact]
	public void SpawnedCarGetsAPaletteColourAndItsOwnMaterials()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarColorGenerator.Generate();   // the first colour is a random one
		CarMaterial[] cars = TrafficCars().Select(c => c.GetComponent<CarMaterial>()).ToArray();
		Assert.NotEmpty(cars);
		CarColorGenerator.ColorVal[] palette = scene.Find("CarColorGenerator").GetComponent<CarColorGenerator>().colors;
		foreach (CarMaterial car in cars)
		{
			Assert.True(palette.Any(p => Near(p.color, car.body.color)), "colour " + car.body.color + " not from the palette");
			Assert.Same(car.body.usedMatreial, car.transform.Find("Body").GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(car.body.color, car.body.usedMatreial.color);
			Assert.All(car.GetComponentsInChildren<CarWheel>(), w => Assert.Same(car.wheel.usedMatreial, w.transform.Find("Tyre").GetComponent<Renderer>().sharedMaterial));
		}
		Assert.Equal(cars.Length * 2, cars.SelectMany(c => new[] { c.body.usedMatreial, c.wheel.usedMatreial }).Distinct().Count());
		CarMaterial person = SceneBuilder.Player(0).current.GetComponent<CarMaterial>();   // people too
		Assert.True(palette.Any(p => Near(p.color, person.body.color)), "person's colour " + person.body.color);
	}

	/// <summary>The traffic cars on the route west of player 1, who stands by it.</summary>
	static CarControl[] TrafficCars()
	{
		Host.Frames(1);
		Control person = SceneBuilder.Player(0).current;
		person.transform.position = new Vector3(-100, 0, 0);
		person.transform.rotation = Quaternion.Euler(0, -90, 0);
		Host.Frames(300);
		return ControlArray.byType(ControlArray.Type.Car).used_items.Select(t => (CarControl)t.control).ToArray();
	}

	/// <summary>Within the generator's shift of hue, saturation and value (0.3 each).</summary>
	static bool Near(Color palette, Color c)
	{
		float h, s, v, h2, s2, v2;
		Color.RGBToHSV(palette, out h, out s, out v);
		Color.RGBToHSV(c, out h2, out s2, out v2);
		float dh = Mathf.Abs(h - h2);
		return Mathf.Min(dh, 1 - dh) <= 0.301f && Mathf.Abs(s - s2) <= 0.301f && Mathf.Abs(v - v2) <= 0.301f;
	}

	/// <summary>The release checks pass on the level as built and fail once two weathers are current.</summary>
	[Fact]
	public void ReleaseChecksFailOnTwoCurrentWeathersAndPassOnAGoodLevel()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		Assert.Empty(SceneBuilder.ReleaseChecks());

		scene.Find("Fog").GetComponent<Weather>().makeItCurrent = true;
		Assert.Equal(new[] { "Weather" }, SceneBuilder.ReleaseChecks());
	}

	[Fact]
	public void RandomIfNeedStepsToTheNextPresetAndWraps()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(1);
		Assert.Equal(new[] { "Day", "Fog", "Night" }, Weather.instances.Select(w => w.name));
		for (int i = 0; i < 100 && Weather.lastCurrent.name == "Day"; i++)
			Weather.RandomIfNeed();
		Assert.Equal("Fog", Weather.lastCurrent.name);

		Weather.MakeCurrentByName("Night");
		for (int i = 0; i < 100 && Weather.lastCurrent.name == "Night"; i++)
			Weather.RandomIfNeed();
		Assert.Equal("Day", Weather.lastCurrent.name);
	}

	/// <summary>A driving car's sound follows its rpm; past 1.3 times its audible range it is muted.</summary>
	[Fact]
	public void EngineSoundFollowsRpmNearAndIsMutedFarAway()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = TrafficCars().First(c => !c.body.IsSleeping());
		CarSoundEngine engine = car.GetComponentInChildren<CarSoundEngine>(true);
		AudioSource source = engine.GetComponent<AudioSource>();
		Assert.True(source.enabled);
		Assert.Equal(engine.volume.Evaluate(engine.cur_rmp / 9000f), source.volume, 4);
		Assert.Equal(engine.pitch.Evaluate(engine.cur_rmp / 9000f), source.pitch, 4);
		Assert.Equal(car.ph_car.paramCar.engine.rpm, engine.cur_rmp, 0);

		source.maxDistance = car.distToCam / 2;
		Host.Frames(3);
		Assert.False(source.enabled);
	}
}
