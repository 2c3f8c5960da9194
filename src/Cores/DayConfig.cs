/*
 * Describes one day's spawns: waves that start after a delay, each sending groups of monster ids
 * to a map region.
 */
using System;
using System.Collections.Generic;
using Spawns;

namespace Cores
{
    [Serializable]
    public class DayConfig
    {
        public int day;
        public int gold = 10;
        public List<SpawnWave> waves = new();
    }

    [Serializable]
    public class SpawnWave
    {
        /// <summary>
        /// Delay counted from the start of the day's spawning, passed to BattleTask.Delay.
        /// </summary>
        public float time;
        public List<SpawnGroup> groups=new();
    }
    
    [Serializable]
    public class SpawnGroup
    {
        public RegionID region;
        public List<SpawnUnit> monsters;
    }

    [Serializable]
    public class SpawnUnit
    {
        public string id;
        public int amount=1;
    }
}
