/*
 * Runs one attack as a behavior-tree task. OnAwake hooks the entity's attack clip so that its
 * "on_attack" event calls the subclass's OnAttack and its end event clears IsAttacking; with no
 * clip, a timed coroutine makes the same two calls. OnStart sets IsAttacking, faces the target and
 * plays the clip, and OnUpdate reports Running until IsAttacking is cleared. OnEnd clears the flag
 * and starts the cooldown. Hits go through OnHit, which rolls damage, lets subclasses adjust it in
 * ModifyDamage and applies it to the target.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using System;
using UnityEngine;

namespace AI.Actions
{
    public abstract class Attack_Action : EntityAction
    {
        /// <summary>
        /// Set in OnAwake when the entity has no attack clip; PlayClip then uses the timed
        /// PlayAttackFake instead of an animation.
        /// </summary>
        bool NoAttackClip;

        public override void OnAwake()
        {
            base.OnAwake();
            HandleEvents();
        }

        protected virtual void HandleEvents()
        {
            // The clip is checked only once, in OnAwake, so the choice between real and fake clip
            // is fixed for the life of this task.
            if (Self.attackClip.Clip != null)
            {
                Self.attackClip.Events.OnEnd += AttackClip_OnEnd;
                Self.attackClip.Events.AddCallback("on_attack", AttackClip_OnAttack);
            }
            else NoAttackClip = true;
        }

        public override void OnStart()
        {
            // The flag has to be set before the clip plays, because OnUpdate and PlayAttackFake
            // both read it to tell whether the attack is still in progress.
            Self.IsAttacking = true;
            LookTarget();
            PlayClip();
        }

        protected virtual void LookTarget()
        {
            Self.Look(Self.AttackingTarget);
        }

        protected virtual void PlayClip()
        {
            if (NoAttackClip) PlayAttackFake().Forget();
            else Self.PlayAttack();
        }

        /// <summary>
        /// Timings scale inversely with attack speed: at speed 2 the hit comes after 0.175s and the
        /// end 0.225s later. An attack ended before the hit deals none.
        /// </summary>
        async UniTask PlayAttackFake()
        {
            await BattleTask.Delay(0.35f / Self.AttackSpeed);
            if (!Self.IsAttacking) return;
            AttackClip_OnAttack();

            await BattleTask.Delay(0.45f / Self.AttackSpeed);
            AttackClip_OnEnd();
        }

        protected void AttackClip_OnAttack()
        {
            OnAttack();
        }

        protected abstract void OnAttack();

        protected virtual void OnHit(Entity hitTarget, Projectile projectile = null)
        {
            if (hitTarget == null) return;
            // Damage is a uniform float between x and y of AttackDamageRange; for example, a range
            // of (10, 14) gives any value from 10 to 14.
            var damage = UnityEngine.Random.Range(Self.AttackDamageRange.x, Self.AttackDamageRange.y);
            damage = ModifyDamage(hitTarget, damage, projectile);
            // The damage source is the projectile's transform when a projectile carried the hit,
            // otherwise the attacker's own transform.
            DealDamage(hitTarget, damage, (projectile == null) ? Self.transform : projectile.transform);
        }

        protected virtual float ModifyDamage(Entity hitTarget, float damage, Projectile projectile)
        {
            return damage;
        }

        protected void DealDamage(Entity hitTarget, float damage, Transform damageSource)
        {
            hitTarget.TakeDamage(damage, damageSource);
        }

        protected void AttackClip_OnEnd()
        {
            Self.IsAttacking = false;
        }

        public override TaskStatus OnUpdate()
        {
            // Returns Success as soon as IsAttacking is false, which the clip's end event, the
            // fake timer's end or OnEnd can cause.
            if (!Self.IsAttacking) return TaskStatus.Success;
            return TaskStatus.Running;
        }

        async UniTask StartCooldownAttack()
        {
            // IsAttackCooldown stays true until AllowCooldown holds and then AttackCooldown more
            // seconds pass, so a subclass that overrides AllowCooldown can hold the cooldown open.
            Self.IsAttackCooldown = true;
            await BattleTask.WaitUntil(() => AllowCooldown);
            await BattleTask.Delay(Self.AttackCooldown);
            Self.IsAttackCooldown = false;
        }

        protected virtual bool TargetNoValid()
        {
            // A target that is missing or no longer alive counts as invalid.
            return Self.AttackingTarget == null || !Self.AttackingTarget.IsAlive;
        }
        protected virtual bool AllowCooldown { get; } = true;

        public override void OnEnd()
        {
            Self.IsAttacking = false;
            // Fire-and-forget, so the cooldown keeps running after the task ends, including when
            // the tree interrupts the attack.
            StartCooldownAttack().Forget();
        }
    }

    public abstract class Attack_Mono : CustomBehavior
    {

    }
}
