/*
 * Keeps the local user's platform ID and name and a dictionary of friends, reachable through the
 * static Instance set in Awake. Start applies editor defaults and raises OnUserLoaded. Init starts
 * the Oculus Platform SDK and sends async requests for the logged-in user and its friends, and
 * their callbacks replace the ID and fill the dictionary. UpdateClients fetches the friends again,
 * and GetFriendsInfos hands out a list copy.
 */
using Oculus.Platform;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendManager : MonoBehaviour
{
    public static FriendManager Instance;

    [SerializeField] private TextMeshProUGUI m_DebugText;

    /// <summary>
    /// Keyed by platform user ID, so repeated fetches replace entries instead of adding duplicates.
    /// </summary>
    private Dictionary<ulong, FriendDisplayData> mFriendsInfos = new Dictionary<ulong, FriendDisplayData>();

    [SerializeField]
    public long DefaultUseronPC = 9737617093012271;
    [SerializeField] string _defaultName = "Player One";

    public UnityEvent OnUserLoaded;

    [SerializeField] string platformID = "";
    [SerializeField] string platformDisplayName = "";

    public string PlatformID { get => platformID; }

    public string DisplayName { get => platformDisplayName; }
    public void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        Debug.Log($"[{GetType()}] Starting with dummy editor data ", this);
        // Sets the ID from the number field as text; a successful Init response later overwrites
        // only the ID, not the name.
        platformID = $"{DefaultUseronPC}";
        platformDisplayName = _defaultName;

        OnUserLoaded.Invoke();
    }
    public void Init()
    {
        Core.Initialize(null);


        Debug.Log($">>[{GetType()}] INIT FRIEND MANAGER", this);
        // On error the ID keeps its previous value and OnUserLoaded is not raised.
        Users.GetLoggedInUser().OnComplete((message) =>
        {
            Debug.Log($">>[{GetType()}] FRIEND MANAGER RESPONSE", this);

            if (message.IsError)
            {
                Debug.Log($">>[{GetType()}] Local User ID Error {message.Data?.ID}", this);

            }
            else
            {
                Debug.Log($">>[{GetType()}] Local User ID {message.Data.ID}", this);
                platformID = $"{message.Data.ID}";

                OnUserLoaded.Invoke();
            }
            m_DebugText.text = message.Data?.Presence;
        });

        Users.GetLoggedInUserFriends().OnComplete
            (
                msg =>
                {
                    if (msg.IsError)
                    {
                        m_DebugText.text = "LoggedinUserFriends Error";
                    }
                    if (msg.Data != null)
                    {
                        foreach (Oculus.Platform.Models.User friend in msg.Data)
                        {
                            AddFriend(friend.ID, friend);
                        }
                    }
                }
            );
    }

    /// <summary>
    /// Builds a fresh snapshot each time; when an ID is replaced, the old entry's userProfileData
    /// is not carried over.
    /// </summary>
    void AddFriend(ulong friendID, Oculus.Platform.Models.User friend)
    {
        if (!mFriendsInfos.ContainsKey(friendID))
        {
            mFriendsInfos.Add(friendID, new FriendDisplayData(friend.ID, friend.OculusID, friend.DisplayName, friend.ImageURL, friend.PresenceStatus, friend.Presence));
        }
        else
        {
            mFriendsInfos[friendID] = new FriendDisplayData(friend.ID, friend.OculusID, friend.DisplayName, friend.ImageURL, friend.PresenceStatus, friend.Presence);
        }
    }

    public void UpdateClients()
    {
        Users.GetLoggedInUserFriends().OnComplete(msg =>
        {
            // Friends absent from the new list stay in the dictionary; only RemoveClient drops
            // entries.
            if (msg.Data == null) return;
            foreach (Oculus.Platform.Models.User friend in msg.Data)
            {
                AddFriend(friend.ID, friend);
            }
        }
        );
    }

    public void RemoveClient(ulong friendID)
    {
        mFriendsInfos.Remove(friendID);
    }

    public List<FriendDisplayData> GetFriendsInfos()
    {
        // Returns a new list; the FriendDisplayData objects inside are the same ones stored here.
        return mFriendsInfos.Values.ToList();
    }
}
