/*
 * Idle task: plays the idle animation and stays Running until the tree interrupts it. On end it
 * records the frame count, which FollowCommander reads to pick its stop distance.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace AI.Actions
{
    public class Idle : EntityAction
    {
        public override void OnStart()
        {
            Self.PlayIdle();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            Self.LastIdleFrame = Time.frameCount;
        }
    }
}
