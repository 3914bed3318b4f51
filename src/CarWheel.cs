/*
 * Drives a wheel's visible transform and its surface effects from the physics wheel, called once
 * per car update through UpdateFromCarControl. Each call copies the physics pose to the transform;
 * when the car is within 50 units of the camera, it first picks the current surface material, then
 * updates particle and sound helpers (OnPhMat) and tire-mark meshes (TireSledMaterial) keyed by
 * that material. Helpers are created on first contact with a material and kept until RemoveIt, so
 * ones for other surfaces fade or end their marks instead of vanishing. Moving beyond 50 units
 * resets every helper once.
 */
using UnityEngine;
using nu;
using System;
using System.Collections.Generic;


public class CarWheel:MonoBehaviour
{
	internal CarPhWheel ph_wheel;
	CarControl car;
	List<TireSledMaterial> mats = new List<TireSledMaterial>();
	List<OnPhMat> phMats=new List<OnPhMat>();
	internal PhysicMaterialData curPhMatData;
	bool isWasFar;

	public bool is_leading = true;

	void Awake()
	{
		ph_wheel = GetComponent<CarPhWheel>();
		if (ph_wheel == null)
			ph_wheel = gameObject.AddComponent<CarPhWheel>();
		// Runs in Awake, so is_leading must be set in the Inspector or before the component wakes
		// to reach the physics wheel.
		ph_wheel.is_leading = is_leading;
	}
	internal void Init(CarControl setCar)
	{
		car = setCar;
		ph_wheel.Init(transform, car.ph_car);

		// X scale comes from the wheel width and Y and Z from the radius including the tire, each
		// multiplied by 3.
		transform.localScale = Vector3.Scale(new Vector3(3, 3, 3), new Vector3(ph_wheel.GetWidthMM(), ph_wheel.GetRadiusWithTireMM(), ph_wheel.GetRadiusWithTireMM()));
	}
	internal void RemoveIt()
	{
		for (int i = 0; i < phMats.Count; i++)
		{
			phMats[i].Destroy();
		}
		phMats.Clear();
		for (int i = 0; i < mats.Count; i++)
		{
			mats[i].DestorySelf();
		}
		mats.Clear();
		mats=null;
		curPhMatData = null;
		phMats=null;
		car=null;
		ph_wheel=null;
		// The lists are nulled here, so no further update calls may follow RemoveIt.
		GameObject.Destroy(this);
	}

	internal void UpdateFromCarControl()
	{
		transform.position = ph_wheel.GetFinalPosForView();
		transform.rotation = ph_wheel.GetFinalRotForView();

		// isWasFar holds the previous frame's result, so NowFar runs only on the frame the car
		// crosses out of range, not every far frame.
		bool isFar = car.distToCam > 50;
		if (isWasFar != isFar)
		{
			isWasFar = isFar;
			if (isWasFar)
			{
				NowFar();
			}
		}
		if (!isFar)
		{
			// Order matters: UpdateSled reads curPhMatData, which UpdateOnPhMat sets this frame.
			UpdateOnPhMat();
			UpdateSled();
		}

	}
	void NowFar()
	{
		curPhMatData = null;
		for (int i = 0; i < phMats.Count; i++)
		{
			phMats[i].NowFar();
		}
		for (int i = 0; i < mats.Count; i++)
		{
			mats[i].NowFar();
		}
	}
	void UpdateOnPhMat()
	{
		curPhMatData = null;
		if (ph_wheel.contactInfo.isInContact())
		{
			var phMat = ph_wheel.contactInfo.phMatData;
			if (phMat != null)
			{
				// A surface counts only if it always paints or the wheel slips by more than 0.3,
				// so rolling on a normal surface leaves curPhMatData null.
				if (phMat.wheel.SledAllTimePaint || ph_wheel.m_frictionSlip>0.3f)
				{
					curPhMatData = phMat;
				}
			}
		}

		bool add = false;
		for (int i = 0; i < phMats.Count; i++)
		{
			var m = phMats[i];
			if (m.phMatData == curPhMatData)
			{
				add = true;
			}
			// Every helper updates, not just the matching one, so those for surfaces the wheel has
			// left keep fading out.
			m.Update();
		}
		if (!add)
		{
			if (curPhMatData != null)
			{
				phMats.Add(new OnPhMat(this, curPhMatData));
			}
		}
	}
	void UpdateSled()
	{
		Material curOnMat = null;
		if (curPhMatData != null)
		{
			if (curPhMatData.wheel.SledAllTimePaint || ph_wheel.m_frictionSlip>0.3f)
			{
				// Same test as in UpdateOnPhMat, so curOnMat is the surface's sled material
				// whenever curPhMatData is set.
				curOnMat = curPhMatData.wheel.SledMat;
			}
		}
		bool needAdd = true;
		var cp = ph_wheel.mContactPointWs;
		for (int i = 0; i < mats.Count; i++)
		{
			var m = mats[i];
			if (m.fromMat == curOnMat)
			{
				needAdd = false;
			}
			// Passing curOnMat lets each mark end its strip when the wheel moves onto another
			// material.
			m.Update(curOnMat, cp);
		}
		if (needAdd)
		{
			if (curOnMat != null)
			{
				var m = new TireSledMaterial(this, curOnMat);
				mats.Add(m);
				// Updated immediately so the new mark starts its strip on the frame the material
				// first appears.
				m.Update(curOnMat, cp);
			}
		}
	}

