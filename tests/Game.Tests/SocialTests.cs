/*
 * Drives the multiplayer and social features through the running scene's console: creating,
 * joining and leaving rooms, the status labels, the session coordinator, and the friends and
 * profile menus. Most tests start from Playing, which skips the tutorial, then issue console lines
 * with Do and wait on log text with WaitFor. Any join that must succeed first registers a fake
 * remote player under that room name with NetworkRunner.AddRemotePlayer and removes it at the end.
 * This keeps later tests, which run one at a time, from finding that room.
 */
using System.Linq;
using Fusion;
using Meta.XR.MultiplayerBlocks.Shared;
using Oculus.Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = BirdseedConnectionService.Mode;

public class SocialTests
{
    /// <summary>
    /// Waits for the 250 Bottlecaps reward that follows the skip, so callers start only after the
    /// skip has taken effect.
    /// </summary>
    static TestGame Playing()
    {
        var game = new TestGame().Started();
        game.Do("press SkipTutorial");
        game.WaitFor("250 Bottlecaps Earned!");
        return game;
    }

    /// <summary>
    /// The room creator is expected at target 0 and the second player at target 1.
    /// </summary>
    static Vector3 Target(int i) => GameObject.Find("SpawnTarget" + i).transform.position;

    static string Shown(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Collects the active objects of type T in no set order, so tests either count them or sort
    /// their texts before comparing.
    /// </summary>
    static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsSortMode.None);

    [Fact]
    public void CreateRoomOpensASharedSessionWithASixDigitCode()
    {
        var game = Playing();
        // Recorded up front so the last assert counts only exceptions raised while creating the
        // room.
        int errors = game.Errors();
        game.Do("click CreateRoomButton");
        game.WaitFor("[session] Shared session ready");
        var code = game.Main.Connection.CurrentRoomCode;
        Assert.Matches("^[0-9]{6}$", code);
        game.WaitFor("[RoomName] " + code);
        Assert.True(game.Saw("The online section is shown."));
        Assert.Equal(Target(0), game.Main.Player.transform.position);
        game.WaitFor("[Notification]  Remote Session Started", 30);
        Assert.Equal(2, game.Lines.Count(l => l.Contains("INIT FRIEND MANAGER")));
        Assert.Equal(errors, game.Errors());
    }

    [Fact]
    public void JoinRoomTakesOnlyASixCharacterCodeOfAnOpenSession()
    {
        var game = Playing();
        string error = null;
        game.Main.Connection.OnError += m => error = m;
        // Five characters leave the join button disabled, so the click is refused and no join
        // starts.
        game.Do("type RoomCodeField 24681");
        game.Do("click JoinRoomButton");
        Assert.True(game.Saw("'JoinRoomButton' has no button that can be pressed"));

        // A well-formed code with no session behind it fails with GameNotFound through OnError,
        // and the service stays in Mode.None with the join section still shown.
        game.Do("type RoomCodeField 135790");
        game.Do("click JoinRoomButton");
        Assert.Contains("GameNotFound", error);
        Assert.Equal(Mode.None, game.Main.Connection.CurrentMode);
        Assert.NotNull(GameObject.Find("JoinRoomSection"));

        // The remote player makes room 246810 exist, so this join succeeds and the local player
        // becomes player 1.
        var remote = NetworkRunner.AddRemotePlayer("246810");
        game.Do("type RoomCodeField 246810");
        game.Do("click JoinRoomButton");
        game.WaitFor("[session] Shared session ready (246810)");
        game.WaitFor("I AM PLAYER 1");
        Assert.Equal(Target(1), game.Main.Player.transform.position);
        Assert.Equal(2, game.Main.Connection.Runner.ActivePlayers.Count());
        // The notification for the earlier failed join is still expected, with up to 30 seconds
        // allowed for it.
        game.WaitFor("[Notification] Could not connect to online room GameNotFound", 30);
        NetworkRunner.RemoveRemotePlayer("246810", remote);
    }

    [Fact]
    public void LeaveRoomGoesBackToASoloSession()
    {
        var game = Playing();
        game.Do("click CreateRoomButton");
        game.WaitFor("The online section is shown.");
        game.Do("click LeaveRoomButton");
        // Leaving falls back to a solo session under the code SINGLE, restoring the join section
        // and the spawn at target 0.
        game.WaitFor("[session] Single session ready (SINGLE)");
        Assert.Equal(Mode.Single, game.Main.Connection.CurrentMode);
        Assert.NotNull(GameObject.Find("JoinRoomSection"));
        Assert.Null(GameObject.Find("OnlineSection"));
        Assert.Equal(Target(0), game.Main.Player.transform.position);
    }

