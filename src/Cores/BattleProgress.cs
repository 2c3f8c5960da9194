using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Cores
{
    public enum DayTime
    {
        Day,
        Night
    }

    /// <summary>
    /// State of one battle: gold, days and nights, the units in play and the night's monster count.
    /// </summary>
    public class BattleProgress
    {
        public LevelConfig Config { get; private set; }
        public int Gold;
        public int Day { get; private set; }
        public bool IsNight { get; private set; }

        public List<Entity> Heroes = new();
        public List<Entity> Monsters = new();
        public int MaxHeroesAmount;
        public Entity MainTower { get; private set; }

        public int TotalMonstersThisTurn;
        public int TotalKilledMonstersThisTurn;

        public Action OnDay;
        public Action OnNight;

        /// <summary>
        /// Loads the level's days, registers the units already on the map, deals the cards and starts day 1.
        /// </summary>
        public async UniTask StartGame()
        {
            Config = await Addressables.LoadAssetAsync<LevelConfig>($"spawn_{TDGame.LevelID}");
            MaxHeroesAmount = Config.MaxHero;
            foreach (var entity in LevelContainer.Entities.GetComponentsInChildren<Entity>())
                AddEntity(entity);

            var panel = CardPanel.Main;
            var cards = GameConfig.Entities;
            Deal(panel.HeroCards, cards.heroes, EntityType.Hero);
            Deal(panel.MinionCards, cards.minions, EntityType.Minion);
            Deal(panel.EnemiesCards, cards.monsters, EntityType.Monster);
            Deal(panel.TowerCards, cards.towers.Where(c => c.id != "main_tower"), EntityType.Tower);
            Deal(panel.SpecialsCards, cards.specials, EntityType.Special);
            Deal(panel.TrapCards, cards.traps, EntityType.Trap);
            Deal(panel.SpellCards, cards.spells, EntityType.Spell);
            panel.gameObject.SetActive(true);
            panel.SwitchTab(EntityType.Hero);

            StartDay(1);
        }

        static void Deal(List<Card> list, IEnumerable<CardConfig> configs, EntityType type)
        {
            list.Clear();
            list.AddRange(configs.Select(config => new Card(config, type)));
        }

        void StartDay(int day)
        {
            Day = day;
            IsNight = false;
            Gold += Config.GetDay(day).gold;
            DayCycle.Main.SetTime(DayTime.Day);
            OnDay?.Invoke();
            CardPanel.Main.RecalculateUsable();
        }

        /// <summary>
        /// Called from the UI: night falls and the day's waves come.
        /// </summary>
        public void StartNight()
        {
            if (IsNight || !TDGame.InBattle) return;
            IsNight = true;
            DayCycle.Main.SetTime(DayTime.Night);
            OnNight?.Invoke();
            SpawnSystem.Main.StartSpawn(Day);
        }

        public void AddEntity(Entity entity)
        {
            if (entity is Towers.MainTower) MainTower = entity;
            var list = entity.type switch
            {
                EntityType.Hero => Heroes,
                EntityType.Monster => Monsters,
                _ => null
            };
            if (list != null && !list.Contains(entity)) list.Add(entity);
            // A new hero changes which hero and minion cards can be used.
            if (list == Heroes) CardPanel.Main.RecalculateUsable();
        }

        /// <summary>
        /// A killed wave monster counts toward the night; the night cleared brings the next day, and the last day
        /// cleared or the main tower lost ends the battle.
        /// </summary>
        public void RemoveEntity(Entity entity)
        {
            Heroes.Remove(entity);
            if (Monsters.Remove(entity) && !entity.IsSummoned) TotalKilledMonstersThisTurn++;

            if (entity == MainTower)
            {
                Debug.Log("Defeat: the main tower is destroyed.");
                TDGame.InBattle = false;
            }
            else if (IsNight && TotalKilledMonstersThisTurn >= TotalMonstersThisTurn)
            {
                if (Day < Config.days.Count) StartDay(Day + 1);
                else
                {
                    Debug.Log("Victory: every night is cleared.");
                    TDGame.InBattle = false;
                }
            }
        }

        public void Clear()
        {
            Heroes.Clear();
            Monsters.Clear();
            OnDay = null;
            OnNight = null;
            if (!EntityPlacer.Main.InProgress) SelectHandler.Main.SelectedEntity = null;
            CardPanel.Main.gameObject.SetActive(false);
        }

        IEnumerable<Entity> Living => LevelContainer.Entities.GetComponentsInChildren<Entity>().Where(e => e.IsAlive);

        public void SyncAgent()
        {
            foreach (var entity in Living)
                if (entity.Agent) entity.Agent.speed = entity.Config.moveSpeed;
        }

        public void SyncAttackRange()
        {
            foreach (var entity in Living)
                if (entity.attackDetector) entity.attackDetector.SetRadius(entity.attackRange.y);
        }

        public void SyncFindingRange()
        {
            foreach (var entity in Living)
                if (entity.findingDetector) entity.findingDetector.SetRadius(entity.SeekRadius);
        }
    }
}
