// Stand-in for the Unity engine (UnityEngine.UI graphics): Graphic, Text, Image, VertexHelper; values only, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<Vector3> mPositions = new List<Vector3>();
        private readonly List<Color32> mColors = new List<Color32>();
        private readonly List<Vector2> mUvs = new List<Vector2>();
        private readonly List<int> mIndices = new List<int>();

        public int currentVertCount { get { return mPositions.Count; } }

        public void Clear()
        {
            mPositions.Clear();
            mColors.Clear();
            mUvs.Clear();
            mIndices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            mPositions.Add(position);
            mColors.Add(color);
            mUvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            mIndices.Add(idx0);
            mIndices.Add(idx1);
            mIndices.Add(idx2);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Material material;
        [NonSerialized] private VertexHelper mVertexHelper;

        // The stand-in rebuilds the mesh at once.
        public virtual void SetVerticesDirty()
        {
            if (mVertexHelper == null)
            {
                mVertexHelper = new VertexHelper();
            }
            mVertexHelper.Clear();
            OnPopulateMesh(mVertexHelper);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        private Sprite mOverrideSprite;

        // Reads back the sprite shown: the override when set, else sprite.
        public Sprite overrideSprite
        {
            get { return mOverrideSprite != null ? mOverrideSprite : sprite; }
            set { mOverrideSprite = value; }
        }
    }
}
