/*
 * Its Start and Update are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class CarSoundCollisions : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
