/*
 * A serializable notification with message, title, display seconds, type, source and bird rarity;
 * the constructors set the message only, or the message, title, duration and type.
 */
using System;

[Serializable]
public class NotificationData
{
    public string Title;
    public string Message;
    /// <summary>
    /// Three seconds unless set; the empty and one-argument constructors keep this value.
    /// </summary>
    public float Duration = 3f;
    public NotificationType NotificationType;
    public NotificationSource NotificationSource;
    public BirdRarity BirdRarity;

    public NotificationData()
    {
    }

    public NotificationData(string message)
    {
        Message = message;
    }

    public NotificationData(string message, string title, float duration, NotificationType notificationType)
    {
        Message = message;
        Title = title;
        Duration = duration;
        NotificationType = notificationType;
    }
}
