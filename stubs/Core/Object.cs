// Stand-in for UnityEngine.Object (Unity engine): names, ids, "== null" once destroyed, Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal static List<Object> all = new List<Object>();   // every live Object, assets too, in creation order
		internal int id;
		internal bool destroyed, destroyPending;
		string _name = "";

		public Object() { id = ++nextId; all.Add(this); }

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		// scene objects only (not assets, not destroyed)
		internal static IEnumerable<T> AllLive<T>() where T : class
		{
			foreach (Object o in all.ToArray())
			{
				if (o.destroyed || !(o is T)) continue;
				GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
				if (go != null && go.InAsset) continue;
				yield return o as T;
			}
		}

		// --- Destroy ---
		internal static List<Object> pendingDestroy = new List<Object>();

		public static void Destroy(Object obj)
		{
			if (Dead(obj) || obj.destroyPending) return;
			obj.destroyPending = true;
			pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) obj.DestroyNow(); }

		// called at the end of each frame
		internal static void FlushDestroys()
		{
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				Object o = pendingDestroy[i];
				pendingDestroy.RemoveAt(i--);
				if (!o.destroyed) o.DestroyNow();
			}
		}

		internal virtual void DestroyNow() { destroyed = true; all.Remove(this); }

		// --- Find ---
		// active scene objects (components of inactive objects are left out, disabled ones are not)
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		static Object[] FindObjectsOfType(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (Object o in AllLive<Object>())
			{
				GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
				if (type.IsInstanceOfType(o) && (go == null || go.activeInHierarchy)) r.Add(o);
			}
			return r.ToArray();
		}

		// --- Instantiate ---
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		static Object Clone(Object original)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				Object c = (Object)ShallowCopy(original, map);
				c.name = original.name + "(Clone)";
				return c;
			}
			// pass 1: make the clone tree (objects and components), pass 2: copy the fields remapped
			var comps = new List<Component>();
			GameObject root = CloneTree(srcGo, map, comps);
			foreach (Component c in comps) CopyFields(c, map);
			root.name = srcGo.name + "(Clone)";
			Transform rt = root.transform, st = srcGo.transform;
			if (st.parentTr != null && !(st is RectTransform)) { rt.position = st.position; rt.rotation = st.rotation; }   // a root clone at the original's world pose
			if (root.activeInHierarchy) root.Activate();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> comps)
		{
			GameObject go = (GameObject)ShallowCopy(src, map);
			go.comps = new List<Component>();
			go.isAsset = false;
			foreach (Component c in src.comps)
			{
				Component n = (Component)ShallowCopy(c, map);
				n.go = go; n.ResetState();
				go.comps.Add(n); comps.Add(n);
			}
			Transform t = go.transform;
			t.parentTr = null; t.children = new List<Transform>();
			foreach (Transform ch in src.transform.children)
			{
				GameObject cg = CloneTree(ch.gameObject, map, comps);
				cg.transform.parentTr = t; t.children.Add(cg.transform);
			}
			return go;
		}

		static object ShallowCopy(object src, Dictionary<object, object> map)
		{
			object c = memberwiseClone.Invoke(src, null);
			map[src] = c;
			Object o = c as Object;
			if (o != null) { o.id = ++nextId; o.destroyPending = false; all.Add(o); }
			return c;
		}
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static void CopyFields(object obj, Dictionary<object, object> map)
		{
			for (Type t = obj.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
					if (t == typeof(Component) || t == typeof(Transform) || t == typeof(GameObject)) continue;   // engine bookkeeping, set by CloneTree
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized;
					object v = f.GetValue(obj), m = MapValue(v, map, serialized);
					if (!ReferenceEquals(v, m) || f.FieldType.IsValueType) f.SetValue(obj, m);
				}
		}

		// references into the cloned tree go to the clones; lists, arrays and dictionaries are copied, and so are
		// [Serializable] game classes held by fields Unity serializes (public or [SerializeField])
		static object MapValue(object v, Dictionary<object, object> map, bool serialized)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object || v is string) return v;
			Type t = v.GetType();
			Delegate d = v as Delegate;
			if (d != null)   // listeners on objects of the cloned tree call the clones
			{
				Delegate r = null;
				foreach (Delegate p in d.GetInvocationList())
					r = Delegate.Combine(r, p.Target != null && map.TryGetValue(p.Target, out m) ? Delegate.CreateDelegate(t, m, p.Method) : p);
				return r;
			}
			if (t.IsPrimitive || t.IsEnum) return v;
			if (t.IsArray)
			{
				Array a = (Array)((Array)v).Clone(); map[v] = a;
				if (a.Rank == 1 && !t.GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) a.SetValue(MapValue(a.GetValue(i), map, serialized), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t); map[v] = l;
				foreach (object e in (IList)v) l.Add(MapValue(e, map, serialized));
				return l;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t); map[v] = n;
				foreach (DictionaryEntry e in (IDictionary)v) n[MapValue(e.Key, map, serialized)] = MapValue(e.Value, map, serialized);
				return n;
			}
			// where Unity does not serialize, a clone gets the field initializer's value: a game class held there is
			// copied as well, never shared with the original (each car its own input and dent data)
			bool own = !serialized && !t.IsValueType && t.Assembly != typeof(Object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
			if ((serialized && t.IsSerializable || own) && t.Assembly != typeof(object).Assembly && !(t.IsValueType && t.Assembly == typeof(Object).Assembly))
			{
				object c = t.IsValueType ? v : ShallowCopy(v, map);
				CopyFields(c, map);
				return c;
			}
			return v;
		}
	}
}