	/// <summary>
	/// Draws one tire mark as a ring of 32 quads (128 vertices) in a single mesh. Vertices 0 and 1
	/// of a quad are its trailing edge and 2 and 3 its leading edge, and the red channel of the
	/// vertex colour carries suspension force while black marks gaps.
	/// </summary>
	class TireSledMaterial
	{
		internal Material fromMat;
		CarWheel wheel;

		Mesh mesh;

		bool wasStarted;
		Vector3 last_point;
		Vector3 last_up_contact_pos;
		Vector3 last_dir;
		int segment_count;
		int[] indexArr;
		Vector3[] vertexArr;
		Vector2[] uvArr;
		Color32[] colorArr;
		GameObject go;
		int curIndex;


		internal TireSledMaterial(CarWheel setWheel, Material setFromMat)
		{
			wheel = setWheel;
			segment_count = 0;
			fromMat = setFromMat;

			go = new GameObject("Sled");
			go.transform.SetParent(Created.me.Sleds);
			go.layer = LayerMask.NameToLayer("Static");
			mesh = new Mesh();
			mesh.name = "TireSled(Generated)";
			var mf = go.AddComponent<MeshFilter>();
			mf.mesh = mesh;
			var mr = go.AddComponent<GRenderer>();
			mr.m_Material = fromMat;


			int ls = 32;

			indexArr = new int[ls * 6];
			vertexArr = new Vector3[ls * 4];
			uvArr = new Vector2[ls * 4];
			colorArr = new Color32[ls * 4];
			var normArr = new Vector3[ls * 4];
			var tangArr = new Vector4[ls * 4];


			for (int i = 0; i < ls; i++)
			{
				int ii = i * 6;
				int iii = i * 4;
				// Two triangles per quad, (2,0,1) and (2,1,3), sharing the 2–1 diagonal.
				indexArr[ii++] = iii + 2;
				indexArr[ii++] = iii;
				indexArr[ii++] = iii + 1;
				indexArr[ii++] = iii + 2;
				indexArr[ii++] = iii + 1;
				indexArr[ii++] = iii + 3;
			}
			for (int i = 0; i < vertexArr.Length; i++)
			{
				vertexArr[i] = Vector3.zero;
				uvArr[i] = Vector2.zero;
				colorArr[i] = Color.black;
				normArr[i] = Vector3.up;
				tangArr[i] = new Vector4(1, 0, 0, 1);
			}
			mesh.vertices = vertexArr;
			mesh.uv = uvArr;
			mesh.colors32 = colorArr;
			mesh.triangles = indexArr;
			mesh.normals = normArr;
			mesh.tangents = tangArr;
			wasStarted = false;
		}
		internal void DestorySelf()
		{
			GameObject.Destroy(go);
			GameObject.Destroy(mesh);
			wheel = null;
			mesh = null;
			fromMat = null;
			vertexArr = null;
			uvArr = null;
			colorArr = null;
			go = null;
		}

