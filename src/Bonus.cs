/*
 * Defines a pickup that stays invisible and untouchable until RaceFireZone opens, then fades in
 * and enables its trigger collider. When a Control's rigidbody enters, the effect depends on the
 * type, and the pickup is taken only if that effect succeeds. A taken pickup fades out, waits, and
 * fades back in. FixedUpdate drives the fades every physics step and runs slower checks every 60
 * steps. All live instances are kept in the static list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bonus : MonoBehaviour
{
    public enum BonusType
    {
        BonusMine,
        BonusRoket,
        BonusBullet,
        BonusKey,
        BonusBron,
        BonusAzot
    }

    /// <summary>
    /// Instances add themselves in Awake and remove themselves in OnDestroy.
    /// </summary>
    internal static List<Bonus> bonuses = new List<Bonus>();

    public BonusType type;
    public float rotateSpeed;
    public ParticleSystem TakeParticles;
    Vector3 g_pos;
    internal Vector2 pos;
    internal float dist_to_start;
    internal float time_hide = 0f;
    internal float temp_value_need = 0f;
    Color color;
    internal float dist_to_wanted;
    float start_hide_time = 0f;
    float start_show_time = 0f;
    Collider useCollider;
    float baseLightRange;
    Light useLight;
    DistanceViewLight distanceLight;
    Material mat;
    MeshRenderer meshRenderer;
    Quaternion rot;
    bool wasOpened;
    float distToStart = -1f;
    static bool isLog;
    /// <summary>
    /// The first slow check runs after 300 physics steps and later ones every 60 steps.
    /// </summary>
    int skipUpFrames = 300;

    void Awake()
    {
        g_pos = transform.position;
        pos = nHelp.xz(g_pos);
        useCollider = GetComponent<Collider>();
        useLight = GetComponent<Light>();
        distanceLight = GetComponent<DistanceViewLight>();
        baseLightRange = useLight.range;
        meshRenderer = GetComponent<MeshRenderer>();
        mat = meshRenderer.material;
        bonuses.Add(this);
        rot = Quaternion.Euler(0f, 0f, rotateSpeed);
        // The bonus starts hidden and cannot be touched; FixedUpdate turns the collider back on
        // only after a full fade-in.
        useCollider.enabled = false;
        SetAlpha(0f);
    }

    private void OnDestroy()
    {
        // The instance is removed from the static list only while the game is playing.
        if (Application.isPlaying)
        {
            bonuses.Remove(this);
        }
    }

    void SetAlpha(float setAlpha)
    {
        Color col = mat.color;
        col.a = setAlpha;
        mat.color = col;
        useLight.range = baseLightRange * setAlpha;
        // The renderer and the distance light are on only when alpha is above zero. The light
        // range scales with alpha, so an alpha of 0.5 gives half the base range.
        distanceLight.canEnabled = meshRenderer.enabled = setAlpha > Mathf.Epsilon;
    }

    void OnTriggerEnter(Collider col)
    {
        Rigidbody colRigit = col.attachedRigidbody;
        if (colRigit == null)
        {
            return;
        }
        Control control = colRigit.GetComponent<Control>();
        if (control == null)
        {
            return;
        }
        if (type == BonusType.BonusKey)
        {
            // A key heals 30 through AddLive. If AddLive returns false, the pickup stays in place
            // and no effect runs.
            if (!control.AddLive(30))
            {
                return;
            }
        }
        else
        {
            if (type == BonusType.BonusBron)
            {
                CarControl car = control.ToCar();
                // Only a car that has a bron component can take this bonus.
                if (car == null || car.bron == null)
                {
                    return;
                }
                car.bron.Use();
            }
            else
            {
                if (!PlusOne(control))
                {
                    return;
                }
            }
        }
        // This flag is static, so the message is logged once across all bonuses.
        if (!isLog)
        {
            isLog = true;
            Debug.Log("imp it Bonus - SetFullScreenFlashVisible");
        }
        // Both timers start at pickup time. The fade-out measures from start_hide_time, and the
        // 3000 wait before reappearing measures from time_hide.
        start_hide_time = time_hide = nTime.Game;
        start_show_time = 0f;
        useCollider.enabled = false;
        if (TakeParticles != null)
        {
            CachParticles.me.PlayAll(transform, TakeParticles.gameObject);
        }
    }

    void FixedUpdate()
    {
        if (--skipUpFrames < 0)
        {
            skipUpFrames = 60;
            if (!wasOpened && RaceFireZone.isOpened)
            {
                wasOpened = true;
                start_show_time = nTime.Game;
            }
            if (Race.isFinalLap)
            {
                // The first final-lap check measures this bonus's distance along the track.
                // Setting skipUpFrames to 0 makes the next physics step run the slow check again
                // right away.
                if (distToStart == -1f)
                {
                    skipUpFrames = 0;
                    distToStart = Race.me.trassa_select.blocks.GetDistByPos(nHelp.xz(transform.position), true);
                }
                else if (Race.complite_player_CurLap - 40f > distToStart)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
        }
        transform.rotation = transform.rotation * rot;
        // The fades run only while the collider is off. A visible, touchable bonus just rotates.
        if (!useCollider.enabled && wasOpened)
        {
            float t = nTime.Game;
            if (start_hide_time > 0f)
            {
                float dt = t - start_hide_time;
                float dd = 150f;
                // The fade-out runs over 150 units of game time. For example, dt = 75 gives alpha
                // 0.5.
                if (dt < dd)
                {
                    SetAlpha(1f - (dt / dd));
                }
                else
                {
                    start_hide_time = 0f;
                    SetAlpha(0f);
                }
            }
            else
            {
                if (start_show_time > 0f)
                {
                    float dt = t - start_show_time;
                    float dd = 800f;
                    if (dt < dd)
                    {
                        // The fade-in runs over 800 units, and the collider turns on only when it
                        // ends. With the 3000 wait, a taken bonus can be picked up again about
                        // 3800 after it was taken.
                        SetAlpha(dt / dd);
                    }
                    else
                    {
                        start_show_time = 0f;
                        SetAlpha(1f);
                        useCollider.enabled = true;
                    }
                }
                else
                {
                    if (t - time_hide > 3000f)
                    {
                        time_hide = start_hide_time = 0f;
                        start_show_time = nTime.Game;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A new race: shown again but shut, as at the start, until its fire zone opens.
    /// </summary>
    internal void ShutForNewRace()
    {
        gameObject.SetActive(true);
        wasOpened = false;
        // Resetting to -1 makes the next final lap measure the distance again.
        distToStart = -1f;
        start_hide_time = start_show_time = 0f;
        useCollider.enabled = false;
        SetAlpha(0f);
    }

    /// <summary>
    /// Only the first weapon of the bonus type is tried, and its AddOne result decides the pickup.
    /// If no weapon matches, the result is false and the bonus stays.
    /// </summary>
    bool PlusOne(Control c)
    {
        for (int i = 0; i < c.weapones.Count; i++)
        {
            Weapone w = c.weapones[i];
            if (w.isType(type))
            {
                return w.AddOne();
            }
        }
        return false;
    }

    void InitToBlock()
    {
        Debug.LogWarning("Need imp");
    }

    void UpdateBonuses()
    {
    }

}
