using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// World, looks and tools. Weather presets "Day" (current at start), "Fog" and
/// "Night", each with its own light and camera look; two street lamps by player 1's spawn whose
/// night lights (DayNight) shine at night; a reflection probe; far scenery ("FarHouses", 300 m
/// north of the spawn) shown within the view distance; the car palette (CarColorGenerator). Every
/// car gets its own paint and tyre material copies (CarMaterial) and a shadow LOD (CarShadowLod),
/// each person its own clothes material (CarMaterial too).
/// The tools: the texture overview (TexSizes) and the screen lines (LinesOnScreen).
/// </summary>
public partial class SceneBuilder
{
	void WorldPart()
	{
		WeatherPreset("Day", false, new Color(0.7f, 0.8f, 0.9f), 400, new Color(0.6f, 0.6f, 0.6f)).makeItCurrent = true;
		WeatherPreset("Fog", false, new Color(0.8f, 0.8f, 0.8f), 80, new Color(0.4f, 0.4f, 0.4f));
		WeatherPreset("Night", true, new Color(0.05f, 0.05f, 0.1f), 250, new Color(0.1f, 0.1f, 0.15f));
		for (int i = 0; i < 2; i++)
		{
			GameObject lamp = Root("StreetLamp" + (i + 1), new Vector3(6 + 8 * i, 4, 26));
			lamp.AddComponent<Light>();
			lamp.AddComponent<DayNight>().nightLight = lamp.AddComponent<DistanceViewLight>();
		}
		Root("ReflectionProbe", player1Pos + Vector3.up * 3).AddComponent<ReflectionProbe>();
		GameObject far = Root("FarHouses", player1Pos + new Vector3(0, 0, 300));
		far.AddComponent<MeshRenderer>();
		far.AddComponent<DistanceView>().distance = 100;

		CarColorGenerator palette = Root("CarColorGenerator", Vector3.zero).AddComponent<CarColorGenerator>();
		palette.colors = new[] { Palette(new Color(0.7f, 0.15f, 0.15f), 80), Palette(new Color(0.15f, 0.25f, 0.6f), 50), Palette(new Color(0.2f, 0.5f, 0.25f), 30), Palette(new Color(0.7f, 0.6f, 0.15f), 20) };
		Material tyre = new Material(Shader.Find("Standard")) { name = "CarWheel" };
		foreach (CarControl car in Resources.FindObjectsOfTypeAll<CarControl>())
			CarLooks(car.gameObject, tyre);
		Material clothes = new Material(Shader.Find("Standard")) { name = "Clothes" };
		foreach (PlayerControl person in Resources.FindObjectsOfTypeAll<PlayerControl>())
		{
			// a person's clothes take the palette as a car's paint does (its RandomView)
			Child(person.gameObject, "Clothes", Vector3.up).AddComponent<MeshRenderer>().sharedMaterial = clothes;
			person.gameObject.AddComponent<CarMaterial>().body.mat = clothes;
		}

		Root("TexSizes", Vector3.zero).AddComponent<TexSizes>();
		Root("LinesOnScreen", Vector3.zero).AddComponent<LinesOnScreen>();
	}

	/// <summary>A preset: its light, fog and ambient colour, and the colour look its cameras take.</summary>
	Weather WeatherPreset(string name, bool night, Color fog, float fogEnd, Color ambient)
	{
		GameObject go = Root(name, Vector3.up * 100);
		go.transform.rotation = Quaternion.Euler(50, -30, 0);
		go.AddComponent<Light>();
		Weather w = go.AddComponent<Weather>();
		w.IsNight = night;
		w.fogMode = FogMode.Linear;
		w.fogColor = fog;
		w.fogStartDistance = fogEnd / 4;
		w.fogEndDistance = fogEnd;
		w.ambientLight = w.ambientSkyColor = ambient;
		w.ambientIntensity = 1;
		w.reflectionIntensity = 1;
		GameObject look = Prefab(name + " CameraLook");
		w.cameraSettingFrom = look.AddComponent<Camera>();
		ColorCorrectionLookup lut = look.AddComponent<ColorCorrectionLookup>();
		lut.dimArr = 2;
		lut.arr = Enumerable.Repeat(fog, 8).ToArray();
		return w;
	}

	static CarColorGenerator.ColorVal Palette(Color c, float percent)
	{
		return new CarColorGenerator.ColorVal { color = c, percent = percent };
	}

	/// <summary>Tyres on the wheels, the body paint and tyre as CarMaterial's sources, the shadow LOD.</summary>
	static void CarLooks(GameObject car, Material tyre)
	{
		foreach (CarWheel wheel in car.GetComponentsInChildren<CarWheel>(true))
			Child(wheel.gameObject, "Tyre", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = tyre;
		CarMaterial mat = car.GetComponent<CarMaterial>() ? car.GetComponent<CarMaterial>() : car.AddComponent<CarMaterial>();
		Transform body = car.transform.Find("Body");
		if (body && !mat.body.mat)
			mat.body.mat = body.GetComponent<MeshRenderer>().sharedMaterial;
		if (!mat.wheel.mat)
			mat.wheel.mat = tyre;
		mat.body.color = mat.body.mat ? mat.body.mat.color : Color.white;
		mat.wheel.color = tyre.color;
		GameObject lod = Child(car, "ShadowLod", Vector3.zero);
		lod.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "CarShadowLod" };
		lod.AddComponent<CarShadowLod>();
	}

	/// <summary>
	/// The release checks an editor runs over the level before a build: Weather's and each
	/// OnReleaseGameCheck's (Ads, TrafficSpawner, WeaponeSelect), scene objects and prefabs alike.
	/// The names of the failed ones; none: the build may go out.
	/// </summary>
	public static List<string> ReleaseChecks()
	{
		List<string> failed = new List<string>();
		if (!Weather.OnReleaseGameCheck())
			failed.Add("Weather");
		foreach (OnReleaseGameCheck c in Resources.FindObjectsOfTypeAll<OnReleaseGameCheck>())
			if (!c.CheckOnRelease())
				failed.Add(c.GetType().Name + " (" + c.name + ")");
		return failed;
	}
}
