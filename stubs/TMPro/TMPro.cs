// Stand-in for TextMesh Pro (TMPro): text components hold the text the game sets (the renderer is not rebuilt) and the
// input field takes typed text through Type, the host's keyboard.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text)
                {
                    return;
                }
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        // Host-facing: the player types input on the headset's keyboard: the field is selected, cleared, and each
        // character entered in turn. False when the field is inactive or not interactable.
        public bool Type(string input)
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return false;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
            text = "";
            foreach (char c in input ?? "")
            {
                text += c;
            }
            return true;
        }
    }
}
