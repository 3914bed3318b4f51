// Stand-in for Unity's player loop (Unity engine): the stand-in-only calls the example host and tests make.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// set by Physics in its static constructor; Frame calls it after each fixed step's FixedUpdate
		internal static Action<float> physicsStep;

		// destroy every Object at once, clear registries, Time/Input/Screen/Application back to their start state,
		// PlayerPrefs now kept in prefsPath. Layer names are kept (the game caches their indices in statics).
		public static void Reset(string prefsPath)
		{
			foreach (Object o in Object.all.ToArray())
			{
				GameObject go = o as GameObject;
				if (go != null && !go.destroyed && go.transform.parentTr == null) go.DestroyNow();   // OnDisable/OnDestroy as a scene unload
			}
			foreach (Object o in Object.all) o.destroyed = true;
			Object.all.Clear();
			Object.pendingDestroy.Clear();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			SystemInfo.Reset();
			PlainStatics.Reset();
			PlayerPrefs.Load(prefsPath);
			Type ph = typeof(Host).Assembly.GetType("UnityEngine.Physics");   // Physics' static constructor sets physicsStep
			if (ph != null) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(ph.TypeHandle);
		}

		// go (and its children) is a prefab: not in the scene, no messages
		public static void MarkAsset(GameObject go)
		{
			if (go.activeInHierarchy) go.Deactivate();
			go.isAsset = true;
		}

		public static void Frames(int n, float dt = 1f / 60f) { for (int i = 0; i < n; i++) Frame(dt); }

		// the player gains or loses focus: OnApplicationFocus(focus) to the behaviours of active scene objects, disabled ones too
		public static void ApplicationFocus(bool focus) { foreach (MonoBehaviour m in Object.AllLive<MonoBehaviour>()) if (m.gameObject.activeInHierarchy) Call(m, "OnApplicationFocus", focus); }

		public static void Frame(float dt = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledDt = dt;
			Time.real += dt;
			Time.dt = dt * Time.timeScale;
			Time.t += Time.dt;
			Starts();
			if (Time.timeScale > 0f)
				while (Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-6)
				{
					Time.fixedT += Time.fixedDeltaTime;
					Time.inFixed = true;
					try
					{
						foreach (MonoBehaviour m in Running()) if (m.enableCalled) Call(m, "FixedUpdate");
						if (physicsStep != null) physicsStep(Time.fixedDeltaTime);
					}
					finally { Time.inFixed = false; }
				}
			Starts();
			foreach (MonoBehaviour m in Running()) if (m.enableCalled) Call(m, "Update");
			foreach (MonoBehaviour m in Running()) if (m.enableCalled) Call(m, "LateUpdate");
			Object.FlushDestroys();
			Input.EndFrame();
		}

		// started, enabled behaviours on active scene objects (a snapshot)
		static List<MonoBehaviour> Running()
		{
			var r = new List<MonoBehaviour>();
			foreach (Object o in Object.all) { MonoBehaviour m = o as MonoBehaviour; if (m != null && m.started && m.enableCalled) r.Add(m); }
			return r;
		}
		static void Starts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (Object o in Object.all.ToArray())
				{
					MonoBehaviour m = o as MonoBehaviour;
					if (m == null || m.started || !m.enableCalled || m.destroyed) continue;
					m.started = again = true;
					Call(m, "Start");
				}
			}
		}

		// to every script of go, disabled ones too (as Unity does for physics messages)
		internal static void SendMessage(GameObject go, string method, object arg)
		{
			foreach (Component c in go.comps.ToArray()) Call(c, method, arg);
		}

		static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// the message method `name` of c's class (non-public and base-class ones too, most derived wins), or null
		static MethodInfo Find(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) { m = mi; break; }
			return methods[key] = m;
		}

		// calls a message on a MonoBehaviour; an exception is logged and the loop goes on, as in Unity
		internal static void Call(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
