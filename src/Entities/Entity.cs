/*
 * Holds one battle unit's state and the operations on it. Awake reads the card config named by ID
 * to set type, health, agent speed and detector radii, and Start then binds the unit to its
 * nearest spawn region, starts trap events or a special buff and registers it with the battle.
 * Damage and healing change only shield, health and the alive flag and raise OnHealthChanged,
 * while PlayDeath plays the clip, sinks the model and releases the instance. Movement and
 * targeting are requests and queries whose results are kept in properties for other code to act
 * on, and stun and move prevention are lists of source objects, so overlapping effects each remove
 * only their own entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI.Actions;
using Animancer;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Spawns;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;

namespace Entities
{
    public enum EntityType { Hero, Minion, Monster, Tower, Special, Trap, Spell }

    public enum AgentType { Static, Ground, Fly }

    public enum AttackType { None, Melee, Ranged }

    /// <summary>
    /// Which units an attacker may hit.
    /// </summary>
    public enum AttackableFilter { All, Ground, Fly }

    /// <summary>
    /// A unit on the field: health, attack and seek targets from its detectors, agent, animations and states.
    /// Its behaviour tree reads these members each frame.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        /// <summary>
        /// Set by OnMouseEnter and cleared by OnMouseExit only while it still points at this unit,
        /// so leaving one unit after entering another keeps the newer one.
        /// </summary>
        public static Entity HoveringEntity;

        public string ID;
        public EntityType type;
        /// <summary>
        /// Looked up again on every read, so every member derived from it follows what CardsConfig
        /// returns at that moment rather than a copy taken in Awake.
        /// </summary>
        public CardConfig Config => CardsConfig.GetCard(ID);

        [Header("Parts")]
        public Transform model;
        public Transform shadow;
        public BoxCollider2D hitBox;
        public UX.HealthBar heathBar;
        public TMP_Text labelTest;
        public EntityDetector attackDetector;
        public EntityDetector findingDetector;
        public NavMeshObstacle simulator_Obstacle;
        [SerializeField] AnimancerComponent animancer;

        [Header("Clips")]
        public ClipTransition idleClip;
        public ClipTransition moveClip;
        public ClipTransition attackClip;
        public ClipTransition stunClip;
        public ClipTransition deathClip;

        public Attack_Mono attack { get; private set; }
        public Abilities.SkillBase Skill { get; private set; }
        public NavMeshAgent Agent { get; private set; }

        public Action<Entity> OnHealthChanged;
        public Action<Entity> OnDeath;

        public float MaxHP => Config.hp;
        public float CurrentHP { get; private set; }
        public float HealthLost => MaxHP - CurrentHP;
        public bool IsAlive { get; private set; } = true;
        public bool IsForceDeath { get; private set; }
        public bool IsSummoned { get; set; }

        float _shield;
        /// <summary>
        /// Absorbs damage before health; drawn by the health bar.
        /// </summary>
        public float Shield
        {
            get => _shield;
            set
            {
                // Negative values are clamped to 0, and every assignment raises OnHealthChanged,
                // even one that leaves the value unchanged.
                _shield = Mathf.Max(0, value);
                OnHealthChanged?.Invoke(this);
            }
        }

        public Entity AttackingTarget { get; set; }
        public float AttackSpeed { get; set; } = 1;
        public Vector2 AttackDamageRange => Config.atkDamage;
        public float AttackCooldown => Config.atkCooldown;
        /// <summary>
        /// x is the minimum range, with 0 meaning none, and y the maximum, which also sizes
        /// attackDetector in Awake.
        /// </summary>
        public Vector2 attackRange => Config.atkRange;
        public float SeekRadius => Config.seekRange;
        public bool UseAttackMinRange => attackRange.x > 0;
        public bool Attackable => attack != null && Config is ICanAttack && Config.atkType != AttackType.None;
        public bool IsAttacking { get; set; }
        public bool IsAttackCooldown { get; set; }

        public Entity Commander { get; private set; }
        public List<Entity> minions = new();
        public float ReachDistanceToCommander { get; set; }
        public int LastIdleFrame { get; set; }
        public bool LimitChangingDirectionWhenFollowingCommander;

        /// <summary>
        /// Meaningful only while IsMoveRequested is true; ReleaseRequestMoveToPoint clears the flag
        /// but leaves the last point here.
        /// </summary>
        public Vector2 _moveToDestination { get; private set; }
        public bool IsMoveRequested { get; private set; }

        public RegionID SpawnRegionID { get; private set; }
        public float ReachDistanceToSpawnRegion = 1f;
        public float hypnotizeDuration = 5f;

        /// <summary>
        /// A source added twice must be removed twice, since List.Remove drops a single entry; the
        /// unit stays held until the last entry is gone.
        /// </summary>
        public List<object> stunSources = new();
        public List<object> movePreventSources = new();
        public bool IsMovePrevent => movePreventSources.Any();
        public bool isKnockedUp { get; private set; }
        public bool IsFireworksShooting { get; set; }
        public bool IsHypnotizing { get; set; }
        public bool IsHypnotized { get; private set; }

        /// <summary>
        /// The shadow, when assigned, stands for the ground point, because ApplyKnockUp and
        /// PlayDeath move the model up and down on its own.
        /// </summary>
        public Vector3 FootPosition => shadow ? shadow.position : transform.position;

        void Awake()
        {
            // Any config type not listed, null included, falls to Spell.
            type = Config switch
            {
                Config_HeroCard => EntityType.Hero,
                Config_MinionCard => EntityType.Minion,
                Config_MonsterCard => EntityType.Monster,
                Config_TowerCard => EntityType.Tower,
                Config_SpecialCard => EntityType.Special,
                Config_TrapCard => EntityType.Trap,
                _ => EntityType.Spell
            };
            // A card with hp 0 or less makes TakeDamage ignore all damage.
            CurrentHP = MaxHP;
            attack = GetComponent<Attack_Mono>();
            Skill = GetComponent<Abilities.SkillBase>();
            Agent = GetComponent<NavMeshAgent>();
            if (Agent) Agent.speed = Config.moveSpeed;
            // The detector covers the whole maximum range; targets inside the minimum range are
            // filtered later in FindAttackTarget.
            if (attackDetector) attackDetector.SetRadius(attackRange.y);
            if (findingDetector) findingDetector.SetRadius(SeekRadius);
        }

        void Start()
        {
            // Picks the region whose centre is nearest to the starting position; with no region
            // registered, FirstOrDefault gives the enum's first value, Left.
            SpawnRegionID = SpawnRegion.Regions.Values
                .OrderBy(r => Vector2.Distance(r.transform.position, transform.position))
                .Select(r => r.RegionID).FirstOrDefault();
            GetComponent<Traps.AbstractTrap>()?.InitEvents();
            if (type == EntityType.Special) ActivateSpecialBuff();
            // When TDGame.Battle is null the unit is not added anywhere.
            TDGame.Battle?.AddEntity(this);
            // Raised once so anything subscribed by now gets the starting health and shield.
            OnHealthChanged?.Invoke(this);
        }

        public void TakeDamage(float damage, Transform source = null)
        {
            // Dead units ignore damage, so a killing blow counts once and no event follows death.
            if (!IsAlive || MaxHP <= 0) return;
            // Shield soaks damage first and only the rest reaches health, floored at 0: with
            // shield 30, HP 100 and damage 50, 30 is absorbed and HP becomes 80. _shield is
            // written directly so the event is raised once, below.
            var absorbed = Mathf.Min(_shield, damage);
            _shield -= absorbed;
            CurrentHP = Mathf.Max(0, CurrentHP - (damage - absorbed));
            // Only IsAlive changes here; the death clip and release are left to PlayDeath.
            if (CurrentHP <= 0) IsAlive = false;
            OnHealthChanged?.Invoke(this);
        }

        public void HealPercent(float percent)
        {
            if (!IsAlive) return;
            // percent is a fraction of MaxHP: 0.25 on a 200 HP unit at 120 heals 50 to 170, capped
            // at MaxHP.
            CurrentHP = Mathf.Min(MaxHP, CurrentHP + MaxHP * percent);
            OnHealthChanged?.Invoke(this);
        }

        /// <summary>
        /// Kills the unit at once, without a death animation; its tree then runs Die.
        /// </summary>
        public void OnStartDeath()
        {
            // Health and shield stay as they are and OnHealthChanged is not raised.
            IsForceDeath = true;
            IsAlive = false;
        }

        public async UniTask PlayDeath()
        {
            Play(deathClip);
            model.DOLocalMoveY(-0.25f, 0.8f);
            // Waits the death clip's length or one second, whichever is longer; without a clip it
            // waits one second.
            await BattleTask.Delay(Mathf.Max(1f, deathClip.Clip ? deathClip.Clip.length : 0));
            ReturnPool();
        }

        public void ReturnPool()
        {
            // Addressables.ReleaseInstance destroys only objects that Addressables instantiated;
            // for others it returns false, which is ignored here.
            Addressables.ReleaseInstance(gameObject);
        }

        public void DisableAgent()
        {
            if (Agent) Agent.enabled = false;
        }

        public void EnableAgent()
        {
            if (Agent) Agent.enabled = true;
        }

        public void Teleport(Vector2 position)
        {
            // Setting the transform under an enabled agent would not move the agent, so Warp is
            // used then.
            if (Agent && Agent.enabled) Agent.Warp(position);
            else transform.position = position;
        }

        /// <summary>
        /// Moving units give way to standing ones.
        /// </summary>
        public void RefreshAgentPriority(bool moving)
        {
            // In NavMeshAgent avoidance a lower number is more important, hence 30 for standing
            // and 50 for moving.
            if (Agent) Agent.avoidancePriority = moving ? 50 : 30;
        }

        public void Request_MoveTo(Vector2 destination)
        {
            _moveToDestination = destination;
            IsMoveRequested = true;
        }

        public void ReleaseRequestMoveToPoint()
        {
            IsMoveRequested = false;
        }

        public void SetCommander(Entity commander)
        {
            Commander = commander;
        }

        /// <summary>
        /// Picks the nearest living target inside the attack range, outside the minimum range when there is one.
        /// </summary>
        public bool FindAttackTarget()
        {
            if (!attackDetector) return false;
            // Null, destroyed and dead entries are skipped. With attackRange (2, 6), a target 1.5
            // away is skipped and one 3 away beats one 5 away.
            AttackingTarget = attackDetector.targets
                .Where(t => t && t.IsAlive && (!UseAttackMinRange || Vector2.Distance(t.transform.position, transform.position) >= attackRange.x))
                .OrderBy(t => Vector2.Distance(t.transform.position, transform.position))
                .FirstOrDefault();
            // Without an attackDetector AttackingTarget is left unchanged; otherwise it is
            // overwritten, with null when nothing qualifies.
            return AttackingTarget;
        }

        /// <summary>
        /// Recomputed on every read; unlike FindAttackTarget it stores nothing and has no minimum
        /// range.
        /// </summary>
        public Entity SeekTarget => findingDetector
            ? findingDetector.targets.Where(t => t && t.IsAlive).OrderBy(t => Vector2.Distance(t.transform.position, transform.position)).FirstOrDefault()
            : null;

        /// <summary>
        /// Stops a little inside the attack range, measured to the nearest edge of the target's hit box from its foot.
        /// </summary>
        public float GetStopDistanceToAttack(Entity target)
        {
            var box = target ? target.hitBox : null;
            // Box size (2, 3) with offset (0.2, 0) gives min(1 - 0.2, 1.5 - 0) = 0.8, so
            // attackRange.y 4 yields 3.6 + 0.8 = 4.4. Max(0, …) keeps a large offset from
            // shortening the distance.
            var edge = box ? Mathf.Max(0, Mathf.Min(box.size.x / 2 - Mathf.Abs(box.offset.x), box.size.y / 2 - Mathf.Abs(box.offset.y))) : 0;
            return attackRange.y * 0.9f + edge;
        }

        /// <summary>
        /// Sides split only on Monster versus the rest: two non-monster units are allies, and a
        /// null other is never an enemy.
        /// </summary>
        public bool IsEnemy(Entity other) => other && (type == EntityType.Monster) != (other.type == EntityType.Monster);

        /// <summary>
        /// Every agent type but Fly counts as ground, Static included.
        /// </summary>
        public bool IsGroundUnit() => Config.agent != AgentType.Fly;

        /// <summary>
        /// Returns an already completed UniTask; the list changes before the caller awaits.
        /// </summary>
        public UniTask AddPreventMove(object source)
        {
            movePreventSources.Add(source);
            return UniTask.CompletedTask;
        }

        public UniTask RemovePreventMove(object source)
        {
            movePreventSources.Remove(source);
            return UniTask.CompletedTask;
        }

        public void MarkKnockedUp()
        {
            isKnockedUp = true;
        }

        /// <summary>
        /// Thrown up for knockUpDuration, then stunned for stunDuration; stunned for the whole time.
        /// </summary>
        public async void ApplyKnockUp(float knockUpDuration, float stunDuration, float height)
        {
            // A fresh object per call, so overlapping knock-ups each hold their own stun entry and
            // one ending does not end another's stun.
            var source = new object();
            isKnockedUp = true;
            stunSources.Add(source);
            // A two-loop yoyo rises for half the time and falls back for the other half: duration
            // 0.6 and height 1 go up 1 unit in 0.3 s and down in 0.3 s.
            model.DOLocalMoveY(model.localPosition.y + height, knockUpDuration / 2).SetLoops(2, LoopType.Yoyo);
            try
            {
                await BattleTask.Delay(knockUpDuration);
                isKnockedUp = false;
                await BattleTask.Delay(stunDuration);
            }
            catch (OperationCanceledException) { }
            stunSources.Remove(source);
            isKnockedUp = false;
        }

        /// <summary>
        /// Walks back to its spawn region for a while.
        /// </summary>
        public async UniTask ApplyHypnotize()
        {
            if (!IsAlive) return;
            IsHypnotized = true;
            try
            {
                await BattleTask.Delay(hypnotizeDuration);
            }
            finally
            {
                // Both flags are cleared whether the delay finishes or is cancelled.
                IsHypnotized = false;
                IsHypnotizing = false;
            }
        }

        void ActivateSpecialBuff()
        {
            var buff = GetComponent<Specials.SpecialBuff>();
            if (!buff || TDGame.Battle == null) return;
            buff.OnActive();
            // Stay subscribed until DeactivateSpecialBuff removes these same handlers.
            TDGame.Battle.OnNight += buff.OnEnterNight;
            TDGame.Battle.OnDay += buff.OnExitNight;
        }

        public void DeactivateSpecialBuff()
        {
            var buff = GetComponent<Specials.SpecialBuff>();
            if (!buff) return;
            if (TDGame.Battle != null)
            {
                TDGame.Battle.OnNight -= buff.OnEnterNight;
                TDGame.Battle.OnDay -= buff.OnExitNight;
            }
            buff.OnDeactivate();
        }

        AnimancerState Play(ClipTransition clip)
        {
            // Returns null and plays nothing without an animancer, a transition or its clip, so
            // callers check the state.
            return animancer && clip != null && clip.Clip ? animancer.Play(clip) : null;
        }

        public void PlayIdle() => Play(idleClip);

        public void PlayMove() => Play(moveClip);

        public void PlayStun() => Play(stunClip);

        public void PlayAttack(ClipTransition clip = null)
        {
            // AttackSpeed scales playback: at 1.5 a 1 s attack clip plays in about 0.67 s.
            var state = Play(clip ?? attackClip);
            if (state != null) state.Speed = AttackSpeed;
        }

        /// <summary>
        /// Faces the target by flipping the model.
        /// </summary>
        public void Look(Entity target)
        {
            if (target) Face(target.transform.position.x - transform.position.x);
        }

        public void RefreshFlip()
        {
            if (Agent) Face(Agent.velocity.x);
        }

        void Face(float direction)
        {
            // Near-zero directions keep the current facing, so a standing unit keeps its last
            // side.
            if (Mathf.Abs(direction) < 0.01f) return;
            var scale = model.localScale;
            // Only the sign changes, keeping size: scale.x 2 with direction -3 becomes -2.
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(direction);
            model.localScale = scale;
        }

        void OnMouseEnter()
        {
            HoveringEntity = this;
        }

        void OnMouseExit()
        {
            if (HoveringEntity == this) HoveringEntity = null;
        }

        void OnMouseUpAsButton()
        {
            // A click that ended a camera drag selects nothing.
            if (UX.CameraMovement.Main.Dragged) return;
            SelectHandler.Main.SelectedEntity = this;
        }
    }
}
