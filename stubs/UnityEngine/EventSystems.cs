// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer data, drag handler interfaces, UIBehaviour.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds only positions; Unity's PointerEventData also carries button, click and raycast data.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }
}
