// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour (Unity engine): no state machine runs.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// no state machine runs, so there is no state to switch to
		public void Play(string stateName) { }
		// nothing reads the parameters back
		public void SetBool(string name, bool value) { }
	}

	public struct AnimatorStateInfo { }

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
