/*
 * Homing rockets are launched through the static Create, which takes the first pooled rocket that
 * CanReUse accepts or otherwise instantiates the first rocket prefab, and then calls Activate to
 * reset it from the shooting Control. Each FixedUpdate speeds the rocket up, raycasts ahead once
 * its speed passes 0.2, moves it forward, and turns it toward the target it captured at launch,
 * aiming ahead of that target by its velocity. A hit or the time limit calls Complite, which stops
 * the flight, hides the mesh, plays the impact effect and drops the references. Such a rocket
 * returns to use only after its trail particles have died out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pooled homing rocket. The game never destroys one (only a scene unload does); finished ones
/// are reused by Create once their fire particles have died out.
/// </summary>
class WeaponRoket : MonoBehaviour
{
    /// <summary>
    /// Every rocket registers itself here in Awake and leaves in OnDestroy, so this list is the pool
    /// that Create scans.
    /// </summary>
    private static List<WeaponRoket> Rokets = new List<WeaponRoket>();

    /// <summary>
    /// Set by Complite and cleared by Activate; while true, FixedUpdate does nothing, and CanReUse
    /// requires it.
    /// </summary>
    bool is_complite;
    /// <summary>
    /// Shooter given to Activate. Its body is passed to the hit raycast, and it is credited with
    /// kills; Complite clears it.
    /// </summary>
    Control creator;
    /// <summary>
    /// Target copied from creator.to_fire at launch, so a later change of the shooter's target does
    /// not retarget this rocket. When it is null the rocket flies straight.
    /// </summary>
    Control to_fire;

    /// <summary>
    /// nTime.Game at activation; FixedUpdate ends the flight once more than 3000 of that clock has
    /// passed.
    /// </summary>
    float create_time;
    public ParticleSystem FireParticles;
    public AudioSource StartRoketSound;
    public ParticleSystem ImpactParticle;

    public Light useLight;
    DistanceViewLight distanceLight;
    /// <summary>
    /// Holds at most the renderer on the rocket's own object, and no children, so SetVisibleMeshs
    /// switches that one renderer or none.
    /// </summary>
    List<MeshRenderer> meshs = new List<MeshRenderer>();
    /// <summary>
    /// Distance moved along local forward in each FixedUpdate; it grows by 0.01 per step.
    /// </summary>
    float speed;
    /// <summary>
    /// Steps moved since Activate; the fire trail starts emitting only after the second step.
    /// </summary>
    int upCount;

    void Awake()
    {
        Rokets.Add(this);
        useLight = useLight ?? GetComponent<Light>() ?? GetComponentInChildren<Light>();
        // Stays null when no light was found, and then Activate and Complite skip switching the
        // light.
        distanceLight = useLight ? useLight.GetComponent<DistanceViewLight>() : null;
        if (GetComponent<MeshRenderer>() != null)
        {
            meshs.Add(GetComponent<MeshRenderer>());
        }
        //--- FireParticles
        if (FireParticles != null)
        {
            // When the assigned system is not active in the hierarchy, a copy is instantiated and
            // parented to this rocket with its local transform reset, and the field is repointed
            // to that copy.
            if (!FireParticles.gameObject.activeInHierarchy)
            {
                //Перемещаем частцы огня в безопасное место
                //Чтобы потом их проиграть
                FireParticles = GameObject.Instantiate(FireParticles);
                FireParticles.transform.SetParentResetLocal(transform);
            }
            // Emission starts off and is switched on from FixedUpdate, so no trail particles
            // appear before the rocket has moved twice.
            FireParticles.enableEmission = false;
        }
        //--- ImpactParticle
        if (ImpactParticle != null)
        {
            if (ImpactParticle.gameObject.activeInHierarchy)
            {
                // The impact is shown at the end of a flight through CachParticles.PlayAll with
                // this object, so the instance is stopped here together with its children.
                ImpactParticle.Stop(true);
            }
        }
    }

    void OnDestroy()
    {
        // Removing the entry keeps Create from handing out a destroyed rocket.
        Rokets.Remove(this);
    }

    /// <summary>
    /// Prepares a new or pooled rocket for a flight. _creator must not be null, because its fields
    /// are read at once.
    /// </summary>
    void Activate(Control _creator, Vector3 set_pos, Quaternion set_rot, float init_speed)
    {
        speed = 0.01f;
        upCount = 0;
        is_complite = false;
        creator = _creator;
        to_fire = creator.to_fire;
        create_time = nTime.Game;

        SetVisibleMeshs(true);        
        transform.position = set_pos;
        transform.rotation = set_rot;
        // Worked example: a shooter with body_linear.z of 30 and init_speed 0 gives 0.5 per step.
        // A standing shooter starts at 0, so the rocket needs about 21 steps of 0.01 before hit
        // tests begin.
        speed = creator.body_linear.z / 60 + init_speed;

        if (creator.input != null && creator.input.cam != null)
        {
            // The camera jolt is applied only when the shooter has input with a camera.
            creator.input.cam.SetJolt(2);
        }

        if (FireParticles != null)
        {
            FireParticles.Play();
        }

        if (StartRoketSound != null)
        {
            StartRoketSound.Play();
        }
        if (distanceLight)
        {
            // Allows the light to show during the flight; Complite turns the permission off again.
            distanceLight.canEnabled = true;
        }
    }

    /// <summary>
    /// True only after Complite and once the fire system has no live particles, so the trail left
    /// behind a finished rocket is not pulled to a new launch point.
    /// </summary>
    bool CanReUse()
    {
        if (is_complite)
        {
            //--- Ждем отрисовки партикелов
            if (FireParticles != null && FireParticles.particleCount > 0)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {
        if (is_complite) return;
        float live_time =  nTime.Game - create_time;
        // The time limit ends the flight through Complite, so the impact effect plays even without
        // a hit.
        if (live_time > 3000)
        {
            Complite();
            return;
        }

        speed += 0.01f;

        // Below a speed of 0.2 the rocket moves without any collision test.
        if (speed > 0.2f)
        {
            RaycastHit hit = new RaycastHit();
            Ray ray = new Ray(transform.position, transform.rotation * Vector3.forward);
            // The ray is 1.5 times this step's movement; at a speed of 0.4 it looks 0.6 ahead
            // along the current forward.
            if (hPhysics.RaycastNoTriggers(ray, ref hit, speed * 1.5f, creator != null ? creator.body : null))
            {
                //--- Чтобы не заходить за объектк
                float to_need_dist = (transform.position - hit.point).magnitude - 0.5f;
                // Places the rocket on the ray 0.5 short of the hit point. A hit 2.0 away moves it
                // 1.5; a hit closer than 0.5 gives a negative distance and moves it back behind
                // its origin.
                transform.position = ray.GetPoint(to_need_dist);
                if (hit.rigidbody != null)
                {
                    // Only hits on a rigidbody that carries CarControl are damaged; any other hit
                    // still ends the flight.
                    CarControl control = hit.rigidbody.gameObject.GetComponent<CarControl>();
                    if (control != null)
                    {
                        CarDamage damage = control.GetComponentInChildren<CarDamage>();
                        if (damage)
                        {
                            // The damage call gets the hit point and the rocket's backward
                            // direction.
                            damage.Roket(hit.point, transform.rotation * new Vector3(0, 0, -1));
                        }
                        Debug.Log("Imp - GetGlobals(scene).rokets.CreateSmoke");
                        // MinusLive is called with 36 here, against 3 for a bullet. When it
                        // returns true, the shooter, if still set, gets the kill for this bonus
                        // type.
                        if (control.MinusLive(transform.position, 36, creator, Bonus.BonusType.BonusRoket))
                        {
                            if (creator != null)
                            {
                                creator.AddKill(control, Bonus.BonusType.BonusRoket);
                            }
                        }
                    }
                }
                Complite();
                return;
            }
        }

        transform.position += transform.rotation * new Vector3(0, 0, speed);
        upCount++;
        if (FireParticles != null)
        {
            if (!FireParticles.enableEmission)
            {
                // Emission turns on from the second movement step of each flight.
                if (upCount > 1)
                {
                    FireParticles.enableEmission = true;
                }
            }
        }


        // The Unity bool test is false for a null or destroyed target, and then the rocket keeps
        // its heading.
        if (to_fire)
        {
            Vector3 to_point = to_fire.body_pos;
            Vector3 to_vec = to_point - this.transform.position;
            // Проигрываем цель - чтобы оценить время пролета 
            if (speed > Mathf.Epsilon)
            {
                // Lead example: a target 20 away at speed 0.5 gives 40 steps. A body_linearW of
                // (0,0,30) is 0.5 per step, so the aim point moves 20 further ahead. The 0.001
                // keeps the distance above zero.
                float dist = 0.001f + nHelp.length(to_vec);
                float t_poleta = dist / speed;
                Vector3 DopToPoint = to_fire.body_linearW / 60 * t_poleta;
                to_point += DopToPoint;
            }
            // LookAt points the rocket straight at the lead point within this step.
            transform.LookAt(to_point);
            var lerp_to_rot = transform.rotation;
            // cos compares the new aim with the straight line to the target's current position; at
            // an angle of 0 lerp_to is 0.05, and at 90 degrees it is 0.025.
            float cos = nHelp.Dot(lerp_to_rot * Vector3.forward, to_vec.normalized);
            float lerp_to = (1 - Mathf.Acos(cos) / Mathf.PI) * 0.05f;
            // Rounding can push cos slightly outside [-1, 1], and then Acos returns NaN.
            if (float.IsNaN(lerp_to))
            {
                lerp_to = 0.01f;
            }
            transform.rotation = nHelp.Slerp(transform.rotation, lerp_to_rot, lerp_to);
            //--------------
            bool is_up_down_correct = true;
            if (is_up_down_correct)
            {
                RaycastHit hit = new RaycastHit();
                // When something lies within 1 below, the rocket pitches about its local x axis by
                // (hit.y - (y - 1)) * 5 degrees; with the surface 0.4 below that is 0.6 * 5 = 3
                // degrees.
                if (Physics.Raycast(transform.position, Vector3.down, out hit, 1))
                {
                    float up_pos = transform.position.y - 1;
                    transform.rotation *= Quaternion.Euler((hit.point.y - up_pos) * 5, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Ends a flight by either path. Clearing the target and the creator leaves a pooled rocket
    /// holding no Control references, and CanReUse then waits for the trail.
    /// </summary>
    void Complite()
    {
        is_complite = true;
        to_fire = null;
        creator = null;
        to_fire = null;
        if (FireParticles != null)
        {
            // Only new emission stops; particles already alive keep CanReUse false until they
            // expire.
            FireParticles.enableEmission = false;
        }
        SetVisibleMeshs(false);

        if (ImpactParticle != null)
        {
            CachParticles.me.PlayAll(transform, ImpactParticle.gameObject);
        }
        if (distanceLight)
        {
            distanceLight.canEnabled = false;
        }
    }

    void SetVisibleMeshs(bool b)
    {
        for (int i = 0; i < meshs.Count; i++)
        {
            meshs[i].enabled = b;
        }
    }

    /// <summary>
    /// Scans the pool in list order and takes the first reusable rocket. Failing that, it
    /// instantiates the first entry of Nuligine.me.weapones.rockets, whose Awake adds it to Rokets,
    /// so the pool grows by one. init_speed defaults to 0.
    /// </summary>
    internal static WeaponRoket Create(Control _creator, Vector3 set_pos, Quaternion set_rot, float init_speed = 0)
    {
        WeaponRoket cur = null;
        for (int i = 0; i < Rokets.Count; i++)
        {
            WeaponRoket item = Rokets[i];
            if (item.CanReUse())
            {
                cur = item;
                break;
            }
        }

        if (cur == null)
        {
            var pref = Nuligine.me.weapones.rockets.FirstOrDefault();
            cur = GameObject.Instantiate(pref).GetComponent<WeaponRoket>();
            cur.transform.SetParent(Created.me.WeaponeItems);
        }
        cur.Activate(_creator, set_pos, set_rot, init_speed);
        return cur;
    }
}
