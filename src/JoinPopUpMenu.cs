/*
 * Pop-up naming the friend to join: Init stores the data and shows its display name, and Close
 * destroys the pop-up's GameObject.
 */
using TMPro;
using UnityEngine;

public class JoinPopUpMenu : MonoBehaviour
{

    [SerializeField] TextMeshProUGUI m_JoinFreindTMP;

    FriendDisplayData mDisplayData;

    public void Init( FriendDisplayData friendData)
    {
        mDisplayData = friendData;
        m_JoinFreindTMP.text = friendData.DisplayName;


    }

    public void Close()
    {
        Destroy(gameObject);
    }

}
