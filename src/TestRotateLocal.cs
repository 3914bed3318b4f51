/*
 * Each frame this finds where the mouse sits relative to this RectTransform's world corners. It
 * logs the signed distances to the left and bottom edges as fractions of edge lengths and draws
 * the top edge through LinesOnScreen. A second block maps the mouse into world space at depth 100
 * through a camera and rotates it by this transform's rotation.
 */
using UnityEngine;

public class TestRotateLocal : MonoBehaviour {
	void Update () {

        RectTransform rect = GetComponent<RectTransform>();
        
        Vector3 v3 = Input.mousePosition;
        Vector2 lookForThis = new Vector2(v3.x,v3.y);
        
        Vector3[] setCorners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order, and
        // the four lines below index it that way.
        rect.GetWorldCorners(setCorners);

        Vector2 bl = new Vector2(setCorners[0].x, setCorners[0].y);//Left Bottom Corner
        Vector2 tl = new Vector2(setCorners[1].x, setCorners[1].y);//Left Top Corner
        Vector2 tr = new Vector2(setCorners[2].x, setCorners[2].y);//Right Top Corner
        Vector2 br = new Vector2(setCorners[3].x, setCorners[3].y);//Right Bottom Corner
        
        float lenH = (tl - tr).magnitude;
        float lenW = (bl - tl).magnitude;
        
        Vector2 fromBlToMouse = bl - lookForThis;

        {{
            Vector2 pClampOnLeft = nVec2.ClosestPointOnSegment(lookForThis, bl, tl);
            float dist = (pClampOnLeft - lookForThis).magnitude;
            // Divides the distance to the left edge by lenH, which is the top edge's length. A
            // point one top-edge length away from the left edge gives 1.
            float percW = dist / lenH;
            
            // The sign of the cross product tells which side of the left edge the mouse is on, and
            // one side makes percW negative.
            if ( nVec2.Cross(fromBlToMouse, bl - tl) < 0 )
                percW = -percW;

            Vector2 pClampOnBottom = nVec2.ClosestPointOnSegment(lookForThis, bl, br);
            dist = (pClampOnBottom - lookForThis).magnitude;
            float percR = dist / lenW;

            // Same side test against the bottom edge, with the opposite comparison deciding when
            // percR turns negative.
            if ( nVec2.Cross(fromBlToMouse, bl - br) > 0 )
                percR = -percR;

            LinesOnScreen.me.Append(tl, tr);

            Debug.Log(nVec2.Cross(bl - lookForThis, bl - br));

            Debug.Log("X " + percW + "  Y " + percR +  "  w " + lenH);
        }}

        {{
            // Uses the main camera when present, otherwise the camera of the first split-screen
            // user.
            Camera cam = Camera.main ?? SplitScreen.GetUserInputByIndex(0).unityCam;
            lookForThis = cam.ScreenToWorldPoint(new Vector3(lookForThis.x, lookForThis.y, 100)); 
            lookForThis = transform.rotation * lookForThis;
        }}
	}
}
