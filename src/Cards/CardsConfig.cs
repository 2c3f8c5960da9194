/*
 * Keeps card configs, edited per kind in an asset, and indexes them by id in a dictionary shared
 * across the whole app. GetCard reads from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
    [CreateAssetMenu(menuName = "Create CardConfigs", fileName = "CardConfigs", order = 0)]
    public class CardsConfig: ScriptableObject
    {
        static Dictionary<string, CardConfig> Configs = new();
        public List<Config_HeroCard> heroes;

        [Space]
        public List<Config_MinionCard> minions;
        [Space]
        public List<Config_MonsterCard> monsters;

        [Space]
        public List<Config_TowerCard> towers;

        [Space]
        public List<Config_SpecialCard> specials;

        [Space]
        public List<Config_TrapCard> traps;

        [Space]
        public List<Config_SpellCard> spells;

        public void Init()
        {
            // Ids must be unique across all seven lists, and Init must run only once, because the
            // static dictionary keeps its entries and Add throws on a repeated key.
            heroes.ForEach(c => Configs.Add(c.id, c));
            minions.ForEach(c => Configs.Add(c.id, c));
            monsters.ForEach(c => Configs.Add(c.id, c));
            towers.ForEach(c => Configs.Add(c.id, c));
            specials.ForEach(c => Configs.Add(c.id, c));
            traps.ForEach(c => Configs.Add(c.id, c));
            spells.ForEach(c => Configs.Add(c.id, c));
        }

        public static CardConfig GetCard(string id)
        {
            // An id that Init did not register throws.
            return Configs[id];
        }
    }
}
