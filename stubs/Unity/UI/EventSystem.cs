// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): keeps the selected and the pointed-at object and
// delivers select, pointer and click events to the handler interfaces of a GameObject's enabled components.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;
        private GameObject m_Hovered;

        // A UI scene always holds one; when the host's scene has none, one is made on first use.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        internal static EventSystem existing => s_Current;

        public GameObject currentSelectedGameObject => m_Selected;

        private void OnEnable()
        {
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        private void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_Selected)
            {
                return;
            }
            var data = new BaseEventData();
            GameObject old = m_Selected;
            m_Selected = selected;
            Send<IDeselectHandler>(old, h => h.OnDeselect(data));
            Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // Host-facing: the pointer (a hand's ray or fingertip) moves onto target: pointer exit on what it was on,
        // pointer enter on target (null: it leaves everything).
        public void Point(GameObject target)
        {
            if (target == m_Hovered)
            {
                return;
            }
            GameObject old = m_Hovered;
            m_Hovered = target;
            PointerExit(old);
            PointerEnter(target);
        }

        // Host-facing: pointer enter on target, to every enabled IPointerEnterHandler on it.
        public static void PointerEnter(GameObject target)
        {
            var data = new PointerEventData();
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        // Host-facing: pointer exit from target, to every enabled IPointerExitHandler on it.
        public static void PointerExit(GameObject target)
        {
            var data = new PointerEventData();
            Send<IPointerExitHandler>(target, h => h.OnPointerExit(data));
        }

        // Host-facing: a poke or trigger press on the Button or Toggle of target (or of its nearest parent that has
        // one): selects it, then delivers the click. False when there is none, or it is inactive or not interactable.
        public static bool Click(GameObject target)
        {
            Selectable selectable = null;
            for (Transform t = target ? target.transform : null; t != null && selectable == null; t = t.parent)
            {
                selectable = t.GetComponent<Button>();
                if (selectable == null)
                {
                    selectable = t.GetComponent<Toggle>();
                }
            }
            if (selectable == null || !selectable.isActiveAndEnabled || !selectable.IsInteractable())
            {
                return false;
            }
            current.SetSelectedGameObject(selectable.gameObject);
            var data = new PointerEventData();
            Send<IPointerClickHandler>(selectable.gameObject, h => h.OnPointerClick(data));
            return true;
        }

        private static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            if (target == null)
            {
                return;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component != null && component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    call(handler);
                }
            }
        }
    }
}
