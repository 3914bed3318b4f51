using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests
{
	static readonly Vector3 byTheRoad = new Vector3(-100, 0, 0);

	/// <summary>Puts player 1's person at pos facing yaw (degrees); the camera follows it.</summary>
	static void PutPlayer(Vector3 pos, float yaw)
	{
		Control person = SceneBuilder.Player(0).current;
		person.transform.position = pos;
		person.transform.rotation = Quaternion.Euler(0, yaw, 0);
		Host.Frames(1);
	}

	static ControlArray Pool(ControlArray.Type type)
	{
		return ControlArray.byType(type);
	}

	/// <summary>How far p is from the nearest block of route.</summary>
	static float OffRoute(AI_Trassa route, Vector3 p)
	{
		Vector2 p2 = new Vector2(p.x, p.z);
		return route.blocks.blocks.Min(b => (b.line_in_to_out.ClosesPoint(p2) - p2).magnitude);
	}

	/// <summary>
	/// By the road, cars with drivers (each with its own random look) and walking people
	/// appear on their routes and go along them; once the player is far away they all go back to
	/// the pools.
	/// </summary>
	[Fact]
	public void TrafficFillsTheRoutesMovesAlongThemAndGoesBackFarAway()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(30);
		PutPlayer(byTheRoad, -90);
		Host.Frames(300);

		TrafficItem[] cars = Pool(ControlArray.Type.Car).used_items.ToArray();
		TrafficItem[] walkers = Pool(ControlArray.Type.Human).used_items.Where(h => !h.control.parent_control).ToArray();
		Assert.NotEmpty(cars);
		Assert.NotEmpty(walkers);
		Vector3[] carsWere = cars.Select(c => c.transform.position).ToArray();
		Vector3[] walkersWere = walkers.Select(c => c.transform.position).ToArray();
		Host.Frames(120);
		for (int i = 0; i < cars.Length; i++)
		{
			Vector3 p = cars[i].transform.position;
			Assert.True(cars[i].control.child_controls.Count == 1, "a car without its driver");
			Control prefab = Pool(ControlArray.Type.Car).controls.First(c => c.name == cars[i].control.name);
			Assert.NotEqual(prefab.GetComponent<CarMaterial>().body.color, cars[i].GetComponent<CarMaterial>().body.color);
			Assert.True(OffRoute(scene.trafficRoute, p) < 3 && (p - carsWere[i]).magnitude > 5, "car " + carsWere[i] + " -> " + p);
		}
		for (int i = 0; i < walkers.Length; i++)
		{
			Vector3 p = walkers[i].transform.position;
			Assert.True(OffRoute(scene.pedestrianRoute, p) < 1 && (p - walkersWere[i]).magnitude > 2, "person " + walkersWere[i] + " -> " + p);
		}

		PutPlayer(new Vector3(0, 0, 400), 0);
		Host.Frames(120);
		Assert.Empty(Pool(ControlArray.Type.Car).used_items);
		Assert.Empty(Pool(ControlArray.Type.Human).used_items);
		Assert.True(Pool(ControlArray.Type.Car).free_items.Count >= cars.Length);
	}

	/// <summary>
	/// The spawners never hold more than MaxCount; back by the road, the units left in the pools
	/// are used again before any new one is made.
	/// </summary>
	[Fact]
	public void SpawnersKeepMaxCountAndReuseThePoolBeforeMakingNew()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		TrafficSpawner carSpawner = TrafficSpawner.GetByType(ControlArray.Type.Car);
		TrafficSpawner humanSpawner = TrafficSpawner.GetByType(ControlArray.Type.Human);
		Host.Frames(30);
		PutPlayer(byTheRoad, -90);
		for (int i = 0; i < 12; i++)
		{
			Host.Frames(60);
			Assert.InRange(Pool(ControlArray.Type.Car).used_items.Count, 0, carSpawner.MaxCount);
			Assert.InRange(Pool(ControlArray.Type.Human).used_items.Count, 0, humanSpawner.MaxCount);
			Assert.Equal(Pool(ControlArray.Type.Human).used_items.Count, humanSpawner.count);
		}
		Assert.Equal(carSpawner.MaxCount, carSpawner.count);

		PutPlayer(new Vector3(0, 0, 400), 0);
		Host.Frames(120);
		int made = Pool(ControlArray.Type.Car).CreatedCountByType.Sum();
		int free = Pool(ControlArray.Type.Car).free_items.Count;
		PutPlayer(byTheRoad, -90);
		Host.Frames(240);
		Assert.Equal(made, Pool(ControlArray.Type.Car).CreatedCountByType.Sum());
		Assert.True(Pool(ControlArray.Type.Car).free_items.Count < free, "no car taken from the pool");
	}

	/// <summary>
	/// A traffic car brakes for a car standing on its lane ahead and waits behind it.
	/// </summary>
	[Fact]
	public void TrafficCarStopsBehindACarAhead()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(30);
		PutPlayer(byTheRoad, -90);
		Host.Frames(60);
		Control car = Pool(ControlArray.Type.Car).used_items.First().control;
		CarControl parked = scene.Find("Car").GetComponent<CarControl>();
		Vector3 at = car.transform.position + car.transform.forward * 20;
		parked.Align(new Vector3(at.x, 0, at.z), car.transform.rotation);

		Host.Frames(360);
		Assert.Same(parked, car.input.ai.traffic.ahead);
		Assert.InRange((parked.transform.position - car.transform.position).magnitude, 5, 20);
		Assert.True(car.body.velocity.magnitude < 0.3f, "still moving at " + car.body.velocity.magnitude);
	}

	/// <summary>
	/// A roadside Spawn parks, when the camera is 50 to 70 m away, a car whose CostK is in its
	/// range, taken from the pool first: without a driver, it stands. With no car in range
	/// nothing is parked. Back in the pool it leaves the traffic spawner's count alone.
	/// </summary>
	[Fact]
	public void SpawnParksOnlyACarWhoseCostFitsItsRange()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		ControlArray cars = Pool(ControlArray.Type.Car);
		for (int i = 0; i < cars.controls.Length; i++)
			((CarControl)cars.controls[i]).CostK = i == 0 ? 10 : 20;
		Spawn spawn = Object.FindObjectsOfType<Spawn>().Single();
		spawn.minK = 15;
		spawn.maxK = 25;
		Host.Frames(30);
		// Traffic cars, put back while they speed up, fill the free list.
		PutPlayer(byTheRoad, -90);
		Host.Frames(80);
		foreach (TrafficItem item in cars.used_items.ToArray())
			item.Disable();
		int made = cars.CreatedCountByType.Sum();
		PutPlayer(spawn.transform.position + new Vector3(58, 0, 0), 90);
		spawn.state = Spawn.State.WillCreate;
		Host.Frames(200);

		Assert.Equal(Spawn.State.Created, spawn.state);
		CarControl car = cars.used_items.Select(i => (CarControl)i.control).Single();
		Assert.Equal(20, car.CostK);
		Assert.Equal(made, cars.CreatedCountByType.Sum());
		Assert.Empty(car.child_controls);
		Assert.True((car.transform.position - spawn.transform.position).magnitude < 1.5f, "parked at " + car.transform.position);
		Host.Frames(120);
		Assert.True((car.transform.position - spawn.transform.position).magnitude < 1.5f, "the parked car went to " + car.transform.position);

		spawn.minK = 100;
		spawn.maxK = 120;
		spawn.state = Spawn.State.WillCreate;
		Host.Frames(200);
		Assert.Equal(Spawn.State.WillCreate, spawn.state);

		PutPlayer(new Vector3(0, 0, 400), 0);   // left far behind, the parked car goes back: the spawner never counted it
		Host.Frames(120);
		Assert.False(car.gameObject.activeSelf);
		Assert.Equal(0, TrafficSpawner.GetByType(ControlArray.Type.Car).count);
	}
}
