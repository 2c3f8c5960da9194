/*
 * Hero fish ranged attack. Each hit event fires a volley of homing projectiles: the first at the
 * current target, the rest at other detected targets picked in random order. The volley holds up
 * to projectile_amount shots, read from the card config, with random delays between them.
 */
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using Projectiles;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AI.Actions
{
    public class AttackHeroFish : AttackRanged
    {
        public override EntityAction Action { get; } = new Attack_HeroFish();
        /// <summary>
        /// Range of random delays in seconds between successive projectiles of one volley.
        /// </summary>
        public Vector2 delayShoot = new(0.05f, 0.1f);
    }

    public class Attack_HeroFish : Attack_Ranged
    {
        /// <summary>
        /// Read once in OnAwake from the "hero_fish" card; it counts the main target.
        /// </summary>
        int ProjectileAmount;
        AttackHeroFish Ref;

        public override void OnAwake()
        {
            base.OnAwake();
            var data = CardsConfig.GetCard("hero_fish");
            ProjectileAmount = (int)data.CustomValue("projectile_amount");
            Ref = (AttackHeroFish)Self.attack;
        }

        protected override void StartShoot()
        {
            var mainTarget = Self.AttackingTarget;
            var targets = new List<Entity>() { mainTarget };
            // Sorting by random keys shuffles the other targets. For example, with
            // ProjectileAmount 3 and five detected targets, min(2, 4) = 2 extras are taken, for a
            // volley of 3 shots; when the detector is empty, Take gets -1 and adds nothing.
            targets.AddRange(Self.attackDetector.targets
                .Where(target => target != mainTarget)
                .OrderBy(_ => Random.Range(0f, 1f))
                .Take(Mathf.Min(ProjectileAmount - 1, Self.attackDetector.targets.Count - 1)));

            Shoot(targets).Forget();
        }

        async UniTask Shoot(List<Entity> targets)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                // The first shot fires at once, and each later shot waits a random time drawn from
                // delayShoot.
                if (i > 0) await BattleTask.DelayRandom(Ref.delayShoot);
                Projectile.ShootHoming(Self, targets[i], Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
            }
        }
    }
}
