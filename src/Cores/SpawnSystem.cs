/*
 * Spawns a day's monsters, summoned minions and other entities from Addressables ids, and releases
 * them. StartSpawn first totals the day's monsters into the battle counters, then starts every
 * wave at once. Each wave waits its own delay and spawns its units one by one at points generated
 * for its region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Cores
{
  public class SpawnSystem:MonoBehaviour
  {
    public static SpawnSystem Main;
    
    private void Awake()
    {
      Main = this;
    }

    public void StartSpawn(int day)
    {
      // Days are numbered from 1, so day 2 reads days[1].
      var dayConfig = TDGame.Battle.Config.days[day - 1];
      TDGame.Battle.TotalMonstersThisTurn=0;
      TDGame.Battle.TotalKilledMonstersThisTurn = 0;
      foreach (var wave in dayConfig.waves)
      {
        foreach (var group in wave.groups)
        {
          foreach (var monsters in group.monsters)
          {
            TDGame.Battle.TotalMonstersThisTurn += monsters.amount;
          }
        }
      }
      // Waves are not awaited, so each delay counts from this call rather than from the end of the
      // previous wave.
      foreach (var wave in dayConfig.waves)
        SpawnWave(wave).Forget();
    }

    public async UniTask SpawnWave(SpawnWave wave)
    {
      await BattleTask.Delay(wave.time);
      foreach (var group in wave.groups)
      {
        // One point per unit: a group with 3 of one id and 2 of another gets 5 points, used in
        // order across both ids.
        var amount = group.monsters.Sum(monsters => monsters.amount);
        var points = Spawns.SpawnRegion.Regions[group.region].GenPoints(amount);
        var pointIndex = 0;
        foreach (var monsters in group.monsters)
        {
          for (var i = 0; i < monsters.amount; i++)
          {
            // Each unit waits a random 0.15–0.35 before it spawns, and the spawns themselves are
            // not awaited.
            await BattleTask.Delay(UnityEngine.Random.Range(0.15f,0.35f));
            Spawn(monsters.id, points[pointIndex++]).Forget();
          }
        }
      }
    }
    
    public async UniTask<Entity> Spawn(string id,Vector2 position,bool isSummoned=false)
    {
      var entity = (await Addressables.InstantiateAsync(id,
        LevelContainer.Entities)).GetComponent<Entity>();
      entity.name = $"{entity.ID} ({entity.GetInstanceID()})";
      // The agent is turned off for the teleport and turned back on at the new position.
      entity.DisableAgent();
      entity.Teleport(position);
      entity.EnableAgent();
      entity.IsSummoned = isSummoned;
      return entity;
    }
    
    public async UniTask SpawnMinion(string id,int amount,Entity commander)
    {
      for (var i = 0; i < amount; i++)
      {
        var position = commander.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle* 3;
        var entity = await Spawn(id, position);
        entity.SetCommander(commander);
        commander.minions.Add(entity);
      }
    }

    public void DeSpawn(List<Entity> entities)
    {
      foreach (var entity in entities.ToArray())
      {
        Addressables.ReleaseInstance(entity.gameObject);
      }
    }

    public void KillAllMonsters()
    {
      DeSpawn(TDGame.Battle.Monsters);
    }
  }
}
