/*
 * Base for entity tasks: it holds the Self entity, taken from the same GameObject on awake unless
 * already assigned.
 */
using BehaviorDesigner.Runtime.Tasks;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public abstract class EntityAction : Action
    {
        public Entity Self;

        public override void OnAwake()
        {
            if (Self is null) Self = GetComponent<Entity>();
        }
    }
}
