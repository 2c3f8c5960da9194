/*
 * Hypnotizes one target at a time, and only at night. A random cooldown both paces attacks and
 * wakes the trap, and readySignal is what marks it awake. Day puts it to sleep, and night starts
 * the cooldown that leads to waking and attacking.
 */
using System.Linq;
using Cores;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Entities;
using Projectiles;
using UnityEngine;

namespace Traps
{
    public class Trap_Hypnotize : AbstractTrap
    {
		[SerializeField] private Vector2      cooldown   = new(4, 6);
		[SerializeField] private Vector2      delayDetect = new(0.5f, 0.75f);
		[SerializeField] private GameObject   readySignal;
		[SerializeField] private  Projectile projectile;
		private bool IsCooldown { get; set; }
		private bool IsAttacking { get; set; }

		protected override void Awake()
		{
			base.Awake();
			// Starts asleep, so nothing fires before the first night's cooldown ends.
			StartSleep();
		}

		private void OnEnable()
		{
			Cores.TDGame.Battle.OnDay += OnDay;
			Cores.TDGame.Battle.OnNight += OnNight;
		}


		private void OnDisable()
		{
			// Skips unsubscribing when no battle exists.
			if (Cores.TDGame.Battle == null) return;
			Cores.TDGame.Battle.OnDay -= OnDay;
			Cores.TDGame.Battle.OnNight -= OnNight;
		}

		public override void OnTrigger(Entity entity)
		{
			CauseHypnotize().Forget();
		}

		private async UniTask CauseHypnotize()
		{
			await BattleTask.DelayRandom(delayDetect);
			if (Self.findingDetector.NoTarget) return;
			// Targets already flagged as hypnotizing are skipped, so the trap gives up when all
			// are flagged.
			if (Self.findingDetector.targets.All(t => t.IsHypnotizing)) return;

            if (IsCooldown) return;
            if (IsAttacking) return;
            // Asleep by day and until the first night's cooldown ends.
            if (!readySignal.activeSelf) return;
			var target = Self.findingDetector.targets.First(t => t.IsHypnotizing == false);
            IsAttacking = true;
            target.IsHypnotizing = true;

            // The shake works as a 0.75 s wind-up before the projectile leaves. IsAttacking blocks
            // a second attack for the full 1.25 s.
            Self.model.transform.DOShakeScale(1.25f, 1, 5);
            await BattleTask.Delay(.75f);
            Projectile.ShootHoming(Self, target, transform.position, OnHit, projectile, ProjectileParam.Prefab);
            await BattleTask.Delay(.5f);
            IsAttacking = false;
            StartCooldown().Forget();
		}

		private void OnHit(Entity target, Projectile _)
		{
			target.ApplyHypnotize().Forget();
		}

		private void OnDay()
		{
			StartSleep();
		}
		
		private void OnNight()
		{
			// A cooldown already running serves as the night's wait.
			if (!IsCooldown) StartCooldown().Forget();
		}

		private async UniTask StartCooldown()
		{
			IsCooldown = true;
			// Sleeps during the cooldown itself, so readySignal stays off until the wait ends.
			StartSleep();
			await BattleTask.DelayRandom(cooldown);
			IsCooldown = false;
			// Checks the time of day after the wait, since day may have come in the meantime.
			if (TDGame.Battle.IsNight)
			{
				StartAwake();
				CauseHypnotize().Forget();
			}
			else
			{
				StartSleep();
			}
		}

		private void StartAwake()
		{
			readySignal.SetActive(true);
		}

		private void StartSleep()
		{
			readySignal.SetActive(false);
		}
    }
}
