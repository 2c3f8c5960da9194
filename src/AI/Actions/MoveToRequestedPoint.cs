/*
 * Moves to the entity's requested destination point, finishes within 0.35 units, and then releases
 * the request.
 */
using UnityEngine;

namespace AI.Actions
{
    public class MoveToRequestedPoint : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
            return Self._moveToDestination;
        }

        protected override float GetReachedDistance()
        {
            return 0.35f;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnSuccess()
        {
            Self.ReleaseRequestMoveToPoint();
        }
    }
}
