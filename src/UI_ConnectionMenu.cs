/*
 * Connection menu that mirrors the network manager. The test-room toggle forwards its value to the
 * manager, and the manager's room-ready and status events update the two labels. OnEnable and
 * OnDisable add and remove the same listeners in matching pairs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_ConnectionMenu : MonoBehaviour
{
    public NetworkManagerFusionVR networkManager;
    public TMP_Text roomIdText;
    public TMP_Text statusText;
    public Toggle toggle_TestRoom;

    private void OnEnable()
    {
        // The toggle listener is registered even without a manager, matching its unconditional
        // removal in OnDisable.
        toggle_TestRoom.onValueChanged.AddListener(SetTestRoomToggle);

        // Without a manager, the toggle keeps its authored state and the labels never update.
        if (!networkManager)
        {
            return;
        }

        //set button's "defaults"
        toggle_TestRoom.SetIsOnWithoutNotify(networkManager.ConnectByDefault);

        // The toggle was set without notify just before this, so its default does not echo back
        // into the manager.
        networkManager.OnRoomReady.AddListener(UpdateRoomId);
        networkManager.OnStatusChanged.AddListener(UpdateStatus);
    }

    private void SetTestRoomToggle(bool joinTestRoom)
    {
        networkManager?.SetTestRoomValue(joinTestRoom);
    }

    private void OnDisable()
    {
        toggle_TestRoom.onValueChanged.RemoveListener(SetTestRoomToggle);

        if (!networkManager)
        {
            return;
        }

        networkManager.OnRoomReady.RemoveListener(UpdateRoomId);
        networkManager.OnStatusChanged.RemoveListener(UpdateStatus);
    }

    private void UpdateRoomId(string roomId)
    {
        roomIdText.text = "Room ID: " + roomId;
    }

    private void UpdateStatus(string status)
    {
        statusText.text = "Status: " + status;
    }
}
