/*
 * Registry of spawn points, kept in a static list by Awake and OnDestroy, used to move a created
 * Control onto a spawn point and to look up a hospital position.
 */
using UnityEngine;
using System.Collections.Generic;



public class SpawnPos : MonoBehaviour
{
	public enum Type {
		Player_Any,
		Only_Player1,
		Hospital,
	}

	public Type type;
	
	internal static List<SpawnPos> instances = new List<SpawnPos>();
	internal int useCount = 0;

    void Awake () {
		instances.Add(this);
    	Destroy( GetComponent<MeshRenderer>() );
	}

	void OnDestroy () {
		instances.Remove(this);
	}

	/// <summary>
	/// Returns the first Hospital point in registration order; p is used only for the fallback when
	/// none exists.
	/// </summary>
	public static nNode.mTr NearHospital (Vector3 p) {
		for (int i = 0; i < instances.Count; i++) {
			if (instances[i].type == Type.Hospital) {
				return nHelp.GetGlobalTr(instances[i].transform);
			}
		}
		
		return new nNode.mTr { pos = p };
	}
	
	public static void InitPos (Control creted, bool isFrist) {
		SpawnPos ret = null;
		
		if (isFrist) {
			
			ret = instances.Count > 0 ? instances[0] : null;
			
			// Ищем спавн только для первого игрока
			for (int i = 0; i < instances.Count; i ++)
				if (instances[i].type == Type.Only_Player1) {
					ret = instances[i];
					break;
				}
		} else {
			// Scans every point once from a random index, wrapping around, and keeps the
			// least-used point that is not Only_Player1. Ties go to the first one met, e.g. counts
			// 1,0,0 scanned from index 2 pick index 2.
			int count = instances.Count;
			int current = Random.Range(0, instances.Count);

			while (count-- > 0) {
				var it = instances[current];

				if (it.type != Type.Only_Player1) {

					if (ret == null || it.useCount < ret.useCount) {
						ret = it;
					}
				}
				
				if (++current >= instances.Count) {
					current = 0;
				}
			}
		}
			
		if (ret) {
			ret.useCount++;
			creted.transform.position = ret.transform.position;
		}
		
	}
}
