/*
 * These commands change or print world and look settings and run developer tools: weather presets,
 * release checks, each car's look and five tool actions. Several of them change something, advance
 * a frame so the game's components react, and then print values read back from the scene,
 * RenderSettings and QualitySettings. An unknown tool name raises an error that the command loop
 * prints with the usage.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>World, looks and tools: weather, release checks, car looks, the tools.</summary>
static partial class Program
{
	/// <summary>weather [NAME|random]: make a preset current, or step as the game does now and then; then print the world.</summary>
	static void WeatherCmd(string[] a)
	{
		// With no argument nothing is changed, and the world is only printed.
		if (a.Length > 0 && a[0] == "random")
			Weather.RandomIfNeed();
		else if (a.Length > 0)
			Weather.MakeCurrentByName(a[0]);
		// One frame lets the preset's effects reach the render settings before they are read.
		Frames(1);
		Func<Color, string> rgb = c => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", c.r, c.g, c.b);
		// An asterisk marks each preset whose Light component is enabled. The night-light count is
		// enabled lights over all DayNight instances, e.g. "3/5".
		Console.WriteLine("weather " + (Weather.lastCurrent ? Weather.lastCurrent.name : "none") + " (presets " + string.Join(" ", Weather.instances.Select(w => w.name + (w.GetComponent<Light>().enabled ? "*" : ""))) + ")" +
			": fog " + RenderSettings.fog + " " + RenderSettings.fogMode + " " + rgb(RenderSettings.fogColor) + " " + RenderSettings.fogStartDistance + ".." + RenderSettings.fogEndDistance +
			" m, ambient " + rgb(RenderSettings.ambientLight) + ", " + (DayNight.isNowDay ? "day" : "night") +
			", night lights on " + DayNight.instances.Count(d => d.GetComponent<Light>().enabled) + "/" + DayNight.instances.Count);
		// Reads the quality LOD bias, whether the FarHouses renderer is on, and the water
		// fall-down height as they stand after the frame.
		Console.WriteLine("lod bias " + QualitySettings.lodBias + ", FarHouses " + (scene.Find("FarHouses").GetComponent<MeshRenderer>().enabled ? "shown" : "hidden") +
			", water fall-down height " + WaterSettings.fallDown);
	}

	/// <summary>release: run the release checks over the level and its prefabs.</summary>
	static void Release(string[] a)
	{
		var failed = SceneBuilder.ReleaseChecks();
		// An empty list prints "pass"; otherwise the failed check names are joined with commas.
		Console.WriteLine("release checks: " + (failed.Count == 0 ? "pass" : "fail: " + string.Join(", ", failed)));
	}

	/// <summary>looks [shadows]: each car's paint, materials, shadow mode and engine sound; shadows switches each car's LOD.</summary>
	static void Looks(string[] a)
	{
		foreach (CarControl car in UnityEngine.Object.FindObjectsOfType<CarControl>())
		{
			CarShadowLod lod = car.GetComponentInChildren<CarShadowLod>();
			// "looks shadows" steps every car's shadow LOD once before that car is printed, so its
			// line shows the new mode.
			if (a.Length > 0 && a[0] == "shadows")
				lod.Next();
			CarMaterial m = car.GetComponent<CarMaterial>();
			Renderer body = car.transform.Find("Body").GetComponent<Renderer>();
			AudioSource sound = car.GetComponentInChildren<CarSoundEngine>(true).GetComponent<AudioSource>();
			// "own material" means the body renders the used material and that material differs
			// from mat. The LOD button text "All meshs" is read as the car being in LOD mode now.
			Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"{0}: paint ({1:0.00}, {2:0.00}, {3:0.00}) {4}, shadows {5}, rpm {6:0} engine sound {7}",
				car.name, m.body.color.r, m.body.color.g, m.body.color.b,
				body.sharedMaterial == m.body.usedMatreial && m.body.usedMatreial != m.body.mat ? "own material" : "shared material",
				lod.GetTextForButton() == "All meshs" ? "LOD" : "all meshes", car.ph_car.paramCar.engine.rpm,
				sound.enabled ? "volume " + sound.volume.ToString("0.00") + " pitch " + sound.pitch.ToString("0.00") : "off"));
		}
	}

	/// <summary>tools textures|curve|gizmo|lines|roll [CAR]: the developer tools.</summary>
	static void Tools(string[] a)
	{
		InputControl input = SceneBuilder.Player(0);
		if (a[0] == "textures")
		{
			TexSizes t = scene.Find("TexSizes").GetComponent<TexSizes>();
			// Setting print and advancing a frame lets TexSizes fill its private list, which is
			// then read by reflection.
			t.print = true;
			Frames(1);
			var list = (System.Collections.Generic.List<Texture>)typeof(TexSizes).GetField("list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(t);
			Console.WriteLine("texture overview: " + list.Count + " textures: " + string.Join(", ", list.Select(x => x.name)));
		}
		else if (a[0] == "curve")
			nCurve.PrintCreateInfo(scene.carPrefab.GetComponentInChildren<CarSoundEngine>(true).volume, "volume");
		else if (a[0] == "gizmo")
		{
			// The matrix is set to a translation of (1, 2, 3) before the cube is drawn. The
			// printed translation column then shows what Gizmos.matrix holds after the draw call.
			Gizmos.matrix = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one);
			hGizmos.DrawCube(new Vector3(0, 1, 0), Quaternion.Euler(0, 90, 0), new Vector3(2, 2, 2));
			Console.WriteLine("gizmo cube drawn, Gizmos.matrix back at (" + Gizmos.matrix.m03 + ", " + Gizmos.matrix.m13 + ", " + Gizmos.matrix.m23 + ")");
		}
		else if (a[0] == "lines")
		{
			// TestRotateLocal is added to the player's UI object for one frame and destroyed
			// afterwards. Then the lines it left on LinesOnScreen are printed.
			TestRotateLocal test = input.rectUI.gameObject.AddComponent<TestRotateLocal>();
			Frames(1);
			UnityEngine.Object.Destroy(test);
			Console.WriteLine("lines on screen: " + string.Join(" ", LinesOnScreen.me.lines));
		}
		else if (a[0] == "roll")
		{
			// With a second word the named object's Control is rolled; otherwise player 1's
			// current control is used.
			Control car = a.Length > 1 ? scene.Find(a[1]).GetComponent<Control>() : input.current;
			Test_RollingForCar test = car.gameObject.AddComponent<Test_RollingForCar>();
			// A tap holds Space for one frame and releases it for another, while
			// Test_RollingForCar is attached; the angular velocity is printed afterwards in the
			// car's own axes.
			Key(new[] { "tap", "Space" });
			UnityEngine.Object.Destroy(test);
			Console.WriteLine(car.name + " local angular velocity " + car.transform.InverseTransformDirection(car.body.angularVelocity));
		}
		else
			throw new ArgumentException("expected textures, curve, gizmo, lines or roll");
	}
}
