// Stand-in for Meta's Multiplayer Building Blocks shared types: AvatarEntity and the CustomMatchmaking room types.
using Fusion;

namespace Meta.XR.MultiplayerBlocks.Shared
{
    // The networked avatar of a player; its body is not rendered here.
    public class AvatarEntity : NetworkBehaviour { }

    public static class CustomMatchmaking
    {
        public class RoomCreationOptions
        {
            public string LobbyName { get; set; }
            public int MaxPlayersPerRoom { get; set; }
            public bool IsPrivate { get; set; }
            public string RoomPassword { get; set; }
        }

        // A non-empty ErrorMessage means the operation failed.
        public class RoomOperationResult
        {
            public string ErrorMessage { get; set; }
            public string RoomToken { get; set; }
        }
    }
}
