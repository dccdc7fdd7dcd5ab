// Stand-in for Photon Fusion's NetworkObject: the id and authorities its runner gave it when it was spawned or its scene loaded.
using UnityEngine;

namespace Fusion
{
    public class NetworkObject : MonoBehaviour
    {
        public NetworkId Id { get; internal set; }
        internal NetworkRunner Runner { get; set; }
        internal PlayerRef StateAuthority { get; set; }
        internal PlayerRef InputAuthority { get; set; }
        internal bool IsSceneObject { get; set; }
        internal NetworkBehaviour[] Behaviours { get; set; } = new NetworkBehaviour[0];

        // Scene objects belong to the session's master client; spawned ones to the player whose runner spawned them.
        public bool HasStateAuthority => Runner != null && (IsSceneObject ? Runner.HasSceneAuthority : Runner.IsRunning && StateAuthority == Runner.LocalPlayer);
        internal bool HasInputAuthority => Runner != null && Runner.IsRunning && InputAuthority == Runner.LocalPlayer;
    }
}
