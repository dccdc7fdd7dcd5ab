/*
 * One friend entry in the social menu: Init stores the menu and data, shows the Oculus ID, and
 * wires the join button so a click asks the menu to show a join prompt.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendDisplayInviteButton : MonoBehaviour
{
    private SocialMenu mSocialMenu;
    private FriendDisplayData mDisplayData;



    [SerializeField] private TextMeshProUGUI m_OculusIdTMP;
    [SerializeField] private Image m_IconImage;
    [SerializeField] private Button m_JoinButton;

    public void Init(FriendDisplayData data, SocialMenu menu)
    {
        mSocialMenu = menu;
        mDisplayData = data;
        SetAvatarDisplayName(data.OculusID);

        // The lambda reads the field at click time, so data swapped in by UpdateFriendDisplayData
        // is what the join menu receives.
        m_JoinButton.onClick.AddListener(() => AttemptFriendJoin(mDisplayData));
    }

    public void UpdateFriendDisplayData(FriendDisplayData data)
    {
        mDisplayData = data;
        SetAvatarDisplayName(data.OculusID);
    }

    public void AttemptFriendJoin(FriendDisplayData data)
    {
        mSocialMenu.ShowJoinMenu(data);
    }

    public void AttemptFriendInvite()
    {
        
    }

    public void SetAvatarDisplayName(string name)
    {
        m_OculusIdTMP.text = name;
    }
}