    [Fact]
    public void EachSessionSpawnsOneAvatarAndANameTagWithTheUsersName()
    {
        var game = Playing();
        string user = null;
        // The platform fills in the logged-in user's name through a callback, hence the Until
        // before it is compared with the name tag.
        Users.GetLoggedInUser().OnComplete(m => user = m.Data.DisplayName);
        game.Until(() => user != null);
        Assert.Single(All<AvatarEntity>());
        Assert.Equal(user, Shown("NameTagText"));
        Assert.False(game.Saw("Avatar is not spawned"));
        game.Do("click CreateRoomButton");
        game.WaitFor("[session] Shared session ready");
        // Half a second of play gives any duplicate avatar or name tag from the new session time
        // to appear before the counts.
        game.Run(0.5f);
        Assert.Single(All<AvatarEntity>());
        Assert.Single(All<UI_NameTag>());
        // The tag can be rewritten during the switch, so the check waits until it shows the user's
        // name again.
        Assert.True(game.Until(() => Shown("NameTagText") == user));
    }

    [Fact]
    public void StatusLabelAndConnectionMenuFollowTheirRunners()
    {
        var game = Playing();
        // The label follows whichever runner is active: solo, then the ConnectOnline room with its
        // ROOM_ name, then the shared room.
        Assert.Equal("Status: Connected Single", Shown("NetworkStatus"));
        game.Do("click ConnectOnline");
        game.WaitFor("[ConnectionStatus] Status: Online");
        Assert.StartsWith("ROOM_", game.Main.NetworkManager.RoomName);
        Assert.Equal("Room ID: " + game.Main.NetworkManager.RoomName, Shown("RoomId"));

        // A second connect while the first runner still runs is refused with AlreadyRunning.
        game.Do("click ConnectOnline");
        game.WaitFor("[ConnectionStatus] Status: Failed to join room: AlreadyRunning");

        game.Do("click CreateRoomButton");
        game.WaitFor("[NetworkStatus] Status: Shared - Master");
        game.Do("click LeaveRoomButton");
        game.WaitFor("[session] Single session ready");
        // A short run lets the label catch up once the solo session is back.
        game.Run(0.2f);
        Assert.Equal("Status: Connected Single", Shown("NetworkStatus"));
    }

    [Fact]
    public void TestRoomToggleConnectsToTheTestingRoom()
    {
        // No tutorial skip here; the toggle alone makes ConnectOnline use the fixed room named
        // Testing Room.
        var game = new TestGame().Started();
        game.Do("click TestRoomToggle");
        game.Do("click ConnectOnline");
        game.WaitFor("[RoomId] Room ID: Testing Room");
        Assert.Equal("Status: Online", Shown("ConnectionStatus"));
    }

    [Fact]
    public void CoordinatorRunsRoomsThroughMatchmakingAndRaisesItsEvents()
    {
        var game = Playing();
        var coordinator = game.Main.Coordinator;
        game.Do("click HostOnlineRoom");
        // The coordinator reports a shared, online session as soon as the click is handled, before
        // its start message is awaited.
        Assert.Equal(NetworkSessionCoordinator.SessionKind.Shared, coordinator.CurrentKind);
        Assert.True(coordinator.IsOnlineConnected);
        game.WaitFor($"[coordinator] Shared session started ({coordinator.OnlineRoomToken})");

        game.Do("click LeaveOnlineRoom");
        game.WaitFor("[coordinator] session stopped");
        // Leaving first stops the online session and then starts a solo one named SINGLE.
        game.WaitFor("[coordinator] Single session started (SINGLE)");
        Assert.False(coordinator.IsOnlineConnected);

        game.Do("click JoinOnlineRoom");
        // With no one in MainScene.CoordinatorRoom the join fails; after a remote player is added
        // there, the retry joins a session of two.
        game.WaitFor($"[coordinator] error: GameNotFound | No session named '{MainScene.CoordinatorRoom}' exists.");
        var remote = NetworkRunner.AddRemotePlayer(MainScene.CoordinatorRoom);
        game.Do("click JoinOnlineRoom");
        game.WaitFor($"[coordinator] Shared session started ({MainScene.CoordinatorRoom})");
        Assert.Equal(2, coordinator.CurrentRunner.ActivePlayers.Count());
        NetworkRunner.RemoveRemotePlayer(MainScene.CoordinatorRoom, remote);
    }

