/*
 * Static extension helpers for the game: string grouping, ray–triangle and pointer-in-rect tests,
 * Transform/RectTransform/Rigidbody shortcuts, List and vector utilities, mesh tangents, frustum
 * planes and a small XML persistence layer. The XML part is the only one with shared state: the
 * static isSave flag, cleared by LoadFromPrefs and set by NowSave, decides whether Vec3, Color,
 * Child, String, Float, Int and Bool write a value into attributes or read it back, so one routine
 * can both save and load the same structure. The pointer helpers share the static corner buffer
 * arr, and MouseToLocal feeds isMouseIntersect and MouseToLocal_0UP.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;


public static class nHelp
{
  /// <summary>
  /// Inserts separetor every step characters. With last_of the groups are counted from the end, so
  /// "1234567", step 3 gives "1,234,567". Without it, counting starts at the front and the
  /// separator goes before every step-th character, so "abcdefg", step 3 gives "ab,cde,fg". An
  /// empty source returns an empty string.
  /// </summary>
  public static string SeparateByStep( this string src, uint step, string separetor, bool last_of = false)
  {
    string res = string.Empty;
    uint counter = 0;
    int mx_len = src.Length;

    if ( mx_len > 0){
      if ( last_of ) {
        // Walks backwards and prepends, so the separator is added only after a full group of step
        // characters has been collected and never leads the result.
        for ( int i = mx_len -1; i >= 0; i-- ) {
          if ( counter == step ) { res = separetor+res; counter = 0; }
          counter++;
          res = src[i] + res; 
        }
      }else {
        for ( uint i = 0; i < mx_len; i++ ) {
          counter++;
          if ( counter == step ) { res += separetor; counter = 0; }
          res += src[(int)i]; 
        }
      }
    }

    return res;
  }


  /// <summary>
  /// Ray–triangle test on the triangle a, b, c. On a hit it returns true and len is the distance
  /// along ray.direction, in units of that vector. u and v stay scaled by the divisor until the end
  /// to avoid early divisions. Both triangle faces are accepted. If the test fails before the final
  /// step, len is left unchanged.
  /// </summary>
  public static bool isIntersects( this Ray ray, ref Vector3 a, ref Vector3 b, ref Vector3 c, ref float len )
  {
    Vector3 e1 = b - a;
    Vector3 e2 = c - a;
    Vector3 s1 = Cross(ray.direction, e2);
    
    float divisor = Dot(e1, s1);
    Vector3 d;
    // A divisor near zero means the ray is parallel to the triangle plane. A negative divisor is
    // made positive by flipping d as well, so u, v and len keep the same sign and the later range
    // tests need no second case.
    if( divisor > 0.0001f ){
      d = ray.origin - a;
    }else {
      divisor = -divisor;
      if ( divisor<0.0001f ) return false;
      d = a - ray.origin;
    }

    float u = Dot(d, s1);
    // Barycentric bounds in scaled form: u in [0, divisor], v >= 0, and u + v <= divisor keep the
    // point inside the triangle.
    if ( u < 0.0f || u > divisor ) return false;

    Vector3 s2 = Cross(d, e1);
    float v = Dot(ray.direction, s2);
    if ( v < 0.0f || u + v > divisor ) return false;

    len = Dot(e2, s2);

    float invDivisor = 1.0f / divisor;
    len = len * invDivisor;
    // A hit behind the origin is rejected, but len already holds its negative distance.
    return len >= 0.0f;
  }

  public static AABB AABB( this Bounds bounds)
  {
    return new AABB( bounds.min, bounds.max );
  }

	public static void RemoveChildsIgnoreIt( this Transform tr, Transform ignore )
	{
		// The slot of the ignored child stays null and is skipped by the truth test in the second
		// loop.
		GameObject[] arr = new GameObject[ tr.childCount ];

		for( int i = 0; i < tr.childCount; i++ )
		{
			if ( ignore != tr.GetChild( i ).transform ){
				arr[ i ] = tr.GetChild( i ).gameObject;
			}
		}

		for( int i = 0; i < arr.Length; i++ )
			if ( arr[ i ] )
			{
				// Object.Destroy is deferred to the end of the frame, so the children are still
				// listed under tr for the rest of this frame.
				Object.Destroy( arr[ i ] );
			}
	}

	public static void SetPosSize( this RectTransform r, float x, float y, float w, float h )
	{
		r.anchoredPosition = new Vector2( x, y );
		// sizeDelta is the actual size only when both anchors are at the same point, the usual
		// Unity rule.
		r.sizeDelta = new Vector2( w, h );
	}

	public static void SetPosSize( this RectTransform r, Vector2 pos, Vector2 size )
	{
		r.anchoredPosition = pos;
		r.sizeDelta = size;
	}
	/// <summary>
	/// Stretches the rect over its whole parent with zero margins and resets local scale to one.
	/// </summary>
	public static void FillFull( this RectTransform r )
	{
		r.anchorMin = Vector2.zero;
		r.anchorMax = Vector2.one;
    r.offsetMin = r.offsetMax = Vector2.zero;
		r.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Searches direct children only, in order. The first child whose name matches decides the
	/// result: its component T, which may be null. Returns null when no child has that name.
	/// </summary>
	public static T GetChildByName<T>(this Transform obj, string name) where T : UnityEngine.Object
	{
		for (int i = obj.childCount, k = 0; k < i; k++) {
			var ch = obj.GetChild(k);
			if (ch.name == name) return ch.GetComponent<T>();
		}
		return null;
	}

	/// <summary>
	/// Ratio of the sprite rect's share of texture width to its share of texture height. Example: a
	/// 512x256 texture with a 128x128 rect gives 0.25 / 0.5 = 0.5.
	/// </summary>
	public static float GetSizeAcpect( this Sprite sprite )
	{
		Texture2D texture = sprite.texture;
		Vector2 rectSize = sprite.textureRect.size;
		float xx = texture.width > 0   ? rectSize.x / texture.width   : 0;
		float yy = texture.height > 0  ? rectSize.y / texture.height  : 0;
		return xx / yy;
	}

	/// <summary>
	/// Scratch buffer for GetWorldCorners, shared by MouseToLocal and MouseToLocalDrawLines so no
	/// array is allocated per call. Every call overwrites it.
	/// </summary>
	static Vector3[] arr = new Vector3[ 4 ];



	/// <summary>
	/// True when the point maps into [0,1] on both axes of the rect, edges included.
	/// </summary>
	public static bool isMouseIntersect( this RectTransform tr, Vector2 p )
	{
		p = tr.MouseToLocal( p );

		if ( p.x < 0 ) return false;
		if ( p.x > 1 ) return false;
		if ( p.y < 0 ) return false;
		if ( p.y > 1 ) return false;

		return true;
	}

	/// <summary>
	/// Same as MouseToLocal but with y flipped, so 0 is the top edge and 1 the bottom.
	/// </summary>
	public static Vector2 MouseToLocal_0UP( this RectTransform tr, Vector2 p )
	{
		Vector2 v = tr.MouseToLocal( p );
		v.y = 1 - v.y;
		return v;
	}

	/// <summary>
	/// Maps a screen point to rect-relative coordinates, with (0,0) at the first corner from
	/// GetWorldCorners and (1,1) at the opposite one. A value is negative when the point lies
	/// beyond that edge. Example: a 100x50 axis-aligned rect with that corner at the origin and p =
	/// (25, 40) gives (0.25, 0.8).
	/// </summary>
	public static Vector2 MouseToLocal( this RectTransform tr, Vector2 p )
	{
		// When the canvas is drawn by a world camera, the screen point is moved into world space
		// at depth 100 so it can be compared with the world-space corners below.
		if ( Settings.isUseSecondCamera && CanvasToMainCamera.isUsed ){
			Camera cam = ( Camera.main ?? SplitScreen.GetUserInputByIndex( 0 ).unityCam );
			p = cam.ScreenToWorldPoint( new Vector3( p.x, p.y, 100 ) );
		}


		// Unity fills arr as bottom-left, top-left, top-right, bottom-right. The local names below
		// keep their own labels, so lt is arr[0], lb is arr[1], rb is arr[2] and rt is arr[3].
		tr.GetWorldCorners( arr );

		Vector2 lt = new Vector2( arr[ 0 ].x, arr[ 0 ].y );
		Vector2 lb = new Vector2( arr[ 1 ].x, arr[ 1 ].y );
		Vector2 rb = new Vector2( arr[ 2 ].x, arr[ 2 ].y );
		Vector2 rt = new Vector2( arr[ 3 ].x, arr[ 3 ].y );

		//   (0,0)     1      RECT
		//    LT ------- RT
		//    |    p*     |
		//    |           |
		// 0  |           | 1
		//    |           |
		//    |           |
		//    LB ------ RB
		//   (1,0)     0

		float w_size = ( lb - rb ).magnitude;
		float h_size = ( lt - lb ).magnitude;

		Vector2 v = lt - p;
		Vector2 closest_to_bottom = nVec2.ClosestPointOnSegment( p, lt, lb );  
		// Distance to the edge arr[0]–arr[1], divided by the rect's width (arr[1] to arr[2]),
		// gives the x fraction.
		float dist_to_bottom = (closest_to_bottom - p).magnitude / w_size;
		// The 2D cross product tells on which side of that edge p lies. A point outside gets a
		// negative fraction.
		if ( nVec2.Cross( v, lt - lb ) < 0 )
			dist_to_bottom = -dist_to_bottom;

		Vector2 closest_to_left = nVec2.ClosestPointOnSegment( p, lt, rt );
		// Distance to the edge arr[0]–arr[3], divided by the height, gives the y fraction. The
		// sign is set by the same side test.
		float dist_to_left = (closest_to_left - p).magnitude / h_size;
		if ( nVec2.Cross( v, lt - rt ) > 0 )
			dist_to_left = -dist_to_left;

		return new Vector2( dist_to_bottom, dist_to_left );
	}

	/// <summary>
	/// Debug drawing: outlines three edges of the rect and a small cross at the pointer. A touch
	/// overrides the mouse position. Returns at once when there is no LinesOnScreen instance.
	/// </summary>
	public static void MouseToLocalDrawLines( this  RectTransform tr )
	{
		if ( !LinesOnScreen.me ) return;

		tr.GetWorldCorners( arr );

		Vector2 lt = new Vector2( arr[ 0 ].x, arr[ 0 ].y );
		Vector2 lb = new Vector2( arr[ 1 ].x, arr[ 1 ].y );
		Vector2 rb = new Vector2( arr[ 2 ].x, arr[ 2 ].y );
		Vector2 rt = new Vector2( arr[ 3 ].x, arr[ 3 ].y );

		LinesOnScreen.me.Append( lt, lb );
		LinesOnScreen.me.Append( lb, rb );
		LinesOnScreen.me.Append( rb, rt );
		Vector2 p = Input.mousePosition;
		if ( Input.touchCount > 0 ){
			p = Input.touches[ 0 ].position;
		}

		if ( Settings.isUseSecondCamera && CanvasToMainCamera.isUsed ){
			Vector2 o = tr.MouseToLocal( p );
			// Logs the local coordinates before p is converted, because MouseToLocal expects a
			// screen point and does its own conversion.
			Debug.Log( o ); // 0 1

			Camera cam = ( Camera.main ?? SplitScreen.GetUserInputByIndex( 0 ).unityCam );
			p = cam.ScreenToWorldPoint( new Vector3( p.x, p.y, 100 ) );
		}

		int cross_len = 3; 
		LinesOnScreen.me.Append( p - new Vector2( 0, cross_len ), p + new Vector2( 0, cross_len ) );
		LinesOnScreen.me.Append( p - new Vector2( cross_len, 0 ), p + new Vector2( cross_len, 0 ) );
	}

	/// <summary>
	/// Sum of absolute component products. It is never less than the absolute dot product. Example:
	/// (1,-2,0) with (3,1,5) gives 3 + 2 + 0 = 5.
	/// </summary>
	public static float absDotProduct( this Vector3 v, ref Vector3 vec )
	{
		return Mathf.Abs( v.x * vec.x )
		+ Mathf.Abs( v.y * vec.y )
		+ Mathf.Abs( v.z * vec.z );
	}

	/// <summary>
	/// Result of GetMaxImpact: the strongest estimated impulse and the contact it was found at.
	/// </summary>
	internal struct  Impact
	{
		internal float impulce;
		internal ContactPoint point;
	}



	/// <summary>
	/// Estimates an impulse for each contact and keeps the largest. Mass is the smaller of the two
	/// bodies when both have a rigidbody, otherwise the one that exists, and 0 when neither does.
	/// The speed along the contact normal is multiplied by that mass and by 0.2. Example: masses 2
	/// and 10 with speed 5 along the normal give 5 * 2 * 0.2 = 2. With no contacts, or only zero
	/// estimates, impulce is 0 and point is default.
	/// </summary>
	internal static Impact GetMaxImpact( this Collision coll )
	{
		Impact temp = new Impact();
		temp.impulce = 0;

		for ( int i = 0; i < coll.contacts.Length; i++ ) {
			ContactPoint p = coll.contacts[ i ];
			float m1 = p.thisCollider.attachedRigidbody ? p.thisCollider.attachedRigidbody.mass : 0;
			float m2 = p.otherCollider.attachedRigidbody ? p.otherCollider.attachedRigidbody.mass : 0;
			float imp_m = m1 > 0 && m2 > 0 ? 
				Mathf.Min( m1, m2 ) : 
				Mathf.Max( m1, m2 );
			float k = 0.2f;
			float imp = Mathf.Abs( coll.relativeVelocity.Dot( p.normal ) * imp_m ) * k;

			if ( imp > temp.impulce ) {
				temp.impulce = imp;
				temp.point = p;
			}
		}

		return temp;
	}




	/// <summary>
	/// World position and rotation are paired with local scale, because Transform has no settable
	/// world scale. SetGlobalTr applies the same three values back.
	/// </summary>
	internal static nNode.mTr GetGlobalTr( this Transform tr )
	{
		return new nNode.mTr { pos = tr.position, rot = tr.rotation, scale = tr.localScale };
	}

	internal static void SetGlobalTr( this Transform tr, nNode.mTr of )
	{
		tr.position = of.pos;
		tr.rotation = of.rot;
		tr.localScale = of.scale;
	}

	internal static void SetPosRotScaleFromLocal( this Transform tr, Transform of )
	{
		tr.localPosition = of.localPosition;
		tr.localRotation = of.localRotation;
		tr.localScale = of.localScale;
	}

	internal static void SetPosRotFrom( this Transform tr, Transform of )
	{
		tr.position = of.position;
		tr.rotation = of.rotation;
	}


	internal static void SetParentResetLocal( this Transform tr, Transform setParent )
	{
		tr.SetParent( setParent );

		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;
	}

	internal static void ResetLocal( this Transform tr )
	{
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;
	}

	internal static void ResetGlobal( this Transform tr )
	{
		tr.position = Vector3.zero;
		tr.rotation = Quaternion.identity;
		tr.localScale = Vector3.one;
	}


	// main - отностительно чего мы хотим избавиться от трансориторумации
	internal static nNode.mTr LocalByTransform( this Transform tr, Transform Main )
	{
		// Position and rotation of tr in Main's frame, ignoring Main's scale. The rotation term
		// reduces to Inverse(Main.rotation) * tr.rotation. scale is left at its default.
		return new nNode.mTr{ pos = Inverse( Main.rotation ) * ( tr.position - Main.position ), rot = Inverse( Inverse(tr.rotation) * Main.rotation ) };
	}

	internal static Vector3 worldPositionToLocal( this Transform tr, Vector3 wPos )
	{
		// Unlike InverseTransformPoint, this undoes only rotation and translation, not scale.
		return Inverse( tr.rotation ) * ( wPos - tr.position );
	}

	internal static Quaternion worldRotationToLocal( this Transform tr, Quaternion wRot )
	{
		return Inverse( Inverse( wRot ) * tr.rotation );
	}

	public static Vector3 localPositionByTransform( this Transform tr, Transform Main )
	{
		return Inverse( Main.rotation ) * ( tr.position - Main.position );
	}

	public static Quaternion localRotationByTransform( this Transform tr, Transform Main )
	{
		return Inverse( Inverse(tr.rotation) * Main.rotation );
	}


	internal static void ResetForces( this Rigidbody b )
	{
		b.angularVelocity = Vector3.zero;
		b.velocity = Vector3.zero;
	}

	/// <summary>
	/// InverseTransformDirection uses rotation only, so SetLocalVelocity, which multiplies by
	/// transform.rotation, is its exact inverse.
	/// </summary>
	internal static Vector3 GetLocalVeloctiy( this Rigidbody b )
	{
		return b.transform.InverseTransformDirection( b.velocity );
	}
	internal static Vector3 GetLocalAnglarVeloctiy( this Rigidbody b )
	{
		return b.transform.InverseTransformDirection( b.angularVelocity );
	}

	internal static void SetLocalVelocity( this Rigidbody b, Vector3 set )
	{
		b.velocity = b.transform.rotation * set;
	}

	internal static void SetLocalAngularVelocity( this Rigidbody b, Vector3 set )
	{
		b.angularVelocity = b.transform.rotation * set;
	}





	/// <summary>
	/// Linear search with the list's equality comparer. Returns whether the value was added.
	/// </summary>
	public static bool AddIfNotExits<T>( this List<T> list, T val )
	{
		if ( list.IndexOf( val ) == -1 ){
			list.Add( val );
			return true;
		}
		return false;
	}

	// this no alloc
	public static void RemoveFast<T>( this List<T> list, T val )
	{
		int n = list.IndexOf( val );
		if ( n != -1 ){
			int last = list.Count - 1;
			// Moves the last element into the gap so removal is O(1) after the search. The order
			// of the remaining elements changes. When the value is the last element, it is
			// overwritten by itself and then removed.
			list[ n ] = list[ last ];
			list.RemoveAt( last );
		}
	}


	public static void RemoveFast<T>( this List<T> list, int index )
	{
		// Indices outside the list are ignored silently.
		if ( index >= 0 && index < list.Count )
		{
			int last = list.Count - 1;
			list[ index ] = list[ last ];
			list.RemoveAt( last );
		}
	}

	/// <summary>
	/// Null on an empty list, which is why T must be a reference type. Last_NoAlloc returns
	/// default(T) instead.
	/// </summary>
	public static T Back<T>( this List<T> list ) where T : class
	{
		return list.Count > 0 ? list[ list.Count - 1 ] : null;
	}

	public static T Last_NoAlloc<T>( this List<T> list )
	{
		return list.NotEmpty() ? list[ list.Count - 1 ] : default(T);
	}

	//    length
	//  < ><  second length
	//  <------->
	//  |    P   |              dir - is direction of ray,
	//  |--------| q = closest point on segment to (p)   => 
	//  |        |    \
	//   <       |     \ 
  //     <-----+------>  	real closest point - q projection on line that crossed q and perpendicular to P-q segment
  //    q      |       \ dir
  //  true     |	       \
  // closest   |      rayorg
  //  point    X  
  // calcutate second segment length and real point on line


	public static Vector2 RayCastSphere( this Vector2 P, float rad, Vector2 ray_pos, Vector2 dir )
	{
		// Builds a segment from ray_pos along dir, twice as long as the distance to P, and finds
		// its point nearest P. The offset from that point toward P, scaled to rad, gives a
		// diameter of the circle across the ray. The result is the point on that diameter nearest
		// ray_pos. When P lies on the ray, the offset is zero and P itself is returned.
		Vector2 nd = dir.normalized;
		float first_len = (ray_pos - P).length();
		Vector2 A = ray_pos;
		Vector2 p = P;
		Vector2 B = ray_pos + nd * first_len * 2;
		Vector2 closest_pt = p.ClosestPointOnSegment( A, B );
		closest_pt = (p - closest_pt).normalized * rad;

		A = P + closest_pt;
		p = ray_pos;
		B = P - closest_pt;
		return p.ClosestPointOnSegment(A, B);
	}


	public static bool NotEmpty<T>( this List<T> list )
	{
		return list.Count > 0;
	}

	public static bool isEmpty<T>( this List<T> list )
	{
		return list.Count == 0;
	}

	public static bool isExists<T>( this List<T> list, T val )
	{
		return list.IndexOf( val ) != -1;
	}

	public static int Size<T>( this List<T> list )
	{
		return list.Count;
	}

	public static Vector2 xz( this Vector3 from )
	{
		// The Vector3 built here converts implicitly to Vector2, dropping the third component, so
		// the result is (from.x, from.z).
		return new Vector3( from.x, from.z );
	}

	public static Vector3 xYz( this Vector2 from, float y = 0 )
	{
		return new Vector3( from.x, y, from.y );
	}

	public static Vector3 midPoint( this Vector3 a, Vector3 b )
	{
		return ( ( a + b ) * 0.5f );
	}

	public static Vector3 Scale( this Vector3 a, Vector3 b )
	{
		return Vector3.Scale( a, b );
	}

	public static Vector3 Mul( this Vector3 a, Vector3 b )
	{
		return Vector3.Scale( a, b );
	}

	public static Vector2 Mul( this Vector2 a, Vector2 b )
	{
		return Vector2.Scale( a, b );
	}

	public static float Dot( this Vector3 a, Vector3 b )
	{
		return Vector3.Dot( a, b );
	}

	/// <summary>
	/// Unit normal from the cross product of p2 - p1 and p3 - p1, written out by component.
	/// Collinear points give a near-zero cross product, and normalized then yields the zero vector.
	/// </summary>
	public static Vector3 CalcNormal( this Vector3 p1, Vector3 p2, Vector3 p3 )
	{
		Vector3 e1 = p2 - p1;
		Vector3 e2 = p3 - p1;
		Vector3 temp;

		temp = new Vector3();
		temp.x = e1.y * e2.z - e1.z * e2.y;
		temp.y = -( e2.z * e1.x - e2.x * e1.z );
		temp.z = e1.x * e2.y - e1.y * e2.x;

		return temp.normalized;
	}

	public static float Dot( this Vector2 a, Vector2 b )
	{
		return a.x * b.x + a.y * b.y;
	}

	/// <summary>
	/// Lowers each component of a in place to cmp where cmp is smaller. makeCeil raises in the same
	/// way.
	/// </summary>
	public static void makeFloor( this ref Vector3 a, Vector3 cmp )
	{
		if ( cmp.x < a.x ) a.x = cmp.x;
		if ( cmp.y < a.y ) a.y = cmp.y;
		if ( cmp.z < a.z ) a.z = cmp.z;
	}

	public static void makeCeil( this ref Vector3 a, Vector3 cmp )
	{
		if ( cmp.x > a.x ) a.x = cmp.x;
		if ( cmp.y > a.y ) a.y = cmp.y;
		if ( cmp.z > a.z ) a.z = cmp.z;
	}

	public static Vector3 Cross( this Vector3 a, Vector3 b )
	{
		return Vector3.Cross( a, b );
	}


	/// <summary>
	/// Component-wise minimum with of: each component is capped at of. SetMin is the component-wise
	/// maximum.
	/// </summary>
	public static Vector3 SetMax( this Vector3 t, Vector3 of )
	{
		Vector3 v = new Vector3( t.x, t.y, t.z );
		if ( v.x > of.x ) { v.x = of.x; }
		if ( v.y > of.y ) { v.y = of.y; }
		if ( v.z > of.z ) { v.z = of.z; }
		return v;
	}

	public static Vector3 SetMin( this Vector3 t, Vector3 of )
	{
		Vector3 v = new Vector3( t.x, t.y, t.z );
		if ( v.x < of.x ) { v.x = of.x; }
		if ( v.y < of.y ) { v.y = of.y; }
		if ( v.z < of.z ) { v.z = of.z; }
		return v;
	}

	public static float Cross( this Vector2 a, Vector2 b )
	{
		return a.x * b.y - a.y * b.x;
	}

	public static float fast_length( this Vector3 a )
	{
		return a.magnitude;
	}

	public static float fast_length( this Vector3 a, Vector3 b )
	{
		return ( a - b ).magnitude;
	}

	public static float Length( this Vector3 a )
	{
		return a.magnitude;
	}

	public static float length( this Vector3 a )
	{
		return a.magnitude;
	}

	public static float Length( this Vector2 a )
	{
		return a.magnitude;
	}

	public static float length( this Vector2 a )
	{
		return a.magnitude;
	}

	// Returns point v on line AB that is closest to P
	public static Vector2 ClosestPointOnSegment( this Vector2 P, Vector2 A, Vector2 B )
	{             
		Vector2 v = B - A;
		// Project onto line defined by v
		// Clamp between A and B
		float t = Vector2.Dot( P - A, v );
		// t is the projection before it is divided by |v|². Comparing it with d picks an endpoint
		// without dividing. Example: P = (1,1), A = (0,0), B = (2,0) gives t = 2, d = 4 and the
		// point (1,0). When A equals B, t is 0 and A is returned.
		if ( t <= 0 ) return A;
		float d = Vector2.Dot( v, v );
		if ( t >= d ) return B;

		return A + t / d * v;
	}

	public static Vector2 perpendicular( this Vector2 v )
	{
		return new Vector2( -v.y, v.x );
	}

	public static Quaternion FromAxes( Vector3 xaxis, Vector3 yaxis, Vector3 zaxis )
	{
		nMat3 R = new nMat3();
		R.FromAxes( xaxis, yaxis, zaxis );
		return R.ToQuaternion();
	}

	public static Quaternion Inverse( this Quaternion q )
	{
		return Quaternion.Inverse( q );
	}

	public static void FromAxes( this ref Quaternion q, Vector3 xaxis, Vector3 yaxis, Vector3 zaxis )
	{
		nMat3 R = new nMat3();
		R.FromAxes( xaxis, yaxis, zaxis );
		R.ToQuaternion( ref q );
	}

	public static Quaternion Slerp( this Quaternion q, Quaternion to, float t )
	{
		return Quaternion.Slerp( q, to, t );
	}

	public static Vector3 Slerp( this Vector3 q, Vector3 to, float t )
	{
		return Vector3.Slerp( q, to, t );
	}

	public static float GetPitch( this Quaternion q )
	{
		float x2 = 2 * q.x;
		float z2 = 2 * q.z;
		float xw = x2 * q.w;
		float xx = x2 * q.x;
		float yz = z2 * q.y;
		float zz = z2 * q.z;
		// Angle in radians from Mathf.Atan2 of 2(yz + xw) and 1 - 2(x² + z²).
		return Mathf.Atan2(yz + xw, 1.0f - (xx + zz));
	}

	/// <summary>
	/// Copies state from other into comp by reflection. Only members declared on the exact runtime
	/// type are copied, so inherited ones are skipped. Returns null when the two runtime types
	/// differ.
	/// </summary>
	public static T GetCopyOf<T>( this Component comp, T other ) where T : Component
	{
		System.Type type = comp.GetType();
		if ( type != other.GetType() ) return null; // type mis-match

		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		PropertyInfo[] pinfos = type.GetProperties( flags );
		foreach ( var pinfo in pinfos ) {
			if ( pinfo.CanWrite ) {
				try {
					pinfo.SetValue( comp, pinfo.GetValue( other, null ), null );
				}catch {} // some properties throw on access, so any exception is ignored
			}
		}
		FieldInfo[] finfos = type.GetFields( flags );
		for( int i = 0; i < finfos.Length; i++ ) {
			finfos[ i ].SetValue( comp, finfos[ i ].GetValue( other ) );
		}

		// sharedMaterials is declared on the Renderer base class, so DeclaredOnly skips it and it
		// is copied here by hand.
		if ( type == typeof( MeshRenderer ) ){
			MeshRenderer from = other as MeshRenderer;
			MeshRenderer to = comp as MeshRenderer;
			to.sharedMaterials = from.sharedMaterials;
		}
		return comp as T;
	}

	public static T AddComponent<T>( this GameObject go, T toAdd ) where T : Component
	{
		// The component is added before the copy. If toAdd's runtime type is not exactly T, the
		// new component stays on the object but null is returned.
		return go.AddComponent<T>().GetCopyOf( toAdd );
	}

  /// <summary>
  /// Shared direction flag for all paired XML helpers: true writes values into attributes, false
  /// reads them back. It is static, so it applies to every document at once.
  /// </summary>
  static bool isSave = false;

	public static System.Xml.XmlElement LoadFromPrefs( this System.Xml.XmlDocument doc, string prefsName )
	{
		// Loading always starts in read mode.
		isSave = false;
		string s = PlayerPrefs.HasKey( prefsName ) ? PlayerPrefs.GetString( prefsName ) : string.Empty;
		if ( s.Length > 0 ){
			try{
				// Setting XmlResolver to null stops LoadXml from resolving external entities or
				// DTDs.
				doc.XmlResolver = null;
				doc.LoadXml( s );
			}catch{
				// A missing key, an empty string or malformed XML all give null.
				return null;
			}
			if ( doc.FirstChild != null ){
				return (System.Xml.XmlElement)doc.FirstChild;
			}
		}
		return null;
	}

	public static System.Xml.XmlElement Add( this System.Xml.XmlDocument doc, string childName )
	{
		return (System.Xml.XmlElement)doc.AppendChild( doc.CreateElement( childName ) );
	}

	public static System.Xml.XmlElement Add( this System.Xml.XmlElement el, string childName )
	{
		return (System.Xml.XmlElement)el.AppendChild( el.OwnerDocument.CreateElement( childName ) );
	}

	public static System.Xml.XmlElement Get( this System.Xml.XmlDocument el, string childName )
	{
		// Returns the first direct child with that name and creates it only when none exists.
		return el.GetCanNull( childName ) ?? el.Add( childName );
	}

	public static System.Xml.XmlElement GetCanNull( this System.Xml.XmlDocument el, string childName )
	{
		for( int i = 0; i < el.ChildNodes.Count; i++ )
		{
			System.Xml.XmlNode str = el.ChildNodes[ i ];
			if ( str.Name == childName ){
				return (System.Xml.XmlElement)str;
			}
		}
		return null;
	}

	public static System.Xml.XmlElement Get( this System.Xml.XmlElement el, string childName )
	{
		return el.GetCanNull( childName ) ?? el.Add( childName );
	}

	public static System.Xml.XmlElement GetCanNull( this System.Xml.XmlElement el, string childName )
	{
		for( int i = 0; i < el.ChildNodes.Count; i++ )
		{
			System.Xml.XmlNode str = el.ChildNodes[ i ];
			if ( str.Name == childName ){
				return (System.Xml.XmlElement)str;
			}
		}
		return null;
	}


	/// <summary>
	/// Reads the shared flag. The element itself is not used.
	/// </summary>
	public static bool isNowSave( this System.Xml.XmlElement el )
	{
		return isSave;
	}

  public static void NowSave( this System.Xml.XmlDocument el, bool set ) { isSave = set; }
  public static void NowSave( this System.Xml.XmlElement el, bool set ) { isSave = set; }

  public static void Vec3( this System.Xml.XmlElement el, string key, ref Vector3 value )
	{
		if ( isSave ) el.SetVec3( key, value );
		else value = el.GetVec3( key );
	}

	public static void Color( this System.Xml.XmlElement el, string key, ref Color value )
	{
		if ( isSave ) el.SetColor( key, value );
		else value = el.GetColor( key );
	}

	public static System.Xml.XmlElement Child( this System.Xml.XmlElement el, string key )
	{
		// In save mode this always appends a new child, so two calls with the same key make two
		// elements. In load mode the first existing child is reused, or one is created.
		return isSave ? el.Add( key ) : el.Get( key );
	}

	public static void String( this System.Xml.XmlElement el, string key, ref string value, string def = "" )
	{
		if ( isSave ) el.SetString( key, value );
		else value = el.GetString( key, def );
	}

	public static void Float( this System.Xml.XmlElement el, string key, ref float value, float def = 0 )
	{
		if ( isSave ) el.SetFloat( key, value );
		else value = el.GetFloat( key, def );
	}

	public static void Int( this System.Xml.XmlElement el, string key, ref int value, int def = 0 )
	{
		if ( isSave ) el.SetInt( key, value );
		else value = el.GetInt( key, def );
	}


	public static void Bool( this System.Xml.XmlElement el, string key, ref bool value, bool def = false )
	{
		if ( isSave ) el.SetBool( key, value );
		else value = el.GetBool( key, def );
	}

	public static void SetVec3( this System.Xml.XmlElement el, string key, Vector3 value )
	{
		el.SetAttribute( key, value.ToStringMy() );
	}

	public static void SetColor( this System.Xml.XmlElement el, string key, Color value )
	{
		el.SetAttribute( key, value.ToStringMy() );
	}

	public static void SetString( this System.Xml.XmlElement el, string key, string value )
	{
		el.SetAttribute( key, value );
	}

	public static void SetBool( this System.Xml.XmlElement el, string key, bool value )
	{
		el.SetString( key, value ? "true" : "false" );
	}

	public static void SetFloat( this System.Xml.XmlElement el, string key, float value )
	{
		el.SetString( key, value.ToString() );
	}

	public static void SetInt( this System.Xml.XmlElement el, string key, int value )
	{
		el.SetString( key, value.ToString() );
	}

	public static string GetString( this System.Xml.XmlElement el, string key, string def = "" )
	{
		return el.HasAttribute( key ) ? el.GetAttribute( key ) : def;
	}

	public static Vector3 GetVec3( this System.Xml.XmlElement el, string key )
	{
		// A missing attribute gives zero. GetColor gives opaque white instead.
		return el.HasAttribute( key ) ? el.GetAttribute( key ).ToVector3My() : Vector3.zero;
	}

	public static Color GetColor( this System.Xml.XmlElement el, string key )
	{
		return el.HasAttribute( key ) ? el.GetAttribute( key ).ToColorMy() : new Color( 1, 1, 1 );
	}

	public static bool GetBool( this System.Xml.XmlElement el, string key, bool def = false )
	{
		// Only the exact text "true" counts as true.
		return el.HasAttribute( key ) ? el.GetAttribute( key ) == "true" : def;
	}

	public static float GetFloat( this System.Xml.XmlElement el, string key, float def = 0 )
	{
		// float.Parse uses the current culture and throws on text it cannot read, unlike
		// ToFloatSafe. GetInt behaves the same way.
		return el.HasAttribute( key ) ? float.Parse( el.GetAttribute( key ) ) : def;
	}

	public static int GetInt( this System.Xml.XmlElement el, string key, int def = 0 )
	{
		return el.HasAttribute( key ) ? int.Parse( el.GetAttribute( key ) ) : def;
	}


	public static bool isPressed( this Touch t )
	{
		// A touch counts as pressed once it has a tap and has not ended or been cancelled.
		return t.tapCount > 0 && t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended;
	}

	/// <summary>
	/// Builds per-vertex tangents from UVs. Each triangle adds its UV-aligned direction (sdir) and
	/// second direction (tdir) to its three vertices. Each vertex then has its summed tangent made
	/// orthogonal to its normal. uv and normals must hold one entry per vertex, and triangles must
	/// hold whole triples.
	/// </summary>
	public static void CalculateTangents( this Mesh mesh )
	{
		int[] triangles = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;

		int triangleCount = triangles.Length;
		int vertexCount = vertices.Length;

		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];

		Vector4[] tangents = new Vector4[vertexCount];

		for ( long a = 0; a < triangleCount; a += 3 ) {
			long i1 = triangles[ a + 0 ];
			long i2 = triangles[ a + 1 ];
			long i3 = triangles[ a + 2 ];

			Vector3 v1 = vertices[ i1 ];
			Vector3 v2 = vertices[ i2 ];
			Vector3 v3 = vertices[ i3 ];

			Vector2 w1 = uv[ i1 ];
			Vector2 w2 = uv[ i2 ];
			Vector2 w3 = uv[ i3 ];

			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;

			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;

			float div = s1 * t2 - s2 * t1;
			// When the UV area is near zero, r stays 1 instead of dividing by almost nothing. That
			// triangle still adds an unscaled direction.
			float r = 1.0f;
			if( Mathf.Abs( div ) > 0.0001f )
				r = 1.0f / div;

			Vector3 sdir = new Vector3( ( t2 * x1 - t1 * x2 ) * r, ( t2 * y1 - t1 * y2 ) * r, ( t2 * z1 - t1 * z2 ) * r );
			Vector3 tdir = new Vector3( ( s1 * x2 - s2 * x1 ) * r, ( s1 * y2 - s2 * y1 ) * r, ( s1 * z2 - s2 * z1 ) * r );

			tan1[ i1 ] += sdir;
			tan1[ i2 ] += sdir;
			tan1[ i3 ] += sdir;

			tan2[ i1 ] += tdir;
			tan2[ i2 ] += tdir;
			tan2[ i3 ] += tdir;
		}

		for ( long a = 0; a < vertexCount; a++ ) {
			var n = normals[ a ];
			Vector3 t = tan1[ a ];

			// Makes n unit length and t unit length and perpendicular to n.
			Vector3.OrthoNormalize( ref n, ref t );
			tangents[ a ].x = t.x;
			tangents[ a ].y = t.y;
			tangents[ a ].z = t.z;
			// w stores handedness: -1 when cross(n, t) points away from the summed tdir, so
			// shaders can rebuild the bitangent with the right sign.
			tangents[ a ].w = ( Vector3.Dot( Vector3.Cross( n, t ), tan2[ a ] ) < 0.0f ) ? -1.0f : 1.0f;
		}

		mesh.tangents = tangents;
	}

	/// <summary>
	/// Component-wise t / w, reusing w as the result. A zero component in w gives infinity or NaN.
	/// </summary>
	public static Vector2 Div( this Vector2 t, Vector2   w )
	{
		w.x = t.x / w.x;
		w.y = t.y / w.y;
		return w;
	}


	public static Color Blend( this Color c, Color to, float a2 )
	{
		// Linear mix of all four channels, alpha included. a2 = 0 returns c and 1 returns to.
		// Example: black to white with 0.25 gives 0.25 grey.
		float a = 1 - a2;
		to.r = c.r * a + to.r * a2;
		to.g = c.g * a + to.g * a2;
		to.b = c.b * a + to.b * a2;
		to.a = c.a * a + to.a * a2;
		return to;
	}

	public static string ToStringMy( this Color c )
	{
		return string.Empty + c.r + " " + c.g + " " + c.b + " " + c.a;
	}

	public static Color ToColorMy( this string str )
	{
		Color res = UnityEngine.Color.black;
		// Expects space-separated r g b a as written by ToStringMy. Without any space, black is
		// returned. Each substring starts at its space, which float.TryParse skips by default.
		// Parts it cannot read become 0.
		int pos1 = str.IndexOf( ' ' );
		if ( pos1 == -1 ) return res;
		int pos2 = str.IndexOf( ' ', pos1 + 1 );
		int pos3 = str.IndexOf( ' ', pos2 + 1 );
		if ( pos1 != -1 )
			res.r = str.Substring( 0, pos1 ).ToFloatSafe();
		if ( pos2 > pos1 )
			res.g = str.Substring( pos1, pos2 - pos1 ).ToFloatSafe();
		if ( pos3 > pos2 )
			res.b = str.Substring( pos2, pos3 - pos2 ).ToFloatSafe();
		if ( str.Length > pos3 )
			res.a = str.Substring( pos3, str.Length - pos3 ).ToFloatSafe();

		return res;
	}

	public static string ToStringMy( this Vector3 c )
	{
		return string.Empty + c.x + " " + c.y + " " + c.z;
	}

	/// <summary>
	/// Reads x y z in the space-separated form of ToStringMy, with the same substring handling as
	/// ToColorMy. Text without a space gives zero.
	/// </summary>
	public static Vector3 ToVector3My( this string str )
	{
		Vector3 res = Vector3.zero;
		int pos1 = str.IndexOf( ' ' );
		if ( pos1 == -1 ) return res;
		int pos2 = str.IndexOf( ' ', pos1 + 1 );
		if ( pos1 != -1 )
			res.x = str.Substring( 0, pos1 ).ToFloatSafe();
		if ( pos2 > pos1 )
			res.y = str.Substring( pos1, pos2 - pos1 ).ToFloatSafe();
		if ( str.Length > pos2 )
			res.z = str.Substring( pos2, str.Length - pos2 ).ToFloatSafe();

		return res;
	}

	public static float ToFloatSafe( this string str )
	{
		float res;
		if ( float.TryParse( str, out res ) )
			return res;
		return 0;
	}

	public static int ToIntFafe( this string str )
	{
		int res;
		if ( int.TryParse( str, out res ) )
			return res;
		return 0;
	}

	public static bool toBoolSafe( this string str )
	{
		return str == "true";
	}
	/// <summary>
	/// Normalizes in place and returns the original length. Lengths at or below 1e-8 leave the
	/// vector unchanged.
	/// </summary>
	public static float NormThis( this ref Vector3 v )
	{
		float f = Mathf.Sqrt( v.x * v.x + v.y * v.y + v.z * v.z );
		if ( f > 1e-08 ) {
			float invLength = 1f / f;
			v.x *= invLength;
			v.y *= invLength;
			v.z *= invLength;
		}
		return f;
	}

	/// <summary>
	/// Derives six planes from projection times view by adding or subtracting rows 0–2 of the
	/// matrix to or from row 3. Each plane is stored at the index of its FrustrumSide value, so arr
	/// needs at least six slots.
	/// </summary>
	public static void FrustumPlanes( this Camera cam, ref Plane[] arr )
	{
		Matrix4x4 m = cam.projectionMatrix * cam.worldToCameraMatrix;
		Vector3 norm = new Vector3();
		float d = 0;
		for ( int i = 0; i < 6; i++ ) {
			switch ( (FrustrumSide)i ) {
				case FrustrumSide.Left: {
					norm.x = m.m30 + m.m00;
					norm.y = m.m31 + m.m01;
					norm.z = m.m32 + m.m02;
					d = m.m33 + m.m03;
				}
				break;

				case FrustrumSide.Right: {
					norm.x = m.m30 - m.m00;
					norm.y = m.m31 - m.m01;
					norm.z = m.m32 - m.m02;
					d = m.m33 - m.m03;
				}
				break;

				case FrustrumSide.Up: {
					norm.x = m.m30 - m.m10;
					norm.y = m.m31 - m.m11;
					norm.z = m.m32 - m.m12;
					d = m.m33 - m.m13;
				}
				break;

				case FrustrumSide.Down: {
					norm.x = m.m30 + m.m10;
					norm.y = m.m31 + m.m11;
					norm.z = m.m32 + m.m12;
					d = m.m33 + m.m13;
				}
				break;

				case FrustrumSide.Near: {
					norm.x = m.m30 + m.m20;
					norm.y = m.m31 + m.m21;
					norm.z = m.m32 + m.m22;
					d = m.m33 + m.m23;
				}
				break;

				case FrustrumSide.Far: {
					norm.x = m.m30 - m.m20;
					norm.y = m.m31 - m.m21;
					norm.z = m.m32 - m.m22;
					d = m.m33 - m.m23;
				}
				break;
			}
			// NormThis makes norm unit length and returns the old length. Dividing d by that
			// length keeps the plane equation scaled the same way as the unit normal.
			d /= norm.NormThis();
			arr[ i ] =  new Plane( norm, d);
		}
	}
}
