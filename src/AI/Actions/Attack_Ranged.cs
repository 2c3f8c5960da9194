/*
 * Basic ranged attack: on the hit event, if the target is still valid, fires one homing projectile
 * from shootPoint that calls OnHit on impact. Subclasses override StartShoot to fire volleys or
 * special shots.
 */
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackRanged : Attack_Mono
    {
        public override EntityAction Action { get; } = new Attack_Ranged();
        public Projectile projectile;
        public Transform shootPoint;
    }

    public class Attack_Ranged : Attack_Action
    {
        AttackRanged Ref;

        public override void OnAwake()
        {
            base.OnAwake();
            // The cast needs the entity's attack component to be AttackRanged or one of its
            // subclasses.
            Ref = (AttackRanged)Self.attack;
        }

        /// <summary>
        /// Sealed so that every ranged subclass keeps the target check before StartShoot.
        /// </summary>
        protected sealed override void OnAttack()
        {
            if (TargetNoValid()) return;
            StartShoot();
        }

        protected virtual void StartShoot()
        {
            Projectile.ShootHoming(Self, Self.AttackingTarget, Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
        }
    }
}
