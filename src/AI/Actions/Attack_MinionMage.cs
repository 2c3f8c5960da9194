/*
 * Minion mage attack that switches between a plain ranged shot and a knock-up strike. When the
 * MinionMage_Passive component reports KnockUpReady, OnStart picks a random detected target that
 * is not already knocked up, preferring ground units, then marks it and plays the knock-up clip.
 * That clip's hit event reaches StartShoot, which knocks up, stuns and damages the target, spawns
 * the effect and starts the passive's cooldown. Otherwise the base ranged attack runs unchanged.
 * The fields isKnockUpAttack, knockUpTarget and targetPosition carry OnStart's choice to the later
 * callbacks.
 */
using Abilities;
using Animancer;
using Cards;
using Entities;
using Maps;
using System.Linq;
using UnityEngine;

namespace AI.Actions
{
    public class AttackMinionMage : AttackRanged
    {
        public override EntityAction Action { get; } = new Attack_MinionMage();
        public GameObject knockUpVfx;
        public ClipTransition knockUpClip;

    }
    public class Attack_MinionMage : Attack_Ranged
    {
        AttackMinionMage Ref;
        MinionMage_Passive Passive;

        float KnockUpDamage;
        float KnockUpDuration;
        float StunDuration;

        bool isKnockUpAttack;
        Entity knockUpTarget;
        Vector2 targetPosition;

        public override void OnAwake()
        {
            base.OnAwake();
            var data = CardsConfig.GetCard("minion_mage");
            KnockUpDamage = data.CustomValue("knock_up_damage");
            KnockUpDuration = data.CustomValue("knock_up_duration");
            StunDuration = data.CustomValue("stun_duration");

            Ref = (AttackMinionMage)Self.attack;
            Passive = Self.GetComponent<MinionMage_Passive>();

            // Binds the knock-up clip to the same end and hit handlers as the normal clip, so
            // either clip ends the attack and leads to OnAttack.
            Ref.knockUpClip.Events.OnEnd += AttackClip_OnEnd;
            Ref.knockUpClip.Events.AddCallback("on_attack", AttackClip_OnAttack);
        }

        public override void OnStart()
        {
            if (Passive.KnockUpReady)
            {
                // Targets already knocked up are skipped.
                var knockUpTargets = Self.attackDetector.targets.Where(t => !t.isKnockedUp).ToList();
                // Ground units are preferred; the other candidates are used only when none of them
                // is a ground unit.
                if (knockUpTargets.Any(t => t.IsGroundUnit())) knockUpTargets = knockUpTargets.Where(t => t.IsGroundUnit()).ToList();

                if (knockUpTargets.Any())
                {
                    isKnockUpAttack = true;

                    knockUpTarget = knockUpTargets.OrderBy(_ => Random.Range(0f, 1f)).First();
                    // The foot position is kept so the effect still has a place to appear if the
                    // target is destroyed before the hit.
                    targetPosition = knockUpTarget.FootPosition;
                    // The target is marked at the start of the attack, before the hit lands.
                    knockUpTarget.MarkKnockedUp();
                }
                else isKnockUpAttack = false;
            }
            else isKnockUpAttack = false;

            base.OnStart();
        }

        protected override void LookTarget()
        {
            if (isKnockUpAttack)
            {
                Self.Look(knockUpTarget);
                return;
            }

            base.LookTarget();
        }

        protected override void PlayClip()
        {
            if (isKnockUpAttack)
            {
                Self.PlayAttack(Ref.knockUpClip);
                return;
            }

            base.PlayClip();
        }

        /// <summary>
        /// Reached through the sealed OnAttack, which returns first when AttackingTarget is missing
        /// or dead, even for a knock-up attack; in that case the knock-up target is not hit and the
        /// cooldown does not start.
        /// </summary>
        protected override void StartShoot()
        {
            if (isKnockUpAttack)
            {
                // The Unity object check is false once the target has been destroyed, so the
                // effect appears at the saved position instead.
                if (knockUpTarget)
                {
                    Self.Look(knockUpTarget);
                    knockUpTarget.ApplyKnockUp(KnockUpDuration, StunDuration, 0.85f);
                    DealDamage(knockUpTarget, KnockUpDamage, Self.transform);
                    Object.Instantiate(Ref.knockUpVfx, LevelContainer.Projectiles).transform.position = knockUpTarget.FootPosition;
                }
                else
                {
                    Object.Instantiate(Ref.knockUpVfx, LevelContainer.Projectiles).transform.position = targetPosition;
                }
                // The cooldown starts whether or not the target still existed.
                Passive.StartCooldown();
                return;
            }

            base.StartShoot();
        }
    }
}
