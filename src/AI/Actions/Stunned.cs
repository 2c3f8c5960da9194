/*
 * Stun task: plays the idle animation, then the stun animation, and stays Running until the tree
 * interrupts it.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;

namespace AI.Actions
{
    public class Stunned : EntityAction
    {
        public override void OnStart()
        {
            Self.PlayIdle();
            Self.PlayStun();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
