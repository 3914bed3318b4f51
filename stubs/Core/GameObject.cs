// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, layer, tag, scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, isAsset;
		/// <summary>
		/// This stub keeps any int; Unity accepts only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer;
		/// <summary>
		/// This stub takes any string; Unity throws when a tag is set that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; AddComponent<Transform>(); }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)comps[0]; } }
		/// <summary>
		/// This stub always gives a new default Scene; Unity gives the scene the object actually
		/// belongs to.
		/// </summary>
		public Scene scene { get { return new Scene(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !isAsset && !destroyed && (transform.parentTr == null || transform.parentTr.gameObject.activeInHierarchy); } }
		internal bool InAsset { get { return isAsset || transform.parentTr != null && transform.parentTr.gameObject.InAsset; } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Activate();
			else if (was && !value) Deactivate();
		}

		// Awake (first time) and OnEnable for this object and its active children
		internal void Activate()
		{
			foreach (Component c in comps.ToArray()) { if (!activeInHierarchy) return; c.Activated(); }
			foreach (Transform ch in transform.children.ToArray()) if (ch.gameObject.activeInHierarchy) ch.gameObject.Activate();
		}
		internal void Deactivate()
		{
			foreach (Component c in comps.ToArray()) c.Deactivated();
			foreach (Transform ch in transform.children.ToArray()) if (ch.gameObject.active) ch.gameObject.Deactivate();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) Deactivate();
			foreach (Component c in comps.ToArray()) if (c is Transform == false) c.DestroyNow();
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
			Transform tr = transform;
			if (tr.parentTr != null) tr.parentTr.children.Remove(tr);
			tr.parentTr = null;
			tr.destroyed = true; all.Remove(tr);
			base.DestroyNow();
		}

		// --- components ---
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (type == typeof(RectTransform) && comps.Count > 0 && comps[0].GetType() == typeof(Transform))
			{
				((RectTransform)c).CopyFrom((Transform)comps[0]);
				all.Remove(comps[0]); comps[0].destroyed = true; comps[0] = c;
			}
			else comps.Add(c);
			if (activeInHierarchy) c.Activated();
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in comps) if (c is T) return (T)(object)c; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { var r = new List<T>(); foreach (Component c in comps) if (c is T) r.Add((T)(object)c); return r.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(r, includeInactive, true); return r.ToArray(); }
		// without includeInactive, children switched off are skipped; the searched object itself is searched in any state
		void Collect<T>(List<T> r, bool includeInactive, bool root)
		{
			if (!includeInactive && !root && !activeSelf) return;
			foreach (Component c in comps) if (c is T) r.Add((T)(object)c);
			foreach (Transform ch in transform.children) ch.gameObject.Collect(r, includeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentTr)
				if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
	}
}
