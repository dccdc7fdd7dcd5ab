/*
 * Shows a friend's profile. The name is always shown; when profile data is present, the life list
 * count, equipment level and highest photo score are shown too. Two GameObjects switch between the
 * layout with info and the layout without it. SetData stores the friend and redraws, and a null
 * friend leaves everything as it was.
 */
using System;
using Fusion;
using TMPro;
using UnityEngine;

public class Display_PlayerProfile_Full : MonoBehaviour, IUIListElement<FriendDisplayData>
{
    [SerializeField] private TMP_Text _username;
    [SerializeField] private TMP_Text t_lifelist;
    [SerializeField] private TMP_Text t_equipLevel;
    [SerializeField] private TMP_Text t_highScore;

    private FriendDisplayData friendData;

    [SerializeField] private bool hasPlayerInfo;
    [SerializeField] private GameObject PlayerInfoTrue;
    [SerializeField] private GameObject PlayerInfoFalse;

    public void ClearData()
    {
        
    }

    public void SetData(FriendDisplayData data, Action<FriendDisplayData> callback = null)
    {
        friendData = data;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        if (friendData == null)
        {
            return;
        }

        _username.text = friendData.DisplayName;
        // hasPlayerInfo is serialized but overwritten on every redraw, so the inspector shows only
        // the latest result.
        hasPlayerInfo = friendData.userProfileData != null;
        
        PlayerInfoTrue.SetActive(hasPlayerInfo);
        PlayerInfoFalse.SetActive(!hasPlayerInfo);
        
        
        if (hasPlayerInfo)
        {
            // The total is shown as "???", for example "12/???".
            t_lifelist.text = $"{friendData.userProfileData.lifeList}/???";
            t_equipLevel.text = $"{friendData.userProfileData.equipmentLevel}";
            // The score is the main bird's total in the best photo, for example "340 pts"; every
            // object along this chain must be present.
            t_highScore.text = $"{friendData.userProfileData.highestScore.PhotoScore.MainBirdScore.TotalScore} pts";
        }
    }
    
    

}