		public void NowFar()
		{
			wasStarted = false;
		}
		internal void Update(Material curOnMat, Vector3 mContactPointWs)
		{
			bool resetAll;
			if (wasStarted)
			{
				float all_dist = (mContactPointWs - last_up_contact_pos).magnitude;
				// Skips work until the contact has moved 1% of the camera distance, e.g. 0.3 at 30
				// units, so distant marks update less often.
				if (all_dist < wheel.car.distToCam * 0.01f)
				{
					return;
				}
				resetAll = curOnMat != fromMat;
				float curDist;
				var dir = mContactPointWs - last_point;
				curDist = dir.magnitude;
				last_up_contact_pos = mContactPointWs;
				// A jump of more than 1 since the last accepted point ends the strip, and a new
				// one starts on the next call.
				if (all_dist > 1f)
				{
					wasStarted = false;
				}
				else
					if (curDist > 0.5f)
					{
						// A new segment starts when the direction turns enough: at curDist 1 the
						// threshold is 0.96, so a turn whose |cos| is below that adds a quad; the
						// second segment is always split off.
						if (Mathf.Abs(nHelp.Dot(last_dir, dir / curDist)) < (0.95f + curDist * 0.01f) || segment_count == 1)
						{
							resetAll = true;
						}
					}
			}
			else
			{
				// When not started, a strip begins only if the wheel is on this mark's own
				// material.
				resetAll = (curOnMat == fromMat);
			}

			bool needDraw = false;
			if (resetAll)
			{
				if (!wasStarted)
				{
					segment_count = 0;
					// A fresh strip anchors both reference points at the contact so the first quad
					// is zero length.
					last_up_contact_pos = last_point = wheel.ph_wheel.mContactPointWs;
				}
				AddStrip();
				MoveLast();
				last_up_contact_pos = last_point = wheel.ph_wheel.mContactPointWs;
				// Stays started only while on this material; otherwise the quad just added is
				// blackened below, closing the mark.
				wasStarted = (curOnMat == fromMat);

				if (!wasStarted)
				{
					for (uint j = 0; j < 5; j++)
					{
						colorArr[curIndex + j] = Color.black;
					}
				}
				needDraw = true;
			}
			else if (wasStarted)
			{
				{
					// Same segment: only its leading edge is stretched to the new contact point.
					MoveLast();
					needDraw = true;
				}

			}
			if (needDraw)
			{
				mesh.vertices = vertexArr;
				mesh.colors32 = colorArr;
				mesh.uv = uvArr;
				mesh.RecalculateBounds();
			}
		}
		void MoveLast()
		{
			var p1 = new Vertex(this, curIndex); var p2 = new Vertex(this, curIndex + 1); var p3 = new Vertex(this, curIndex + 2); var p4 = new Vertex(this, curIndex + 3);

			Vector3 normal = wheel.ph_wheel.mContactNormalWs;
			Vector3 dir;
			if (wasStarted)
			{
				// Direction points from the contact back towards the previous point; a fresh strip
				// uses the wheel's backward axis instead.
				dir = (last_point - wheel.ph_wheel.mContactPointWs).normalized;
			}
			else
			{
				dir = wheel.transform.rotation * Vector3.back;
			}

			Vector3 tux = nHelp.Cross(normal, dir);
			Quaternion q = nHelp.FromAxes(tux, normal, dir);


			var phMat = wheel.ph_wheel.contactInfo.phMatData;
			float add = phMat != null ? phMat.wheel.SledAddWidth : 0;

			// Width grows by SledAddWidth as a fraction, e.g. add 0.5 gives 1.5 times the wheel
			// width.
			float w = wheel.ph_wheel.GetWidthMM() + wheel.ph_wheel.GetWidthMM() * add;
			float left = 0;
			// Left wheels span x from -w to 0 and others from 0 to w in the contact frame, so the
			// mark lies on one side of the contact point.
			if (!wheel.ph_wheel.IsLeft)
			{
				left = -w;
				w = 0;
			}
			// Small offsets along the contact normal lift the edges a little above the surface.
			p3.pos = wheel.ph_wheel.mContactPointWs + q * new Vector3(-w, 0.03f, 0);
			p4.pos = wheel.ph_wheel.mContactPointWs + q * new Vector3(-left, 0.035f, 0);

			if (wasStarted)
			{
				float dist = nHelp.length(last_point - wheel.ph_wheel.mContactPointWs) * 2;
				// V coordinate falls by twice the segment length, e.g. 0.5 of travel lowers v by
				// 1.0, so the texture repeats every 0.5.
				p3.uv = new Vector2(0, p1.uv.y - dist);
				p4.uv = new Vector2(1, p2.uv.y - dist);

				if (segment_count == 1)
				{
					p1.pos = last_point + q * new Vector3(w, 0.03f, 0);
					p2.pos = last_point + q * new Vector3(left, 0.035f, 0);
				}
			}
			else
			{
				p3.uv = new Vector2(0, 0);
				p4.uv = new Vector2(1, 0);

				// A fresh strip collapses the trailing edge onto the leading one and colours it
				// black, giving an invisible start.
				p1 = p3;
				p2 = p4;

				p2.color = p1.color = Color.black;
			}
			p1.ToBuffer(this, curIndex + 0); p2.ToBuffer(this, curIndex + 1); p3.ToBuffer(this, curIndex + 2); p4.ToBuffer(this, curIndex + 3);
		}
		void AddStrip()
		{
			var val = wheel.ph_wheel.m_SuspensionForce + 0.2f;
			val = Mathf.Clamp01(val);
			// Maps suspension force to mark intensity, e.g. force 0.3 gives 0.5^0.4 ≈ 0.76.
			val = Mathf.Pow(val, 0.4f);

			var c = (Color32)new Color(val, 0, 0, 0);
			var p3 = new Vertex(c); var p4 = new Vertex(c);


			if (wasStarted)
			{
				last_dir = (last_point - wheel.ph_wheel.mContactPointWs).normalized;

				// Init overwrites colour along with position and uv, so the colour c only reaches
				// the buffer for a fresh strip.
				p3.Init(this, curIndex + 2);
				p4.Init(this, curIndex + 3);
			}
			else
			{
				last_dir = wheel.transform.rotation * Vector3.forward;
			}

			segment_count++;
			curIndex += 4;
			// Wraps to 0 once the next quad would pass index 123, overwriting the oldest segment.
			if (curIndex > vertexArr.Length - 5)
			{
				curIndex = 0;
			}
			// Both edges of the new quad start equal to the previous leading edge; MoveLast then
			// moves the leading edge.
			p3.ToBuffer(this, curIndex + 0);
			p4.ToBuffer(this, curIndex + 1);

			p3.ToBuffer(this, curIndex + 2);
			p4.ToBuffer(this, curIndex + 3);
		}
		/// <summary>
		/// Copy of one vertex's position, uv and colour, read from and written back to the owner's
		/// arrays.
		/// </summary>
		struct Vertex
		{
			internal Vector3 pos;
			internal Vector2 uv;
			internal Color32 color;
			internal Vertex(Color32 c)
				: this()
			{
				this.color = c;
			}
			internal Vertex(TireSledMaterial m, int i)
				: this()
			{
				Init(m, i);
			}
			internal void Init(TireSledMaterial m, int i)
			{
				pos = m.vertexArr[i];
				uv = m.uvArr[i];
				color = m.colorArr[i];
			}
			internal void ToBuffer(TireSledMaterial m, int i)
			{
				m.vertexArr[i] = pos;
				m.uvArr[i] = uv;
				m.colorArr[i] = color;
			}
		}
	}


