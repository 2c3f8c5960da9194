using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackMinionAssassin : AttackMelee
    {
        public override EntityAction Action { get; } = new Attack_MinionAssassin();
    }

    public class Attack_MinionAssassin : Attack_Melee
    {
        float RealAttackRange;
        float HealthPercent;
        private AttackMinionAssassin Ref;

        public override void OnAwake()
        {
            base.OnAwake();
            var data = CardsConfig.GetCard("minion_assassin");
            RealAttackRange = data.CustomValue("real_attack_range");
            HealthPercent = data.CustomValue("health_percent");
            Ref = (AttackMinionAssassin)Self.attack;
        }

        public override void OnStart()
        {
            Custom_OnStart().Forget();
        }

        async UniTask Custom_OnStart()
        {
            Self.IsAttacking = true;
            Self.Look(Self.AttackingTarget);
            Vector3 selfPosition = Self.transform.position;
            Vector3 targetPosition = Self.AttackingTarget.transform.position;
            // Half of hit box width plus RealAttackRange. With width 1 and range 2, maxRange is
            // 1.5, so a teleport is tried only beyond 1.875.
            float maxRange = (Self.hitBox.size.x + RealAttackRange) / 2f;
            if (Vector2.Distance(selfPosition, targetPosition) > maxRange * 1.25f)
            {
                // Behind the target is tried first, then in front; each is used only if it lies
                // within 5 units of the commander, so the unit stays near it; with no commander
                // nothing bounds the leap, so it lands behind.
                Vector3 backPoint = targetPosition + (targetPosition - selfPosition).normalized * maxRange;
                if (!Self.Commander || Vector2.Distance(Self.Commander.transform.position, backPoint) < 5f)
                {
                    // The delays bracket the teleport; base.OnStart runs only after them, so the
                    // swing begins after the unit lands. An attack ended meanwhile neither leaps
                    // nor swings.
                    await BattleTask.Delay(0.25f);
                    if (!Self.IsAttacking) return;
                    Self.Teleport(backPoint);
                    await BattleTask.Delay(0.15f);
                }
                else
                {
                    Vector2 frontPoint = targetPosition + (selfPosition - targetPosition).normalized * maxRange;
                    if (Vector2.Distance(Self.Commander.transform.position, frontPoint) < 5f)
                    {
                        await BattleTask.Delay(0.25f);
                        if (!Self.IsAttacking) return;
                        Self.Teleport(frontPoint);
                        await BattleTask.Delay(0.15f);
                    }
                }
            }

            if (!Self.IsAttacking) return;
            base.OnStart();
        }

        /// <summary>
        /// Adds a share of the target's lost health, so damaged targets take more. HealthPercent
        /// 0.1 with 200 lost adds 20.
        /// </summary>
        protected override float ModifyDamage(Entity hitTarget, float damage, Projectile projectile)
        {
            var lostHealth = hitTarget.HealthLost * HealthPercent;
            Debug.Log(hitTarget.HealthLost * HealthPercent);
            return damage + lostHealth;
        }
    }
}
