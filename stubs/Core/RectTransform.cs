// Stand-in for UnityEngine.RectTransform (Unity engine): anchors/offsets layout relative to the parent rect.
// A RectTransform whose parent is not a RectTransform is a screen-space canvas root: its rect is the
// screen and UI world space is screen pixels.

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition, sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);

		RectTransform() { }

		internal void CopyFrom(Transform t)
		{
			lp = t.lp; lr = t.lr; ls = t.ls; parentTr = t.parentTr; children = t.children;
			if (parentTr != null) parentTr.children[parentTr.children.IndexOf(t)] = this;
			foreach (Transform c in children) c.parentTr = this;
		}

		RectTransform ParentRT { get { return parentTr as RectTransform; } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}

		Vector2 Size
		{
			get
			{
				RectTransform p = ParentRT;
				if (p == null) return new Vector2(Screen.width, Screen.height);
				return Vector2.Scale(p.Size, anchorMax - anchorMin) + sizeDelta;
			}
		}
		public Rect rect { get { Vector2 s = Size; return new Rect(-s.x * pivot.x, -s.y * pivot.y, s.x, s.y); } }

		// the anchor reference point in the parent's rect
		Vector2 Reference
		{
			get
			{
				Rect pr = ParentRT.rect;
				Vector2 a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
				return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
			}
		}
		internal override Vector3 LocalPos
		{
			get { if (ParentRT == null) return lp; Vector2 r = Reference + anchoredPosition; return new Vector3(r.x, r.y, lp.z); }
			set { lp = value; if (ParentRT != null) anchoredPosition = new Vector2(value.x, value.y) - Reference; }
		}

		public override Vector3 TransformPoint(Vector3 p)
		{
			if (ParentRT != null) return base.TransformPoint(p);
			return new Vector3(Screen.width * pivot.x + p.x, Screen.height * pivot.y + p.y, p.z);
		}
		public override Vector3 InverseTransformPoint(Vector3 p)
		{
			if (ParentRT != null) return base.InverseTransformPoint(p);
			return new Vector3(p.x - Screen.width * pivot.x, p.y - Screen.height * pivot.y, p.z);
		}

		// bottom-left, top-left, top-right, bottom-right, in screen pixels; in the camera's world space
		// (at its plane distance) under a canvas drawn by a camera
		public void GetWorldCorners(Vector3[] c)
		{
			Rect r = rect;
			c[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			c[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			c[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			c[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
			Canvas canvas = null;
			for (Transform t = this; t != null; t = t.parent) { Canvas k = t.GetComponent<Canvas>(); if (k != null) canvas = k; }
			if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera != null)
				for (int i = 0; i < 4; i++) c[i] = canvas.worldCamera.ScreenToWorldPoint(new Vector3(c[i].x, c[i].y, canvas.planeDistance));
		}
	}
}
