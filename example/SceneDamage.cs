using UnityEngine;

/// <summary>
/// Damage, repair, death and respawn: the car prefab gets a dentable body, four windows and a
/// shield; the scene gets the ghost material (RaceSettings), the glass effects (Talteza), a
/// parked car beside player 1 and a breakable fence to crash into.
/// </summary>
public partial class SceneBuilder
{
	/// <summary>The car prefab's body mesh as built (the dents are measured against it).</summary>
	public static Mesh carBodyMesh;

	void DamagePart()
	{
		GameObject body = Child(carPrefab, "Body", Vector3.zero);
		carBodyMesh = BoxMesh("CarBody", new Vector3(-0.9f, -0.35f, -2.1f), new Vector3(0.9f, 0.65f, 2.1f), 0.3f);
		body.AddComponent<MeshFilter>().sharedMesh = carBodyMesh;
		body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "CarPaint" };
		body.AddComponent<CarDamageMesh>();
		// Window meshes sit in the car's space (CarWindow reads only their bounds): the front and
		// side glass are big, the back one medium.
		Window("Window_Front", new Vector3(-0.7f, 0.45f, 1.0f), new Vector3(0.7f, 0.85f, 1.4f));
		Window("Window_Back", new Vector3(-0.5f, 0.5f, -1.6f), new Vector3(0.5f, 0.8f, -1.5f));
		Window("Window_Left", new Vector3(-0.92f, 0.45f, -0.6f), new Vector3(-0.9f, 0.85f, 0.6f));
		Window("Window_Right", new Vector3(0.9f, 0.45f, -0.6f), new Vector3(0.92f, 0.85f, 0.6f));
		GameObject bron = Child(carPrefab, "Bron", Vector3.zero);
		bron.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Shield")) { name = "Bron" };
		bron.AddComponent<CarBron>();
		carPrefab.AddComponent<CarDamage>();

		Root("RaceSettings", Vector3.zero).AddComponent<RaceSettings>().RespauMaterial = new Material(Shader.Find("Ghost")) { name = "Ghost" };
		Talteza t = Root("Talteza", Vector3.zero).AddComponent<Talteza>();
		t.destruction.CrashCarWindows.big = Prefab("GlassBig").AddComponent<ParticleSystem>();
		t.destruction.CrashCarWindows.medium = Prefab("GlassMedium").AddComponent<ParticleSystem>();

		// Parked on the left of player 1 (within reach of EnterToVehice), nobody inside.
		carPrefab.SetActive(false);
		GameObject car = Object.Instantiate(carPrefab);
		carPrefab.SetActive(true);
		car.name = "DamageCar";
		car.transform.position = player1Pos + new Vector3(-3, 0.65f, 0);
		roots.Add(car);
		named[car.name] = car;

		// A fence 20 m ahead of the parked car.
		GameObject fence = Root("Fence", player1Pos + new Vector3(-3, 1, 20));
		fence.AddComponent<BoxCollider>().size = new Vector3(3, 2, 0.5f);
		fence.AddComponent<Destruction>();
	}

	void Window(string name, Vector3 min, Vector3 max)
	{
		GameObject go = Child(carPrefab, name, Vector3.zero);
		go.AddComponent<MeshFilter>().sharedMesh = BoxMesh(name, min, max, 1);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Glass")) { name = "Glass" };
		go.AddComponent<CarWindow>();
	}

	/// <summary>The surface of a box as a grid of vertices about step apart (nothing draws it).</summary>
	static Mesh BoxMesh(string name, Vector3 min, Vector3 max, float step)
	{
		Vector3 size = max - min;
		System.Func<float, int> n = s => System.Math.Max(1, (int)System.Math.Ceiling(s / step));
		int nx = n(size.x), ny = n(size.y), nz = n(size.z);
		var v = new System.Collections.Generic.List<Vector3>();
		for (int x = 0; x <= nx; x++)
			for (int y = 0; y <= ny; y++)
				for (int z = 0; z <= nz; z++)
					if (x == 0 || y == 0 || z == 0 || x == nx || y == ny || z == nz)
						v.Add(min + Vector3.Scale(size, new Vector3((float)x / nx, (float)y / ny, (float)z / nz)));
		Mesh m = new Mesh { name = name };
		m.vertices = v.ToArray();
		return m;
	}
}
