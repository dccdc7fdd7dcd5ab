/*
 * Shows one friend's display name in a list and, when its Button is clicked, passes that friend's
 * data to the enclosing Menu_PlayerProfiles for its detail view. SetData stores the data and finds
 * the menu; until SetData has run, a click does nothing.
 */
using Oculus.Interaction;
using UnityEngine;
using UnityEngine.UI;

public class Button_PlayerProfile_Simple : MonoBehaviour, IUIListElement<FriendDisplayData>
{
    [SerializeField] private TMPro.TMP_Text _displayName;

    private FriendDisplayData friendDisplayData;
    private Menu_PlayerProfiles parentMenu;
    private Button button;

    public UnityEngine.Events.UnityEvent<UserProfileData>OnProfileSelected;
    void Awake()
    {
        button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        // Adding the listener here and removing it in OnDisable keeps exactly one listener across
        // repeated enable and disable cycles.
        button.onClick.AddListener(OnProfileClicked);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnProfileClicked);
    }

    public void SetData(FriendDisplayData data, System.Action<FriendDisplayData> callback = null)
    {
        if (!parentMenu)
        {
            // The search runs only while no menu is cached, so later SetData calls reuse the first
            // result.
            parentMenu=GetComponentInParent<Menu_PlayerProfiles>();
        }
        friendDisplayData = data;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        _displayName.text = friendDisplayData.DisplayName;
    }

    public void OnProfileClicked()
    {
        if (friendDisplayData != null)
        {
            parentMenu?.SetDetailDisplay(friendDisplayData);
        }
    }

    public void ClearData()
    {
    }
}
