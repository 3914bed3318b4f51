using UnityEngine;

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
		Rigidbody colRigit = col.attachedRigidbody;
		if (ui || colRigit == null)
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
}
