/*
 * Machine gun holding up to 30 rounds. Fire spends one round and spawns a WeaponeBullet at the
 * barrel when more than 100 of nTime.Game has passed since the last shot. Update aims the turret
 * root through LookAt, and for AI cars it fires every 5000 while a target exists.
 */
using UnityEngine;

public class WeaponeGun1 : Weapone
{
    public Transform root;
    public Transform Stvol;
    public AudioSource ShotSound;

    int needShotCount;

    private WeaponeGun1()
    {
        type = Type.CarBullet;
        // Runs before Init while control is null, so the selection step is skipped; Init then sets
        // 15.
        itemCount = GetMaxCount();
        needShotCount = 0;
        isNeedCalculateFireTo = true;
    }

    private void SetVisible(bool is_visible)
    {
    }

    internal override bool AddOne()
    {
        int maxcount = GetMaxCount();
        if (itemCount < maxcount)
        {
            // A pickup adds a quarter of the maximum, 30 / 4 = 7; from 25 it is clamped to 30.
            itemCount += maxcount / 4;
            if(itemCount > maxcount)
            {
                itemCount = maxcount;
            }
            return true;
        }
        return false;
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

    internal override int GetMaxCount()
    {
        return 30;
    }

    private void SetValue()
    {

    }

    internal override void Fire()
    {
        if (nTime.Game - last_time_shot > 100 && itemCount > 0)
        {
            MinusOneItem();
            if (ShotSound != null)
            {
                ShotSound.Play();
            }
            WeaponeBullet.Create(control, Stvol.transform.position);
        }
    }

    void UpdateAi()
    {
        if (control.to_fire != null)
        {
            // The AI interval is far longer than the 100 that Fire itself requires.
            float time_shot = 5000;
            //---
            if (nTime.Game - last_time_shot > time_shot)
            {
                Fire();
            }
        }
    }
}
