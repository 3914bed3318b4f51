using UnityEngine;
using System.Collections.Generic;
using System;


public class nNode
{
	bool is_dirty_tr;
	nNode parent;
	public struct mTr
	{
		internal Vector3 scale;
		internal Quaternion rot;
		internal Vector3 pos;

		internal void Reset ()
		{
			scale = Vector3.one;
			rot = Quaternion.identity;
			pos = Vector3.zero;
		}

		/// <summary>
		/// Composes this local transform under parent t. Position is scaled first, then rotated and
		/// offset: scale (2,2,2), pos (1,0,0) and no rotation give world pos t.pos + (2,0,0).
		/// </summary>
		internal mTr ToGlobal(mTr t) 
		{ 
			mTr r = new mTr ();
			r.rot = t.rot * rot;
			r.scale = Vector3.Scale(t.scale, scale);
			r.pos = t.rot * Vector3.Scale(t.scale, pos);
			r.pos += t.pos;
			return r;
		}
		/// <summary>
		/// Same composition as ToGlobal with the roles swapped: this transform is the parent and
		/// the argument is the child.
		/// </summary>
		internal mTr TransformIt(mTr child)
		{
			mTr t = this;
			mTr r = new mTr ();
			r.rot = t.rot * child.rot;
			r.scale = Vector3.Scale(t.scale, child.scale);
			r.pos = t.rot * Vector3.Scale(t.scale, child.pos);
			r.pos += t.pos;
			return r;
		}
		/// <summary>
		/// Position and scale are blended linearly and rotation is slerped. An alpha of 0 returns
		/// this transform and 1 returns to.
		/// </summary>
		internal mTr Blend(float alpha, mTr to) 
		{
			float a1 = 1 - alpha;
			mTr r = new mTr ();
			r.pos = pos * a1 + to.pos * alpha;
			r.rot = Quaternion.Slerp (rot, to.rot, alpha);
			r.scale = scale * a1 + to.scale * alpha;
			return r;
		}
	};

	mTr local;
	mTr global;

	List<nNode> childs = new List<nNode>();


	internal nNode()
	{
		local.Reset ();
		global.Reset ();
	}

	/// <summary>
	/// Marks this node and its whole subtree stale. It stops at nodes already dirty, so each branch
	/// is walked only until it meets one still waiting to be recomputed.
	/// </summary>
	void WasTransformed()
	{
		if (!is_dirty_tr) {
			is_dirty_tr = true;
			for (int i = 0; i < childs.Count; i++) {
				childs [i].WasTransformed ();
			}
		}
	}
	internal void SetParentNode(nNode _parent)
	{
		// Guards against a node being its own parent and against re-adding to the same parent,
		// which would put it twice in the child list. Deeper cycles are not checked.
		if (this == _parent || parent == _parent)
			return;
		if(parent!=null)
			parent.childs.Remove (this);
		parent = _parent;
		if(parent!=null)
		parent.childs.Add (this);
		WasTransformed ();
	}

	internal void SetPos(Vector3 _pos)
	{
		local.pos = _pos;
		WasTransformed ();
	}
	internal void SetRot(Quaternion _rot)
	{
		local.rot = _rot;
		WasTransformed ();
	}
	internal void SetScale(Vector3 _scale)
	{
		local.scale = _scale;
		WasTransformed ();
	}


	internal void SetPosW (Vector3 set_world_pos)
	{
		if (parent != null) {
			mTr T = parent.GetGlobalTransform ();
			// Undoes the parent transform in reverse order: remove the offset, undo the rotation,
			// then divide by the parent scale. A zero scale axis gives infinity or NaN.
			local.pos = Quaternion.Inverse (T.rot) * (set_world_pos - T.pos);
			local.pos.x /= T.scale.x;
			local.pos.y /= T.scale.y;
			local.pos.z /= T.scale.z;
		} else
			local.pos = set_world_pos;
		WasTransformed ();
	}


	internal void SetRotW(Quaternion set_world_rot)
	{
		if (parent != null) {
			SetRot (Quaternion.Inverse (parent.GetGlobalTransform ().rot) * set_world_rot);
		} else {
			SetRot (set_world_rot);
		}
	}



	internal void SetScaleW(Vector3 set_world_scale)
	{

		if(parent!=null)
		{

			Vector3 pscale = parent.GetGlobalTransform ().scale;
			// Divides per axis by the parent world scale, so a zero parent scale component gives
			// infinity or NaN.
			local.scale.x = set_world_scale.x / pscale.x; 
			local.scale.y = set_world_scale.y / pscale.y; 
			local.scale.z = set_world_scale.z / pscale.z;
		}
		else
		{
			local.scale = set_world_scale;
		}
		WasTransformed ();
	}

