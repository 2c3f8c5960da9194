/*
 * Keeps a list of the owner's living enemies inside a trigger circle. Colliders that enter and
 * carry an Entity are checked by Accepts, added once and announced through OnEnter. They leave the
 * list when they exit or when their OnDeath fires. The owner is found among the parents in Awake,
 * and only the owner's attackDetector also applies the owner's attackable filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Entities
{
    /// <summary>
    /// A trigger circle under a unit that keeps the living enemies inside it: monsters against the rest.
    /// The attack detector also keeps to the unit's attackable filter.
    /// </summary>
    [RequireComponent(typeof(CircleCollider2D))]
    public class EntityDetector : MonoBehaviour
    {
        public List<Entity> targets = new();
        public Action<Entity> OnEnter;
        public bool NoTarget => targets.Count == 0;

        Entity owner;

        void Awake()
        {
            owner = GetComponentInParent<Entity>();
            GetComponent<CircleCollider2D>().isTrigger = true;
        }

        public void SetRadius(float radius)
        {
            GetComponent<CircleCollider2D>().radius = radius;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            var target = other.GetComponent<Entity>();
            if (!target || targets.Contains(target) || !Accepts(target)) return;
            // Subscribing here and unsubscribing in Remove drops a target from the list when it
            // dies inside the circle. Remove returns early for a target that is not in the list,
            // so a later exit after a death does not unsubscribe a second time.
            target.OnDeath += Remove;
            targets.Add(target);
            OnEnter?.Invoke(target);
        }

        void OnTriggerExit2D(Collider2D other)
        {
            var target = other.GetComponent<Entity>();
            if (target is not null) Remove(target);
        }

        bool Accepts(Entity target)
        {
            if (!target.IsAlive || target.MaxHP <= 0 || !owner.IsEnemy(target)) return false;
            if (this != owner.attackDetector) return true;
            return owner.Config.attackable switch
            {
                AttackableFilter.Ground => target.IsGroundUnit(),
                AttackableFilter.Fly => !target.IsGroundUnit(),
                _ => true
            };
        }

        void Remove(Entity target)
        {
            if (!targets.Remove(target)) return;
            target.OnDeath -= Remove;
        }
    }
}
