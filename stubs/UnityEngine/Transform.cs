// Stand-in for the Unity engine (Transform, RectTransform, RectTransformUtility): hierarchy and a plain 2D geometry model.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NotCopied] internal Transform m_Parent;
        [NotCopied] internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Vector3 m_LocalEulerAngles;

        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        // Relative path "a/b", inactive children included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.gameObject.m_Name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalEulerAngles; } set { m_LocalEulerAngles = value; } }
        public Vector3 position { get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); } }
        /// <summary>
        /// Always a new default Quaternion, whatever localEulerAngles or the parents hold; Unity
        /// returns the world rotation built from the hierarchy.
        /// </summary>
        public Quaternion rotation { get { return new Quaternion(); } }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        // Translation and scale only; rotation is ignored.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = (m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition;
            return new Vector3(Div(local.x, m_LocalScale.x), Div(local.y, m_LocalScale.y), Div(local.z, m_LocalScale.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        // Keeps the world position.
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            bool wasInScene = gameObject.inScene;
            Detach();
            if (p != null)
            {
                Attach(p, -1);
            }
            else if (wasInScene)
            {
                EngineHost.s_Roots.Add(gameObject);
            }
            localPosition = p == null ? world : p.InverseTransformPoint(world);
            EngineHost.Awaken(gameObject);
            EngineHost.StopInactiveCoroutines();
        }

        internal void Attach(Transform p, int index)
        {
            m_Parent = p;
            p.m_Children.Insert(index < 0 ? p.m_Children.Count : index, this);
        }

        internal void Detach()
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
            else
            {
                EngineHost.s_Roots.Remove(gameObject);
            }
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here; in Unity SetSiblingIndex also reorders root
            // objects within the scene.
            if (m_Parent == null)
            {
                return;
            }
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(System.Math.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray())
            {
                child.SetParent(null);
            }
        }
    }

    // Unity's model: rect.size = parentSize * (anchorMax - anchorMin) + sizeDelta; localPosition.xy = parentRect.position
    // + parentRect.size * Lerp(anchorMin, anchorMax, pivot) + anchoredPosition. Without a RectTransform parent the rect
    // size is sizeDelta and localPosition.xy = anchoredPosition.
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100, 100);

        /// <summary>
        /// anchorMin and anchorMax can only be set in this stub; Unity also lets them be read.
        /// </summary>
        public Vector2 anchorMin { set { Resize(value, m_AnchorMax, m_SizeDelta, m_AnchoredPosition); } }
        public Vector2 anchorMax { set { Resize(m_AnchorMin, value, m_SizeDelta, m_AnchoredPosition); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Resize(m_AnchorMin, m_AnchorMax, value, m_AnchoredPosition); } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector3 anchoredPosition3D
        {
            set
            {
                m_AnchoredPosition = value;
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 size = offsetMax - value;
                Resize(m_AnchorMin, m_AnchorMax, size, value + Vector2.Scale(size, m_Pivot));
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 min = offsetMin;
                Vector2 size = value - min;
                Resize(m_AnchorMin, m_AnchorMax, size, min + Vector2.Scale(size, m_Pivot));
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size()
        {
            RectTransform p = m_Parent as RectTransform;
            return p == null ? m_SizeDelta : Vector2.Scale(p.Size(), m_AnchorMax - m_AnchorMin) + m_SizeDelta;
        }

        private Vector2 AnchorReference()
        {
            RectTransform p = m_Parent as RectTransform;
            if (p == null)
            {
                return Vector2.zero;
            }
            Rect r = p.rect;
            Vector2 t = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return r.position + Vector2.Scale(r.size, t);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 xy = AnchorReference() + m_AnchoredPosition;
            return new Vector3(xy.x, xy.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = (Vector2)value - AnchorReference();
            m_LocalPosition.z = value.z;
        }

        private void Resize(Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta, Vector2 anchoredPosition)
        {
            Vector2 before = Size();
            m_AnchorMin = anchorMin;
            m_AnchorMax = anchorMax;
            m_SizeDelta = sizeDelta;
            m_AnchoredPosition = anchoredPosition;
            if (Size() != before)
            {
                DimensionsChanged();
            }
        }

        // OnRectTransformDimensionsChange on this object, then on the children that stretch with it.
        private void DimensionsChanged()
        {
            if (gameObject.activeInHierarchy)
            {
                foreach (Component c in gameObject.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken)
                    {
                        EngineHost.Call(mb, "OnRectTransformDimensionsChange");
                    }
                }
            }
            foreach (Transform child in m_Children.ToArray())
            {
                if (child is RectTransform rt && rt.m_AnchorMin != rt.m_AnchorMax)
                {
                    rt.DimensionsChanged();
                }
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            // The camera is ignored, the screen point is treated as a world point and the result
            // is always true; Unity projects through the camera and returns false when the
            // rectangle's plane is not hit.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
