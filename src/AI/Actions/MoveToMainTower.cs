/*
 * Moves toward the battle's main tower, captured when the task starts, and stops at the entity's
 * attack stop distance for that tower.
 */
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class MoveToMainTower : _EntityAction_Move
    {
        Entity MainTower;

        public override void OnStart()
        {
            MainTower = TDGame.Battle.MainTower;
            base.OnStart();
        }

        protected override Vector2 GetDestination()
        {
            // With no main tower, the destination is the world origin.
            if (MainTower == null) return Vector2.zero;
            else return MainTower.transform.position;
        }

        protected override float GetReachedDistance()
        {
            return Self.GetStopDistanceToAttack(MainTower);
        }

        protected override void OnSuccess()
        {

        }
    }
}
