/*
 * Turns collisions, mine blasts and rocket hits into car damage. Each hit point is moved into the
 * car's local frame and then handled in three steps: every registered point gets Damage, the mesh
 * set computes a deformation and returns a vector, and every point gets Deform with that vector.
 * Nothing happens while GetCanDifform is false. Node points add themselves to the points list when
 * they are built and push their transforms away from each hit. The mesh set is trimmed in Start,
 * updated every frame and repaired through Fix.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarDamage : FixIt
{
	#region INTERFACE
	/// <summary>
	/// Contract for entries in points: CarDamage calls Damage on every entry before the mesh
	/// deformation, and Deform after it.
	/// </summary>
	public interface IPoint
	{
		void Damage(Vector3 pos, Vector3 local_pos, Vector3 dir, float value, CarDamageMeshs.CarDamageType type);
		void Deform(Vector3 local_pos, float value, Vector3 point_to_dir, Vector3 coll_dir);
	}
	#endregion

	#region NODE
	private class Node : IPoint
	{
		Transform node;

		float val_color;

		/// <summary>
		/// Registers in the car's points list only when a transform is given and the car has a
		/// CarDamage; otherwise the node gets no calls.
		/// </summary>
		private Node(CarControl car, Transform setNode)
		{
			node = setNode;
			val_color = 0;

			if(node != null)
			{
				CarDamage cd = car.GetComponent<CarDamage>();
				if(cd != null)
				{
					cd.points.Add(this);
				}
			}
		}

		#region IPoint
		public void Damage(Vector3 pos, Vector3 local_pos, Vector3 dir, float value, CarDamageMeshs.CarDamageType type)
		{
		}

		/// <summary>
		/// Nodes within 1 unit of the hit move away from point_to_dir, and damage stored in
		/// val_color reduces later pushes by up to 1. Example: len 0.5 and value 1000 give ret 5;
		/// the first hit has kk 0, so the node moves 0.5. A second identical hit has kk capped at
		/// 1, so ret is 4 and the node moves 0.4.
		/// </summary>
		void IPoint.Deform(Vector3 local_pos, float value, Vector3 point_to_dir, Vector3 coll_dir)
		{
			Vector3 start = node.localPosition;
			float len = nHelp.length(local_pos - start);
			if(len < 1f)
			{
				float ret = (1f - len) * value * 0.01f;
				float kk = val_color * 0.9f;
				val_color += ret;
				if(kk > 1f)
				{
					kk = 1f;
				}
				ret = ret - kk;
				if(ret < 0)
				{
					ret = 0;
				}

				Vector3 dir = start - point_to_dir;
				Vector3 val = dir.normalized * ret * 0.1f;
				node.localPosition = start + val;
			}
		}
		#endregion

	}
	#endregion

	Color32 delMe_UsedColor; float timeChangeColor;
	/// <summary>
	/// Keeps one color and swaps it for random RGB only after more than 1000 nTime.Game units have
	/// passed since the last change; alpha is not set here.
	/// </summary>
	internal Color32 GetColor()
	{
		if(nTime.Game - timeChangeColor > 1000f)
		{
			timeChangeColor = nTime.Game;
			delMe_UsedColor.r = (byte)Random.Range(0, 255);
			delMe_UsedColor.g = (byte)Random.Range(0, 255);
			delMe_UsedColor.b = (byte)Random.Range(0, 255);
		}

		return delMe_UsedColor;
	}

	#region VAR

	CarControl car;

    internal List<IPoint> points = new List<IPoint>();

    internal CarDamageMeshs damage_meshs = new CarDamageMeshs();

    private bool is_enable;

    #endregion

	public bool isDrawDebug;

	#region UNITY
	void Awake()
	{
		car = GetComponent<CarControl>();
		is_enable = true;
	}

	void Start()
	{
        if (damage_meshs != null )
        {
            damage_meshs.RemoveNotUsedBoxes();
        }
	}



	void Update()
	{
        damage_meshs.Update();
	}
	#endregion

	void DestroySelf()
	{
		damage_meshs.DestroySelf();
	}


    /// <summary>
    /// Allows deformation when there is no CarControl, no bron, or bron.GetUse() is false. Every
    /// damage entry point checks this first.
    /// </summary>
    bool GetCanDifform()
    {
        return car == null || car.bron == null || car.bron.GetUse() == false;
    }

	

    internal void Mine(Vector3 pos)
    {
        if (GetCanDifform() == true)
        {
            

            float mine_power = 3000f;

            Quaternion rotation = transform.rotation;
            Quaternion rot_inverse = Quaternion.Inverse(rotation);

            // Mine blasts always push along the car's local up axis. The hit point is pulled 30%
            // toward the car origin, so local (2,0,0) becomes (1.4,0,0), and it is then turned
            // back into world space for CallPoints.
            Vector3 dirInLocalSpace = rot_inverse * Vector3.up;
            Vector3 locPos = rot_inverse * (pos - transform.position);
            locPos *= 0.7f;

            pos = rotation * locPos + transform.position;



            // Deform runs after Diformation because it needs the vector that Diformation returns.
            CallPoints(pos, locPos, dirInLocalSpace, mine_power, CarDamageMeshs.CarDamageType.cdt_Mine);

            Vector3 deform_force = Vector3.zero;
            if (damage_meshs != null)
            {
                deform_force = damage_meshs.Diformation(locPos, mine_power, dirInLocalSpace, type: CarDamageMeshs.CarDamageType.cdt_Mine);
            }

            CallDeform(locPos, mine_power, deform_force, dirInLocalSpace);
        }
    }

	internal void Roket(Vector3 pos, Vector3 normal)
	{
		if(GetCanDifform() == true)
		{
			
			float magnitude = 3000f;
			Vector3 local_pos = ToLocalPos(pos, ref normal);

			CallPoints(pos, local_pos, normal, magnitude, CarDamageMeshs.CarDamageType.cdt_Roket);

			Vector3 deform_force = Vector3.zero;
			if(damage_meshs != null)
			{
				deform_force = damage_meshs.Diformation(local_pos, magnitude, normal, type: CarDamageMeshs.CarDamageType.cdt_Roket);
			}

			CallDeform(local_pos, magnitude, deform_force, normal);
		}
	}



	/// <summary>
	/// Enter and Stay both apply damage, so contact held above the threshold keeps deforming the
	/// car on each physics step.
	/// </summary>
	void OnCollisionEnter(Collision coll)
    {
		NewCollision(coll);
	}

	void OnCollisionStay(Collision coll)
	{

		NewCollision(coll);
	}


	void NewCollision(Collision coll)
    {
		if(GetCanDifform() == true && is_enable == true)
		{
			nHelp.Impact im = nHelp.GetMaxImpact(coll);

			// Only impulse above 250 counts: an impulse of 400 deforms with magnitude 150, and 250
			// or less does nothing.
			float val_zero = 250f;

			for(int i = 0; i < 1; ++i)
			{
				float k = im.impulce;

				if(k > val_zero)
				{
					float magnitude = k - val_zero;

					Vector3 pos = im.point.point;
					Vector3 nor = im.point.normal;



					Vector3 local_pos = ToLocalPos(pos, ref nor);

					CallPoints(pos, local_pos, nor, magnitude, CarDamageMeshs.CarDamageType.cdt_Collision);

					Vector3 deform_force = Vector3.zero;
					if(damage_meshs != null)
					{
						deform_force = damage_meshs.Diformation(local_pos, magnitude, nor, type: CarDamageMeshs.CarDamageType.cdt_Collision);
					}

					CallDeform(local_pos, magnitude, deform_force, nor);
				}
			}
		}
	}

	/// <summary>
	/// Rotates the hit into the car's frame relative to its position, ignoring scale. It flips the
	/// normal when it points away from the car origin: local_pos (0,0,2) with normal (0,0,1) gives
	/// a dot of 1, so the normal becomes (0,0,-1).
	/// </summary>
	Vector3 ToLocalPos(Vector3 pos, ref Vector3 normal)
	{
		Vector3 local_pos;
		Quaternion rot_inverse = Quaternion.Inverse(transform.rotation);
		normal = rot_inverse * normal;

		local_pos = rot_inverse * (pos - transform.position);

		float a = nHelp.Dot(local_pos.normalized, normal);
		if(a > 0)
			normal = normal * -1;

		return local_pos;
	}

    public void CallPoints(Vector3 pos, Vector3 local_pos, Vector3 normal, float value, CarDamageMeshs.CarDamageType type)
    {
		for(int i = 0; i < points.Count; i++)
		{
			points[i].Damage(pos, local_pos, normal, value, type);
        }
    }

    public void CallDeform(Vector3 local_pos, float value, Vector3 point_to_dir, Vector3 coll_dir)
    {
		for(int i = 0; i < points.Count; i++)
		{
			points[i].Deform(local_pos, value, point_to_dir, coll_dir);
        }
    }

    /// <summary>
    /// is_enable gates only collision damage; Mine and Roket do not check it.
    /// </summary>
    private void SetEnable(bool set)
    {
        is_enable = set;
    }

    private bool GetEnable()
    {
        return is_enable;
    }

    internal override void Fix()
    {
        damage_meshs.Fix();
    }
}
