/*
 * Per-type pool of spawned units. Each instance stores itself in a static slot indexed by its
 * Type, and byType returns it. GetOrCreate reuses items from free_items or instantiates a prefab
 * from controls, spreading creations across prefabs through CreatedCountByType. ToFreeArr moves an
 * item back from used_items to free_items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ControlArray : MonoBehaviour 
{
    public enum Type
    {
        None,
        Human,
        Car,
        Count
    }
    public Type type = Type.Human;
    /// <summary>
    /// Sized Count + 1, so every enum value, Count included, has a slot.
    /// </summary>
    static ControlArray[] instances = new ControlArray[(int)Type.Count + 1];
    public static ControlArray byType(Type type)
    {
        return instances[(int)type];
    }
	void Awake()
	{
		instances[(int)type] = this;
		// One counter per prefab. controls must already be assigned when Awake runs.
		CreatedCountByType = new int[controls.Length];
	}
	void OnDestroy()
	{
		instances[(int)type] = null;
	}
	public Control[] controls;
	public int[] CreatedCountByType;
	public List<TrafficItem> free_items = new List<TrafficItem>();
	public List<TrafficItem> used_items = new List<TrafficItem>();
	/// <summary>
	/// True if a free item can be reused or the used count is still under MaxCount.
	/// </summary>
	internal bool CanCreateNew(int MaxCount)
	{
		 return free_items.NotEmpty() || used_items.Size() < MaxCount;
	}
	/// <summary>
	/// Items that are not in used_items are ignored, so freeing twice has no effect.
	/// </summary>
	internal void ToFreeArr(TrafficItem c)
	{
		int index = used_items.IndexOf(c);
		if(index != -1)
		{
			used_items.RemoveFast(index);
			free_items.Add(c);
		}
	}
	bool isNeedCreateNew = true;
	float lastTimeCreateNew;
	internal TrafficItem GetOrCreate(Spawn filter = null, string byName = null)
	{
		TrafficItem item = null;
		// Reuse is tried first when less than 5000 nTime.Ms have passed since the last creation,
		// when the last scan found no matching prefab still uncreated, or when a name is given.
		// Otherwise it goes straight to creating.
		if(nTime.Ms - lastTimeCreateNew < 5000f || !isNeedCreateNew || byName != null)
		{
			item = TakeFromFree(filter, byName);
		}
		if(!item && controls.Length > 0)
		{
			item = CreateByIndex(GetBestIndexToCreate(filter, byName));
		}
		// If no prefab matched the filter, falls back to the free list.
		return item ?? TakeFromFree(filter, byName);
	}
	private TrafficItem CreateByIndex(int fromIndex)
	{
		TrafficItem item = null;
		if(fromIndex != -1)
		{
			lastTimeCreateNew = nTime.Ms;
			// Raising this count steers GetBestIndexToCreate toward less-used prefabs.
			CreatedCountByType[fromIndex]++;
			Control create = Instantiate(controls[fromIndex]).GetComponent<Control>();
			item = create.gameObject.AddComponent<TrafficItem>();
			item.Init(type);
			used_items.Add(item);
			if(type == Type.Car)
			{
				create.transform.SetParent(Created.me.Cars);
			}
			else
			if(type == Type.Human)
			{
				create.transform.SetParent(Created.me.Humans);
			}
			else
			{
				Debug.LogWarning("Unknow type");
				create.transform.SetParent(transform);
			}
		}
		return item;
	}
	TrafficItem TakeFromFree(Spawn filter, string byName)
	{
		int findIndex = -1;
		// The scan starts at a random offset and wraps, so it spreads which free item is picked.
		// The first slot checked is the one after iRandom.
		int iRandom = mRandom.Range(0, free_items.Count);
		for(int i = 0; i < free_items.Count; i++)
		{
			if(++iRandom >= free_items.Count)
			{
				iRandom = 0;
			}
			var c = free_items[iRandom];
			if(!CheckFilter(filter, byName, c.control)) continue;
			findIndex = iRandom; break;
		}
		if(findIndex == -1)
		{
			return null;
		}
		else
		{
			TrafficItem ret = free_items[findIndex];
			free_items.RemoveFast(findIndex);
			used_items.Add(ret);
			return ret;
		}
	}
	/// <summary>
	/// Picks the matching prefab with the fewest creations. Ties go to the first one met from the
	/// random start. For example, counts [2,0,1] give index 1 and set isNeedCreateNew, because one
	/// count is zero. It returns -1 when nothing matches.
	/// </summary>
	int GetBestIndexToCreate(Spawn filter = null, string byName = null)
	{
		int bestIndex = -1;
		int minCreated = 0;
		isNeedCreateNew = false;
		int iRandom = mRandom.Range(0, controls.Length);
		for(int i = 0; i < controls.Length; i++)
		{
			if(++iRandom >= controls.Length)
			{
				iRandom = 0;
			}
			Control control = controls[iRandom];
			if(!CheckFilter(filter, byName, control)) continue;
			if(control != null)
			{
				if(bestIndex == -1 || minCreated > CreatedCountByType[iRandom])
				{
					minCreated = CreatedCountByType[iRandom];
					bestIndex = iRandom;
				}
			}
			if(CreatedCountByType[iRandom] == 0)
			{
				isNeedCreateNew = true;
			}
		}
		return bestIndex;
	}

	private bool CheckFilter(Spawn spawn, string byName, Control control)
    {
		if(byName != null && control.name != byName) return false;
		if(spawn != null)
		{
			var car = control as CarControl;
			// A spawn filter rejects anything that is not a car. When maxK > 0, CostK must also
			// lie within [minK, maxK]; when maxK ≤ 0, cost is not checked.
			if(!car || spawn.maxK > 0 && (car.CostK < spawn.minK || spawn.maxK < car.CostK))
			{
				return false;
			}
		}
		return true;
    }

	public Control NextFrom(Control c)
	{
		for(int i = 0; i < controls.Length; i++)
		{
			if(controls[i].name == c.name)
			{
				// After the last prefab it wraps around to the first.
				return controls[i + 1 < controls.Length ? i + 1 : 0];
			}
		}
		Debug.LogError("ControlArray.NextFrom ("+c.name+") not found in arr");
		// If the name is not found, falls back to the least-created prefab without a filter.
		return controls.Length > 0 ? controls[GetBestIndexToCreate()] : null;
	}

	public static void RemoveCarsNear(Vector3 position, float radius)
	{
		var data = ControlArray.byType(ControlArray.Type.Car);
		for(int iD = 0; iD < data.used_items.Count; iD++)
		{
			var i = data.used_items[iD];
			if((i.transform.position - position).magnitude > radius)
			{
				continue;
			}
			// Items marked holdNotBackToCach and user-driven cars are left in place.
			if(i.holdNotBackToCach || i.control.isInputFromUser())
			{
				continue;
			}
			i.Disable();
		}
	}
}
