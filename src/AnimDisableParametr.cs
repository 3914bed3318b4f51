/*
 * When an animator state is entered, sets the bool parameter named Param to setVal.
 */
using UnityEngine;

/// <summary>
/// 禁用动画器中的bool参数( 勿碰：仅在Behaviour中判断subject.player做的条件)
/// </summary>
public class AnimDisableParametr : StateMachineBehaviour {
    public string Param;
    public bool setVal;
    /// <summary>
    /// This runs on every entry into the state, so the value is written again even if something
    /// changed it meanwhile.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool(Param, setVal);
    }
}
