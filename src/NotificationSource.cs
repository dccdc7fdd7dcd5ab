/// <summary>
/// Where a notification comes from; any is 0 and the default.
/// </summary>
public enum NotificationSource
{
    any,
    journal,
    headset,
    camera
}
