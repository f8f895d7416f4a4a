// Stand-in for UnityEngine.UI (Unity uGUI): Graphic, Image, Text, CanvasScaler, GraphicRaycaster and LayoutRebuilder (no drawing, no layout maths).
namespace UnityEngine.UI
{
    /// <summary>Base of drawn UI elements: keeps the color.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    /// <summary>A sprite image; fillAmount is kept in 0..1.</summary>
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    /// <summary>A legacy UI text.</summary>
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    /// <summary>Scales a canvas with the screen; only the width/height match is kept.</summary>
    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = value;
        }
    }

    /// <summary>Lets the pointer hit its canvas's UI; while disabled, PointerInput ignores that canvas.</summary>
    public class GraphicRaycaster : MonoBehaviour
    {
    }

    /// <summary>Layout rebuild requests; the stand-in does no layout, so a rebuild changes nothing.</summary>
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
