using UnityEngine;

/// <summary>
/// The flying part of a person: thrown out of its car through the front window.
/// </summary>
public class PlayerPhysics : MonoBehaviour
{
    // In the car's space: where the person leaves it, and its push (m/s) on top of the car's own
    // velocity, for a crash and for the catapult.
    public Vector3 frontPos = new Vector3(0, 1, 3);
    public Vector3 crashPush = new Vector3(0, 2, 2);
    public Vector3 catapultaPush = new Vector3(0, 8, 4);

    PlayerControl player;

    void Awake()
    {
        player = GetComponent<PlayerControl>();
    }

    /// <summary>
    /// Breaks the front windows of the car the person sits in and throws it out ahead of the car,
    /// harder and higher for the catapult. It lands by its own ground ray.
    /// </summary>
    internal void ExitTrougtWindow(bool isCatapulta)
    {
        CarControl car = player.parent_control as CarControl;
        if (!car)
            return;
        for (int i = 0; i < car.windows.Count; i++)
            car.windows[i].DestroyIfFront();
        Vector3 carVel = car.body.velocity;
        Transform carTr = car.transform;
        player.ParentSayNeedExit();
        car.ph_car.user_input.PlayerExit();
        transform.position = carTr.position + carTr.rotation * frontPos;
        player.body.velocity = carVel + carTr.rotation * (isCatapulta ? catapultaPush : crashPush);
    }
}
