/*
 * Drives an engine AudioSource from the car's engine rpm. The rpm is clamped to 0..9000 and scaled
 * to 0..1, and the volume and pitch curves built in the constructor map that fraction to the
 * source's volume and pitch. The source is switched off when the car is farther from the camera
 * than 1.3 times the source's max distance, or when the curve volume is 0.05 or less.
 */
using UnityEngine;

public class CarSoundEngine : MonoBehaviour
{
    CarControl car;
    AudioSource source;

    public AnimationCurve volume = new AnimationCurve();

    public AnimationCurve pitch = new AnimationCurve();

    public float max_rmp = 9000f;

    public float cur_rmp;

    public float rpm_alpha;

    public float use_volume = 1f;
    public float use_pith = 1f;

    void Start()
    {
        car = GetComponentInParent<CarControl>();
        if (!car) car = GetComponent<CarControl>();

        source = GetComponent<AudioSource>();

        source.volume = 0f;

        gameObject.SetActive(false);
    }

    internal void UpdateFromEngine(float rpm)
    {
        if (car.distToCam > source.maxDistance * 1.3f)
        {
            if (source.enabled)
            {
                source.enabled = false;
            }

            return;
        }

        float max_rmp = 9000;
        cur_rmp = car.ph_car.paramCar.engine.rpm;
        // Example: 4500 rpm gives an rpm_alpha of 0.5, and anything above 9000 gives 1.
        rpm_alpha = Mathf.Clamp(cur_rmp, 0f, max_rmp) / max_rmp;

        use_volume = volume.Evaluate(rpm_alpha);

        // Below this threshold the source is disabled rather than left playing almost silently.
        if (use_volume > 0.05f)
        {
            source.volume = use_volume;

            source.pitch = use_pith = pitch.Evaluate(rpm_alpha);

            if (!source.enabled)
            {
                source.enabled = true;
            }
        }
        else
        {
            if (source.enabled)
            {
                source.enabled = false;
            }
        }
    }

    /// <summary>
    /// The constructor fills the default curves with five volume keys and four pitch keys; some key
    /// times lie just outside 0..1.
    /// </summary>
    CarSoundEngine()
    {
        Keyframe k;
        k = new Keyframe(0f, 0f, 0.7846999f, 0.7846999f);
        k.tangentMode = 0;
        volume.AddKey(k);
        k = new Keyframe(0.2484537f, 0.2021019f, 0.2908334f, 0.2908334f);
        k.tangentMode = 0;
        volume.AddKey(k);
        k = new Keyframe(0.8187786f, 0.5589372f, 1.481771f, 1.481771f);
        k.tangentMode = 0;
        volume.AddKey(k);
        k = new Keyframe(0.9090717f, 0.8881949f, 3.152192f, 3.152192f);
        k.tangentMode = 0;
        volume.AddKey(k);
        k = new Keyframe(1.0131f, 1.01976f, -0.07622307f, -0.07622307f);
        k.tangentMode = 0;
        volume.AddKey(k);
        k = new Keyframe(-0.006156436f, 0.4774063f, 0.6490566f, 0.6490566f);
        k.tangentMode = 0;
        pitch.AddKey(k);
        k = new Keyframe(0.6572425f, 1.026883f, 1.835547f, 1.835547f);
        k.tangentMode = 0;
        pitch.AddKey(k);
        k = new Keyframe(0.8582616f, 1.529311f, 1.921654f, 1.921654f);
        k.tangentMode = 0;
        pitch.AddKey(k);
        k = new Keyframe(1.172845f, 1.732478f, 0f, 0f);
        k.tangentMode = 0;
        pitch.AddKey(k);
    }
}
