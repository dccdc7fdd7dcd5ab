// Stand-in for Unity UI's Selectable, Button, Toggle and Slider (UnityEngine.UI): interactable state and the events
// a click raises; clicks arrive through EventSystem.Click, the host's poke.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public SpriteState spriteState { get; set; }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                // A control that stops being interactable loses the selection.
                EventSystem system = EventSystem.existing;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>
        /// Only the component's own flag counts in this stub; Unity also returns false when a
        /// parent CanvasGroup disallows interaction.
        /// </summary>
        public bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        private float m_Value;

        public float value => m_Value;

        /// <summary>
        /// The value is stored unclamped in this stub, while Unity clamps it to the slider's range;
        /// value also has no setter here.
        /// </summary>
        public void SetValueWithoutNotify(float input) => m_Value = input;
    }
}
