/*
 * Adds a listener on Awake; pressing the confirm button hides the prompt and raises onCompleted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StartPromptController : MonoBehaviour
{
    [SerializeField] private Button confirmButton;

    public UnityEvent onCompleted;

    private void Awake()
    {
        confirmButton.onClick.AddListener(Confirm);
    }

    private void Confirm()
    {
        gameObject.SetActive(false);
        onCompleted.Invoke();
    }
}
