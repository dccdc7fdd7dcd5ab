/*
 * Serializable snapshot of one friend as shown in the social UI, which FriendManager fills from a
 * platform user and the invite button and join pop-up read.
 */
using Oculus.Platform;

[System.Serializable]
public class FriendDisplayData
{
    public ulong ULongID;
    public string OculusID;
    public string DisplayName;
    public string AvatarSpriteURL;
    public UserPresenceStatus Status;
    public string Presence;
    public UserProfileData userProfileData;

    /// <summary>
    /// Copies each argument into its field; userProfileData is not set here.
    /// </summary>
    public FriendDisplayData(ulong ulongID, string oculusID, string displayName, string spriteURL, UserPresenceStatus status, string presence)
    {
        ULongID = ulongID;
        OculusID = oculusID;
        DisplayName = displayName;
        AvatarSpriteURL = spriteURL;
        Status = status;
        Presence = presence;
    }
}
