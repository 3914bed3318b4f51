using UnityEngine;

/// <summary>
/// A car door: StartOpen turns it on its hinge (its local up axis) to openAngle or back shut.
/// </summary>
public class CarDoor : MonoBehaviour
{
    public float openAngle = -70;
    // Degrees per second.
    public float speed = 300;

    Quaternion shutRot;
    float angle, toAngle;

    void Awake()
    {
        shutRot = transform.localRotation;
    }

    internal void StartOpen(bool open)
    {
        toAngle = open ? openAngle : 0;
    }

    void Update()
    {
        if (angle == toAngle)
            return;
        angle = nuBase.FloatStep(angle, toAngle, speed * Time.deltaTime);
        transform.localRotation = shutRot * Quaternion.Euler(0, angle, 0);
    }
}
