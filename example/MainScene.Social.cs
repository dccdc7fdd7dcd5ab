// Social: the room menu (create, join by code, leave), spawn points, the avatar, a networked name tag, friends with their
// invite buttons and join pop-up, player profiles with test friends, the network status label, the connection menu with
// its network manager, and the session coordinator with its matchmaking.
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Meta.XR.MultiplayerBlocks.Fusion;
using Oculus.Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    /// <summary>
    /// Room name the JoinOnlineRoom button passes to the coordinator.
    /// </summary>
    public const string CoordinatorRoom = "BIRDERS";
    public Menu_Social SocialMenu;
    public NetworkSessionCoordinator Coordinator;
    public NetworkManagerFusionVR NetworkManager;
    public TestFriendsList TestFriends;

    static TMP_Text SocialText(string name, Transform parent, bool echo = false)
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        if (echo) t.gameObject.AddComponent<ConsoleEcho>();
        return t;
    }

    static Button SocialButton(string name, Transform parent, Object target, string method, params object[] args)
    {
        var b = Add<Button>(name, parent);
        b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    /// <summary>
    /// A section root that gets a ConsoleEcho only when a shown text is given. The create and error
    /// sections carry none themselves, while their child texts may.
    /// </summary>
    static GameObject SocialSection(string name, Transform parent, string shown)
    {
        var go = Obj(name, parent);
        if (shown != null) go.AddComponent<ConsoleEcho>().Shown = shown;
        return go;
    }

    partial void BuildSocial()
    {
        // The runner prefab comes from Connection, which must already be set. The status label's
        // listener, the network manager and the coordinator all get this same prefab.
        var runner = (NetworkRunner)Get(Connection, "runnerPrefab");
        var social = Obj("Social", UI.transform);

        // The room menu and its sections.
        SocialMenu = Add<Menu_Social>("Menu_Social", social.transform);
        var m = SocialMenu.transform;
        // Each section root is listed once in sectionEntries below under its SocialSection key.
        var join = SocialSection("JoinRoomSection", m, "The join-room section is shown.");
        var create = SocialSection("CreateRoomSection", m, null);
        var online = SocialSection("OnlineSection", m, "The online section is shown.");
        var loading = SocialSection("LoadingSection", m, "Connecting...");
        var error = SocialSection("ErrorSection", m, null);
        var field = Add<TMP_InputField>("RoomCodeField", join.transform);
        var joinButton = SocialButton("JoinRoomButton", join.transform, SocialMenu, "JoinRoomFromInput");
        var nat = Add<Toggle>("NatToggle", join.transform);
        SocialButton("CreateRoomButton", create.transform, SocialMenu, "CreateNewRoom");
        SocialButton("LeaveRoomButton", online.transform, SocialMenu, "TerminateSession");
        Set(SocialMenu, "joinRoomInputField", field);
        Set(SocialMenu, "b_joinButton", joinButton);
        Set(SocialMenu, "nat_toggle", nat);
        Set(SocialMenu, "onlineRoomNameText", SocialText("RoomName", online.transform, true));
        Set(SocialMenu, "ErrorText", SocialText("SocialError", error.transform, true));
        // Maps each SocialSection key to its root object, one entry per section made above.
        Set(SocialMenu, "sectionEntries", new List<Menu_Social.SectionEntry>
        {
            new Menu_Social.SectionEntry { Key = Menu_Social.SocialSection.JoinRoom, Root = join },
            new Menu_Social.SectionEntry { Key = Menu_Social.SocialSection.CreateRoom, Root = create },
            new Menu_Social.SectionEntry { Key = Menu_Social.SocialSection.Online, Root = online },
            new Menu_Social.SectionEntry { Key = Menu_Social.SocialSection.Loading, Root = loading },
            new Menu_Social.SectionEntry { Key = Menu_Social.SocialSection.ErrorSection, Root = error },
        });

        // Where a session puts the player: the n-th player of a room at the n-th target.
        var spawner = Add<PlayerSpawner>("PlayerSpawner");
        // Four targets in a row along x at 0, 2, 4 and 6, all at z 5, turned 180 degrees about y
        // to face negative z; the fourth is at (6, 0, 5).
        for (int i = 0; i < 4; i++)
        {
            var target = Add<PlayerSpawnerTarget>("SpawnTarget" + i, spawner.transform);
            target.transform.position = new Vector3(i * 2f, 0f, 5f);
            target.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
        Set(spawner, "localPlayerRig", Player);
        Set(spawner, "localPlayerUI", UI);

        // The avatar, spawned on each session, and a name tag spawned with the session's objects.
        var avatars = Add<AvatarSpawnerFusion>("AvatarSpawner", Managers.transform);
        // The AvatarHandler is tied to the spawner made just before it.
        Set(Add<AvatarHandler>("AvatarHandler", Managers.transform), "avatarSpawner", avatars);
        var tag = Prefab("NameTag");
        var tagObject = tag.AddComponent<NetworkObject>();
        // The name tag's text echoes to the console.
        Set(tag.AddComponent<UI_NameTag>(), "nameText", SocialText("NameTagText", tag.transform, true));
        // Append builds a new array with the name tag's NetworkObject at the end, keeping the
        // objects already listed, and writes it back.
        Set(GameManager, "joinRoomObjects", ((NetworkObject[])Get(GameManager, "joinRoomObjects")).Append(tagObject).ToArray());

        // Friends: the platform's friends (placeholders on the platform stand-in), fetched once the game systems start.
        Users.AddFriend(1001, "robin_oc", "Robin");
        Users.AddFriend(1002, "wren_oc", "Wren");
        // A FriendManager must already exist in the scene, since the next lines set a field on it
        // and wire its Init.
        var friendManager = Object.FindFirstObjectByType<FriendManager>();
        Set(friendManager, "m_DebugText", SocialText("FriendPresence", friendManager.transform));
        GameManager.OnGameStarted.AddPersistentListener(friendManager, "Init");

        var invite = Prefab("FriendInvite");
        var inviteButton = invite.AddComponent<Button>();
        var inviteDisplay = invite.AddComponent<FriendDisplayInviteButton>();
        Set(inviteDisplay, "m_OculusIdTMP", SocialText("FriendName", invite.transform));
        Set(inviteDisplay, "m_IconImage", Add<Image>("Icon", invite.transform));
        // The invite row's own Button is the one stored as its join button.
        Set(inviteDisplay, "m_JoinButton", inviteButton);
        var popUp = Prefab("JoinPopUp");
        popUp.AddComponent<ConsoleEcho>().Shown = "The join pop-up is open.";
        var popUpMenu = popUp.AddComponent<JoinPopUpMenu>();
        Set(popUpMenu, "m_JoinFreindTMP", SocialText("JoinFriendName", popUp.transform, true));
        SocialButton("ClosePopUp", popUp.transform, popUpMenu, "Close");

        // Here SocialMenu names the type, not the Menu_Social field of the same name, since a
        // generic argument is read as a type.
        var friends = Add<SocialMenu>("FriendsPanel", social.transform);
        friends.FriendDisplayInviteButtonPrefab = invite;
        friends.JoinPopMenuPrefab = popUp;
        friends.FriendDisplayInvitesContainer = Obj("FriendInvites", friends.transform);
        friends.JoinMenuSpawnPoint = Obj("JoinPopUpPoint", friends.transform);
        SocialButton("FriendsButton", social.transform, friends, "Show");

        // Player profiles: the friends and the test friends, one in detail.
        TestFriends = Asset<TestFriendsList>("Dummy Friend Data");
        // Only the first test friend gets userProfileData (life list 12, equipment level 3, top
        // bird score 420); the second is left without.
        var heron = new FriendDisplayData(2001, "heron_oc", "Heron", "", UserPresenceStatus.Online, "");
        heron.userProfileData = new UserProfileData { lifeList = 12, equipmentLevel = 3, highestScore = new PhotoData { PhotoScore = new PhotoScore { MainBirdScore = new BirdScore { TotalScore = 420 } } } };
        TestFriends.friendDisplayDatas.Add(heron);
        TestFriends.friendDisplayDatas.Add(new FriendDisplayData(2002, "kestrel_oc", "Kestrel", "", UserPresenceStatus.Unknown, ""));

        var profileButton = Prefab("ProfileButton");
        profileButton.AddComponent<Button>();
        var simple = profileButton.AddComponent<Button_PlayerProfile_Simple>();
        Set(simple, "_displayName", SocialText("ProfileName", profileButton.transform));

        var profiles = Obj("Menu_PlayerProfiles", social.transform, false);
        var detail = Add<Display_PlayerProfile_Full>("ProfileDetail", profiles.transform);
        Set(detail, "_username", SocialText("ProfileUsername", detail.transform, true));
        var info = Obj("ProfileInfo", detail.transform);
        Set(detail, "t_lifelist", SocialText("ProfileLifeList", info.transform, true));
        Set(detail, "t_equipLevel", SocialText("ProfileEquipLevel", info.transform, true));
        Set(detail, "t_highScore", SocialText("ProfileHighScore", info.transform, true));
        var noInfo = SocialSection("NoProfileInfo", detail.transform, "No profile data for this player.");
        Set(detail, "PlayerInfoTrue", info);
        Set(detail, "PlayerInfoFalse", noInfo);
        var list = profiles.AddComponent<UIList>();
        Set(list, "contentParent", Obj("ProfileList", profiles.transform).transform);
        var profilesMenu = profiles.AddComponent<Menu_PlayerProfiles>();
        Set(profilesMenu, "buttonPrefab", simple);
        Set(profilesMenu, "m_list_Friends", list);
        Set(profilesMenu, "testFriendsList", TestFriends);
        profilesMenu.detailDisplay = detail;
        // The button calls GameObject.SetActive(true) on the profiles object.
        SocialButton("PlayerProfilesButton", social.transform, profiles, "SetActive", true);

        // The network status label, handed each runner the connection service starts.
        var status = SocialText("NetworkStatus", social.transform, true);
        // NetworkStatusVisual goes on the echoing label's own object.
        var statusVisual = status.gameObject.AddComponent<NetworkStatusVisual>();
        // The listener is persisted on the prefab's NetworkEvents, so each runner instantiated
        // from that prefab carries it to the status label.
        runner.GetComponent<NetworkEvents>().OnConnectedToServer.AddPersistentListener(statusVisual, "SetNetworkRunnerReference");

        // The connection menu with its network manager, which starts the scene's own runner.
        var managerGo = Obj("NetworkManagerFusionVR", Managers.transform);
        NetworkManager = managerGo.AddComponent<NetworkManagerFusionVR>();
        // The manager is given the same runner prefab, while the SceneRunner child carries a
        // runner and scene manager of its own.
        Set(NetworkManager, "networkRunnerPrefab", runner);
        var sceneRunner = Obj("SceneRunner", managerGo.transform);
        sceneRunner.AddComponent<NetworkRunner>();
        sceneRunner.AddComponent<NetworkSceneManagerDefault>();
        var connectionMenu = Obj("UI_ConnectionMenu", social.transform);
        var menu = connectionMenu.AddComponent<UI_ConnectionMenu>();
        menu.networkManager = NetworkManager;
        menu.roomIdText = SocialText("RoomId", connectionMenu.transform, true);
        menu.statusText = SocialText("ConnectionStatus", connectionMenu.transform, true);
        menu.toggle_TestRoom = Add<Toggle>("TestRoomToggle", connectionMenu.transform);
        // The connect button calls StartOnlineProcess on the network manager; the menu holds that
        // manager, its texts and the test-room toggle.
        SocialButton("ConnectOnline", connectionMenu.transform, NetworkManager, "StartOnlineProcess");

        // The session coordinator and the matchmaking it runs rooms through.
        var coordinatorGo = Obj("SessionCoordinator", Managers.transform);
        // Matchmaking is added to the same object before the coordinator and assigned to it below.
        var matchmaking = coordinatorGo.AddComponent<CustomMatchmakingFusion>();
        Coordinator = coordinatorGo.AddComponent<NetworkSessionCoordinator>();
        // With dontDestroyOnLoad false the coordinator stays part of this scene.
        Set(Coordinator, "dontDestroyOnLoad", false);
        Set(Coordinator, "singleRunnerPrefab", runner);
        Set(Coordinator, "customMatchmaking", matchmaking);
        Set(GameManager, "sessionCoordinator", Coordinator);
        // Each coordinator event prints one console line: a started session with its kind and
        // token, a stop, or an error message.
        Coordinator.OnSessionStarted += (kind, r, token) => ConsoleInput.Output($"[coordinator] {kind} session started ({token})");
        Coordinator.OnSessionStopped += () => ConsoleInput.Output("[coordinator] session stopped");
        Coordinator.OnError += message => ConsoleInput.Output($"[coordinator] error: {message}");
        var panel = Obj("CoordinatorPanel", social.transform);
        SocialButton("SoloSession", panel.transform, Coordinator, "StartSingleAsync");
        // The four nulls are persisted as the listener's arguments; the join button passes the
        // room constant and one null.
        SocialButton("HostOnlineRoom", panel.transform, Coordinator, "CreateOnlineRoomAsync", null, null, null, null);
        SocialButton("JoinOnlineRoom", panel.transform, Coordinator, "JoinOnlineRoomAsync", CoordinatorRoom, null);
        SocialButton("LeaveOnlineRoom", panel.transform, Coordinator, "LeaveOnlineAndReturnToSingleAsync");
    }
}
