using UnityEngine;

/// <summary>
/// The engine and grip data of a car. Each physics step it turns the driver's input into CarPh's
/// drive (val_up) and brake (val_break), and keeps the engine rpm for the engine sound.
/// </summary>
public class ParamCar : MonoBehaviour
{
    [System.Serializable]
    public class Engine
    {
        internal bool enabled = true;
        internal float rpm;
        public float idle_rpm = 900;
        public float max_rpm = 7000;
        // Top speed forward and in reverse, in m/s (50 is 180 km/h).
        public float max_speed = 50;
        public float max_speed_back = 10;
        // Share of the drive used in reverse.
        public float back_mul = 0.5f;
    }

    /// <summary>
    /// Holds a tyre that creeps less than dist_cm per step, so a standing car does not slide away.
    /// </summary>
    [System.Serializable]
    public class AntySlide
    {
        public bool is_enabled = true;
        public float dist_cm = 2;
    }

    public Engine engine = new Engine();
    public AntySlide antySlide = new AntySlide();

    CarPh car;
    CarControl control;
    CarSoundEngine sound;

    internal void Init(CarPh setCar)
    {
        car = setCar;
        control = car.GetComponent<CarControl>();
        sound = car.GetComponentInChildren<CarSoundEngine>(true);
    }

    internal void UpdateCarPh()
    {
        CarPh.UserInput u = car.user_input;
        float speed = car.speed;
        float up = 0, brake = 0;

        if (control && control.kill)
        {
            // A wreck does not drive.
            brake = 1;
        }
        else if (engine.enabled)
        {
            float gas = u.v_up * u.v_azot_mul;
            if (gas > 0.01f && gas >= u.v_break)
            {
                // Gas while rolling backwards first brakes the car.
                if (speed < -1)
                    brake = gas;
                else
                    up = gas * Mathf.Clamp01(1 - speed / (engine.max_speed * u.v_azot_mul));
            }
            else if (u.v_break > 0.01f)
            {
                // Brake slows a car going forward; once it is (nearly) stopped it reverses.
                if (speed > 1)
                    brake = u.v_break;
                else
                    up = -u.v_break * engine.back_mul * Mathf.Clamp01(1 + speed / engine.max_speed_back);
            }
        }
        car.val_up = up;
        car.val_break = brake;

        UpRpm(speed);
    }

    /// <summary>
    /// rpm follows the wheel speed from idle at rest to max_rpm at top speed; an engine that is off
    /// runs down to 0.
    /// </summary>
    void UpRpm(float speed)
    {
        float to = 0;
        if (engine.enabled)
            to = engine.idle_rpm + (engine.max_rpm - engine.idle_rpm) * Mathf.Clamp01(Mathf.Abs(speed) / engine.max_speed);
        engine.rpm = nuBase.FloatStep(engine.rpm, to, 50, 0.1f);
        if (sound)
            sound.UpdateFromEngine(engine.rpm);
    }
}
