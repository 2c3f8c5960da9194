/*
 * Base component that exposes an EntityAction instance for the entity's behavior tree to run.
 */
using UnityEngine;

namespace AI.Actions
{
    public abstract class CustomBehavior : MonoBehaviour
    {
        public abstract EntityAction Action { get; }
    }
}
