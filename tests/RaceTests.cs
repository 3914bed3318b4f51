using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>The scene with "Race1" started by name after the first second; its track has laps laps.</summary>
	static SceneBuilder StartRace(int laps)
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		scene.raceTrack.lap_count = laps;
		TimeRaces.GetByName("Race1").gameObject.SetActive(true);
		return scene;
	}

	/// <summary>The point s metres along the track's centre line from the start.</summary>
	static Vector3 Along(AI_Trassa track, float s)
	{
		s %= track.all_dist;
		AI_TrassaBlock b = track.blocks.blocks.First(x => s < x.dist_in + x.dist3);
		return b.pos_in3 + b.dir3 * (s - b.dist_in);
	}

	/// <summary>
	/// The player on foot gets a car on the first start pose and the HUD, three AI racers
	/// take the others, drive the lap through the blocks, open the fire zone and finish it.
	/// </summary>
	[Fact]
	public void AiRacersDriveTheTrackAndFinish()
	{
		SceneBuilder scene = StartRace(1);
		InputControl player = SceneBuilder.Player(0);
		Assert.Equal(4, Race.me.racers.Count);
		Assert.Same(player, Race.me.racers[0]);
		Assert.IsType<CarControl>(player.current);
		Assert.True((player.current.transform.position - scene.raceTrack.startRacePoses[0].position).magnitude < 1);
		Assert.NotNull(player.ui.race);

		AI_Racing[] ai = Race.me.racers.Skip(1).Select(r => r.ai.GetAiRacing()).ToArray();
		Assert.All(ai, r => Assert.True(r.can_auto_resp));
		float maxOff = 0;
		for (int f = 0; f < 2400 && !ai.All(r => r.is_finish); f++)
		{
			Host.Frame();
			foreach (AI_Racing r in ai)
			{
				Vector2 p = nHelp.xz(r.ai.input.current.body_pos);
				maxOff = Mathf.Max(maxOff, (r.calc_move_to.block_on.line_in_to_out.ClosesPoint(p) - p).magnitude);
			}
		}
		Assert.True(RaceFireZone.isOpened);
		Assert.All(ai, r => Assert.True(r.is_finish && r.lap_complite == 1, "lap " + r.lap_complite + " done " + r.complite));
		Assert.True(maxOff < 12, "an AI racer left the track by " + maxOff + " m");
	}

	/// <summary>
	/// The key bonus wakes once the fire zone opens, heals the car that drives into it, goes
	/// and comes back 3 s later (then the 0.8 s fade-in); the next race starts with it shut and a
	/// taken bonus box back.
	/// </summary>
	[Fact]
	public void BonusHealsAndComesBack()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		scene.raceTrack.startRacePoses = scene.raceTrack.startRacePoses.Take(1).ToArray();   // the player alone
		Host.Frames(60);
		TimeRaces.GetByName("Race1").gameObject.SetActive(true);
		CarControl car = (CarControl)SceneBuilder.Player(0).current;
		Collider key = scene.Find("BonusKey").GetComponent<Collider>();

		car.Align(scene.Find("RaceFireZone").transform.position, car.transform.rotation);
		Host.Frames(400);
		Assert.True(RaceFireZone.isOpened);
		Assert.True(key.enabled, "the bonus did not wake");

		car.live = 80;   // +30, capped at 100 (the car's trigger takes it in the same step too, refused then)
		car.Align(key.transform.position + Vector3.down, car.transform.rotation);
		Host.Frames(2);
		Assert.Equal(100, car.live);
		Assert.False(key.enabled);
		car.Align(scene.Find("RaceFireZone").transform.position, car.transform.rotation);
		Host.Frames(150);
		Assert.False(key.enabled);
		Host.Frames(150);
		Assert.True(key.enabled, "the bonus did not come back");

		GameObject box = scene.Find("BonusBox");
		car.Align(box.transform.position + Vector3.down, car.transform.rotation);
		Host.Frames(2);
		Assert.False(box.activeSelf);
		GameObject race = TimeRaces.GetByName("Race1").gameObject;
		race.SetActive(false);
		race.SetActive(true);   // the next race starts with its pickups shut and its boxes back
		Assert.False(key.enabled);
		Assert.True(box.activeSelf);
	}

	/// <summary>GetDistByPos: the distance from the start of the nearest centre-line point; the loop's end is the next lap's 0.</summary>
	[Fact]
	public void DistByPosRunsAlongTheTrack()
	{
		SceneBuilder scene = StartRace(2);
		AI_Trassa track = scene.raceTrack;
		Assert.InRange(track.all_dist, 443f, 444f);
		foreach (float s in new[] { 0f, 30f, 100f, 200f, 300f, 440f })
		{
			Vector3 side = Along(track, s) + new Vector3(0, 0, 3);   // off the centre line: the same distance
			Assert.InRange(track.blocks.GetDistByPos(nHelp.xz(Along(track, s)), true), s - 0.1f, s + 0.1f);
			Assert.InRange(track.blocks.GetDistByPos(nHelp.xz(side), true), s - 3.1f, s + 3.1f);
		}
		Vector2 end = nHelp.xz(track.start_id.GetPosW()) - new Vector2(0.01f, 0);
		Assert.InRange(track.blocks.GetDistByPos(end, true), 442.9f, 444f);
	}

	/// <summary>
	/// Laps: crossing the start line forward adds one lap, back across it takes it again, so going to
	/// and fro counts each lap once; the player finishes after lap_count laps and the race ends: AI
	/// cars back to the pool, the HUD and the race weapons gone.
	/// </summary>
	[Fact]
	public void LapsCountedOnceAndTheRaceEndsAtTheFinish()
	{
		SceneBuilder scene = StartRace(2);
		InputControl player = SceneBuilder.Player(0);
		CarControl car = (CarControl)player.current;
		AI_Racing me = player.ai.GetAiRacing();
		Assert.False(me.can_auto_resp);
		Quaternion rot = car.transform.rotation;
		System.Action<float> at = s => { car.Align(Along(scene.raceTrack, s), rot); Host.Frame(); };

		at(-3);
		Assert.Equal(-1, me.lap_complite);
		foreach (float s in new[] { 3f, -3f, 3f, -3f, 3f })
			at(s);
		Assert.Equal(0, me.lap_complite);
		for (float s = 10; s < 440; s += 10)
			at(s);
		Assert.Equal(0, me.lap_complite);
		Assert.False(Race.isFinalLap);
		at(445);
		Assert.Equal(1, me.lap_complite);
		at(450);   // Race.Update reads the progress the frame after
		Assert.True(Race.isFinalLap);
		Assert.InRange(Race.complite_player, 444f, 446f);
		for (float s = 450; s < 880; s += 10)
			at(s);
		Assert.NotNull(Race.me);
		at(890);
		Assert.True(me.is_finish);
		Host.Frame();
		Assert.Null(Race.me);
		Assert.False(player.ai.isAiRacing());
		Assert.False(player.ui.race);
		Assert.Equal(new[] { Weapone.Type.CarAzot }, car.weapones.Select(w => w.type));
		Assert.Equal(3, ControlArray.byType(ControlArray.Type.Car).free_items.Count(i => !i.gameObject.activeSelf));
	}

	/// <summary>
	/// CarToFire aims only ahead: on the grid the racer behind the player aims at it, the one beside
	/// it (front row) at nobody; a target that can no longer be killed is dropped the next frame.
	/// </summary>
	[Fact]
	public void TargetsAreChosenAheadOnly()
	{
		StartRace(1);
		Host.Frames(6);
		Control player = Race.me.racers[0].current, beside = Race.me.racers[1].current, behind = Race.me.racers[2].current;
		Assert.Same(player, behind.to_fire);
		Assert.Null(beside.to_fire);
		player.MinusLive(player.body_pos, 1000, null, Bonus.BonusType.BonusBullet);
		Host.Frames(1);
		Assert.NotSame(player, behind.to_fire);
	}
}
