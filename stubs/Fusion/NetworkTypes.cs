// Stand-in for Photon Fusion's small value types: PlayerRef, NetworkId, NetworkString, SceneRef.
using System;

namespace Fusion
{
    public readonly struct PlayerRef : IEquatable<PlayerRef>
    {
        private readonly int id;

        /// <summary>
        /// Ids come only from Session.AddPlayer, counting up from 1 in each session, so
        /// default(PlayerRef), the input authority when none is given, matches no player.
        /// </summary>
        internal PlayerRef(int id)
        {
            this.id = id;
        }

        public bool Equals(PlayerRef other) => id == other.id;
        public override bool Equals(object obj) => obj is PlayerRef other && id == other.id;
        public override int GetHashCode() => id;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a.id == b.id;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a.id != b.id;
        public override string ToString() => $"[Player:{id}]";
    }

    public readonly struct NetworkId : IEquatable<NetworkId>
    {
        private readonly uint raw;

        internal NetworkId(uint raw)
        {
            this.raw = raw;
        }

        public bool Equals(NetworkId other) => raw == other.raw;
        public override bool Equals(object obj) => obj is NetworkId other && raw == other.raw;
        public override int GetHashCode() => (int)raw;
        public override string ToString() => $"[Id:{raw}]";
    }

    public struct _64 { }

    // Holds its text as a string; the size argument only names the capacity.
    public struct NetworkString<TSize>
    {
        private readonly string value;

        public NetworkString(string value)
        {
            this.value = value;
        }

        public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize>(value);
        public bool Equals(string other) => ToString() == other;
        public override string ToString() => value ?? "";
    }

    public readonly struct SceneRef
    {
        private readonly int index;

        private SceneRef(int index)
        {
            this.index = index;
        }

        public static SceneRef FromIndex(int index) => new SceneRef(index);
        public override string ToString() => $"[Scene:{index}]";
    }
}
