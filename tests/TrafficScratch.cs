using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class TrafficScratch
{
	ITestOutputHelper o; public TrafficScratch(ITestOutputHelper o){this.o=o;}
	[Fact]
	public void Scratch()
	{
		SceneBuilder.Build(StartTests.NewPrefs());
		ControlArray cars = ControlArray.byType(ControlArray.Type.Car);
		Spawn spawn = Object.FindObjectsOfType<Spawn>().Single();
		spawn.minK = 0; spawn.maxK = 0; foreach (var c in cars.controls) ((CarControl)c).CostK = 0;
		Host.Frames(30);
		Control person = SceneBuilder.Player(0).current;
		person.transform.position = new Vector3(-100, 0, 0);
		person.transform.rotation = Quaternion.Euler(0, -90, 0);
		Host.Frames(240);
		foreach (TrafficItem item in cars.used_items.Where(i => i.control.input.GetVal(InputControl.But.Car_Gaz) > 0).ToArray()) { o.WriteLine("gas " + item.control.input.GetVal(InputControl.But.Car_Gaz) + " v " + item.control.body.velocity.magnitude); item.Disable(); }
		person.transform.position = spawn.transform.position + new Vector3(58, 0, 0);
		spawn.state = Spawn.State.WillCreate;
		for (int k = 0; k < 10; k++) {
		Host.Frames(30);
		foreach (var it in cars.used_items) { var c = (CarControl)it.control; o.WriteLine(c.name + " " + c.transform.position + " input " + (c.input ? c.input.type + " gas " + c.input.GetVal(InputControl.But.Car_Gaz) + " act " + c.input.isActiveAndEnabled : "null") + " vup " + c.ph_car.user_input.v_up + " hb " + c.ph_car.user_input.v_hadbreak + " sleep " + c.body.IsSleeping() + " v " + c.body.velocity.magnitude); }
		}
	}
}
