/*
 * Melee attack: on the clip's hit event it applies damage straight to the current attacking
 * target, with no projectile.
 */
using Entities;

namespace AI.Actions
{
    public class AttackMelee : Attack_Mono
    {
        public override EntityAction Action { get; } = new Attack_Melee();
    }

    public class Attack_Melee : Attack_Action
    {
        protected override void OnAttack()
        {
            // OnHit returns without effect if the target is null.
            OnHit(Self.AttackingTarget, null);
        }
    }
}
