using UnityEngine;

/// <summary>
/// What driving needs in the scene: the car prefab gets a driver's door, lights and a low centre
/// of mass (the stand-in has no collision response, so a high one rolls it over in hard turns),
/// and two cars stand by the road ahead of player 1's spawn: "LockedCar" (locked, as a showroom
/// car is until bought) and then "Car".
/// </summary>
public partial class SceneBuilder
{
	public static readonly Vector3 lockedCarPos = new Vector3(13, 0.65f, 24);
	public static readonly Vector3 carPos = new Vector3(13, 0.65f, 30);

	void DrivingPart()
	{
		CarParts(carPrefab);
		// Cars placed before this part (SceneDamage's DamageCar) get them too.
		foreach (GameObject car in roots.FindAll(r => r.GetComponent<CarControl>()))
			CarParts(car);
		Asphalt(named["Ground"]);
		PlacedCar("LockedCar", lockedCarPos).isLocked = true;
		PlacedCar("Car", carPos);
	}

	static void CarParts(GameObject car)
	{
		car.AddComponent<CenterOfMassPosition>().CenterOfMass = new Vector3(0, -0.45f, 0);
		// Hinged at its front edge, on the driver's (left) side.
		GameObject door = Child(car, "Door_FL", new Vector3(-0.9f, 0.15f, 0.6f));
		Child(door, "mesh", new Vector3(0, 0, -0.5f)).AddComponent<MeshRenderer>();
		door.AddComponent<CarDoor>();
		car.AddComponent<CarLights>();
		foreach (float x in new[] { -0.7f, 0.7f })
		{
			CarLamp(car, "Light_Front", new Vector3(x, 0.2f, 2.1f));
			CarLamp(car, "Light_Back", new Vector3(x, 0.3f, -2.1f));
		}
	}

	/// <summary>The ground's surface: its grip, tyre marks while a tyre slides, dust and sound.</summary>
	static void Asphalt(GameObject ground)
	{
		PhysicMaterial mat = new PhysicMaterial("Asphalt");
		ground.GetComponent<Collider>().sharedMaterial = mat;
		PhysicMaterialData.Wheel wheel = PhysicMaterialData.Get(mat).wheel;
		wheel.SledMat = new Material(Shader.Find("Standard")) { name = "TyreMark" };
		GameObject dust = Prefab("AsphaltDust");
		dust.AddComponent<ParticleSystem>();
		dust.AddComponent<AudioSource>();
		wheel.ParticlesAndSound = dust.transform;
	}

	static void CarLamp(GameObject car, string name, Vector3 pos)
	{
		GameObject go = Child(car, name, pos);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Light>();
		go.AddComponent<CarLight>();
	}

	/// <summary>A copy of the car prefab standing in the level, woken with it.</summary>
	CarControl PlacedCar(string name, Vector3 pos)
	{
		carPrefab.SetActive(false);
		GameObject go = Object.Instantiate(carPrefab);
		carPrefab.SetActive(true);
		go.name = name;
		go.transform.position = pos;
		roots.Add(go);
		named[name] = go;
		return go.GetComponent<CarControl>();
	}
}
