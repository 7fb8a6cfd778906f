/*
 * Adds two JumperEnemy animator bools, jump-targeted and aiming, on top of the platformer's
 * grounded and moving parameters. They are refreshed on every state update after the base class
 * has set its own.
 */
using UnityEngine;

public class JumperEnemyFeedback : PlatformerFeedback {

    protected int animParamJumpingTargeted;
    protected int animParamAiming;

    public string animatorBoolJumpingTargeted = "JumpingTargeted";
    public string animatorBoolAiming = "Aiming";

    private JumperEnemy jumperEnemy;

    protected override void MakeParams() {
        // Cast before base.MakeParams runs. If the platformer is not a JumperEnemy this yields
        // null, and OnStateUpdated then skips the extra bools.
        jumperEnemy = platformer as JumperEnemy;

        base.MakeParams();
        animParamJumpingTargeted = Animator.StringToHash(animatorBoolJumpingTargeted);
        animParamAiming = Animator.StringToHash(animatorBoolAiming);
    }

    protected override void OnStateUpdated() {
        base.OnStateUpdated();

        if (jumperEnemy != null) {
            if (animParamJumpingTargeted != 0) {
                animator.SetBool(animParamJumpingTargeted, jumperEnemy.IsJumpTargeted());
            }

            if (animParamAiming != 0) {
                animator.SetBool(animParamAiming, jumperEnemy.IsAiming());
            }
        }
    }
}
