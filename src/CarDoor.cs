using UnityEngine;

/// <summary>
/// A car door, turned on its hinge (its local up axis). StartOpen swings it open and shuts it
/// behind a person getting in (true) or out (false).
/// </summary>
public class CarDoor : MonoBehaviour
{
    public float openAngle = -70;
    // Degrees per second.
    public float speed = 300;

    Quaternion shutRot;
    float angle, toAngle;
    bool shutWhenOpen;

    void Awake()
    {
        shutRot = transform.localRotation;
    }

    internal void StartOpen(bool isEnter)
    {
        toAngle = openAngle;
        shutWhenOpen = true;
    }

    void Update()
    {
        if (angle == toAngle)
        {
            if (!shutWhenOpen)
                return;
            shutWhenOpen = false;
            toAngle = 0;
        }
        angle = nuBase.FloatStep(angle, toAngle, speed * Time.deltaTime);
        // Lands exactly on the target, whatever float rounding left.
        if (Mathf.Abs(angle - toAngle) < 0.01f)
            angle = toAngle;
        transform.localRotation = shutRot * Quaternion.Euler(0, angle, 0);
    }
}
