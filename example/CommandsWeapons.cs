using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Weapons and the weapon wheel: "wheel ITEM" picks a wheel item as a player does
/// (holds the Select key, moves the mouse towards the item until the wheel shows it, lets go);
/// "weapons" prints every car's health, kills, nitro and weapons, the mines lying and the escape
/// menu. Firing is the fire key (Left Ctrl), nitro its key (Left Shift).
/// </summary>
static partial class Program
{
	static void Wheel(string[] a)
	{
		InputControl input = SceneBuilder.Player(0);
		WeaponeSelect wheel = input.weaponeSelect;
		WeaponeSelectItem item = wheel.GetComponentsInChildren<WeaponeSelectItem>(true).FirstOrDefault(i => i.name == a[0]);
		if (!item)
			throw new ArgumentException("no wheel item '" + a[0] + "'");
		KeyCode select = SettingsValues.me.keyboard.GetCode(InputControl.But.Car_Select);
		int money = Money.Count;
		Input.SetKey(select, true);
		Frames(1);
		bool opened = WeaponeSelect.isStartSelect;
		if (!opened || !item.gameObject.activeSelf)
		{
			Input.SetKey(select, false);
			Frames(1);
			throw new ArgumentException(!opened ? "the wheel did not open" : a[0] + " is not on the wheel of " + input.current.name);
		}
		Vector2 dir = item.rect.anchoredPosition.normalized;
		Input.SetAxis("Mouse X", dir.x * 3);
		Input.SetAxis("Mouse Y", dir.y * 3);
		for (int i = 0; i < 120 && wheel.txt.text != item.txt; i++)
			Frames(1);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse Y", 0);
		string shown = wheel.txt.text + " " + wheel.cost.text + ", time scale " + Time.timeScale;
		Input.SetKey(select, false);
		Frames(1);
		Console.WriteLine("wheel: showed " + shown + "; released: money " + money + " -> " + Money.Count + ", time scale " + Time.timeScale +
			(MenuEsc.me ? ", escape menu open on page " + Array.FindIndex(MenuEsc.me.pages, p => p.activeSelf) : ""));
	}

	static void WeaponsState()
	{
		foreach (CarControl car in UnityEngine.Object.FindObjectsOfType<CarControl>())
			Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"car {0} at ({1:0.0}, {2:0.0}, {3:0.0}): health {4} kills {5} deaths {6}{7} nitro x{8} weapons [{9}]",
				car.name, car.transform.position.x, car.transform.position.y, car.transform.position.z, car.live, car.kill_count, car.dead_count,
				car.kill ? " wreck" : "", car.azot_mul, string.Join(" ", car.weapones.Select(w => w.type + ":" + w.itemCount + (w.isNowSelect ? "*" : "")))));
		foreach (WeaponMine m in UnityEngine.Object.FindObjectsOfType<WeaponMine>().Where(m => m.enabled))
			Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mine at ({0:0.0}, {1:0.0}, {2:0.0})",
				m.transform.position.x, m.transform.position.y, m.transform.position.z));
		Console.WriteLine("money " + Money.Count + ", escape menu " + (MenuEsc.me ? "open on page " + Array.FindIndex(MenuEsc.me.pages, p => p.activeSelf) : "closed"));
	}
}