	/// <summary>
	/// Per-surface particles and sound, instantiated from the material's prefab and parented to the
	/// wheel; both fade instead of stopping at once.
	/// </summary>
	class OnPhMat
	{
		float opacity;
		Vector3 init_velocity;
		internal Transform copyParticlesAndSound;
		internal PhysicMaterialData phMatData;
		internal ParticleSystem particleSystem;
		internal AudioSource sound;
		internal CarWheel wheel;
		internal Vector3 last_pos;

		float rate;
		float value;
		float time_alpha;
		Color startColor;
		float baseAlpha;

		float volume;
		float baseVolume;
		bool isSkipedFirstFrame;
		internal OnPhMat(CarWheel setWheel, PhysicMaterialData setPhMatData)
		{
			wheel = setWheel;
			phMatData = setPhMatData;
			if (phMatData.wheel.ParticlesAndSound != null)
			{
				copyParticlesAndSound = GameObject.Instantiate(phMatData.wheel.ParticlesAndSound);
				copyParticlesAndSound.transform.SetParentResetLocal( wheel.transform);
				particleSystem = copyParticlesAndSound.GetComponent<ParticleSystem>();
				// The ParticleSystem may be missing; the AudioSource below is required.
				if (particleSystem != null)
				{
					particleSystem.enableEmission = false;
					startColor = particleSystem.startColor;
					baseAlpha = startColor.a;
				}
				sound = copyParticlesAndSound.GetComponent<AudioSource>();
				baseVolume = sound.volume;
				sound.volume = 0;
				sound.enabled = false;
			}
		}

