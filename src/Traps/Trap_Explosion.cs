/*
 * Single-use mine. The first detection arms it, and after a delay it spawns effects, damages every
 * target in its area and then dies.
 */
using Cores;
using Entities;
using Projectiles;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Traps
{
	public class Trap_Explosion : AbstractTrap
	{
		[SerializeField] private float   delay  = 1.5f;
		[SerializeField] private Vector2 damage = new(60, 90);
		
		[Space]
		[SerializeField] private GameObject vfx;
		[SerializeField] private GameObject remnants;
		
		[Space]
		[SerializeField] private ProjectileAOE aoeDetector;
		
		private bool   IsTriggered { get; set; }

		protected override void Awake()
		{
			base.Awake();
			// Sets the owner of the area detector to this trap's entity.
			aoeDetector.SetOwner(Self);
		}
		
		public override async void OnTrigger(Entity entity)
		{
			// Later detections while the fuse runs are ignored, so the trap explodes only once.
			if (IsTriggered) return;
			IsTriggered = true;
			await BattleTask.Delay(delay);
			Explode();
		}
		
		private void Explode()
		{
			var vfxObject = Instantiate(vfx, Maps.LevelContainer.Projectiles);
			vfxObject.transform.position = Self.FootPosition;
			// The effect and the remnants go under the level's projectile container at the trap's
			// feet.
			var remnantsObject = Instantiate(remnants, Maps.LevelContainer.Projectiles);
			remnantsObject.transform.position = Self.FootPosition;

			var targets = aoeDetector.Targets;
			foreach (var t in targets) OnProjectileHit(t);
			Self.OnStartDeath();
		}

		private void OnProjectileHit(Entity hitTarget)
		{
			// Float Random.Range, so with the default (60, 90) any value from 60 to 90 can land.
			hitTarget.TakeDamage(Random.Range(damage.x, damage.y));
		}
	}
}
