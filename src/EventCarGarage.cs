using UnityEngine;
using System.Xml;

/// <summary>
/// The garage trigger: a car driven by a user that drives in opens garageUI for it; input is that
/// player's input, which CarGarageUI takes in its Start.
/// </summary>
public class EventCarGarage : MonoBehaviour
{
	internal static InputControl input;
	public CarGarageUI garageUI;
	CarGarageUI ui;

	void OnTriggerEnter(Collider col)
	{
		// Only the car's own body counts, not its look-ahead trigger (ControlTriggers).
		Rigidbody colRigit = col.attachedRigidbody;
		if (ui || colRigit == null || col.isTrigger)
		{
			return;
		}
		CarControl car = colRigit.GetComponent<CarControl>();
		if (car && car.isInputFromUser())
		{
			input = car.input;
			ui = Instantiate(garageUI);
		}
	}

	/// <summary>
	/// The car's look (its SaveLoad components: CarMaterial, CarPaintItems) in PlayerPrefs under
	/// the car's name ("Car_" + name, the prefab's name): saved when the garage finishes, loaded
	/// when a car of that name is enabled. Nothing is loaded while nothing was saved.
	/// </summary>
	internal static void SaveLoadCar(Control car, bool isSave)
	{
		string key = "Car_" + car.name;
		XmlDocument doc = new XmlDocument();
		XmlElement el = isSave ? doc.Add("Car") : doc.LoadFromPrefs(key);
		if (el == null)
		{
			return;
		}
		foreach (SaveLoad item in car.GetComponents<SaveLoad>())
		{
			item.SaveLoad(el, isSave);
		}
		if (isSave)
		{
			PlayerPrefs.SetString(key, doc.OuterXml);
		}
	}
}
