/*
 * Holds one AI route over the WayPoint graph and, on request, a flat strip mesh drawn along its
 * links. Init clears dist and flag on every known waypoint, then walks connections from start_id
 * for race routes, or from each traffic_ids entry for traffic and pedestrian routes, storing a
 * path length in each point's dist; AI_TrassaBlocks is then built from that. In play mode each
 * route joins the static trasses list and is offered to the TrafficSpawner matching its type. The
 * waypoint flag field is shared: Init clears it and GeneratedMesh uses it as a visited mark.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


// обычная типовая трасса для ИИ
[ExecuteInEditMode]
public class AI_Trassa : MonoBehaviour
{
	public enum Type
	{
		Race,
		Traffic,
		Pedestrian
	}

	internal static List<AI_Trassa> trasses = new List<AI_Trassa>();



	// тип трассы
	public Type type = Type.Race;

	public int lap_count = 1;
	public WayPoint start_id;
	public WayPoint finish_id;
	public Transform[] startRacePoses = new Transform[0];

	public List<WayPoint> traffic_ids = new List<WayPoint>();
	[Tooltip("Спрятать меш в самой игре")]
	public bool HideMeshInGame = true;
	public bool isDrawDebugBlocks;

	internal float all_dist = 0;                        // растояние всей трассы, на которое будет всё разбито
	
	private GeneratedMesh show_map;
	
	internal AI_TrassaBlocks blocks;

	private float lastTimeUpMesh;
	private float lastApplyChange;
	internal ControlArray.Type spawnType;             // тип спавна для трассы

	/// <summary>
	/// Blocks exists from construction, so DestroySelf can call it even if Init never ran; Init
	/// replaces it with a fresh instance.
	/// </summary>
	private AI_Trassa()
	{
		blocks = new AI_TrassaBlocks(this);
	}

	public void DestroySelf()
	{
		start_id = finish_id = null;
		startRacePoses = null;
		traffic_ids.Clear();
		if (show_map != null)
		{
			show_map.DestroySelf();
			show_map = null;
		}
		
		trasses.Remove(this);
		blocks.DestroySelf();
		blocks = null;
		Destroy(gameObject);
	}

	void Awake()
	{
		if (Application.isPlaying)
		{
			nHelp.AddIfNotExits(trasses, this);
			// Only Pedestrian and Traffic map to a spawn type; Race stays None.
			spawnType = ControlArray.Type.None;
			if (type == Type.Pedestrian)
				spawnType = ControlArray.Type.Human;
			if (type == Type.Traffic)
				spawnType = ControlArray.Type.Car;

			// A MeshRenderer must be present when HideMeshInGame is set, since its enabled flag is
			// written directly.
			if (HideMeshInGame)
			{
				GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
	
	// пробуем заспавнить
	void Start()
	{
	  if (Application.isPlaying)
	  {
	    TrafficSpawner spawn = TrafficSpawner.GetByType(spawnType);
	    if (spawn)
	    {
	      spawn.AddTrassaIfNeed(this);
	    }
	  }
	}

	internal bool isSprint()
	{
		// A sprint is one lap between two different points; lap_count 1 with start equal to finish
		// is a one-lap circuit, not a sprint.
		return lap_count == 1 && start_id != finish_id;
	}

	// вставляем в пути расстояния
	public void Init()
	{
		// поставить всем точкам отсутствие расстояний и флагов
		blocks = new AI_TrassaBlocks(this);
		// Distances must be zeroed first because CalcDist reads zero as unreached; leftover values
		// from an earlier call would otherwise be kept wherever they are shorter.
		for (int i = 0; i < WayPoint.allWayPoints.Count; i++)
		{
			WayPoint point = WayPoint.allWayPoints[i];
			if (point != null)
			{
				point.dist = point.flag = 0;
			}
		}

		if (type == Type.Traffic || type == Type.Pedestrian)
		{
		  // These routes have no single start, so every listed point is walked as a source from
		  // distance 0.
		  for (int i = 0; i < traffic_ids.Count; i++)
		  {
				WayPoint point = traffic_ids[i];
				if (point != null)
				{
				  CalcDist(point, 0);
				}
		  }
		}
		else
		{
			if (start_id != null && finish_id != null)
			{
        CalcDist(start_id, 0);
				// Total length is the finish point's distance from start; e.g. start to A 40 m and
				// A to finish 60 m gives all_dist 100.
				all_dist = finish_id.dist;
			}
		}
		
		blocks.Init(this);
	}

	// подставляем расстоние для всех точек
	private void CalcDist(WayPoint point, float dist)
	{
		// Zero means unreached, so the first offered distance is taken; otherwise only a shorter
		// one replaces it, and then the point's links are walked again. E.g. A first reached at 10
		// and later via another link at 7 becomes 7, and its neighbours are recalculated from 7.
		if (Mathf.Abs(point.dist) < Mathf.Epsilon || point.dist > dist)
		{
			point.dist = dist;
		  for (int i = 0; i < point.connect_to.Count; i++)
		  {
				WayPoint nPoint = point.connect_to[i];
				if (nPoint)
				{
					float d = dist + (point.GetPosW() - nPoint.GetPosW()).magnitude;
					CalcDist(nPoint, d);
				}
		  }
		}
	}

  // построить меш на карте
	internal void ShowMeshForMiniMap()
	{
			// Moving to the MiniMap layer and forcing the renderer on lets the strip show even
			// when HideMeshInGame hid it, because UpdateMesh builds only while the renderer is
			// enabled.
			gameObject.layer = LayerMask.NameToLayer("MiniMap");
			var mr = GetComponent<MeshRenderer>();
			mr.enabled = true;
			HideMeshInGame = false;

			if (show_map == null)
			{
					// The constructor already builds once; the call below rebuilds on every later
					// request.
					show_map = new GeneratedMesh(this, true);
			}
			show_map.UpdateMesh();
	}



	// генератор меша для трассы
	class GeneratedMesh
	{
		AI_Trassa use_trassa;
		Color use_color;

		int curVbOffset;
		int curIbOffset;
		Vector3[] vertices;
		int[] triangles;
		bool forMiniMap = false;

		internal GeneratedMesh(AI_Trassa set_use_trassa, bool SetForMiniMap = false)
		{
			use_trassa = set_use_trassa;
			forMiniMap = SetForMiniMap;
			UpdateMesh();
		}
		internal void DestroySelf()
		{
			use_trassa = null;
			vertices = null;
			triangles = null;
		}

		void AddVertex(Vector3 pos) { vertices[curVbOffset++] = pos; }

		void AddLine(WayPoint from, WayPoint to)
		{
			Vector3 fromPos = from.GetPosW();
			Vector3 toPos = to.GetPosW();
			// dir scaled by radius is the half-width offset, so each end of the quad is 2 × radius
			// wide across its dir.
			Vector3 fromDir = from.dir * from.radius;
			Vector3 toDir   = to.dir   * to.radius;
			if (forMiniMap)
			{
				fromPos.y = toPos.y = .5f;
			}
      Vector3 up = new Vector3(0, 0.1f, 0);
			int vertIndex = curVbOffset;
			AddVertex(fromPos - fromDir - up);
			AddVertex(fromPos + fromDir - up);
			AddVertex(toPos - toDir - up);
			AddVertex(toPos + toDir - up);

			int I = curIbOffset;
			// Two triangles, (0,2,1) and (1,2,3), cover the quad between the from edge and the to
			// edge.
			triangles[I + 0] = vertIndex + 0;
			triangles[I + 1] = vertIndex + 2;
			triangles[I + 2] = vertIndex + 1;
			triangles[I + 3] = vertIndex + 1;
			triangles[I + 4] = vertIndex + 2;
			triangles[I + 5] = vertIndex + 3;
			curIbOffset += 6;
		}

		// закрасить меш
		void CreateFromTrassa()
		{
			if (use_trassa)
			{
				// Flags are reset so UpLines expands each waypoint once; a point reached again
				// still gets the incoming quad, but its outgoing links are drawn only the first
				// time.
				curVbOffset = curIbOffset = 0;
				for (int i = 0; i < WayPoint.allWayPoints.Count; i++)
				{
					WayPoint point = WayPoint.allWayPoints[i];
					if (point != null)
					{
						point.flag = 0;
					}
				}

				if (use_trassa.type == Type.Traffic || use_trassa.type == Type.Pedestrian)
				{
          for (int i = 0; i < use_trassa.traffic_ids.Count; i++)
					{
						WayPoint point = use_trassa.traffic_ids[i];
						if (point != null)
						{
							UpLines(point);
						}
					}
				}
				else if (use_trassa.start_id != null)
				{
					UpLines(use_trassa.start_id);
				}
			}
		}
		void UpLines(WayPoint point)
		{
			if (point.flag != 1)
			{
				point.flag = 1;
			  for (int i = 0; i < point.connect_to.Count; i++)
			  {
					WayPoint nPoint = point.connect_to[i];
					if (nPoint != null)
					{
						AddLine(point, nPoint);
						UpLines(nPoint);
					}
			  }
			}
		}

		/// <summary>
		/// Sizing pass that mirrors the UpLines walk; null means start from the route's roots. It
		/// counts one quad per call, that is each root plus each link taken, so it is never smaller
		/// than what UpLines writes, and unused slots stay zero.
		/// </summary>
		void CalcSizeVB(WayPoint point, ref int vbSize, ref int ibSize)
		{
			if (point == null)
			{
				for (int i = 0; i < WayPoint.allWayPoints.Count; i++)
				{
					WayPoint w_point = WayPoint.allWayPoints[i];
					if (w_point != null)
					{
						w_point.flag = 0;
					}
				}

				if (use_trassa)
				{
            if (use_trassa.type == Type.Traffic || use_trassa.type == Type.Pedestrian)
            {
              for (int i = 0; i < use_trassa.traffic_ids.Count; i++)
              {
              	WayPoint w_point = use_trassa.traffic_ids[i];
              	if (w_point != null)
              	{
              		CalcSizeVB(w_point, ref vbSize, ref ibSize);
              	}
              }
            }
            else if (use_trassa.start_id != null)
            {
              CalcSizeVB(use_trassa.start_id, ref vbSize, ref ibSize);
            }
				}
			}
			else
			{
				vbSize += 4;
				ibSize += 6;
				if (point.flag != 1)
				{
					point.flag = 1;
				  for (int i = 0; i < point.connect_to.Count; i++)
				  {
						WayPoint n_point = point.connect_to[i];
						if (n_point)
						{
							CalcSizeVB(n_point, ref vbSize, ref ibSize);
						}
				  }
				}
			}
		}



		// обновить меш для трассы
		internal void UpdateMesh()
		{
			MeshFilter MF = use_trassa.GetComponent<MeshFilter>();
			if (MF == null)
			{
				throw new System.Exception("For show trassa, need add mesh filter for obj");
			}

			MeshRenderer MR = use_trassa.GetComponent<MeshRenderer>();
			if (MR == null)
			{
				throw new System.Exception("For show trassa, need add mesh renderer for obj");
			}
			
			// Nothing is rebuilt while the renderer is disabled, e.g. after HideMeshInGame hid it
			// in play mode.
			if (MR.enabled)
			{
				int vbSize = 0;
				int ibSize = 0;
				CalcSizeVB(null, ref vbSize, ref ibSize);
				vertices = new Vector3[vbSize];
				triangles = new int[ibSize];
				CreateFromTrassa();

				// The mesh made by the last update is destroyed; one the filter was given is kept.
				if (MF.sharedMesh && MF.sharedMesh.name == "Generated")
					UnityEngine.Object.Destroy(MF.sharedMesh);
				MF.sharedMesh = new Mesh();
				MF.sharedMesh.name = "Generated";
				MF.sharedMesh.vertices = vertices;
				MF.sharedMesh.triangles = triangles;
				triangles = null;
				vertices = null;
				
				use_trassa.transform.ResetGlobal();
			}
		}
	}
}
