using UnityEngine;
using UnityEngine.Events;

using Oculus.Interaction;

/// <summary>
/// This script is used to handle when a hand is touching a button with the index finger instead of raycasting.
/// </summary>
public class ButtonPokeHandler : MonoBehaviour
{
    [SerializeField] private PokeInteractable m_Button;
    [SerializeField] private UnityEvent m_OnButtonPressed;
    [SerializeField] private bool m_IsContinuouslyTriggered;

    private void OnEnable()
    {
        m_Button.WhenStateChanged += HandleStateChanged;
    }

    private void OnDisable()
    {
        m_Button.WhenStateChanged -= HandleStateChanged;
    }

    void HandleStateChanged(InteractableStateChangeArgs args)
    {
        // Continuous buttons fire from Update each frame while selected instead.
        if (m_IsContinuouslyTriggered) return;

        // A press counts once, on the hover-to-select transition; holding does not repeat it.
        if (args.PreviousState == InteractableState.Hover && args.NewState == InteractableState.Select)
        {
            m_OnButtonPressed.Invoke();
        }
    }

    public void AddAction(UnityAction newAction)
    {
        m_OnButtonPressed.AddListener(newAction);
    }

    void Update()
    {
        if (m_IsContinuouslyTriggered && m_Button.State == InteractableState.Select)
        {
            m_OnButtonPressed.Invoke();
        }
    }
}
