using UnityEngine;

/// <summary>
/// Trigger on the race track: once a racer of the race under way drives in, weapons and pickups
/// are live (isOpened) until the next race starts.
/// </summary>
public class RaceFireZone : MonoBehaviour
{
	internal static bool isOpened;

	void OnTriggerEnter(Collider col)
	{
		Rigidbody colRigit = col.attachedRigidbody;
		if (isOpened || colRigit == null || !Race.me)
		{
			return;
		}
		Control control = colRigit.GetComponent<Control>();
		if (control && control.input && Race.me.racers.Contains(control.input))
		{
			isOpened = true;
		}
	}
}
