// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour (Unity engine): parameters are kept, no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// copied on write, so a clone made by Instantiate never shares values with its original
		Dictionary<string, object> values = new Dictionary<string, object>();

		// no state machine runs, so there is no state to switch to
		public void Play(string stateName) { }
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) { return (bool)Get(name, false); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return (float)Get(name, 0f); }
		// a trigger stays set until a transition would use it: here nothing does
		public void SetTrigger(string name) { Set(name, true); }

		object Get(string n, object def) { object v; return values.TryGetValue(n, out v) ? v : def; }
		void Set(string n, object v) { values = new Dictionary<string, object>(values); values[n] = v; }
	}

	public struct AnimatorStateInfo { }

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
