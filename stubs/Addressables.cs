// Stand-in for Unity Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement):
// assets come from a catalog of keys that the game's start fills; a load or an instantiation finishes
// on a later frame; an unknown key fails with InvalidKeyException, as Addressables does.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base($"No asset of type {type.Name} for key '{key}'.") { }
    }

    public static class Addressables
    {
        /// <summary>The content that the start registers: prefabs, configs and sprites by key.</summary>
        public static readonly Dictionary<object, Object> Catalog = new();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => Later<T>(() =>
            Catalog.TryGetValue(key, out var asset) && asset is T found ? found : throw new InvalidKeyException(key, typeof(T)));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false) =>
            Later(() => Catalog.TryGetValue(key, out var asset) && asset is GameObject prefab
                ? Object.Instantiate(prefab, parent, instantiateInWorldSpace)
                : throw new InvalidKeyException(key, typeof(GameObject)));

        public static bool ReleaseInstance(GameObject instance)
        {
            Object.Destroy(instance);
            return true;
        }

        static AsyncOperationHandle<T> Later<T>(Func<T> work)
        {
            var promise = new Promise<T>();
            UniTaskLoop.Add(() =>
            {
                try
                {
                    promise.SetResult(work());
                }
                catch (Exception e)
                {
                    promise.SetException(e);
                }
                return true;
            });
            return new AsyncOperationHandle<T>(promise);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public readonly struct AsyncOperationHandle<TObject>
    {
        readonly Promise<TObject> promise;

        internal AsyncOperationHandle(Promise<TObject> promise) => this.promise = promise;

        public TObject Result => promise.Value;

        public UniTask<TObject>.Awaiter GetAwaiter() => new UniTask<TObject>(promise).GetAwaiter();
    }
}
