/*
 * Nitro boost. Fire spends a charge only after the previous boost has fully faded. For 2500
 * nTime.Game units after a shot, alpha rises 0.06 per FixedUpdate and drives the red channel of
 * the view material, the range of every child light, particle emission and the camera field of
 * view widening. Afterwards alpha falls again. At zero the object deactivates and car.azot_mul
 * returns from 2 to 1. Init clones the view for each sibling named "Azot" so that all copies share
 * one material.
 */
using System.Linq;
using UnityEngine;

public class WeaponeAzot1 : Weapone
{
    public GameObject view;
    public AudioSource StartSound;
    public AudioSource EndSound;
    float baseLightRange = 1;

    Material mat;
    Light[] lights;
    CarControl car;
    bool is_visible = true;
    ParticleSystem[] systems;
    float curAlpha = -1;

    WeaponeAzot1()
    {
        // Setting the type in the constructor lets isType work before Init runs.
        type = Type.CarAzot;
    }

    /// <summary>
    /// An empty override, so the azot object is not destroyed at race end.
    /// </summary>
    internal override void DestroyAfterRace()
    {
    }

    internal override void Init()
    {
        base.Init();
        car = GetComponentInParent<CarControl>();
        //--- View
        var renderer = view.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            // renderer.material gives this renderer its own material instance; black means no
            // glow.
            mat = renderer.material;
            mat.color = Color.black;
        }
        // The view must carry a Light, and its starting range becomes the full-alpha range.
        baseLightRange = view.GetComponent<Light>().range;
        //---- FIND ROOT MOVED MESH
        Transform root = transform.parent;
        nNode.mTr MyTr = nHelp.GetGlobalTr(transform);
        for (int i = 0; i < root.childCount; i++)
        {
            Transform t = root.GetChild(i);
            // For each sibling named "Azot", this object is moved onto that node's transform, the
            // view's global transform there is recorded, and this object is moved back. A copy of
            // the view is then placed at the recorded transform; two such siblings give two
            // copies.
            if (t.name == "Azot")
            {
                //---- Пользуясь родительским объектом, расчитываем его трансформейшн
                nHelp.SetPosRotScaleFromLocal(transform, t);
                //---- Делаем клон и вставляем со всеми сохросами коллайдера
                //---- И с тем же трансформом
                //---- И с тем жк материало
                nNode.mTr NodeOnCreateTr = nHelp.GetGlobalTr(view.transform);
                nHelp.SetGlobalTr(transform, MyTr);
                GameObject clon_obj = GameObject.Instantiate<GameObject>(view);
                clon_obj.transform.SetParent(view.transform.parent);

                nHelp.SetGlobalTr(clon_obj.transform, NodeOnCreateTr);
                if (renderer != null)
                {
                    var clon_renderer = clon_obj.GetComponent<MeshRenderer>();
                    // The copy shares mat, so SetAlpha colours every copy at once.
                    clon_renderer.sharedMaterial = mat;
                }
            }
        }
        lights = GetComponentsInChildren<Light>();
        systems = GetComponentsInChildren<ParticleSystem>();
        // curAlpha starts at -1, so this first call always applies 0, and the object deactivates
        // with azot_mul at 1.
        SetAlpha(0);
    }

    internal override int FillStepCount()
    {
        return 5;
    }

    internal override int GetMaxCount()
    {
        return 20;
    }

    protected void FixedUpdate()
    {
        if (lights == null)
        {
            return;
        }

        // The boost lasts 2500 of nTime.Game after the last shot and ends early if the car is
        // killed.
        bool is_set_visible = nTime.Game - last_time_shot < 2500;
        if (car != null && car.kill)
        {
            is_set_visible = false;
        }
        float next_alpha = curAlpha;
        if (is_set_visible)
        {
            next_alpha += 0.06f;
            if (car != null)
            {
                //---start
                float speed = car.body_linear.z * 3.6f;
                if (!car.is_fly && speed > 10 && car.input.GetVal(InputControl.But.Human_Up) > Mathf.Epsilon)
                {
                    // Widening slows as it approaches 1: 0 becomes 0.015, and 0.5 grows by 0.01.
                    car.cam_add_fov += 0.005f + (1 - car.cam_add_fov) * 0.01f;
                }
                car.cam_add_fov = Mathf.Clamp01(car.cam_add_fov);
            }
            SetParticlesEnableEmmision(true);
        }
        else
        {
            //---- Мгновенно выключаем поток
            SetParticlesEnableEmmision(false);
            next_alpha -= 0.06f;
            //--- end
            if (car != null)
            {
                // Outside a boost the added field of view decays by 2 percent per step.
                car.cam_add_fov = Mathf.Clamp01(car.cam_add_fov * 0.98f);
            }
        }
        //---
        SetAlpha(Mathf.Clamp01(next_alpha));
        UpdateValue();
    }

    private void SetParticlesEnableEmmision(bool set)
    {
        // Only the first system is checked, and all are set together, so the loop runs only when
        // the state actually changes.
        if (systems.Length > 0 && systems.First().enableEmission != set)
        {
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].enableEmission = set;
            }
        }
    }

    internal override void Fire()
    {
        // curAlpha must be back at zero, so charges cannot overlap a boost that is still fading.
        if (itemCount > 0 && curAlpha < Mathf.Epsilon)
        {
            if (StartSound != null)
            {
                StartSound.Play();
            }
            MinusOneItem();
            // This object is inactive between boosts and gets no FixedUpdate, so calling it here
            // raises alpha above zero and SetAlpha reactivates the object.
            FixedUpdate();
        }
    }

    private void SetAlpha(float setAlpha)
    {
        if (Mathf.Abs(curAlpha - setAlpha) > Mathf.Epsilon)
        {
            //---- Применяем альфу к материалам и фачам
            curAlpha = setAlpha;
            Color c = Color.black;
            c.r = curAlpha;
            if (mat)
            {
                mat.color = c;
            }
            for (int i = 0; i < lights.Length; i++)
            {
                // Light range scales linearly with alpha, so half alpha gives half of
                // baseLightRange.
                lights[i].range = curAlpha * baseLightRange;
            }
        }

        bool isVisible = curAlpha > Mathf.Epsilon;
        //--- Меняем видимость
        if (is_visible != isVisible)
        {
            is_visible = isVisible;
            gameObject.SetActive(isVisible);
            if (car)
            {
                // The car multiplier is 2 while the boost is visible and 1 otherwise.
                car.azot_mul = isVisible ? 2 : 1;
            }
        }
    }

    private void SetValue()
    {
    }

    private void InitBalon()
    {
    }

    private void UpdateValue()
    {
    }
}
