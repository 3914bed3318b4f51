using UnityEngine;

/// <summary>
/// Marks breakable scenery: a crash into it never throws the driver out of the car.
/// </summary>
public class Destruction : MonoBehaviour
{
}
