/*
 * Loads the cards config asset through Addressables once and keeps it in a static property; later
 * calls return early.
 */
using Cards;
using Cysharp.Threading.Tasks;
using Entities;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Cores
{

    public class GameConfig
    {
        public static CardsConfig Entities { get; private set; }

        public static async UniTask LoadCardConfigs()
        {
            if (Entities) return;
            Entities = await Addressables.LoadAssetAsync<CardsConfig>("cards_config");
            // Init runs once, straight after the load.
            Entities.Init();
        }



    }

}
