using System;
using System.Collections.Generic;
using System.Linq;
using AI.Actions;
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Entities;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// A unit's behaviour tree: each frame the first branch whose condition holds runs its action. The running
    /// action is kept until it ends, its condition fails or a higher branch takes over.
    /// </summary>
    [RequireComponent(typeof(Entity))]
    public class EntityBehaviorTree : MonoBehaviour
    {
        Entity Self;
        readonly List<(Func<bool> condition, EntityAction action)> branches = new();
        int running = -1;

        bool CanMove => Self.Agent && !Self.IsMovePrevent;

        /// <summary>
        /// The running action, or the last one when none runs.
        /// </summary>
        public EntityAction Current { get; private set; }

        void Awake()
        {
            Self = GetComponent<Entity>();
            Add(() => !Self.IsAlive, new Die());
            Add(() => Self.stunSources.Any(), new Stunned());
            Add(() => Self.IsHypnotized && CanMove, new MoveToSpawnRegion());
            Add(() => Self.IsMoveRequested && CanMove, new MoveToRequestedPoint());
            Add(() => Self.Attackable && (Self.IsAttacking || !Self.IsAttackCooldown && Self.FindAttackTarget()), new Attack_Ref());
            Add(() => Self.Skill && (Self.Skill.IsRequested || Self.Skill.IsCasting), new CastSkill());
            Add(() => CanMove && Self.SeekTarget, new Seek());
            Add(() => CanMove && Self.type == EntityType.Minion && Self.Commander && Self.Commander.IsAlive, new FollowCommander());
            Add(() => CanMove && Self.type == EntityType.Monster && TDGame.Battle?.MainTower, new MoveToMainTower());
            Add(() => true, new Idle());
        }

        void Add(Func<bool> condition, EntityAction action)
        {
            action.Self = Self;
            action.gameObject = gameObject;
            action.transform = transform;
            branches.Add((condition, action));
        }

        void Start()
        {
            foreach (var branch in branches) branch.action.OnAwake();
        }

        void Update()
        {
            if (!TDGame.InBattle) return;
            var best = branches.FindIndex(branch => branch.condition());
            if (running >= 0 && running != best) Stop();
            if (running < 0)
            {
                running = best;
                Current = branches[running].action;
                Current.OnStart();
            }
            if (running >= 0 && branches[running].action.OnUpdate() != TaskStatus.Running) Stop();
        }

        void Stop()
        {
            var action = branches[running].action;
            running = -1;
            action.OnEnd();
        }
    }
}
