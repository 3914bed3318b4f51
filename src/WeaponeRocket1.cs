/*
 * Rocket launcher whose capacity is the length of rokets. The rocket meshes shown match the
 * remaining count. Fire launches a WeaponRoket from the highest visible slot with the launcher's
 * rotation, at most once per 800 of nTime.Game. For AI cars it fires every 3000 while a target
 * exists and the AI is not far behind.
 */
using System;
using System.Linq;
using UnityEngine;

public class WeaponeRocket1 : Weapone
{
    public Transform root;
    public AudioSource ShotSound;

    public Transform[] rokets = new Transform[0];

    private WeaponeRocket1()
    {
        type = Type.CarRocket;
        isNeedCalculateFireTo = true;
    }

    private void SetVisible(bool is_visible)
    {

    }

    internal override int GetMaxCount()
    {
        // Capacity equals the number of slots; with 4 slots, Init gives 4 / 2 = 2, because the
        // base FillStepCount returns the maximum.
        return rokets.Count();
    }

    protected override void ItemCountChanget()
    {
        for (int i = 0; i < rokets.Count(); i++)
        {
            // Slot i shows while i is below the count; 2 of 4 shows slots 0 and 1.
            bool is_visible = i < itemCount;
            var meshRenderer = rokets[i].GetComponentInChildren<MeshRenderer>();
            meshRenderer.enabled = is_visible;
        }
    }

    protected override void Update()
    {
        base.Update();
        LookAt(root);
        //-----------
        if (GetCanUpdateAi())
        {
            UpdateAi();
        }
    }

    private void UpdateAi()
    {
        if (control.to_fire != null && control.input)
        {
            //--- Задачей ставим, чтобы успел добежать так
            float time_shot = 3000;
            AI_Racing my_aiRacing = control.input.ai.GetAiRacing();
            if (nTime.Game - last_time_shot > time_shot)
            {
                if (!my_aiRacing.is_real_far)
                {
                    Fire();
                }
            }
        }
    }

    internal override void Fire()
    {
        if (itemCount > 0 && nTime.Game - last_time_shot > 800)
        {
            //--- Находим по номеру из количества
            Vector3 create_point = rokets[itemCount - 1].transform.position;
            Quaternion create_rot = this.transform.rotation;
            if (ShotSound != null)
            {
                ShotSound.Play();
            }
            // The rocket is created before the count drops, and ItemCountChanget then hides the
            // slot it left from.
            WeaponRoket.Create(control, create_point, create_rot);
            //-----
            MinusOneItem();
        }
    }

    private void SetValue()
    {
    }
}
