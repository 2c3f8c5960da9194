/*
 * Moves the entity toward its commander's current position. The task succeeds when the commander
 * is gone or dead, or once the entity is within reach distance. It clears any pending requested
 * move point on start.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace AI.Actions
{
    public class FollowCommander : _EntityAction_Move
    {
        public override void OnStart()
        {
            base.OnStart();
            Self.ReleaseRequestMoveToPoint();
        }

        protected override Vector2 GetDestination()
        {
            return Self.Commander.transform.position;
        }

        protected override float GetReachedDistance()
        {
            // The stop distance is random in 2.5 to 4.8 only when idle ended this very frame
            // (Idle.OnEnd records LastIdleFrame), and 4.8 otherwise; the value is also stored on
            // the entity.
            Self.ReachDistanceToCommander = Self.LastIdleFrame == Time.frameCount
                ? Random.Range(2.5f, 4.8f)
                : 4.8f;

            return Self.ReachDistanceToCommander;
        }

        protected override void OnSuccess() { }

        public override TaskStatus OnUpdate()
        {
            // Checked before base.OnUpdate, because GetDestination reads the commander's
            // transform.
            if (Self.Commander == null || !Self.Commander.IsAlive) return TaskStatus.Success;
            else return base.OnUpdate();
        }

        protected override void RefreshLook()
        {
            // When set, the entity keeps its facing while following.
            if (Self.LimitChangingDirectionWhenFollowingCommander)
                return;
            base.RefreshLook();
        }
    }
}
