/*
 * Spawns pooled traffic of one ControlArray.Type near the player; Awake registers one spawner per
 * type in a static array. Update waits spawnTime of game time. UpCreate then picks the nearest
 * free point on this type's trasses that lies beyond MinDist, raycasts down to the ground, aligns
 * the item to the surface normal and enables it. Car spawns also take a human from the human
 * spawner as driver. count tracks items given out and sets the next interval.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

class TrafficSpawner : OnReleaseGameCheck {

	public int count = 0;
	internal float last_time_create;

	/// <summary>
	/// Indexed by (int)ControlArray.Type; a second spawner of the same type destroys itself in
	/// Awake.
	/// </summary>
	static TrafficSpawner[] arrByType = new TrafficSpawner[4];

	static TrafficSpawner human;


	public ControlArray.Type type = ControlArray.Type.Human;
	public int MaxCount = 5;
	public float MinDist = 15;
	float spawnTime = 1000;
	List<AI_Trassa> trasses = new List<AI_Trassa>();
	// The items GetOrCreate gave out: only they are counted.
	List<TrafficItem> given = new List<TrafficItem>();


	internal static TrafficSpawner GetByType(ControlArray.Type ByType)
	{
		return arrByType[(int)ByType];
	}

	internal static float GetMinDist(ControlArray.Type type)
	{
		var sp = GetByType(type);
		if(sp)return sp.MinDist;

		// Fallback when no spawner of that type exists: 60 for cars, 30 otherwise.
		return type == ControlArray.Type.Car ? 60 : 30;
	}

	public override bool CheckOnRelease()
	{
		if(!enabled || !gameObject.activeInHierarchy || !gameObject.activeSelf)
		{
			Debug.LogError("TrafficSpawner not enabled", this);
			return false;
		}
		return true;
	}

	void Awake()
	{
		count = 0;

		if(GetByType(type))
		{
			Debug.LogError("TrafficSpawner by type "+type+" already created");
			Destroy(this);
			return;
		}

		arrByType[(int)type] = this;

		if(type == ControlArray.Type.Human)
		{
			human = this;
		}
	}

	void OnDestroy()
	{
		// Clears the slots only if they still point at this spawner, so a destroyed duplicate
		// leaves the registered one in place.
		if(GetByType(type) == this)
		{
			arrByType[(int)type] = null;
		}

		if(human == this)
		{
			human = null;
		}
	}


	void Start()
	{
		for(int i=0;i!=AI_Trassa.trasses.Count;i++)
		{
			AddTrassaIfNeed(AI_Trassa.trasses[i]);
		}
	}

	internal void Update()
	{
		if(nTime.Game - last_time_create > spawnTime)
		{
			last_time_create = nTime.Game;

			if(nHelp.isEmpty(trasses))return;

			if(!CanCreateNew())return;

			// Each car needs a human driver, so cars spawn only while the human spawner can also
			// create one.
			if(type == ControlArray.Type.Car)
			{
				if(human == null || !human.CanCreateNew())
				{
					return;
				}
			}

			UpCreate();
		}            
	}

	
	bool CanCreateNew()
	{
		var ctrl = ControlArray.byType(type);
		return ctrl!= null && ctrl.CanCreateNew(MaxCount);
	}

	void UpSpawnTime()
	{
		var count = (float)this.count;
		var MaxCount = (float)this.MaxCount;

		var p = count/MaxCount;

		// The interval grows as the spawner fills: count 2 of MaxCount 5 gives 150 + 2500*0.4 =
		// 1150. It is computed before count++, so it uses the count from before this item.
		spawnTime = 150f + 2500f * p;
	}

	internal AI_Trassa FirstTrassa()
	{
		return nHelp.NotEmpty(trasses) ? trasses[0] : null;
	}

	void UpCreate()
	{
		Vector3 createPos = Vector3.zero;
		Quaternion createRot = Quaternion.identity;
		// alpha stays -1 when no usable point was found.
		var alpha = CaclPoint(ref createPos, ref createRot);
		if(alpha> Mathf.Epsilon)
		{
		    var down = createPos + Vector3.up;
			RaycastHit hitInfo = new RaycastHit();
			Ray ray = new Ray(down, Vector3.down);
			// The ground must lie within 4 units below a point 1 unit above the sample.
			if(hPhysics.RaycastNoTriggers(ray, ref hitInfo, 4f))
			{
				var rot = Quaternion.identity;
				if(GetRotByNormal(hitInfo.normal, out rot, createRot))
				{
					if(type == ControlArray.Type.Human)
					{
						GetOrCreate().EnalbeHuman(hitInfo.point, rot);
					}
					else
					{
						var Human = GetByType(ControlArray.Type.Human).GetOrCreate();
						GetOrCreate().EnalbeCar(Human, hitInfo.point, rot);

					}
				}
			}
		}
	}
		
	internal void AddTrassaIfNeed(AI_Trassa ad)
	{
		// Only trassas of this spawner's type are kept, and each is added and Init-ed once.
		if(ad.spawnType == type && nHelp.AddIfNotExits(trasses, ad))
		{
			ad.Init();
		}
	}


	internal TrafficItem GetOrCreate()
	{
		var ret = ControlArray.byType(type).GetOrCreate();
		UpSpawnTime();
		// count rises only when the pool returned an item; minusOne lowers it when that one is
		// disabled (not for items others took from the pool).
		if(ret)count++;
		if(ret)given.Add(ret);
		return ret;
	}

	internal void minusOne(TrafficItem c)
	{
		if(!given.Remove(c))return;
		count--;
	}

	bool GetRotByNormal(Vector3 normal, out Quaternion ret,  Quaternion createRot)
	{
		// Keeps only the horizontal part of the spawn direction; if it is near zero, no rotation
		// can be built and the spawn is skipped.
		var dirOut = nHelp.Mul(createRot * Vector3.forward, new Vector3(1,0,1));

		
		if(Mathf.Abs(dirOut.x) + Mathf.Abs(dirOut.z) > Mathf.Epsilon)
		{
			dirOut = dirOut.normalized;

			normal = normal.normalized;
			// right, the surface normal and the flattened forward go to nQuat.FromAxes, so the
			// item stands along the slope.
			var right =  nHelp.Cross(normal, dirOut);
			ret = nQuat.FromAxes(right, normal, dirOut);

			return true;
		}

		ret = Quaternion.identity;
		return false;

	}

	float CaclPoint(ref Vector3 createPos, ref Quaternion createRot)
	{
		var pos = hCamera.firstCamPos;


		var firstInput = InputControl.GetFirstUser();

		if(firstInput && firstInput.current)
		{

			// Looks ahead by three times the user's body_linearW.
			pos += firstInput.current.body_linearW*3;
		}



		var posGround = nHelp.xz(pos);
		float alpha = -1;
		for(int i=0;i!=trasses.Count;i++)
		{
			// Once count reaches MaxCount, every trassa is skipped and alpha stays -1.
			if(count >= MaxCount)continue;

			var trass = trasses[i];
			var blocks = trass.blocks.blocks;
			for(int j=0;j!=blocks.Count;j++)
			{
				var block = blocks[j];

				var po = block.line_in_to_out.ClosesPoint(posGround);

				// Only blocks whose line passes within MinDist of the look-ahead point are
				// sampled, every 5 units from pos_in3 along dir3 up to dist3.
				if((po - posGround).magnitude < MinDist)
				{
					var step = 5f;

					var cur = 0f;
					while(cur < block.dist3)
					{
						var p = block.pos_in3 + block.dir3 * cur;
						CalcPointToUse(ref alpha, ref createPos, ref createRot, p, block);
						cur += step;
					}
				}
			}            
		}

		return alpha;
	}

	void CalcPointToUse(ref float alpha, ref Vector3 creatPos, ref Quaternion createRot, Vector3 p, AI_TrassaBlock block)
	{
		var R = 2f;

		var one = new AABB(p - new Vector3(R,R,R), p +  new Vector3(R,R,R));


		// Distance here is taken from the first input's camera, not from the look-ahead point used
		// in CaclPoint.
		var myPos = InputControl.inputs.First().unityCam.transform.position;

		var dir = myPos - p;

		var len = nHelp.fast_length(dir);

		// Keeps the closest sample that is farther than MinDist; alpha below zero means none has
		// been chosen yet.
		if(len > MinDist)
		{
			if(len < alpha || alpha < 0)
			{
				//check contains
				bool ok = true;
				for(int i=0;i!=Control.controls.Count;i++)
				{
					var ctrl = Control.controls[i];

					if(ctrl.isActiveAndEnabled)
					{
						// A sample is rejected if its 4-unit box overlaps the same box around any
						// active control.
						var aabb = new AABB(ctrl.body_pos - new Vector3(R,R,R), ctrl.body_pos +  new Vector3(R,R,R));
						if(one.intersects(aabb))
						{
							ok = false;
							break;
						}
					}
				}

				if(ok)
				{
					alpha = len;
					creatPos = p;
					createRot = block.rot;
				}
			}
		}
	}
}
