using UnityEngine;

/// <summary>
/// Added to a car when it dies. While present the car is a wreck: ParamCar gives it no drive and
/// the camera freezes on it (Cam). After the wreck time the car comes back: a traffic car goes
/// back to its pool, any other car gets full health, is repaired and respawns (CarRespaum).
/// </summary>
public class CarKill : MonoBehaviour
{
    // Milliseconds of nTime.Game.
    const float wreckTime = 3000;

    CarControl car;
    float time_kill;

    void Awake()
    {
        car = GetComponent<CarControl>();
        time_kill = nTime.Game;
    }

    void Update()
    {
        if (nTime.Game - time_kill > wreckTime)
            Back();
    }

    void Back()
    {
        DestroySelf();
        car.live = 100;
        car.FixIt();
        var item = GetComponent<TrafficItem>();
        bool isUser = car.isInputFromUser();
        bool isRacer = car.input && car.input.ai.isAiRacing();
        if (item && !isUser && !isRacer)
            item.Disable();
        else if (car.input)
            car.Resp();
        // A car without input (parked, nobody in it) is only restored where it stands.
    }

    internal void DestroySelf()
    {
        if (car.kill == this)
            car.kill = null;
        Destroy(this);
    }
}
