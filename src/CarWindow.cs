/*
 * Models a car window as a breakable point: it registers with the parent car and its damage
 * system, then raises its state from Normal to Damaget to Destroed based on hit strength, tinting
 * its material for each state. Breaking a window large enough spawns glass particles, and Fix
 * restores it.
 */
using UnityEngine;
using nu;
using System;


public class CarWindow : FixIt, CarDamage.IPoint
{
	public enum State { Normal, Damaget, Destroed }
	State state;
	public bool isDrawDebug;
	Material mat;
	AABB aabb;
	public float strength = 1;
	bool isFront;

	void Awake()
	{
		try
		{
			GetComponentInParent<CarControl>().windows.Add(this);
			GetComponentInParent<CarDamage>().points.Add(this);
			// Accessing material creates a per-renderer instance, so tinting changes only this
			// window.
			mat = GetComponent<MeshRenderer>().material;
			mat.color = Color.black;
			var r = transform.localRotation;
			var mesh = GetComponent<MeshFilter>().sharedMesh;
			var b = mesh.bounds;
			// Only the two corners are rotated, so the box is built from rotated min and max of
			// the local mesh bounds.
			aabb = new AABB(r * b.min, r * b.max);
			// Counts as front when the box centre lies beyond 0.2 on z and its radius exceeds 0.5.
			isFront = aabb.GetCenter().z > 0.2f && aabb.GetRadius() > 0.5f;
		}
		catch (Exception e)
		{
			var car = GetComponentInParent<CarControl>();
			if (car != null)
			{
				Debug.Log("Car error[" + (car ? car.name : string.Empty) + "] " + e);
			}
		}
	}
	void FakeDiform()
	{
		if (state!= State.Destroed)
		{
			// From Normal, 160 destroys the window only if strength is below about 1.33; from
			// Damaget, 60 only damages further.
			Damage((state == State.Normal) ? 160 : 60);

		}
	}
	public void Damage(Vector3 wPos, Vector3 local_pos, Vector3 dir, float value, CarDamageMeshs.CarDamageType type)
	{
		if (state != State.Destroed)
		{
			var r = 1f;
			// Hits count when a sphere of radius 1 around the local hit point touches the window's
			// box.
			if (aabb.intersectSphere(local_pos, r))
			{
				Damage(value);
			}
		}
	}
	public void Deform(Vector3 local_pos, float value, Vector3 point_to_dir, Vector3 coll_dir)
	{
	}
	public void SetState(State set)
	{
		if (state != set)
		{
			state = set;
			if (state == State.Normal)
			{
				mat.color = Color.black;
			}
			else
				if (state == State.Damaget)
				{
					mat.color = Color.red;
				}
				else
					if (state == State.Destroed)
					{
						mat.color = Color.green;
						var r = aabb.GetRadius();
						// Particles play only for windows with radius above 0.3 in play mode;
						// above 0.6 the big prefab is used.
						if (r > 0.3f && Application.isPlaying)
						{
							var prefab = Talteza.me.destruction.CrashCarWindows;
							bool isBig = r > 0.6f;
							var part = isBig ? prefab.big : prefab.medium;
							var car = GetComponentInParent<CarControl>().transform;
							var pos = car.position + car.rotation * aabb.GetCenter();
							if (part != null)
							{
								CachParticles.me.PlayAll(pos, car.rotation, part.gameObject);
							}
						}
					}

		}
	}
	internal override void Fix()
	{
		SetState(State.Normal);
	}
	void Damage(float value)
	{
		// With strength 1, a hit of 80 gives Damaget, and repeat hits of 80 leave it there; only
		// above 120 does it break.
		if (value > 120 * strength)
		{
			SetState(State.Destroed);
		}
		else
			if (state == State.Normal)
			{
				if (value > 50 * strength)
				{
					SetState(State.Damaget);
				}
			}
	}
	public void DestroyIfFront()
	{
		if (isFront)
		{
			SetState(State.Destroed);
		}
	}

}
