/*
 * Death task. On start it removes the entity from the battle, raises OnDeath, unlinks hero and
 * minion commander ties, returns the card to the panel when the rules call for it, disables
 * navigation, hitbox, health bar and detectors, and clears stun and move-prevent sources. It then
 * plays the death animation, or returns the entity to its pool at once on a forced death. OnUpdate
 * always reports Running, so the tree stays in this task.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using System.Linq;

namespace AI.Actions
{
    public class Die : EntityAction
    {
        public async override void OnStart()
        {
            if (Self.type == EntityType.Special) Self.DeactivateSpecialBuff();

            TDGame.Battle.RemoveEntity(Self);
            Self.OnDeath?.Invoke(Self);

            if (Self.type == EntityType.Hero)
            {
                // A dying hero clears the commander link of each of its minions.
                foreach (var minion in Self.minions) minion.SetCommander(null);
            }
            else if (Self.type == EntityType.Minion && Self.Commander)
            {
                // The minion leaves its commander's list before the check below, so the last
                // minion to die sees an empty list and returns the card.
                Self.Commander.minions.Remove(Self);
            }

            switch (Self.type)
            {
                case EntityType.Hero:
                case EntityType.Tower:
                case EntityType.Special:
                case EntityType.Trap:
                    CardPanel.Main.ReturnCard(Self);
                    break;

                default:
                    // Other types return no card; a minion returns one only when it has a
                    // commander and no minions remain in that commander's list.
                    if (Self.type == EntityType.Minion && Self.Commander && !Self.Commander.minions.Any()) CardPanel.Main.ReturnCard(Self);
                    break;
            }

            if (Self.Agent) Self.Agent.enabled = false;
            Self.hitBox.enabled = false;
            if (Self.heathBar) Self.heathBar.gameObject.SetActive(false);
            if (Self.attackDetector) Self.attackDetector.gameObject.SetActive(false);
            if (Self.findingDetector) Self.findingDetector.gameObject.SetActive(false);
            if (Self.simulator_Obstacle) Self.simulator_Obstacle.enabled = false;
            Self.stunSources.Clear();
            Self.movePreventSources.Clear();

            if (!Self.IsForceDeath)
            {
                Self.PlayDeath().Forget();
            }
            else
            {
                Self.ReturnPool();
            }
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
