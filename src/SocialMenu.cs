/*
 * Builds invite buttons for the friends that FriendManager reports, keyed by each friend's
 * ULongID, and opens a join pop-up for a chosen friend. The first Show only builds the list. Later
 * calls ask FriendManager to update and then go through the friends again, updating existing
 * buttons in place and adding buttons for new friends.
 */
using Meta.XR.MultiplayerBlocks.Fusion;
using System.Collections.Generic;
using UnityEngine;

public class SocialMenu : MonoBehaviour
{
    private Dictionary<ulong, FriendDisplayInviteButton> mInviteButtons = new Dictionary<ulong, FriendDisplayInviteButton>();

    public GameObject FriendDisplayInviteButtonPrefab;
    public GameObject JoinPopMenuPrefab;
    public GameObject FriendDisplayInvitesContainer;
    public GameObject JoinMenuSpawnPoint;
    private bool mHasInit;
    public void Show()
    {
        // The first call builds the list without calling UpdateClients; only later calls refresh.
        if (!mHasInit)
        {
            Init();
            mHasInit = true;
            return;
        }
        Refresh();
    }
    public void Init()
    {
        var friends = FriendManager.Instance.GetFriendsInfos();

        foreach (var friend in friends)
        {
            AddFriendDisplayInviteButton(friend);
        }
    }

    public void Refresh()
    {
        // Unlike Init, this updates FriendManager's client data before reading the friends.
        FriendManager.Instance.UpdateClients();
        var friends = FriendManager.Instance.GetFriendsInfos();

        foreach (var friend in friends)
        {
            AddFriendDisplayInviteButton(friend);
        }
    }

    /// <summary>
    /// A friend who is already shown keeps their button and only receives the new data; this method
    /// adds or updates entries and never removes them.
    /// </summary>
    public void AddFriendDisplayInviteButton(FriendDisplayData friendData)
    {
        if (mInviteButtons.ContainsKey(friendData.ULongID))
        {
            mInviteButtons[friendData.ULongID].UpdateFriendDisplayData(friendData);
            return;
        }

        GameObject buttonGo = Instantiate(FriendDisplayInviteButtonPrefab, FriendDisplayInvitesContainer.transform);
        FriendDisplayInviteButton inviteButton = buttonGo.GetComponent<FriendDisplayInviteButton>();
        inviteButton.Init(friendData, this);
        mInviteButtons.Add(friendData.ULongID, inviteButton);
    }

    public void ShowJoinMenu(FriendDisplayData data)
    {
        // Each call instantiates a new pop-up under the spawn point.
        GameObject popGo = Instantiate(JoinPopMenuPrefab, JoinMenuSpawnPoint.transform);
        JoinPopUpMenu pop = popGo.GetComponent<JoinPopUpMenu>();
        pop.Init(data);
    }

    public void ShowAllowMenu(FriendDisplayData data)
    {

    }
}
