/*
 * Chases the entity's SeekTarget, updating the destination on every update, and succeeds once
 * within attack stop distance of it.
 */
using AI;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace AI.Actions
{
    public class Seek : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
            return Self.SeekTarget.transform.position;
        }

        protected override float GetReachedDistance()
        {
            return Self.GetStopDistanceToAttack(Self.SeekTarget);
        }

        protected override void OnSuccess()
        {

        }
    }
}
