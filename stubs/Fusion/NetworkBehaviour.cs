// Stand-in for Photon Fusion's NetworkBehaviour and the attributes and callback interfaces its subclasses use.
using System;
using UnityEngine;

namespace Fusion
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject Object { get; internal set; }
        public NetworkRunner Runner => Object != null ? Object.Runner : null;
        public bool HasStateAuthority => Object != null && Object.HasStateAuthority;
        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;

        public virtual void Spawned() { }

        // Called by the runner on each fixed step while it runs.
        public virtual void FixedUpdateNetwork() { }
    }

    public interface IAfterSpawned
    {
        void AfterSpawned();
    }

    public interface IPlayerJoined
    {
        void PlayerJoined(PlayerRef player);
    }

    // A networked property is a plain auto-property here; no copy of it lives on another peer.
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class UnitySerializeFieldAttribute : Attribute { }

    public enum RpcSources { All, StateAuthority }

    public enum RpcTargets { All, StateAuthority }

    // An RPC is a plain local call here.
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(RpcSources sources, RpcTargets targets) { }
    }
}
