/*
 * Base for move tasks, where each subclass supplies a destination and a stopping distance. OnStart
 * plays the move animation, sets the agent's path and stopping distance, and raises its priority.
 * OnUpdate sends the destination again each frame; it fails when the agent is off the NavMesh and
 * succeeds once the path is computed, the agent is within stopping distance, and it has no path or
 * has stopped. OnEnd clears the path and lowers the priority.
 */
using BehaviorDesigner.Runtime.Tasks;
using Entities;
using UnityEngine;
using UnityEngine.AI;

namespace AI.Actions
{
    public abstract class _EntityAction_Move : EntityAction
    {
        protected abstract Vector2 GetDestination();
        protected abstract float GetReachedDistance();

        public override void OnStart()
        {
            Self.PlayMove();

            Self.Agent.SetDestination(GetDestination());
            // The stopping distance is set only here, so later changes in GetReachedDistance do
            // not apply until the task starts again.
            Self.Agent.stoppingDistance = GetReachedDistance();
            Self.RefreshAgentPriority(true);
        }

        public override TaskStatus OnUpdate()
        {
            if (!Self.Agent.isOnNavMesh) return TaskStatus.Failure;
            // remainingDistance cannot be relied on while a path is still being computed, hence
            // the pathPending check.
            if (!Self.Agent.pathPending && Self.Agent.remainingDistance <= Self.Agent.stoppingDistance)
            {
                // Being within range is not enough; the agent must also have dropped its path or
                // come to a full stop.
                if (!Self.Agent.hasPath || Self.Agent.velocity.sqrMagnitude == 0f)
                {
                    OnSuccess();
                    return TaskStatus.Success;
                }
            }

            // Sending the destination every update lets the agent follow moving targets such as a
            // commander or a seek target.
            SyncAgentDestination();
            RefreshLook();
            return TaskStatus.Running;
        }

        protected virtual void RefreshLook()
        {
            Self.RefreshFlip();
        }

        void SyncAgentDestination()
        {
            Self.Agent.SetDestination(GetDestination());
        }

        protected abstract void OnSuccess();

        public override void OnEnd()
        {
            // ResetPath needs the agent on a NavMesh; when it is off the mesh, the priority reset
            // is skipped as well.
            if (Self.Agent.isOnNavMesh)
            {
                Self.Agent.ResetPath();
                Self.RefreshAgentPriority(false);
            }
        }
    }
}
