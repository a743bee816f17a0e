/*
 * Loads the navigation-surface prefab for the current level through Addressables and keeps one
 * instance at a time in a static field. Load compares the game's level ID with the last loaded
 * one. If they differ, it releases the previous instance, records the new ID, and then awaits
 * instantiation of the address built from that ID.
 */
using Cores;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Maps
{
    using Unity.AI.Navigation;

    public class LevelSurfaces : MonoBehaviour
    {
        /// <summary>
        /// Starts at 0, so a level whose ID is 0 counts as already loaded on the first call.
        /// </summary>
        private static int CurrentID { get; set; }
        
        public static LevelSurfaces Main;
        
        [SerializeField] private NavMeshSurface groundSurface;
        [SerializeField] private NavMeshSurface flySurface;
        [SerializeField] private NavMeshSurface waterSurface;

        public static GameObject CurrentSurfaces;
        
        private void Awake()
        {
            Main = this;
        }

        public void SaveSurfaces(int mapID, NavMeshSurface[] surfaces)
        {
        }

        public static async UniTask Load()
        {
            if (CurrentID == TDGame.LevelID) return;
            Unload();
            // The ID is recorded before the await, so a second Load for the same level during
            // loading returns at once.
            CurrentID = TDGame.LevelID;

            // For example, level 3 resolves to the address "3 Surfaces".
            AsyncOperationHandle<GameObject> o = Addressables.InstantiateAsync(GetAddressOf(CurrentID));
            await o;
            CurrentSurfaces = o.Result;
        }

        private static void Unload()
        {
            // Unity's overloaded bool check skips the release when nothing was loaded or the
            // instance is already destroyed.
            if (CurrentSurfaces)
            {
                Addressables.ReleaseInstance(CurrentSurfaces);
            }
        }
        
        private static string GetAddressOf(int mapID) => $"{mapID} Surfaces";
    }
}
