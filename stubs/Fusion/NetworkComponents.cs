// Stand-in for Photon Fusion's runner-side components: NetworkEvents, NetworkTransform, NetworkSceneManagerDefault, FusionBootstrap.
using UnityEngine;
using UnityEngine.Events;

namespace Fusion
{
    // Raised by the runner on its own GameObject.
    public class NetworkEvents : MonoBehaviour
    {
        public UnityEvent<NetworkRunner> OnConnectedToServer = new UnityEvent<NetworkRunner>();
        public UnityEvent<NetworkRunner, ShutdownReason> OnShutdown = new UnityEvent<NetworkRunner, ShutdownReason>();
    }

    public class NetworkTransform : NetworkBehaviour
    {
        public void Teleport(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
        }
    }

    public interface INetworkSceneManager { }

    // The runner loads its scene itself; this only marks the runner as having a scene manager.
    public class NetworkSceneManagerDefault : MonoBehaviour, INetworkSceneManager { }

    // Only referenced from the scene; starts nothing by itself.
    public class FusionBootstrap : MonoBehaviour { }
}

namespace Fusion.Sockets
{
    // Declared so the namespace exists for the files that import it.
    public struct NetAddress { }
}
