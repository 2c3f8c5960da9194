/*
 * Holds the static game state and runs the map life cycle. Loading a level creates its map, loads
 * surfaces and starts a BattleProgress, and only then sets InBattle. Unloading ends the battle
 * first, then clears it and releases the map.
 */
using System;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;

namespace Cores
{
    public class TDGame : MonoBehaviour
    {
        public static Camera MainCamera;
        private static bool _InBattle;

        public static bool InBattle
        {
            get => _InBattle;
            set
            {
                // Only a change in value has any effect, and only leaving battle ends the battle
                // tasks and raises OnBattleEnd.
                if (_InBattle == value) return;
                _InBattle = value; 
                if(!InBattle)
                {
                    BattleTask.End();
                    OnBattleEnd?.Invoke();
                }
            }
        }

        public static int LevelID { get; private set; }

        public static Action OnBattleEnd;

        public static BattleProgress Battle { get; private set; }

        private static GameObject Map;

        public void TestAgent()
        {
            var t = new GameObject();
            t.AddComponent<NavMeshAgent>();
        }
        private async void Awake()
        {
            MainCamera = Camera.main;
            Application.targetFrameRate = 60;
            await GameConfig.LoadCardConfigs();
        }

        public static async void LoadMap(int levelID)
        {
            LevelID = levelID;
            BattleTask.Start();
            Map = await Addressables.InstantiateAsync($"map_{LevelID}", null);
            await LevelSurfaces.Load();
            Battle = new BattleProgress();
            await Battle.StartGame();
            // Set last, so code gated on InBattle, such as the config Sync methods, does not run
            // during loading.
            InBattle = true;
        }

        public static async UniTask UnloadMap()
        {
            // Ending the battle first lets OnBattleEnd handlers run while Battle is still set.
            InBattle = false;
            Battle.Clear();
            Battle = null;
            Addressables.ReleaseInstance(Map);
        }

        public static async UniTask ReloadMap()
        {
            await UnloadMap();
            // LoadMap is async void, so ReloadMap returns before the new map is ready.
            LoadMap(LevelID);
        }
    }
}
