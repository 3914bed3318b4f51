// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): lifecycle state and messages.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, enableCalled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		internal virtual bool IsEnabled { get { return true; } }
		internal void ResetState() { awoken = started = enableCalled = false; }

		// the object became active in the hierarchy (or this was added to an active object)
		internal void Activated()
		{
			if (!awoken) { awoken = true; Host.Call(this, "Awake"); }
			if (IsEnabled && !enableCalled && go.activeInHierarchy && !destroyed) { enableCalled = true; Host.Call(this, "OnEnable"); }
		}
		internal void Deactivated()
		{
			if (enableCalled) { enableCalled = false; Host.Call(this, "OnDisable"); }
		}
		internal override void DestroyNow()
		{
			if (destroyed) return;
			Deactivated();
			if (awoken) Host.Call(this, "OnDestroy");
			go.comps.Remove(this);
			base.DestroyNow();
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal override bool IsEnabled { get { return _enabled; } }
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go == null || !go.activeInHierarchy || destroyed) return;
				if (value) Activated(); else Deactivated();
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }
	}
}
