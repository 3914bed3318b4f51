/*
 * Defines a pooled box that refills a weapon on contact. The first contact whose rigidbody has a
 * child Weapone of the box's type gets ammo, plays the optional particles and returns the box to
 * the pool.
 */
using UnityEngine;

public class BonusBox : CachItem
{
    public ParticleSystem Particle;
    public Bonus.BonusType type = Bonus.BonusType.BonusAzot;

    void OnCollisionEnter(Collision coll)
    {
        NewCollision(coll);
    }

    void OnCollisionStay(Collision coll)
    {
        // Stay events also count, so a body that was already touching is handled too.
        NewCollision(coll);
    }

    void NewCollision(Collision coll)
    {
        for (int j = 0; j < coll.contacts.Length; j++)
        {
            ContactPoint cp = coll.contacts[j];
            var rigit = cp.otherCollider.attachedRigidbody;
            if (rigit != null)
            {
                Weapone weapone = GetWeapone(rigit.gameObject);
                if (weapone)
                {
                    // A bullet box calls AddOne 15 times and any other type calls it once; the
                    // AddOne results are ignored.
                    int add = type == Bonus.BonusType.BonusBullet ? 15 : 1;
                    for (int t = 0; t < add; t++)
                    {
                        weapone.AddOne();
                    }
                    if (Particle != null)
                    {
                        CachParticles.me.PlayAll(transform, Particle.gameObject);
                    }
                    ReturnToCach();
                    // Returning here stops later contacts from refilling again.
                    return;
                }
            }
        }
    }

    Weapone GetWeapone(GameObject go)
    {
        var arr = go.GetComponentsInChildren<Weapone>();
        foreach (var weapone in arr)
        {
            if (weapone.isType(type))
            {
                return weapone;
            }
        }
        return null;
    }
}
