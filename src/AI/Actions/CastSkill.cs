/*
 * Task that casts the entity's skill on start and stays Running until the skill reports it is no
 * longer casting.
 */
using Abilities;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace AI.Actions
{
    public class CastSkill : EntityAction
    {
        SkillBase Skill;

        public override void OnStart()
        {
            // The skill is fetched from the entity on the first start and kept for later runs.
            if (Skill is null) Skill = Self.Skill;
            Debug.Log("Cast...");
            Skill.Cast();
        }

        public override void OnEnd()
        {
            Debug.Log("End cast...");
        }

        public override TaskStatus OnUpdate()
        {
            if (!Skill.IsCasting) return TaskStatus.Success;
            else return TaskStatus.Running;
        }
    }
}
