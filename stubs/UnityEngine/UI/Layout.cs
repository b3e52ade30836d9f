// Stand-in for the Unity engine (UnityEngine.UI layout): GridLayoutGroup, LayoutElement, LayoutRebuilder, GraphicRaycaster; values only.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 spacing;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1f;
    }

    public static class LayoutRebuilder
    {
        // The stand-in has no automatic layout, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
