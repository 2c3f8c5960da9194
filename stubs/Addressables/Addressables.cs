// Stand-in for Addressables: prefabs the host registers and ScriptableObjects read from Configs/<key>.json, loaded at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// An operation that is already complete: awaiting it gives Result at once.
    public readonly struct AsyncOperationHandle<T>
    {
        public AsyncOperationHandle(T result) => Result = result;
        public T Result { get; }
        /// <summary>
        /// The handle is complete when it is made, whereas Addressables completes loads over later
        /// frames.
        /// </summary>
        public Awaiter GetAwaiter() => new(Result);

        public readonly struct Awaiter : INotifyCompletion
        {
            readonly T result;
            public Awaiter(T result) => this.result = result;
            public bool IsCompleted => true;
            public T GetResult() => result;
            public void OnCompleted(Action continuation) => continuation();
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception { public InvalidKeyException(object key) : base($"No addressable asset under key '{key}'.") { } }

    public static class Addressables
    {
        static readonly Dictionary<string, GameObject> prefabs = new();
        static readonly JsonSerializerOptions json = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        public static void Register(string key, GameObject prefab) => prefabs[key] = prefab;
        public static void Clear() => prefabs.Clear();

        /// A registered prefab (or its component T), else a ScriptableObject T read from Configs/<key>.json.
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            if (prefabs.TryGetValue($"{key}", out var prefab)) return new(prefab is T p ? p : prefab.GetComponent<T>());
            var path = Path.Combine(AppContext.BaseDirectory, "Configs", $"{key}.json");
            // A missing key throws here at the call, whereas Addressables gives a failed handle.
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(path)) throw new InvalidKeyException(key);
            var asset = JsonSerializer.Deserialize<T>(File.ReadAllText(path), json);
            ((Object)(object)asset).name = $"{key}";
            return new(asset);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null) =>
            new(Object.Instantiate(prefabs.TryGetValue($"{key}", out var p) ? p : throw new InvalidKeyException(key), parent));

        public static bool ReleaseInstance(GameObject instance)
        {
            // Any non-null object is destroyed and gives true, whereas Addressables gives false
            // for an object it did not instantiate.
            if (instance == null) return false;
            Object.Destroy(instance);
            return true;
        }
    }
}
