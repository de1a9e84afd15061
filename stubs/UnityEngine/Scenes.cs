// Stand-in for the Unity engine's scene manager and the Addressables package: a scene load asks
// the host to rebuild that scene at the end of the frame; an AssetReference holds the prefab that
// the host gives it.
using System;
using EngineStandIn;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.ActiveScene };
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>Completes at once; a Completed handler added after completion runs at once.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        public TObject Result { get; internal set; }
        public AsyncOperationStatus Status { get; internal set; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value(this);
            remove { }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        private readonly GameObject _prefab;

        public AssetReference(GameObject prefab = null) { _prefab = prefab; }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent)
        {
            if (_prefab == null) return new AsyncOperationHandle<GameObject> { Status = AsyncOperationStatus.Failed };
            GameObject instance = Object.Instantiate(_prefab, position, rotation, parent);
            return new AsyncOperationHandle<GameObject> { Result = instance, Status = AsyncOperationStatus.Succeeded };
        }
    }

    public static class Addressables
    {
        public static bool ReleaseInstance(GameObject instance)
        {
            Object.Destroy(instance);
            return true;
        }
    }
}
