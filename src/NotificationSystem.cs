/*
 * Queues notifications and shows them one after another in a single text field, each for its own
 * duration, through one coroutine. That coroutine clears the text and ends once the queue is
 * empty. The instance that woke last becomes Instance, and Show drops notifications while no
 * instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotificationSystem : MonoBehaviour
{
    public static NotificationSystem Instance { get; private set; }

    [SerializeField] private TMP_Text display;

    private readonly Queue<NotificationData> queue = new Queue<NotificationData>();
    private Coroutine showRoutine;

    private void Awake()
    {
        Instance = this;
    }

    public static void Show(NotificationData notification)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.queue.Enqueue(notification);
        // Only one routine runs at a time: while it is alive, a new notification just joins the
        // queue it is draining.
        if (Instance.showRoutine == null)
        {
            Instance.showRoutine = Instance.StartCoroutine(Instance.ShowRoutine());
        }
    }

    private IEnumerator ShowRoutine()
    {
        while (queue.Count > 0)
        {
            NotificationData notification = queue.Dequeue();
            display.SetText(string.IsNullOrEmpty(notification.Title) ? notification.Message : $"{notification.Title}\n{notification.Message}");
            // Real time, so notifications keep their length while CustomTimeManager slows or stops time.
            yield return new WaitForSecondsRealtime(notification.Duration);
        }

        display.SetText("");
        // Cleared so that the next Show starts a new routine.
        showRoutine = null;
    }
}
