/*
 * Fills the friends list from FriendManager, appending any test entries, and shows the first entry
 * in the detail display. The list is rebuilt at Start, on every enable and on each milestone
 * progress update.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu_PlayerProfiles : MonoBehaviour
{
    [SerializeField]
    private Button_PlayerProfile_Simple buttonPrefab;
    [SerializeField]
    private UIList m_list_Friends;

    public Display_PlayerProfile_Full detailDisplay;

    [SerializeField]
    TestFriendsList testFriendsList;

    void Start()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.AddListener(Setup);
        Setup();
    }

    private void OnEnable()
    {
        Setup();
    }

    public void Setup()
    {
        // Without a FriendManager the list is left as it was.
        if (FriendManager.Instance == null)
            return;

        List<FriendDisplayData> friendDisplayDataList = FriendManager.Instance.GetFriendsInfos();
        if (testFriendsList != null && testFriendsList.friendDisplayDatas.Count > 0)
        {
            // Test entries are appended after the real friends, so when at least one real friend
            // exists, that friend is the one shown in detail.
            friendDisplayDataList.AddRange(testFriendsList.friendDisplayDatas);
        }
       
        // Passing null means the buttons get no selection handler from this menu.
        m_list_Friends.PopulateList<FriendDisplayData, Button_PlayerProfile_Simple>(friendDisplayDataList, buttonPrefab.gameObject, null);
        if (friendDisplayDataList.Count > 0)
        {
            SetDetailDisplay(friendDisplayDataList[0]);
        }
    }

    public void SetDetailDisplay(FriendDisplayData targetData)
    {
        detailDisplay.SetData(targetData, null);
    }

}
