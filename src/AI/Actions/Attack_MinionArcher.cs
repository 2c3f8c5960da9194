/*
 * Minion archer ranged attack. Each hit event fires one, two or three homing projectiles at the
 * current target, spaced by random delays. The count comes from a random roll against two passive
 * rates read from the "minion_archer" card.
 */
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using Projectiles;
using System;
using UnityEngine;

namespace AI.Actions
{
    public class AttackMinionArcher : AttackRanged
    {
        public override EntityAction Action { get; } = new Attack_MinionArcher();
        public Vector2 delayShoot = new(0.05f, 0.1f);
    }

    public class Attack_MinionArcher : Attack_Ranged
    {
        float PassiveRate2;
        float PassiveRate3;
        AttackMinionArcher Ref;
        System.Random random;

        public override void OnAwake()
        {
            base.OnAwake();
            var data = CardsConfig.GetCard("minion_archer");
            PassiveRate2 = data.CustomValue("passive_rate_2");
            PassiveRate3 = data.CustomValue("passive_rate_3");
            Ref = (AttackMinionArcher)Self.attack;
            random = new System.Random();
        }

        protected override void StartShoot()
        {
            var rate = random.NextDouble();
            int shootCount = 1;
            // The roll is in [0, 1). For example, with PassiveRate3 = 0.1 and PassiveRate2 = 0.2,
            // a roll of 0.05 gives 3 shots, 0.25 gives 2 and 0.5 gives 1.
            if (rate <= PassiveRate3) shootCount = 3;
            else if (rate <= (PassiveRate2 + PassiveRate3)) shootCount = 2;

            Shoot(Self.AttackingTarget, shootCount).Forget();
        }

        async UniTask Shoot(Entity target, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // The target is captured when the volley starts, so every shot in it goes to the
                // same entity.
                if (i > 0) await BattleTask.DelayRandom(Ref.delayShoot);
                Projectile.ShootHoming(Self, target, Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
            }
        }
    }
}