    [Fact]
    public void FriendsComeFromThePlatformAndOpenAJoinPopUp()
    {
        var game = Playing();
        ulong id = 0;
        Users.GetLoggedInUser().OnComplete(m => id = m.Data.ID);
        Assert.True(game.Until(() => id != 0 && FriendManager.Instance.PlatformID == id.ToString()));
        game.Do("click FriendsButton");
        game.Do("click FriendsButton");
        // The two platform friends appear as invite buttons, sorted before comparing because the
        // find order is not fixed.
        Assert.Equal(new[] { "robin_oc", "wren_oc" }, All<FriendDisplayInviteButton>().Select(b => b.GetComponentInChildren<TMP_Text>().text).OrderBy(t => t));
        // Clicking a friend opens the join pop-up with that friend's display name, and ClosePopUp
        // leaves no active JoinPopUpMenu.
        game.Do("click robin_oc");
        game.WaitFor("The join pop-up is open.");
        game.WaitFor("[JoinFriendName] Robin");
        game.Do("click ClosePopUp");
        Assert.Empty(All<JoinPopUpMenu>());
    }

    [Fact]
    public void ProfilesListFriendsAndTestFriendsAndShowTheSelectedOne()
    {
        var game = Playing();
        // Both platform friends must be loaded before the menu opens, so it lists four profiles:
        // two friends plus two test friends.
        game.Until(() => FriendManager.Instance.GetFriendsInfos().Count == 2);
        game.Do("click PlayerProfilesButton");
        Assert.Equal(new[] { "Heron", "Kestrel", "Robin", "Wren" }, All<Button_PlayerProfile_Simple>().Select(b => b.GetComponentInChildren<TMP_Text>().text).OrderBy(t => t));
        game.WaitFor("No profile data for this player.");
        game.Do("click Heron");
        game.WaitFor("[ProfileUsername] Heron");
        // Heron has saved profile data shown in the labels; choosing Kestrel, who has none, swaps
        // ProfileInfo for NoProfileInfo.
        Assert.Equal("12/???", Shown("ProfileLifeList"));
        Assert.Equal("3", Shown("ProfileEquipLevel"));
        Assert.Equal("420 pts", Shown("ProfileHighScore"));
        Assert.Null(GameObject.Find("NoProfileInfo"));
        game.Do("click Kestrel");
        Assert.NotNull(GameObject.Find("NoProfileInfo"));
        Assert.Null(GameObject.Find("ProfileInfo"));
    }

    [Fact]
    public void RoomCodesMustHaveSixCharactersToJoinAndSixDigitsToCreate()
    {
        var game = new TestGame().Started();
        var join = GameObject.Find("JoinRoomButton").GetComponent<Button>();
        // The join button checks only length, so six letters enable it while five or seven digits
        // do not.
        foreach (var (code, enabled) in new[] { ("12345", false), ("123456", true), ("1234567", false), ("abcdef", true) })
        {
            game.Do("type RoomCodeField " + code);
            Assert.Equal(enabled, join.interactable);
        }

        var service = game.Main.Connection;
        string raised = null;
        service.OnError += m => raised = m;
        // Creating keeps only the digits and takes the first six, so 12-34-56 becomes 123456 and
        // 9876543 becomes 987654.
        foreach (var (given, code) in new[] { ("12-34-56", "123456"), ("9876543", "987654") })
        {
            var task = service.CreateRoom(given);
            Assert.True(game.Until(() => task.IsCompleted));
            Assert.Equal((code, Mode.Shared), (service.CurrentRoomCode, service.CurrentMode));
        }
        Assert.Null(raised);
        // Fewer than six digits after filtering (12a45 leaves four) is reported through OnError; a
        // five-character join gets the same message and leaves the mode at None.
        service.CreateRoom("12a45");
        Assert.Equal("Room code must be 6 digits.", raised);
        raised = null;
        service.JoinRoom("12345");
        Assert.Equal("Room code must be 6 digits.", raised);
        Assert.Equal(Mode.None, service.CurrentMode);
    }

    [Fact]
    public void ASwitchWhileAnotherRunsIsIgnoredAndModesFollowEachSwitch()
    {
        var game = new TestGame().Started();
        var service = game.Main.Connection;
        var stopped = Mode.Shared;
        service.OnSessionStopped += m => stopped = m;
        var create = service.CreateRoom("111222");
        // While the create runs the service is busy, so the join returns an already completed task
        // and the room stays 111222.
        Assert.True(service.IsBusy);
        var join = service.JoinRoom("333444");
        Assert.True(join.IsCompleted);
        Assert.True(game.Until(() => create.IsCompleted));
        Assert.Equal(("111222", Mode.Shared, Mode.Shared), (service.CurrentRoomCode, service.CurrentMode, service.PreviousMode));
        // After leaving, current and previous mode are both Single, and OnSessionStopped was last
        // raised with None.
        var leave = service.DisconnectToSingle();
        Assert.True(game.Until(() => leave.IsCompleted));
        Assert.Equal(Mode.None, stopped);
        Assert.Equal(("SINGLE", Mode.Single, Mode.Single), (service.CurrentRoomCode, service.CurrentMode, service.PreviousMode));
    }
}
