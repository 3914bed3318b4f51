/*
 * Waypoint graph built in the editor: each WayPoint lists its outgoing links in connect_to and
 * registers itself in the static allWayPoints. BuildDir works out a horizontal side direction,
 * dir, from the averaged outgoing and incoming neighbours. GetLeft and GetRight use dir to offset
 * from the centre by radius. In edit mode, Start rebuilds dir and stamps gLastModifTime, and
 * OnDestroy stamps it too.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class WayPoint : MonoBehaviour {
	internal static List<WayPoint> allWayPoints = new List<WayPoint>();

	public float radius = 1;

	[Header("Список к кому присоеденены")]
	public List<WayPoint> connect_to = new List<WayPoint>();

	[Header("инфа")]
	public Vector3 dir  = Vector3.left;
	public bool useRadius = true;
	public float dist;
	public static float gLastModifTime = -1;

	internal bool stop;  
	internal int flag;
   
	void Awake()
	{
		if(Application.isPlaying)
		{  
			allWayPoints.Add(this);       
		}
		else
		{  
			// In edit mode Awake can run again for the same object, so duplicates are avoided.
			nHelp.AddIfNotExits(allWayPoints, this);
		}
	}
    
	void Start()
	{
		if(!Application.isPlaying)
		{
			gLastModifTime = nTime.Ms;
			BuildDir();
		}
	}

	void OnDestroy()
	{
		allWayPoints.Remove(this);
		gLastModifTime = nTime.Ms;
	}

	public static void UpAllDirs()
	{
		UpAllWayPoints();

		for(int i=0;i!=allWayPoints.Count;i++)
		{
			allWayPoints[i].BuildDir();
		}
	}

	internal Vector3 GetPosW()
	{
		return transform.position;
	}

	static void UpAllWayPoints()
	{
		if(nHelp.isEmpty(allWayPoints))
		{
			// Refills the registry from the scene only when it is empty.
			allWayPoints = FindObjectsOfType<WayPoint>().ToList();
		}
	}

	void ToBack()
	{
		throw new System.Exception("Need impelemtn back");
	}

	internal Vector3 GetLeft(float offset)
	{			
		// With radius 1 and offset 0.25, the point lies 0.75 along -dir from the centre; GetRight
		// mirrors it.
		return transform.position - dir * (radius -offset);
	}

	internal Vector3 GetRight(float offset)
	{	
		return transform.position + dir * (radius - offset);
	}

	public bool isConnected(WayPoint wayPoint)
	{
		// A link counts in either direction.
		return connect_to.IndexOf(wayPoint) != -1 || wayPoint.connect_to.IndexOf(this) != -1;
	}

	public static List<WayPoint> GetAllConnectedTo(WayPoint wp)
	{
		List<WayPoint> ret = new List<WayPoint>();

		for(int i=0;i!=allWayPoints.Count;i++)
		{
			var wayb = allWayPoints[i];
			// Collects incoming links: every registered waypoint whose connect_to holds wp.
			if(wayb.connect_to.IndexOf(wp)  != -1)
			{
				ret.Add(wayb);
			}
		}

		return ret;
	}

	void BuildDir()
	{
		UpAllWayPoints();

		bool first = false;
	    bool second = false;

		var left = new Vector3();
		var right = new Vector3();

		for(int i=0;i!=connect_to.Count;i++)
		{
			var cur = connect_to[i];
			if(cur)
			{
				if(second)
				{
					// Repeated midpoints weight later targets more: for A, B, C the result is C/2
					// + B/4 + A/4.
					right = nVec3.midPoint(cur.transform.position , right);
				}
				else
				{
					right =cur.transform.position;
					second = true;
				}
			}
		}

		var par = transform.parent;
		for(int i=0;i!=allWayPoints.Count;i++)
		{
			var cur = allWayPoints[i];
			// Incoming links are taken only from waypoints under the same parent transform.
			if(cur.transform.parent != par)continue;

			
			bool containsMy = false;

			for(int j=0;j!=cur.connect_to.Count;j++)
			{
				if(cur.connect_to[j] == this)
				{
					containsMy = true;
				}
			}


			if(containsMy)
			{
				if(first)
				{
					left = nVec3.midPoint(cur.transform.position , left);
				}
				else
				{
					left =cur.transform.position;
					first = true;
				}
			}
		}

		if(first && second)
		{
			var my = new Vector2(transform.position.x, transform.position.z);
			var ob1 = new Vector2(left.x, left.z);
			var ob2 = new Vector2(right.x, right.z);

			// Pushes both neighbours 10 units out on the far side of this point, then takes the
			// direction from the closest point on the segment between them back to this point.
			ob1 = my + (my-ob1).normalized * 10;
			ob2 = my + (my-ob2).normalized * 10;

			var po = nVec2.ClosestPointOnSegment(my,ob2, ob1);
			var best = (my-po).normalized;
			var normal2 = nVec2.perpendicular((my-ob2).normalized);

			// When this point lies on that segment the direction is undefined, so the
			// perpendicular of the outgoing side is used.
			if((my-po).magnitude < 0.1f)
			{
				best = normal2;
			}

			var bigger = Vector2.Dot(normal2, best) < 0;		

			dir = new Vector3(best.x,0,best.y).normalized;
			// Flips dir so that its dot with normal2 is never positive, which keeps the side
			// consistent.
			if(!bigger)
			{
				dir = -dir;
			}

		}
		else if(first)
		{
			var my = new Vector2(transform.position.x, transform.position.z);
			var ob1 = new Vector2(left.x, left.z);
			
			// With incoming links only, dir is the direction towards that neighbour, turned a
			// quarter turn.
			var normal2 = nVec2.Rot((ob1-my).normalized, Mathf.PI/2);
			dir = new Vector3(normal2.x,0,normal2.y).normalized;
		}
		else if(second)
		{
			// With outgoing links only, the turned direction runs from the target to this point;
			// with no links, dir keeps its value.
			var my = new Vector2(transform.position.x, transform.position.z);
			var ob1 = new Vector2(right.x, right.z);
			
			var normal2 = nVec2.Rot((my-ob1).normalized, Mathf.PI/2);
			dir = new Vector3(normal2.x,0,normal2.y).normalized;
		}
	}
}