	internal void Translate(Vector3 _move)
	{
		SetPos (GetPos () + _move);
	}

	/// <summary>
	/// The angle is given in degrees and converted to radians for Pitch, Yaw and Roll.
	/// </summary>
	internal void SetPitch(float ange, TransformSpace _ts = TransformSpace.TS_LOCAL)
	{
		Pitch (ange * UnityEngine.Mathf.Deg2Rad, _ts);
	}
	internal void SetYaw(float ange, TransformSpace _ts = TransformSpace.TS_LOCAL)
	{
		Yaw (ange * UnityEngine.Mathf.Deg2Rad, _ts);
	}
	internal void SetRoll(float ange, TransformSpace _ts = TransformSpace.TS_LOCAL)
	{
		Roll (ange * UnityEngine.Mathf.Deg2Rad, _ts);
	}
	internal void Pitch(float angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
	{
		Rotate (Vector3.right, angle, relativeTo);
	}
	internal void Yaw(float angle,  TransformSpace relativeTo = TransformSpace.TS_LOCAL)
	{
		Rotate (Vector3.up, angle, relativeTo);
	}
	internal void Roll(float angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
	{
		Rotate (Vector3.forward, angle, relativeTo);
	}


	internal mTr GetLocalTransform()
	{
		return local;
	}



	/// <summary>
	/// Recomputes the world transform lazily. The flag is cleared before it recurses into the
	/// parent chain, so each dirty node is rebuilt at most once per change.
	/// </summary>
	internal mTr GetGlobalTransform()
	{
		if (is_dirty_tr) {
			is_dirty_tr = false;
			if (parent != null)
				global = local.ToGlobal (parent.GetGlobalTransform ());
			else
				global = local;
		}
		return global;
	}

	internal void SetLocalTransform(mTr ts)
	{
		local = ts;
		WasTransformed ();
	}

	/// <summary>
	/// Position is set before rotation and scale; each step reads only the parent's world
	/// transform, so the order does not change the result.
	/// </summary>
	internal void SetGlobalTransform(mTr ts)
	{
		SetPosW (ts.pos);
		SetRotW (ts.rot);
		SetScaleW (ts.scale);
	}

	internal Vector3 GetPosW()
	{
		return GetGlobalTransform ().pos;
	}
	internal Quaternion GetRotW()
	{
		return  GetGlobalTransform ().rot;
	}
	internal Vector3 GetScaleW()
	{
		return GetGlobalTransform ().scale;
	}
	internal Vector3 GetPos()
	{
		return local.pos;
	}
	internal Quaternion GetRot()
	{
		return local.rot;
	}
	internal Vector3 GetScale()
	{
		return local.scale;
	}

	internal enum TransformSpace
	{
	
		TS_LOCAL,
		
		TS_PARENT,
	
		TS_WORLD
	};
	// rkAxis - normalized
	internal void Rotate (Vector3 axis, float angle, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
	{
		Rotate (FromAngleAxis(angle, axis), relativeTo);

	}

	void Rotate (Quaternion q, TransformSpace relativeTo = TransformSpace.TS_LOCAL)
	{
		// Normalize
		Quaternion q2 = Norm (q);

		switch (relativeTo)
		{
		case TransformSpace.TS_PARENT:
			// Rotations are normally relative to local axes, transform up
			local.rot = q2 * local.rot;
			break;
		case TransformSpace.TS_WORLD:
			// Rotations are normally relative to local axes, transform up
			local.rot =  local.rot* Quaternion.Inverse (GetRotW ()) * q2 * GetRotW ();
			break;
		case TransformSpace.TS_LOCAL:
			// Note the order of the mult, i.e. q comes after
			local.rot = local.rot * q2;
			break;
		}
		WasTransformed ();
	}


	void SetDirection(Vector3 vec, TransformSpace relativeTo, Vector3 localDirectionVector)
	{
		// Do nothing if given a zero vector
		if (vec.magnitude <= Mathf.Epsilon)
			return;

		// The direction we want the local direction point to
		Vector3 targetDirection = Vector3.Normalize (vec);
		// Transform target direction to world space
		switch (relativeTo)
		{
		case TransformSpace.TS_PARENT:
			if (parent != null)
			{
				targetDirection = parent.GetRotW () * targetDirection;
			}
			break;
		case TransformSpace.TS_LOCAL:
			targetDirection = GetRotW () * targetDirection;
			break;
		case TransformSpace.TS_WORLD:
			break;
		}

			Quaternion targetWorldRotation;
			// Find the rotation between the local facing direction of the model
			// and the desired direction
			Quaternion currentRot = GetRotW ();
			Vector3 currVec = currentRot * localDirectionVector;

		// Below this length the two directions are treated as opposite, where getRotationTo would
		// need a fallback axis.
		if ((currVec + targetDirection).magnitude < 0.00005f)
			{
				// Oops! We're facing the exact opposite direction of our target direction!
				// That will result in a quaternion that has Angle=0, and a Axis=(0,0,0).
				// That is bad, and we need to simulate a half-way turn around some other axis.
				// We could use either the Up or Right axes for that, so let's go with Up.
			targetWorldRotation = new Quaternion(-currentRot.z, currentRot.w, currentRot.x, -currentRot.y);
			}
			else
			{
				Quaternion rotation = getRotationTo(currVec, targetDirection); 
				targetWorldRotation = rotation * currentRot;
			}

		// Transform to local space
			if (parent != null)
			{
			// UnitInverse is the true inverse only for a unit quaternion, so it relies on the
			// parent world rotation being normalized.
			SetRot ( UnitInverse( parent.GetRotW ()) * targetWorldRotation);
			}
			else
			{
			SetRot ( targetWorldRotation);
			}
	}


	Quaternion UnitInverse(Quaternion q)
	{
		return new Quaternion (-q.x, -q.y, -q.z, q.w);
	}


	public static Quaternion getRotationTo(
		Vector3 v0, Vector3 v1 )
	{
		// Based on an article in Game Programming Gems
		Quaternion q = Quaternion.identity;
		// Copy, since cannot modify local
		v0 = v0.normalized;
		v1 = v1.normalized;
		float d = Vector3.Dot (v0, v1);
		// If dot == 1, vectors are the same
		if (d >= 1.0f)
		{
			return Quaternion.identity;
		}
		// Near-opposite vectors have no unique cross-product axis, so a half turn is built about
		// any axis perpendicular to v0.
		if (d < (1e-6f - 1.0f)) 
		{
			// Generate an axis
			Vector3 axis = Vector3.Cross (Vector3.right, v0); // pick an arbitrary axis (right)
			if (axis.magnitude < 1e-12) // pick another if colinear
				axis = Vector3.Cross (Vector3.up, v0);
			q = FromAngleAxis (Mathf.PI, axis.normalized);
		}
		else
		{
			// Half-angle formula: s = 2cos(A/2), so dividing the cross product (sin A) by s gives
			// sin(A/2) on the axis. For d = 0, s = √2 and w = 0.707, which is a 90° turn.
			float s = Mathf.Sqrt( (1f+d)*2f );
			float invs = 1f / s;
			Vector3 c = Vector3.Cross(v0, v1);
		
			q.x = c.x * invs;
			q.y = c.y * invs;
			q.z = c.z * invs;
			q.w = s * 0.5f;
			q = Norm (q);
		}

		return q;
	}

	public static Quaternion Norm(Quaternion q)
	{
		float k2 = q.w * q.w + q.x * q.x + q.y * q.y + q.z * q.z;
		// A zero quaternion gives infinity here, so the result becomes NaN.
		float kL = 1f / Mathf.Sqrt (k2);
		return new Quaternion (q.x * kL, q.y * kL, q.z * kL, q.w * kL);
	}

	public static Quaternion FromAngleAxis(float rfAngle, Vector3 rkAxis)
	{
		// assert:  axis[] is unit length
		//
		// The quaternion representing the rotation is
		//   q = cos(A/2)+sin(A/2)*(x*i+y*j+z*k)

		float fHalfAngle = 0.5f * rfAngle;
		float fSin = Mathf.Sin (fHalfAngle);
		return new Quaternion(fSin * rkAxis.x, fSin * rkAxis.y, fSin * rkAxis.z, Mathf.Cos(fHalfAngle) );
	}


	internal void SetLookAt (Vector3 targetPoint, TransformSpace relativeTo, 
		Vector3 localDirectionVector)
	{
		
		Vector3 pos;
		switch (relativeTo) {
		default:
			pos = GetPosW ();
			break;
		case TransformSpace.TS_PARENT:
			// In parent space the target is measured from the local position; in local space it is
			// measured from the origin.
			pos = local.pos;
			break;
		case TransformSpace.TS_LOCAL:
			pos = new Vector3();
			break;

		}
		SetDirection(targetPoint - pos, relativeTo, localDirectionVector);
	}

	void SetLookAtPointByZ (Vector3 to_point)
	{
		throw new Exception ("Imp it");
	}
}
