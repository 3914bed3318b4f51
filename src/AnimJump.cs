/*
 * Tells the player from GetPlayer when the jump state begins and ends, passing true on entry and
 * false on exit.
 */
using UnityEngine;

public class AnimJump : AnimCachPlayer {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        GetPlayer(animator).AnimJumpBeginOrEnd(true);
    }
    /// <summary>
    /// On exit, false is passed so the player sees the jump as over.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        //动画常规离开
        GetPlayer(animator).AnimJumpBeginOrEnd(false);
    }
}
