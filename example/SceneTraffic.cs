using UnityEngine;

/// <summary>
/// Traffic, west of the spawn: a one-way traffic loop of four waypoints (anticlockwise
/// seen from above: north along x = -120, west, south along x = -220, east), a pedestrian route
/// along the loop's east side (x = -112, walked either way), the car spawner (at most 4 cars,
/// from 40 m) and the person spawner (at most 8 people, drivers included, from 20 m), and a
/// roadside Spawn point that parks a car of CostK 10..30 (in the cars' pool: the showroom's
/// Sport). Traffic comes only while the camera is near: run west from the spawn (~1300 frames).
/// </summary>
public partial class SceneBuilder
{
	public AI_Trassa trafficRoute, pedestrianRoute;

	static readonly Vector2[] trafficPoints = { new Vector2(-120, -60), new Vector2(-120, 60), new Vector2(-220, 60), new Vector2(-220, -60) };
	static readonly Vector2[] pedestrianPoints = { new Vector2(-112, -60), new Vector2(-112, -20), new Vector2(-112, 20), new Vector2(-112, 60) };
	public static readonly Vector3 trafficSpawnPos = new Vector3(-114, 0, 20);

	void TrafficPart()
	{
		trafficRoute = Route("TrafficRoute", AI_Trassa.Type.Traffic, trafficPoints, true);
		pedestrianRoute = Route("PedestrianRoute", AI_Trassa.Type.Pedestrian, pedestrianPoints, false);
		Spawner("CarSpawner", global::ControlArray.Type.Car, 4, 40);
		Spawner("HumanSpawner", global::ControlArray.Type.Human, 8, 20);

		GameObject go = Root("TrafficSpawn", trafficSpawnPos);
		go.AddComponent<MeshRenderer>();
		Spawn spawn = go.AddComponent<Spawn>();
		spawn.minK = 10;
		spawn.maxK = 30;
	}

	/// <summary>Waypoints linked in order (closed: the last back to the first), from traffic_ids[0].</summary>
	AI_Trassa Route(string name, AI_Trassa.Type type, Vector2[] points, bool closed)
	{
		GameObject go = Root(name, Vector3.zero);
		WayPoint[] wps = new WayPoint[points.Length];
		for (int i = 0; i < wps.Length; i++)
			wps[i] = Child(go, "WayPoint" + i, new Vector3(points[i].x, 0, points[i].y)).AddComponent<WayPoint>();
		for (int i = 0; i < wps.Length; i++)
			if (closed || i + 1 < wps.Length)
				wps[i].connect_to.Add(wps[(i + 1) % wps.Length]);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		AI_Trassa route = go.AddComponent<AI_Trassa>();
		route.type = type;
		route.traffic_ids.Add(wps[0]);
		return route;
	}

	void Spawner(string name, ControlArray.Type type, int maxCount, float minDist)
	{
		TrafficSpawner s = Root(name, Vector3.zero).AddComponent<TrafficSpawner>();
		s.type = type;
		s.MaxCount = maxCount;
		s.MinDist = minDist;
	}
}
