using System;
using Entities;
using UnityEngine;

namespace Projectiles
{
    public enum ProjectileParam
    {
        /// <summary>
        /// A copy of the given projectile is shot.
        /// </summary>
        Prefab,
        /// <summary>
        /// The given projectile itself is shot.
        /// </summary>
        Origin
    }

    /// <summary>
    /// Flies after its target and hits it on arrival; a target gone before that is missed.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public float speed = 10f;

        Entity target;
        Vector3 lastTargetPosition;
        Action<Entity, Projectile> onHit;
        bool flying;

        public static Projectile ShootHoming(Entity owner, Entity target, Vector3 from, Action<Entity, Projectile> onHit, Projectile projectile, ProjectileParam param)
        {
            var shot = param == ProjectileParam.Prefab ? Instantiate(projectile, Maps.LevelContainer.Projectiles) : projectile;
            shot.transform.position = from;
            shot.target = target;
            shot.lastTargetPosition = target.transform.position;
            shot.onHit = onHit;
            shot.flying = true;
            shot.gameObject.SetActive(true);
            return shot;
        }

        void Update()
        {
            if (!flying) return;
            if (target) lastTargetPosition = target.transform.position;
            transform.position = Vector3.MoveTowards(transform.position, lastTargetPosition, speed * Time.deltaTime);
            if (Vector2.Distance(transform.position, lastTargetPosition) > 0.05f) return;
            flying = false;
            if (target) onHit?.Invoke(target, this);
            Destroy(gameObject);
        }
    }
}