		internal void Destroy()
		{
			particleSystem = null;
			phMatData = null;
			sound = null;
		}
		internal void Update()
		{
			if (sound != null)
			{
				UpdateSound();
			}
			if (particleSystem != null)
			{
				UpdateParticles();
			}
		}
		public void NowFar()
		{
			opacity = 0;
			if (particleSystem)
			{
				particleSystem.enableEmission = false;
			}
			SetSoundVolume(0);
			volume = 0;
		}
		void UpdateSound()
		{
			if (!sound)
			{
				return;
			}


			if (wheel.car.distToCam > sound.maxDistance * 1.3f)
			{
				if (sound.enabled)
				{
					sound.enabled = false;
				}
				volume = 0;
				return;
			}

			var val = 0f;
			if (wheel.curPhMatData == phMatData)
			{
				var vel = 0.015f;
				val = Mathf.Clamp(wheel.ph_wheel.velocity_squared, 0, vel);
				val /= vel;
			}

			// With val 1 the volume settles near (v + 0.1) × 0.95 = v, i.e. 1.9, so it is clamped
			// to 1; with val 0 it decays by 5% per call.
			volume += val * 0.1f;
			volume *= 0.95f;


			SetSoundVolume(Mathf.Clamp(volume, 0, 1) * baseVolume);
		}
		void SetSoundVolume(float volume)
		{
			// Acts only on a real change; above 0.02 the source is enabled and started, at or
			// below it is disabled.
			if (sound && Math.Abs(sound.volume - volume) > UnityEngine.Mathf.Epsilon)
			{
				sound.volume = volume;
				if (volume > 0.02f)
				{
					if (!sound.enabled)
					{
						sound.enabled = true;
						if (!sound.isPlaying)
						{
							sound.Play();
						}
					}
				}
				else
					if (sound.enabled)
					{
						sound.enabled = false;
					}
			}
		}
		void UpdateParticles()
		{
			int rateValue = 0;
			if (wheel.curPhMatData == phMatData)
			{
				opacity += Mathf.Min(wheel.ph_wheel.velocity_squared, 0.2f);

				var dist = (last_pos - wheel.transform.position).magnitude;
				// Emission rate grows with distance moved since the last call, e.g. 0.1 gives 5 +
				// 3 = 8.
				rateValue = 5 + (int)(dist * 30);

				if (phMatData.wheel.SledAllTimePaint)
				{
					opacity += dist * 2;
				}
				// Opacity is capped at 2, then decays 3% per call even while on the surface.
				opacity = Mathf.Min(opacity, 2f);
				opacity *= 0.97f;
				if (opacity < 0.15f)
				{
					rateValue = 0;
				}
			}
			else
				if (opacity > 0)
				{
					opacity *= 0.95f;
					if (opacity < 0.15f)
					{
						opacity = 0;
					}
				}
				else
				{
					// Once fully faded the helper returns early and leaves last_pos unchanged.
					return;
				}

			last_pos = wheel.transform.position;

			rate = nuBase.FloatStep(rate, rateValue, 1, 0);

			startColor.a = opacity * baseAlpha;
			particleSystem.startColor = startColor;

			bool en = startColor.a > 0.1f;
			if (en != particleSystem.enableEmission)
			{
				if (en)
				{
					// The first request to enable only sets the flag; emission turns on at the
					// next request.
					if (isSkipedFirstFrame)
					{
						particleSystem.enableEmission = true;
					}
					isSkipedFirstFrame = true;
				}
				else
				{
					particleSystem.enableEmission = false;
				}
			}
		}

	}
}
