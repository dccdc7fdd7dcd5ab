// Stand-in for Unity UI's graphics, canvas and layout group (UnityEngine.UI): they hold what they show; the renderer
// is not rebuilt.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Canvas : Behaviour
    {
    }

    public class HorizontalOrVerticalLayoutGroup : MonoBehaviour
    {
    }
}
