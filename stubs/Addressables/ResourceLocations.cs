// Stand-in for Unity ResourceManagement's locations, locators, ResourceManager and provider types (Addressables package replaced; see README).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// Has only three members here, whereas the Addressables interface also exposes provider id,
    /// data and dependencies.
    /// </summary>
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        string InternalId { get; }
        Type ResourceType { get; }
    }

    internal sealed class ResourceLocation : IResourceLocation
    {
        public string PrimaryKey { get; }
        public string InternalId { get; }
        public Type ResourceType { get; }
        internal readonly Object Asset;
        internal readonly string[] Labels;

        public ResourceLocation(string address, string internalId, Object asset, string[] labels)
        {
            PrimaryKey = address; InternalId = internalId; Asset = asset; Labels = labels ?? new string[0];
            ResourceType = asset != null ? asset.GetType() : typeof(Object);
        }

        // A key is the address, the internal id (asset path) or one of the labels.
        internal bool Matches(string key) => key == PrimaryKey || key == InternalId || Array.IndexOf(Labels, key) >= 0;
        public override string ToString() => InternalId;
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}

namespace UnityEngine.ResourceManagement
{
    /// <summary>
    /// Empty in this stub, whereas the Addressables ResourceManager drives providers and
    /// operations.
    /// </summary>
    public class ResourceManager { }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    /// <summary>
    /// Empty here, whereas in Addressables it carries the loaded Scene and can activate it.
    /// </summary>
    public struct SceneInstance { }

    public struct InstantiationParameters
    {
        readonly Vector3 position;
        readonly Quaternion rotation;
        readonly Transform parent;
        readonly bool worldSpace, setPositionRotation;

        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace)
        {
            position = default; rotation = default; this.parent = parent; worldSpace = instantiateInWorldSpace; setPositionRotation = false;
        }

        public InstantiationParameters(Vector3 position, Quaternion rotation, Transform parent)
        {
            this.position = position; this.rotation = rotation; this.parent = parent; worldSpace = false; setPositionRotation = true;
        }

        public TObject Instantiate<TObject>(TObject source) where TObject : Object =>
            setPositionRotation ? Object.Instantiate(source, position, rotation, parent) : Object.Instantiate(source, parent, worldSpace);
    }
}
