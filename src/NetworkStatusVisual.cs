/*
 * Shows the runner's connection state in a TMP label. SetNetworkRunnerReference hooks the runner's
 * connect and shutdown events. The text changes only when those events fire, and every status goes
 * through printFormat.
 */
using Fusion;
using UnityEngine;

using TMPro;


public class NetworkStatusVisual : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private string printFormat = "Status: {0}";


    private NetworkRunner runnerRef;
    private NetworkEvents events;
    
    private void Awake()
    {
        // Overwrites any inspector reference with the TMP_Text on this same object.
        text = GetComponent<TMP_Text>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetNetworkRunnerReference(NetworkRunner value)
    {
        runnerRef = value;
        Debug.Log($"[{GetType()}] Recieving Network runner ref", this);
        
        if (runnerRef != null)
        {
            // Listeners attach to the runner's NetworkEvents component; a null runner only clears
            // the cached events.
            events = runnerRef.GetComponent<NetworkEvents>();
            
            events.OnConnectedToServer.AddListener(HandleStatusUpdated);
            events.OnShutdown.AddListener(HandleDisconnect);

        }
        else
        {
            events = null;
        }

    }

    private void HandleDisconnect(NetworkRunner runner, ShutdownReason reason)
    {
        UpdateText("Disconnect " + reason.ToString());
    }

    public void HandleStatusUpdated(NetworkRunner runner)
    {

        // In shared mode every peer is a client, so the master client is left to the check below.
        if (runner.IsClient && !runner.IsSharedModeMasterClient)
        {
            UpdateText("Client");
            return;
        }

        if (runner.IsSharedModeMasterClient)
        {
            // Example: the shared-mode master client shows "Status: Shared - Master" with the
            // default format.
            UpdateText("Shared - Master");
            return;
        }

        // Any other connected peer shows its PeerMode from the runner config.
        UpdateText("Connected " + runner.Config.PeerMode);

    }

    private void UpdateText(string status)
    {
        // printFormat's {0} receives the status, so the default gives "Status: Client".
        text.text = string.Format(printFormat, status);
    }
}
