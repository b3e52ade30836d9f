// Stand-in for the Unity engine (UnityEngine.UI graphics): Graphic, Text, Image, VertexHelper; values only, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn, so the mesh the game builds is dropped.
    public class VertexHelper
    {
        public void Clear()
        {
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Material material;

        // The stand-in rebuilds the mesh at once.
        public virtual void SetVerticesDirty()
        {
            OnPopulateMesh(new VertexHelper());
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
