/*
 * Hidden spawn marker that checks its distance to the camera every few frames. Once it comes
 * within 120 units, it rolls once whether to place a car, and it takes a pooled car when the
 * camera is 50 to 70 units away. Beyond 140 units it resets, so the roll repeats on the next
 * approach.
 */
using UnityEngine;




public class Spawn : MonoBehaviour
{
	public enum UseTime {
		Any,
		Day,
		Night,
	}
	public enum State {
		Unknow,
		WillCreate,
		WillSkip,
		Created,
	}

	public Control[] canSpawn;
	public UseTime time;

	[Header("Цена от - до")]
	[Range(0, 150)]
	public int minK;
	[Range(0, 150)]
	public int maxK;

	[Header("Тип")]
	[Range(0f, 1)]
	public float sport;
	[Range(0f, 1)]
	public float selo;
	[Range(0f, 1)]
	public float russian;

	private int skipCount;
	public State state;

    void Awake () {
    	Destroy( GetComponent<MeshRenderer>() );
	}

	void Update () {
		// The check runs after skipCount drops below zero. It then waits 5 frames once created,
		// otherwise 30 plus the distance, e.g. 110 frames at distance 80.
		if ( (skipCount--) < 0) {
			float dist = hCamera.GetMinDist(transform.position);
			skipCount = state == State.Created ? 5 : 30 + (int)dist;

			if (state == State.Unknow) {
				if ( dist < 120) {
					state = mRandom.Range(0f, 3f) > 1.5f ? State.WillCreate : State.WillSkip;
					skipCount = state == State.Created ? 5 : skipCount;
				}
				
			} else 
			if (dist > 140) {
				state = State.Unknow;
			} else
			if (state == State.WillCreate && dist > 50 && dist < 70) {
				// This can yield nothing, in which case the state stays WillCreate and it retries
				// on the next check inside the band.
				var creted = ControlArray.byType(ControlArray.Type.Car).GetOrCreate(this);
				if (creted) {
					state = State.Created;

					creted.EnalbeCar(null, transform.position + Vector3.up, transform.rotation);
					(creted.control as CarControl).Align(transform.position, transform.rotation);
				}
				
			}
		}
}

	/// <summary>
	/// Builds a rotation with up along normal and forward along createRot's horizontal heading; it
	/// returns false and leaves ret unchanged when that heading is near zero.
	/// </summary>
	bool GetRotByNormal (Vector3 normal, ref Quaternion ret, Quaternion createRot) {
		
		var newForward = (createRot * Vector3.forward).Mul(new Vector3(1, 0, 1));
		var sum = Mathf.Abs(newForward.x) + Mathf.Abs(newForward.z);
		
		if (sum > Mathf.Epsilon) {
			newForward = newForward.normalized;
			normal = normal.normalized;
			var right = nHelp.Cross(normal, newForward);
			ret = nQuat.FromAxes(right, normal, newForward);
			return true;
		}
			
		return false;
	}
}
