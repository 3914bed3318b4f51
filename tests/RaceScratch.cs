using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// temporary diagnostics of the race (removed when done)
public class RaceScratch
{
	[Fact]
	public void ScratchRaceRun()
	{
		var sw = new StreamWriter("/tmp/race/run2.txt");
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		TimeRaces.GetByName("Race1").gameObject.SetActive(true);
		var box = scene.Find("BonusBox");
		InputControl player = SceneBuilder.Player(0);
		CarControl car = (CarControl)player.current;
		Quaternion rot = car.transform.rotation; bool logged = false;
		for (int f = 0; f < 900; f++)
		{
			Host.Frame();
			if (!box.activeSelf) { sw.WriteLine("box gone at f" + f); foreach (var r in Race.me.racers) sw.WriteLine(r.name + " " + r.current.transform.position + string.Join(" ", r.current.weapones.Select(w => w.type + ":" + w.itemCount))); break; }
		}
		foreach (var r in Race.me.racers) sw.WriteLine(r.name + " " + string.Join(" ", r.current.weapones.Select(w => w.type + ":" + w.itemCount)));
		// player to the final lap, near start
		for (float s = 0; s < 470; s += 2)
		{
			var b = scene.raceTrack.blocks.blocks.First(x => (s % scene.raceTrack.all_dist) < x.dist_in + x.dist3);
			car.Align(b.pos_in3 + b.dir3 * ((s % scene.raceTrack.all_dist) - b.dist_in), rot);
			for (int k = 0; k < 3; k++) { Host.Frame(); if (!scene.Find("BonusKey").activeSelf && !logged) { logged = true; sw.WriteLine("key gone s " + s + " final " + Race.isFinalLap + " cur " + Race.complite_player_CurLap + " lap " + player.ai.GetAiRacing().lap_complite); } }
		}
		sw.WriteLine("final " + Race.isFinalLap + " cur " + Race.complite_player_CurLap);
		var keyB = scene.Find("BonusKey").GetComponent<Bonus>();
		var fi = typeof(Bonus).GetField("distToStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		sw.WriteLine("key active " + keyB.gameObject.activeSelf + " dts " + fi.GetValue(keyB));
		for (int k = 0; k < 200; k++) { Host.Frame(); if (k > 70 && k < 92) sw.WriteLine("k" + k + " pos " + car.transform.position + " live " + car.live + " kill " + (bool)car.kill + " resp " + (bool)car.resp + " cur " + Race.complite_player_CurLap + " cur " + player.current.name); if (!keyB.gameObject.activeSelf && !logged) { logged = true; sw.WriteLine("key gone k " + k + " final " + Race.isFinalLap + " cur " + Race.complite_player_CurLap + " dts " + fi.GetValue(keyB)); } }
		foreach (var b in Bonus.bonuses) if (b) sw.WriteLine(b.name + " active " + b.gameObject.activeSelf + " dist " + scene.raceTrack.blocks.GetDistByPos(nHelp.xz(b.transform.position), true));
		sw.Close();
	}
}
