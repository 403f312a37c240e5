// Stand-in for Unity's Addressables and asset references, and for ChildLocator and the rendering
// enum. Every key is answered by StandIn.Assets, which builds an object by the kind the key names.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
            => new AsyncOperationHandle<T>(StandIn.Assets.Load(typeof(T), key?.ToString()));
    }

    public class AssetReference
    {
        readonly string key;
        public AssetReference(string guid) { key = guid; }
        public object RuntimeKey => key;
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(key);
    }
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        readonly object result;
        internal AsyncOperationHandle(object result) { this.result = result; }
        public TObject WaitForCompletion() => (TObject)result;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

// The model's named child points (muzzles, head, ...). A catalogue model makes a point it lacks.
public class ChildLocator : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform FindChild(string childName) => transform.Find(childName);
}
