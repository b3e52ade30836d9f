// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): drags move the content inside the viewport; no inertia or elasticity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        private Vector2 mVelocity;
        private bool mDragging;
        private Vector2 mPointerStart;
        private Vector2 mContentStart;

        public Vector2 velocity { get { return mVelocity; } }

        private RectTransform viewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        // 0 = content's left edge at the viewport's left edge, 1 = right edges aligned (Unity's formula).
        public float horizontalNormalizedPosition
        {
            get
            {
                float viewMin, viewSize, contentMin, contentSize;
                GetBounds(out viewMin, out viewSize, out contentMin, out contentSize);
                float hidden = contentSize - viewSize;
                if (hidden <= 0)
                {
                    return viewMin > contentMin ? 1 : 0;
                }
                return (viewMin - contentMin) / hidden;
            }
            set
            {
                float viewMin, viewSize, contentMin, contentSize;
                GetBounds(out viewMin, out viewSize, out contentMin, out contentSize);
                float shift = viewMin - value * (contentSize - viewSize) - contentMin;
                if (content == null || Mathf.Abs(shift) < 0.001f)
                {
                    return;
                }
                // The shift is measured in viewport space; move the content by it in its parent's space.
                RectTransform view = viewRect;
                Vector3 from = view.TransformPoint(Vector3.zero);
                Vector3 to = view.TransformPoint(new Vector3(shift, 0, 0));
                Transform parent = content.parent;
                Vector3 delta = parent != null ? parent.InverseTransformPoint(to) - parent.InverseTransformPoint(from) : to - from;
                content.anchoredPosition = content.anchoredPosition + new Vector2(delta.x, 0);
            }
        }

        private void GetBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            RectTransform view = viewRect;
            Rect viewBounds = view.rect;
            viewMin = viewBounds.x;
            viewSize = viewBounds.width;
            contentMin = viewMin;
            contentSize = viewSize;
            if (content != null)
            {
                Rect bounds = content.rect;
                Vector3 min = view.InverseTransformPoint(content.TransformPoint(bounds.min));
                Vector3 max = view.InverseTransformPoint(content.TransformPoint(bounds.max));
                contentMin = min.x;
                contentSize = max.x - min.x;
            }
        }

        /// <summary>
        /// Any pointer button starts a drag here and an inactive component is not checked; Unity's
        /// ScrollRect ignores drags that are not with the left button.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (content == null)
            {
                return;
            }
            mVelocity = Vector2.zero;
            mPointerStart = viewRect.InverseTransformPoint(eventData.position);
            mContentStart = content.anchoredPosition;
            mDragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!mDragging)
            {
                return;
            }
            Vector2 pointer = viewRect.InverseTransformPoint(eventData.position);
            Vector2 position = mContentStart + (pointer - mPointerStart);
            Vector2 old = content.anchoredPosition;
            // Only horizontal can lock an axis, so y always follows the pointer; Unity also has a
            // vertical flag that keeps y fixed.
            if (!horizontal)
            {
                position.x = old.x;
            }
            content.anchoredPosition = position;
            if (Time.deltaTime > 0)
            {
                mVelocity = (position - old) / Time.deltaTime;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            mDragging = false;
        }
    }
}
