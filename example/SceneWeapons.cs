using UnityEngine;

/// <summary>
/// Weapons: Nuligine's pooled bullet, rocket and mine prefabs with their effects, the
/// car prefab's four WeaponeSetup children (gun, rockets, mines, nitro; made when the wheel's
/// Car_Weapones / Car_Nitro item fills them) and "TargetCar", a car to shoot at, standing 20 m
/// ahead of "Car" (SceneDriving) facing the same way.
/// </summary>
public partial class SceneBuilder
{
	public static readonly Vector3 targetCarPos = new Vector3(13, 0.65f, 50);

	Nuligine.Weapones weaponPrefabs = new Nuligine.Weapones();

	void WeaponsPart()
	{
		GameObject impact = Effect("Impact", 0.3f);
		GameObject explosion = Effect("Explosion", 1);
		GameObject mine = MinePrefab(explosion);
		weaponPrefabs.bullets.Add(BulletPrefab(impact));
		weaponPrefabs.rockets.Add(RocketPrefab(explosion));
		weaponPrefabs.mines.Add(mine);

		// The cars already placed in the level and the prefab of those placed or spawned later.
		Weapone[] weapons = { GunPrefab(), RocketsPrefab(), MinesPrefab(mine.GetComponent<WeaponMine>()), AzotPrefab() };
		foreach (GameObject car in roots.FindAll(r => r.GetComponent<CarControl>()))
			Setups(car, weapons);
		Setups(carPrefab, weapons);
		PlacedCar("TargetCar", targetCarPos);
	}

	static void Setups(GameObject car, Weapone[] weapons)
	{
		Vector3[] at = { new Vector3(0, 0.3f, 1.2f), new Vector3(0, 0.2f, 0.5f), new Vector3(0, 0, -1.5f), new Vector3(0, 0.2f, -2.1f) };
		for (int i = 0; i < weapons.Length; i++)
			Child(car, "Weapone_" + weapons[i].name, at[i]).AddComponent<WeaponeSetup>().SelectPrefab = weapons[i];
	}

	/// <summary>A one-shot effect: a particle system and its sound.</summary>
	static GameObject Effect(string name, float time)
	{
		GameObject go = Prefab(name);
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.duration = ps.startLifetime = time;
		go.AddComponent<AudioSource>();
		return go;
	}

	/// <summary>A light that shines near the camera only (DistanceViewLight).</summary>
	static void ViewLight(GameObject parent)
	{
		GameObject go = Child(parent, "Light", Vector3.zero);
		go.AddComponent<Light>().range = 3;
		go.AddComponent<DistanceViewLight>();
	}

	static GameObject BulletPrefab(GameObject impact)
	{
		GameObject go = Prefab("Bullet");
		go.AddComponent<MeshRenderer>();
		ViewLight(go);
		go.AddComponent<WeaponeBullet>().ImpactParticle = impact.GetComponent<ParticleSystem>();
		return go;
	}

	static GameObject RocketPrefab(GameObject explosion)
	{
		GameObject go = Prefab("Rocket");
		go.AddComponent<MeshRenderer>();
		ViewLight(go);
		ParticleSystem fire = Child(go, "Fire", new Vector3(0, 0, -0.5f)).AddComponent<ParticleSystem>();
		WeaponRoket r = go.AddComponent<WeaponRoket>();
		r.FireParticles = fire;
		r.ImpactParticle = explosion.GetComponent<ParticleSystem>();
		r.StartRoketSound = go.AddComponent<AudioSource>();
		return go;
	}

	/// <summary>A mine: a trigger reaching up into the body of a car standing on it.</summary>
	static GameObject MinePrefab(GameObject explosion)
	{
		GameObject go = Prefab("Mine");
		Child(go, "mesh", Vector3.zero).AddComponent<MeshRenderer>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 0.5f, 0);
		box.size = new Vector3(1.2f, 1, 1.2f);
		WeaponMine m = go.AddComponent<WeaponMine>();
		m.enterSound = go.AddComponent<AudioSource>();
		m.bumParticle = explosion.GetComponent<ParticleSystem>();
		return go;
	}

	/// <summary>The machine gun: its turning root holds the barrel end, 1 m ahead.</summary>
	static Weapone GunPrefab()
	{
		GameObject go = Prefab("CarGun1");
		GameObject root = Child(go, "Root", Vector3.zero);
		GameObject stvol = Child(root, "Stvol", new Vector3(0, 0, 1));
		WeaponeGun1 w = go.AddComponent<WeaponeGun1>();
		w.root = root.transform;
		w.Stvol = stvol.transform;
		w.ShotSound = go.AddComponent<AudioSource>();
		return w;
	}

	/// <summary>The rocket launcher: four rockets side by side, one shown per item.</summary>
	static Weapone RocketsPrefab()
	{
		GameObject go = Prefab("CarRocket1");
		GameObject root = Child(go, "Root", Vector3.zero);
		Transform[] slots = new Transform[4];
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject slot = Child(root, "Roket" + i, new Vector3(-0.45f + 0.3f * i, 0, 0));
			Child(slot, "mesh", Vector3.zero).AddComponent<MeshRenderer>();
			slots[i] = slot.transform;
		}
		WeaponeRocket1 w = go.AddComponent<WeaponeRocket1>();
		w.root = root.transform;
		w.rokets = slots;
		w.ShotSound = go.AddComponent<AudioSource>();
		return w;
	}

	static Weapone MinesPrefab(WeaponMine mine)
	{
		GameObject go = Prefab("CarMine1");
		WeaponeMine1 w = go.AddComponent<WeaponeMine1>();
		w.useMine = mine;
		w.CreateSound = go.AddComponent<AudioSource>();
		return w;
	}

	/// <summary>Nitro: the flame view (mesh, light, particles) behind the car.</summary>
	static Weapone AzotPrefab()
	{
		GameObject go = Prefab("CarAzot1");
		GameObject view = Child(go, "View", Vector3.zero);
		view.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Azot" };
		view.AddComponent<Light>().range = 4;
		view.AddComponent<ParticleSystem>();
		WeaponeAzot1 w = go.AddComponent<WeaponeAzot1>();
		w.view = view;
		w.StartSound = go.AddComponent<AudioSource>();
		w.EndSound = go.AddComponent<AudioSource>();
		return w;
	}
}
