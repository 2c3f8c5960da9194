/*
 * Records each Entity that enters the trigger and drops it on exit. The enemy test against the
 * owner set through SetOwner runs only when Targets is read, so entities that died or were
 * destroyed inside stay in the list but are left out of Targets.
 */
using System.Collections.Generic;
using System.Linq;
using Entities;
using UnityEngine;

namespace Projectiles
{
    /// <summary>
    /// A trigger area that keeps the owner's living enemies inside it.
    /// </summary>
    public class ProjectileAOE : MonoBehaviour
    {
        Entity owner;
        readonly List<Entity> inside = new();

        public List<Entity> Targets => inside.Where(e => e && e.IsAlive && owner.IsEnemy(e)).ToList();

        public void SetOwner(Entity entity)
        {
            owner = entity;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            var entity = other.GetComponent<Entity>();
            if (entity && !inside.Contains(entity)) inside.Add(entity);
        }

        void OnTriggerExit2D(Collider2D other)
        {
            inside.Remove(other.GetComponent<Entity>());
        }
    }
}
