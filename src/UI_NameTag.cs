using TMPro;
using Fusion;
using Oculus.Platform;
using Oculus.Platform.Models;
using UnityEngine;

/// <summary>
/// Shows the player's platform display name; the name is networked so every peer can read it.
/// </summary>
public class UI_NameTag : NetworkBehaviour
{
    [SerializeField] private TMP_Text nameText;
    [Networked] string PlayerDisplayName { get; set; }

    public override void Spawned()
    {
        if (Core.IsInitialized())
        {
            Debug.Log("Core Initialized", this);

            // Only the owning player fetches its user, since each peer would otherwise report its
            // own name.
            if (HasStateAuthority)
            {
                Users.GetLoggedInUser().OnComplete(HandleLoggedUser);
            }
        }
        else
        {
            Debug.Log(">>>>No core", this);
            // When Core starts here, the lookup keeps the same authority check.
            Core.Initialize(null);
            if (HasStateAuthority)
            {
                Users.GetLoggedInUser().OnComplete(HandleLoggedUser);          
            }
        }
    }

    // Receives the data on the logged user
    private void HandleLoggedUser(Message<User> message)
    {
        // A failed request carries no user, so the tag keeps its text.
        if (message.IsError)
        {
            return;
        }

        Debug.Log(">>>Setting name to " + message.Data.DisplayName, this);
        // The RPC goes to the state authority; the local text update uses whatever
        // PlayerDisplayName holds now.
        RPC_SetPlayerName(message.Data.DisplayName);
        UpdateNameTag();
    }

    // Executes the function on the state authority
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_SetPlayerName(string displayName)
    {
        PlayerDisplayName = displayName;
        Debug.Log(">>> RPC " + displayName, this);
        UpdateNameTag();
    }

    // Change the text if its not set
    private void UpdateNameTag()
    {
        // Covers the gap before the networked name arrives.
        if (string.IsNullOrEmpty(PlayerDisplayName))
        {
            nameText.text = "No Name";
        }
        else
        {
            nameText.text = PlayerDisplayName;
        }
    }
}
