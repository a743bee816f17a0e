/*
 * Loads the cards_config asset through Addressables, calls Init on it and keeps it in Entities;
 * later calls find Entities already set and return without loading.
 */
using System;
using Abilities;
using Cards;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace Cores
{
    public class GameConfig
    {
        public static CardsConfig Entities { get; private set; }

        public static async UniTask LoadCardConfigs()
        {
            if (Entities == null)
            {
                Entities = await Addressables.LoadAssetAsync<CardsConfig>("cards_config");
                Entities.Init();
                await UniTask.CompletedTask;
            }
        }
    }
}
