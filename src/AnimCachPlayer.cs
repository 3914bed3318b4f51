using UnityEngine;

/// <summary>
/// Base of a person's animation state scripts: finds the PlayerControl of the animator once and
/// keeps it.
/// </summary>
public class AnimCachPlayer : StateMachineBehaviour
{
    Animator cachAnimator;
    PlayerControl cachPlayer;

    internal PlayerControl GetPlayer(Animator animator)
    {
        if (animator != cachAnimator)
        {
            cachAnimator = animator;
            cachPlayer = animator.GetComponentInParent<PlayerControl>();
        }
        return cachPlayer;
    }
}
