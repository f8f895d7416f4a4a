// Stand-in for UnityEngine UI module (Unity uGUI; these live in namespace UnityEngine): Canvas and CanvasGroup.
namespace UnityEngine
{
    /// <summary>Root of a UI tree; keeps its camera.</summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    /// <summary>Groups UI: alpha, and whether children are interactable and hit by the pointer.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
