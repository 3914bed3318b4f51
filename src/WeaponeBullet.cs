/*
 * Pooled straight-flying bullets. Create reuses the first finished bullet or instantiates the
 * first bullet prefab, and Init places the bullet and fixes its direction, leading the shooter's
 * target. Each FixedUpdate moves the bullet 5 units and raycasts the next stretch; a hit on a car
 * calls MinusLive and can credit a kill, and any hit plays the impact effect. A bullet is finished
 * after a hit or after 350 units, and it is then free for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class WeaponeBullet : MonoBehaviour
{
    static List<WeaponeBullet> bullets = new List<WeaponeBullet>();
    float speed = 5;

    Control creator;
    Vector3 dir_move;
    bool is_complite;
    float dist;
    MeshRenderer useRenderer;
    public ParticleSystem ImpactParticle;
    public Light useLight;
    DistanceViewLight distanceLight;

    void Awake()
    {
        if (Application.isPlaying)
        {
            // Bullets join the static pool only in play mode.
            bullets.Add(this);
        }
        useRenderer = GetComponent<MeshRenderer>();
        useLight = useLight ?? GetComponent<Light>() ?? GetComponentInChildren<Light>();
        distanceLight = useLight ? useLight.GetComponent<DistanceViewLight>() : null;
    }

    void OnDestroy()
    {
        bullets.Remove(this);
    }

    /// <summary>
    /// Needs a non-null _creator. Without a target the bullet takes the shooter's rotation.
    /// </summary>
    void Init(Control _creator, Vector3 create_point)
    {
        creator = _creator;
        dist = 0;
        is_complite = false;
        SetVisibleMesh(true);
        transform.position = create_point;
        if (creator.to_fire == null)
        {
            transform.rotation = creator.transform.rotation;
        }
        else
        {
            Vector3 to_point = creator.to_fire.body_pos;
            // Only the length of this vector is used, so its reversed direction does not matter.
            Vector3 to_vec = create_point - to_point;
            //--- Проигрываем скорость стреляющего
            float t_poleta = (0.001f + nHelp.length(to_vec)) / speed;
            Vector3 DopToPoint = creator.to_fire.body_linearW / 60 * t_poleta;
            to_point += DopToPoint;
            transform.LookAt(to_point);
        }
        // The direction is fixed for the whole flight, with no homing.
        dir_move = transform.rotation * new Vector3(0, 0, speed);
    }

    void FixedUpdate()
    {
        if (!is_complite)
        {
            dist += speed;
            // Range limit: 350 / 5 gives at most 70 steps before the bullet hides itself without
            // an impact effect.
            if (dist > 350)
            {
                SetVisibleMesh(false);
                is_complite = true;
                return;
            }

            transform.position += dir_move;
            RaycastHit hit = new RaycastHit();
            Ray ray = new Ray(transform.position, dir_move);
            // The ray starts at the new position and spans one step, covering the next move.
            if(hPhysics.RaycastNoTriggers(ray, ref hit, speed, creator != null ? creator.body : null))
            {
                //--- Отбрыисание физическое
                if (hit.rigidbody != null)
                {
                    CarControl control = hit.rigidbody.gameObject.GetComponent<CarControl>();
                    if(control != null)
                    {
                        if (control.MinusLive(hit.point, 3, creator, Bonus.BonusType.BonusBullet))
                        {
                            if (creator != null)
                            {
                                creator.AddKill(control, Bonus.BonusType.BonusBullet);
                            }
                        }
                    }
                }
                //--- Перемещаем на точку попадания иначе когда эффект происходит - машина отодвинулась
                float to_need_dist = (transform.position - hit.point).magnitude - 0.3f;
                // Stops 0.3 short of the hit point, so the effect appears at the surface.
                transform.position = ray.GetPoint(to_need_dist);
                //-----------------------
                SetVisibleMesh(false);
                if (ImpactParticle != null)
                {
                    CachParticles.me.PlayAll(transform, ImpactParticle.gameObject);
                }
                is_complite = true;
                creator = null;
            }
        }
    }

    bool CanUse()
    {
        // A finished bullet is reusable at once; unlike rockets, nothing waits for particles.
        return is_complite;
    }

    void SetVisibleMesh(bool setEnabled)
    {
        if (useRenderer != null)
        {
            useRenderer.enabled = setEnabled;
        }
        if (distanceLight)
        {
            distanceLight.canEnabled = setEnabled;
        }
    }

    internal static WeaponeBullet Create(Control creator, Vector3 create_point)
    {
        var cur = bullets.FirstOrDefault(b => b.CanUse());
        if (cur == null)
        {
            //--- Все пули заняты - создаем новую
            var pref = Nuligine.me.weapones.bullets.FirstOrDefault();
            cur = GameObject.Instantiate(pref).GetComponent<WeaponeBullet>();
            cur.transform.SetParent(Created.me.WeaponeItems);
        }
        cur.Init(creator, create_point);
        return cur;
    }

}
