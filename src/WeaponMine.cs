/*
 * Pooled mines placed beneath a control. Create reuses a disarmed mine made from the same prefab
 * name or instantiates a new one, and Activate drops it onto the ground below the placer. The
 * component's enabled flag marks an armed mine. A trigger hit by another control's rigidbody
 * damages that control, credits the creator, plays the explosion and disarms the mine so Create
 * can reuse it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using System.Collections.Generic;
using Random = UnityEngine.Random;
using Phy = hPhysics;
using System.Linq;

public class WeaponMine : MonoBehaviour
{
    /// <summary>
    /// Holds every live mine, armed or not; each registers in Awake during play and is removed on
    /// destroy.
    /// </summary>
    internal static List<WeaponMine> mines = new List<WeaponMine>();

    public AudioSource enterSound;
    public ParticleSystem bumParticle;

    private MeshRenderer[] meshRenderers;
    private Control creator;
    private bool isCreatorOver;

    private string prefabName;

    void Awake()
    {
        if (Application.isPlaying)
        {
            mines.Add(this);
            meshRenderers = GetComponentsInChildren<MeshRenderer>();
        }
    }

    void OnDestroy()
    {
        mines.Remove(this);
    }

    void Activate(Control who_activate)
    {
        RaycastHit hit = new RaycastHit();
        Ray r = new Ray(who_activate.body_pos, Vector3.down);
        // The ray goes down at most 10 units from the activator's body. With no hit the mine is
        // neither moved nor armed, though Create still returns it.
        if (Phy.RaycastNoTriggers(r, ref hit, 10, who_activate.body))
        {
            creator = who_activate;
            isCreatorOver = true;
            transform.position = hit.point;
            // The mine is oriented so its up axis follows the ground normal, with world X as the
            // first axis.
            transform.rotation = nQuat.FromAxes(new Vector3(1, 0, 0), hit.normal, nHelp.Cross(new Vector3(1, 0, 0), hit.normal));
            if (enterSound != null) enterSound.Play(0);
            SetVisibleMesh(true);
            enabled = true;
        }
    }

    bool CanReUse(string by_name)
    {
        // Only disarmed mines from the same prefab are reused; an armed one stays where it is.
        return !enabled && by_name == prefabName;
    }

    void OnTriggerEnter(Collider coll)
    {
        // Nothing triggers while the creator is over the mine; OnTriggerExit clears that once the
        // creator's body leaves, and the creator stays known to be credited with the hit.
        if (isCreatorOver && creator) return;
        // Unity still delivers trigger messages to a disabled component, so this enabled check is
        // what keeps a spent mine inert.
        if (coll.attachedRigidbody == null || !enabled) return;
        Control c = coll.gameObject.GetComponent<Control>();
        if (c == null || c == creator) return;
        SetVisibleMesh(false);
        var cd = c.GetComponentInChildren<CarDamage>();
        if (cd) cd.Mine(transform.position);
        // Deals 25 damage from the mine's position; the creator gets the kill only when MinusLive
        // returns true.
        if (c.MinusLive(transform.position, 25, creator, Bonus.BonusType.BonusMine))
        {
            if (creator != null) creator.AddKill(c, Bonus.BonusType.BonusMine);
        }
        creator = null;
        // Disarming here makes the mine available to Create again.
        enabled = false;
        if (!isPrint)
        {
            isPrint = true;
            Debug.LogWarning("imp Mine GetGlobals(scene).rokets.CreateSmoke(c, ppos);");
        }
        if (bumParticle != null)
        {
            CachParticles.me.PlayAll(transform.position + new Vector3(0, 1, 0), transform.rotation, bumParticle.gameObject);
        }
    }

    private static bool isPrint;

    void OnTriggerExit(Collider coll)
    {
        if (creator != null && coll.attachedRigidbody == creator.body)
        {
            isCreatorOver = false;
        }
    }

    void SetVisibleMesh(bool set)
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = set;
        }
    }

    internal static WeaponMine Create(Control activator, string by_mine_obj)
    {
        for (int i = 0; i < mines.Count; i++)
        {
            var mine = mines[i];
            if (mine.CanReUse(by_mine_obj))
            {
                mine.Activate(activator);
                return mine;
            }
        }
        GameObject prefab = Nuligine.me.weapones.mines.FirstOrDefault(m => m.name == by_mine_obj);
        var newMine = Instantiate(prefab).GetComponent<WeaponMine>();
        newMine.transform.SetParent(Created.me.WeaponeItems);
        newMine.prefabName = by_mine_obj;
        newMine.Activate(activator);
        return newMine;
    }


}
