/*
 * Drives the online play panel: creating a room, joining one by code and leaving it, all through
 * the scene's BirdseedConnectionService. Each action sets a busy flag, shows the loading section
 * and awaits the service. It then redraws from the service's state, or on an exception shows the
 * disconnected and error sections. Service events for ready sessions, stopped sessions and errors
 * are hooked only while the menu is enabled. The visible sections come from a flags mask matched
 * against an inspector list of section roots.
 */
using Fusion;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Menu_Social : MenuBase
{
    /// <summary>
    /// Flags let one mask show several sections at once, as JoinRoom | CreateRoom does for the
    /// disconnected state.
    /// </summary>
    [System.Flags]
    [System.Serializable]
    public enum SocialSection
    {
        None = 0,
        JoinRoom = 1 << 0,
        CreateRoom = 1 << 1,
        Online = 1 << 2,
        Loading = 1 << 3,
        ErrorSection = 1 << 4
    }

    [System.Serializable]
    public struct SectionEntry
    {
        public SocialSection Key;
        public GameObject Root;
    }

    [Header("Room Defaults")]
    [SerializeField] private string lobbyName = "MainLobby";
    [SerializeField] private int maxPlayers = 4;
    [SerializeField] private bool createPrivateRoom = true;

    [Header("Error UI")]
    [SerializeField] private TMP_Text ErrorText;

    [Header("Join UI")]
    [SerializeField] private TMP_InputField joinRoomInputField;

    [Header("Online UI")]
    [SerializeField] private TMP_Text onlineRoomNameText;

    [Header("Sections Map")]
    [SerializeField] private List<SectionEntry> sectionEntries = new();

    /// <summary>
    /// Exact length a typed code needs before the join button is enabled; with 6, "12345" leaves it
    /// disabled and "123456" enables it.
    /// </summary>
    [SerializeField]
    int roomCodeLenght = 6;

    [SerializeField] Button b_joinButton;

    private Dictionary<SocialSection, GameObject> _sections;
    /// <summary>
    /// Shared by the three async actions, so only one create, join or disconnect runs at a time; a
    /// press during another action returns at once.
    /// </summary>
    private bool _busy;

    private BirdseedConnectionService connectionService;

    protected override void Awake()
    {
        base.Awake();
        // Looked up once; if none exists, each action shows an error and hooking events does
        // nothing.
        connectionService = FindFirstObjectByType<BirdseedConnectionService>();
        // Sets the toggle to the serialized default without firing onValueChanged; later changes
        // reach _natPunchTrough through SetNatValue.
        nat_toggle.SetIsOnWithoutNotify(_natPunchTrough);
        nat_toggle.onValueChanged.AddListener(SetNatValue);
        // The lookup is built before ShowDisconnectedState so that call has section roots to
        // switch.
        BuildSectionLookup();
        ShowDisconnectedState();
        ClearError();
    }

    [SerializeField] Toggle nat_toggle;
    [SerializeField] bool _natPunchTrough = true;
    private void SetNatValue(bool natPunchThrough)
    {
        _natPunchTrough = natPunchThrough;
    }

    protected void Start()
    {
        joinRoomInputField.onValueChanged.AddListener(CheckValueForJoinRoom);
    }

    private void CheckValueForJoinRoom(string roomCode)
    {
        b_joinButton.interactable = (roomCode.Length == roomCodeLenght);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-checks text already in the field, since the listener fires only on changes.
        CheckValueForJoinRoom(joinRoomInputField.text);
        HookServiceEvents(true);
        // Redraws on enable so the panel matches a session that changed while the menu was
        // disabled.
        RefreshUIFromServiceState();
    }

    protected override void OnDisable()
    {
        HookServiceEvents(false);
        base.OnDisable();
    }

    private void HookServiceEvents(bool hook)
    {
        if (connectionService == null) return;

        if (hook)
        {
            connectionService.OnSessionReady += HandleSessionReady;
            connectionService.OnSessionStopped += HandleSessionStopped;
            connectionService.OnError += HandleServiceError;
        }
        else
        {
            connectionService.OnSessionReady -= HandleSessionReady;
            connectionService.OnSessionStopped -= HandleSessionStopped;
            connectionService.OnError -= HandleServiceError;
        }
    }

    // ----------------------------
    // Public UI entry points
    // ----------------------------
    public void CreateNewRoom()
    {
        CreateRoomViaInput();
    }

    /// <summary>
    /// As an async void method it cannot be awaited by callers, so every exception from CreateRoom
    /// is handled inside it.
    /// </summary>
    private async void CreateRoomViaInput()
    {
        if (_busy) return;

        if (connectionService == null)
        {
            ShowError("BirdseedConnectionService not found in scene.");
            return;
        }

        try
        {
            _busy = true;
            ClearError();
            ShowLoadingState();

            await connectionService.CreateRoom();

            // Success is not taken to mean online; the UI is read back from the service, which may
            // still be busy or not in Shared mode.
            RefreshUIFromServiceState();
        }
        catch (Exception ex)
        {
            ShowDisconnectedState();
            ShowError("Create room failed: " + ex.Message);
        }
        finally
        {
            // Cleared in finally so a failed call cannot leave every later action ignored.
            _busy = false;
        }
    }

    public void JoinRoomFromInput()
    {
        JoinRoomByCode(joinRoomInputField != null ? joinRoomInputField.text : string.Empty);
    }

    public async void JoinRoomByCode(string roomCode)
    {
        if (_busy) return;

        if (connectionService == null)
        {
            ShowError("BirdseedConnectionService not found in scene.");
            return;
        }

        // Null becomes empty and whitespace is trimmed, so "  ABC123 " joins as "ABC123" and "   "
        // shows the notification instead.
        roomCode = (roomCode ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(roomCode))
        {
            NotificationSystem.Show(new NotificationData("Please Enter a Room Code", "", 3f, NotificationType.Normal));
            return;
        }

        try
        {
            _busy = true;
            ClearError();
            ShowLoadingState();

            await connectionService.JoinRoom(roomCode, lobbyName, _natPunchTrough);

            RefreshUIFromServiceState();
        }
        catch (Exception ex)
        {
            ShowDisconnectedState();
            ShowError("Join failed: " + ex.Message);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// The int is written in plain decimal, so 42 becomes "42"; JoinRoomByCode applies no length
    /// check, only the join button does.
    /// </summary>
    public void InsertRoomCodeAndConnect(int roomCode)
    {
        InsertRoomCode(roomCode);
        JoinRoomByCode($"{roomCode}");
    }

    public void InsertRoomCode(int roomCode)
    {
        joinRoomInputField.text = $"{roomCode}";
    }

    public async void TerminateSession()
    {
        if (_busy) return;

        if (connectionService == null)
        {
            ShowError("BirdseedConnectionService not found in scene.");
            return;
        }

        try
        {
            _busy = true;
            ClearError();
            ShowLoadingState();

            await connectionService.DisconnectToSingle();
            RefreshUIFromServiceState();
        }
        catch (Exception ex)
        {
            ShowDisconnectedState();
            ShowError("Disconnect failed: " + ex.Message);
        }
        finally
        {
            _busy = false;
        }
    }

    // ----------------------------
    // Connection service event handlers
    // ----------------------------
    private void HandleSessionReady(
        BirdseedConnectionService.Mode current,
        BirdseedConnectionService.Mode previous,
        NetworkRunner runner,
        string roomCode)
    {
        // Any mode other than Shared reported as ready is shown as disconnected.
        if (current == BirdseedConnectionService.Mode.Shared)
        {
            ShowOnlineState(roomCode);
        }
        else
        {
            ShowDisconnectedState();
        }
    }

    private void HandleSessionStopped(BirdseedConnectionService.Mode mode)
    {
        ShowDisconnectedState();
    }

    private void HandleServiceError(string message)
    {
        ShowError(message);
    }

    // ----------------------------
    // UI state
    // ----------------------------
    private void RefreshUIFromServiceState()
    {
        if (connectionService == null)
        {
            ShowDisconnectedState();
            return;
        }

        // While the service is busy the loading section stays up rather than showing an
        // intermediate state.
        if (connectionService.IsBusy)
        {
            ShowLoadingState();
            return;
        }

        if (connectionService.CurrentMode == BirdseedConnectionService.Mode.Shared)
        {
            // A null room code shows as an empty label.
            ShowOnlineState(connectionService.CurrentRoomCode ?? "");
        }
        else
        {
            ShowDisconnectedState();
        }
    }

    private void ShowLoadingState()
    {
        ShowSections(SocialSection.Loading);
        // The mask already hid the error section; this also empties the error text.
        ClearError();
    }

    private void ShowOnlineState(string roomToken)
    {
        ShowSections(SocialSection.Online);

        if (onlineRoomNameText != null)
            onlineRoomNameText.text = roomToken ?? "";

        ClearError();
    }

    private void ShowDisconnectedState()
    {
        ShowSections(SocialSection.JoinRoom | SocialSection.CreateRoom);

        if (onlineRoomNameText != null)
            onlineRoomNameText.text = "";

        ClearError();
    }

    private void ShowError(string msg)
    {
        // The mask holds only ErrorSection, so the error replaces every other section until the
        // next state change hides it.
        ShowSections(SocialSection.ErrorSection);

        if (ErrorText != null)
        {
            ErrorText.text = msg;
        }
    }

    private void ClearError()
    {
        if (ErrorText != null)
        {
            ErrorText.text = string.Empty;
        }

        // Hides the error root directly so callers need not switch the other sections.
        var errorGo = GetSectionGo(SocialSection.ErrorSection);
        if (errorGo != null)
            errorGo.SetActive(false);
    }

    // ----------------------------
    // Section visibility helpers
    // ----------------------------
    private void BuildSectionLookup()
    {
        _sections = new Dictionary<SocialSection, GameObject>();

        foreach (var entry in sectionEntries)
        {
            if (entry.Root == null)
                continue;

            // A later entry with the same key replaces an earlier one; entries without a root are
            // skipped, so that section is never shown.
            _sections[entry.Key] = entry.Root;
        }
    }

    private GameObject GetSectionGo(SocialSection key)
    {
        // Built lazily too, in case a helper runs before Awake has built it.
        if (_sections == null) BuildSectionLookup();
        _sections.TryGetValue(key, out var go);
        return go;
    }

    private void ShowSections(SocialSection active)
    {
        if (_sections == null) BuildSectionLookup();

        foreach (var kvp in _sections)
        {
            // A section shows when its key shares any bit with the mask: JoinRoom|CreateRoom (3)
            // against CreateRoom (2) gives 2, so it shows, while against Online (4) it gives 0; a
            // key of None never shows.
            bool show = (active & kvp.Key) != 0;
            if (kvp.Value != null)
                kvp.Value.SetActive(show);
        }
    }
}
