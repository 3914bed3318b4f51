using UnityEngine;

/// <summary>
/// Races and pickups: a closed race track of waypoints east of the spawn (start line
/// at (200, 0, -50), driven towards +x), four start poses behind the line, the fire zone just past
/// it, bonuses and a bonus box on the track (RaceSettings comes with SceneDamage), and the
/// TimeRaces container with the time race "Race1" (two laps), kept inactive until started by name.
/// </summary>
public partial class SceneBuilder
{
	public AI_Trassa raceTrack;

	static readonly Vector2[] racePoints = {
		new Vector2(200, -50), new Vector2(245, -50), new Vector2(280, -20), new Vector2(280, 20), new Vector2(245, 50),
		new Vector2(200, 50), new Vector2(155, 50), new Vector2(120, 20), new Vector2(120, -20), new Vector2(160, -50) };

	void RacePart()
	{
		GameObject track = Root("RaceTrack", Vector3.zero);
		WayPoint[] wps = new WayPoint[racePoints.Length];
		for (int i = 0; i < wps.Length; i++)
			wps[i] = Child(track, "WayPoint" + i, new Vector3(racePoints[i].x, 0, racePoints[i].y)).AddComponent<WayPoint>();
		for (int i = 0; i < wps.Length; i++)
		{
			WayPoint next = wps[(i + 1) % wps.Length], prev = wps[(i + wps.Length - 1) % wps.Length];
			Vector3 along = (next.transform.position - prev.transform.position).normalized;
			wps[i].connect_to.Add(next);
			wps[i].radius = 8;
			wps[i].dir = new Vector3(along.z, 0, -along.x);   // across the track, as the editor builds it
		}

		GameObject poses = Child(track, "StartPoses", Vector3.zero);
		Transform[] starts = new Transform[4];
		for (int i = 0; i < starts.Length; i++)
			starts[i] = Child(poses, "Start" + i, new Vector3(195 - 8 * (i / 2), 0, -53 + 6 * (i % 2))).transform;
		foreach (Transform t in starts)
			t.rotation = Quaternion.LookRotation(Vector3.right);

		track.AddComponent<MeshFilter>();
		track.AddComponent<MeshRenderer>();
		raceTrack = track.AddComponent<AI_Trassa>();
		raceTrack.type = AI_Trassa.Type.Race;
		raceTrack.lap_count = 2;
		raceTrack.start_id = raceTrack.finish_id = wps[0];
		raceTrack.startRacePoses = starts;

		GameObject zone = Root("RaceFireZone", new Vector3(215, 1, -50));
		BoxCollider zoneBox = zone.AddComponent<BoxCollider>();
		zoneBox.isTrigger = true;
		zoneBox.size = new Vector3(2, 4, 20);
		zone.AddComponent<RaceFireZone>();

		RaceBonus("BonusKey", Bonus.BonusType.BonusKey, new Vector3(280, 1, 0));
		RaceBonus("BonusBron", Bonus.BonusType.BonusBron, new Vector3(215, 1, 46));
		RaceBonus("BonusBullet", Bonus.BonusType.BonusBullet, new Vector3(120, 1, 0));
		GameObject box = Root("BonusBox", new Vector3(230, 0.5f, -48));
		box.AddComponent<BoxCollider>();
		box.AddComponent<BonusBox>().type = Bonus.BonusType.BonusBullet;

		GameObject races = Root("TimeRaces", Vector3.zero);
		GameObject race = Child(races, "Race1", Vector3.zero);
		race.SetActive(false);   // activating a RaceTime starts its race
		race.AddComponent<RaceTime>().trassa_select = raceTrack;
		races.AddComponent<TimeRaces>();
	}

	/// <summary>A pickup: a trigger sphere with its light and a see-through material.</summary>
	void RaceBonus(string name, Bonus.BonusType type, Vector3 pos)
	{
		GameObject go = Root(name, pos);
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.isTrigger = true;
		col.radius = 1.5f;
		go.AddComponent<Light>().range = 5;
		go.AddComponent<DistanceViewLight>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
		Bonus bonus = go.AddComponent<Bonus>();
		bonus.type = type;
		bonus.rotateSpeed = 2;
	}
}
