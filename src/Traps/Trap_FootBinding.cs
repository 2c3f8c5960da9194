/*
 * A trap with a limited number of charges that pins targets in place. After a random detection
 * delay it binds a target, keeps at most one new binding per delayNextTarget seconds, and releases
 * the binding after effectDuration or when the target dies. A target that is still alive is
 * re-bound after a short delay.
 */
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using TMPro;
using UnityEngine;

namespace Traps
{
    public class Trap_FootBinding : AbstractTrap
    {
		[Space]
		[SerializeField] private float effectDuration = 6;
		[SerializeField] private int useTime          = 6;


		[Space]
		[SerializeField] private Vector2 delayDetect = new(1f, 2f);
		[SerializeField] private Vector2 delayReBinding = new(0.2f, 0.35f);
		[SerializeField] private float delayNextTarget = 0.35f;

		[Space]
		[SerializeField] private GameObject partPrefab;

		private float _lastBinding;
		private int _activeBindings;

		protected override void Awake()
		{
			base.Awake();
			// The label shows the number of charges left.
			Self.labelTest.SetText($"{useTime}");
		}

		public override void OnTrigger(Entity entity)
		{
            OnDetect(entity).Forget();
		}

		private async UniTask OnDetect(Entity entity)
		{
			await BattleTask.DelayRandom(delayDetect);
			CauseFootBinding(entity).Forget();
		}

		private async UniTask CauseFootBinding(Entity target)
		{
			// Spaces new bindings across all targets by at least delayNextTarget seconds since the
			// last one.
			await BattleTask.WaitUntil(() => Time.time - _lastBinding >= delayNextTarget);
			if (!target.IsAlive) return;
			// Gives up if the target died, left the finding area or no charges remain.
			if (!Self.findingDetector.targets.Contains(target)) return;
			if (useTime == 0) return;

			if (target.IsMovePrevent)
			{
				// A target already prevented from moving is retried later instead of being stacked
				// with a second binding.
				await BattleTask.DelayRandom(delayReBinding);
				CauseFootBinding(target).Forget();
			}
			else
			{
				// The visual part is placed at the target's feet and destroyed when the binding
				// resolves.
				var part = Instantiate(partPrefab, target.FootPosition, Quaternion.identity, Maps.LevelContainer.Projectiles);
                var binding = new FootBinding
				{
					target = target,
					part = part
				};

				// The count drops when the binding starts, so the final use kills the trap only
				// once every binding has ended.
				useTime--;
				_activeBindings++;
                Self.labelTest.SetText($"{useTime}");
                _lastBinding = Time.time;
				// The same FootBinding object serves as the key for AddPreventMove and the later
				// RemovePreventMove.
				target.AddPreventMove(binding).Forget();
				ResolveFootBinding(binding).Forget();
			}
		}

		private async UniTask ResolveFootBinding(FootBinding binding)
		{
			var taskDuration = BattleTask.Delay(effectDuration);
			var taskTargetDie = BattleTask.WaitUntil(() => !binding.target.IsAlive);
			// Whichever finishes first ends the binding: the full duration or the target's death.
			await BattleTask.WhenAny(taskDuration, taskTargetDie);

			binding.target.RemovePreventMove(binding).Forget();
			Destroy(binding.part);
			// The trap dies once its last charge is spent and no binding still holds.
			if (--_activeBindings == 0 && useTime == 0)
			{
				Self.OnStartDeath();
				return;
			}

			if (binding.target.IsAlive)
			{
				// A surviving target goes back through CauseFootBinding, which checks range,
				// charges and spacing again.
				await BattleTask.DelayRandom(delayReBinding);
				CauseFootBinding(binding.target).Forget();
			}
		}
    }

    public class FootBinding
    {
		public Entity target;
		public GameObject part;
    }
}
