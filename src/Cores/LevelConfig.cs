/*
 * Asset holding a level's hero limit and its list of days.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using UnityEngine;

namespace Cores
{
    [CreateAssetMenu(menuName = "Configs/Spawn Level", fileName = "spawn_", order = 0)]
    public class LevelConfig : ScriptableObject
    {
        [Space]
        public int MaxHero = 3;
        [Space]
        public List<DayConfig> days;

        public DayConfig GetDay(int day)
        {
            // Days count from 1, so day 1 maps to days[0]; 0 or a number past the list throws.
            return days[day - 1];
        }
        void OnValidate()
        {
            for (int i = 0; i < days.Count; i++)
            {
                // Each time the asset is edited, every entry is renumbered from its list position,
                // keeping day equal to index plus 1.
                days[i].day = i + 1;
            }
        }
    }
}
