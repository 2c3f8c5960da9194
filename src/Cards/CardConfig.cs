/*
 * Defines the editable stats of each card kind and fills in defaults by kind. The one base
 * constructor checks which marker interfaces the runtime object implements, so it serves every
 * subclass, and each subclass only sets an id prefix afterwards. The Sync methods pass edits on to
 * the running battle, and CustomValue reads named extra values.
 */
using Cores;
using Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
    [Serializable]
    public class CustomData
    {
        public string key;
        public float value;
        public string note;
    }

    [Serializable]
    public class CardConfig 
    {
        public string id;
        public int cost;
        public int troops;

        private bool DisableCost => id == "main_tower" || this is INoCost;

        public int hp;
        
        private bool DisableHp => this is not IHaveHP;

        private static readonly List<string> HaveCustoms = new()
        {
            "trap_001"
        };

        public AgentType agent = AgentType.Static;
        public float moveSpeed;

        public AttackableFilter attackable;
        public AttackType atkType = AttackType.None;

        public Vector2 atkDamage;
        public float atkCooldown;
        public Vector2 atkRange;

        public float seekRange;

        public List<CustomData> customs = new();

        /// <summary>
        /// The checks use the runtime type, which is already the subclass while this base
        /// constructor runs. For example, a Config_TowerCard gets cost 100 and hp 300 and keeps
        /// troops 0, agent Static and seekRange 0. It also gets a Ranged attack with damage 25–35,
        /// cooldown 0.15 and range 0–2.
        /// </summary>
        public CardConfig()
        {
            // Monster configs implement INoCost, so their cost stays 0.
            if (!DisableCost)
            {
                cost = 100;
            }
            if (!DisableTroop)
            {
                troops = 3;
            }
            if (!DisableHp)
            {
                hp = 300;
            }
            if (!DisableAgent)
            {
                agent = AgentType.Ground;
                moveSpeed = 1;
            }
            if (!DisableAttack)
            {
                atkType = AttackType.Melee;
                // Towers are the one kind switched from Melee to Ranged.
                if (this is Config_TowerCard)
                    atkType = AttackType.Ranged;
                atkDamage = new Vector2(25, 35);
                atkCooldown = 0.15f;
                atkRange = new Vector2(0, 2);
            }
            if (!DisableFinding)
            {
                seekRange = 3;
            }
        }

        /// <summary>
        /// Outside a battle this does nothing; inside one it asks the battle to resync agents with
        /// the edited speed.
        /// </summary>
        public void SyncMoveSpeed()
        {
            if(!TDGame.InBattle)
                return;
            
            TDGame.Battle.SyncAgent();
        }

        public void SyncAttackRange()
        {
            // Also stops outside play mode, so editing the asset in the editor never reaches
            // battle state.
            if(!Application.isPlaying)
                return;
                
            if(!TDGame.InBattle)
                return;
            TDGame.Battle.SyncAttackRange();
        }
        
        public void SyncFindingRange()
        {
            if(!Application.isPlaying)
                return;
            
            if(!TDGame.InBattle)
                return;
            TDGame.Battle.SyncFindingRange();
        }

        /// <summary>
        /// Only minions get a default troop count.
        /// </summary>
        bool DisableTroop => this is not Config_MinionCard;

        bool DisableAgent => this is not IMovable;

        bool DisableAttack => this is not ICanAttack;
        
        private bool DisableAttackFilter => DisableAttack && this is not Config_TrapCard;

        bool DisableFinding => this is not ICanFindTarget;

        /// <summary>
        /// Returns the value of the first entry whose key matches. The key must exist, since Find
        /// yields null when none matches.
        /// </summary>
        public float CustomValue(string key)
        {
            return customs.Find(custom=> custom.key == key).value;
        }
    }
    
    public interface INoCost { }

    public interface IHaveHP { }

    public interface IHaveTroop { }

    public interface IMovable { }

    public interface ICanAttack { }

    public interface ICanFindTarget { }

    [Serializable]
    public class Config_HeroCard : CardConfig,IHaveHP,IMovable,ICanAttack,ICanFindTarget
    {
        /// <summary>
        /// Runs after the base defaults are set, so it only overrides the id.
        /// </summary>
        public Config_HeroCard()
        {
            id = "hero_";
        }
    }

    [Serializable]
    public class Config_MinionCard : CardConfig, IHaveHP, IMovable, ICanAttack, ICanFindTarget
    {
        public Config_MinionCard()
        {
            id = "minion_";
        }
    }

    [Serializable]
    public class Config_MonsterCard : CardConfig, INoCost, IHaveHP, IMovable, ICanAttack, ICanFindTarget
    {
        public Config_MonsterCard()
        {
            id = "enemy_";
        }
    }

    [Serializable]
    public class Config_TowerCard : CardConfig, IHaveHP, ICanAttack
    {
        public Config_TowerCard()
        {
            id = "tower_";
        }
    }

    [Serializable]
    public class Config_SpecialCard : CardConfig, IHaveHP
    {
        public Config_SpecialCard()
        {
            id = "special_";
        }
    }

    [Serializable]
    public class Config_TrapCard : CardConfig, ICanFindTarget
    {
        public Config_TrapCard() 
        {
            id = "trap_";
        }
    }

    [Serializable]
    public class Config_SpellCard : CardConfig
    {
        public Config_SpellCard()
        {
            id = "spell_";
        }
    }
}
