/*
 * Fires homing projectiles from a limited pool at targets in range. It sends each target only as
 * many shots as its current health needs, and a random cooldown between targets lets it call
 * TryShoot again. The trap dies once its last pooled projectile is fired.
 */
using System.Collections.Generic;
using System.Linq;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace Traps
{
    public class Trap_Fireworks : AbstractTrap
    {
		[SerializeField] private float damage = 200;
		[SerializeField] private Vector2 cooldown = new(0.25f, 0.35f);
		[SerializeField] private Vector2 delayRepeat = new(1f, 1.35f);
		[SerializeField] private List<Projectile> projectiles;

		/// <summary>
		/// Shots not yet reserved. They are counted down before firing, so overlapping volleys
		/// never claim more than the pool holds.
		/// </summary>
		private int     projectilesAmount;
		private bool    IsCooldown { get; set; }

		protected override void Awake()
		{
			base.Awake();
			projectilesAmount = projectiles.Count;
		}

		public override void OnTrigger(Entity target)
		{
			TryShoot().Forget();
		}

		private async UniTask TryShoot()
		{
			if (projectilesAmount <= 0) return;
			if (Self.findingDetector.NoTarget) return;
			// Flagged targets already have a volley assigned, so each volley goes to a different
			// target.
			if (Self.findingDetector.targets.All(t => t.IsFireworksShooting)) return;
			if (IsCooldown) return;

			var target = Self.findingDetector.targets.First(t => t.IsFireworksShooting == false);
			target.IsFireworksShooting = true;
			// The cooldown runs alongside the volley and calls TryShoot again when it ends.
			StartCooldown().Forget();

			// Example with damage 200: a target with 450 HP needs ceil(2.25) = 3 shots, but only 2
			// are sent if 2 remain.
			var needProjectileAmount = Mathf.Min(Mathf.CeilToInt(target.CurrentHP / damage), projectilesAmount);
			projectilesAmount -= needProjectileAmount;

			for (var i = 0; i < needProjectileAmount; i++)
			{
				// The first shot fires at once, and later shots are spaced by a random delay.
				if (i > 0) await BattleTask.DelayRandom(delayRepeat);
				Shoot(target);
			}

			
		}

		private void Shoot(Entity target)
		{
			var projectile = GetProjectile();
			Projectile.ShootHoming(Self, target, transform.position, OnHit, projectile, ProjectileParam.Origin);
			// Checks the actual pool after removal, so death follows the final launch.
			if (projectiles.Count == 0) Self.OnStartDeath();
		}

		private void OnHit(Entity hitTarget, Projectile _)
		{
			hitTarget.TakeDamage(damage);
		}

		private Projectile GetProjectile()
		{
			var projectile = projectiles.First();
			projectiles.Remove(projectile);
			projectile.enabled = true;
			// Moves the projectile under the level container so it no longer follows the trap's
			// transform.
			projectile.transform.SetParent(Maps.LevelContainer.Projectiles);
			return projectile;
		}
		
		private async UniTask StartCooldown()
		{
			IsCooldown = true;
			await BattleTask.DelayRandom(cooldown);
			IsCooldown = false;
			TryShoot().Forget();
		}
    }
}
