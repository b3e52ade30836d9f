// Stand-in for the Unity engine (assets): Sprite, Texture2D, TextAsset, AudioClip, Material; placeholders outside the scene.
namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect = 0
    }

    /// <summary>
    /// Has no width, height or pixel data, unlike Unity's Texture2D.
    /// </summary>
    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
        private Texture2D mTexture;
        private Rect mRect;
        private Vector2 mPivot;
        private float mPixelsPerUnit;
        private Vector4 mBorder;

        public Texture2D texture { get { return mTexture; } }
        public Rect rect { get { return mRect; } }
        public Vector2 pivot { get { return mPivot; } }
        public float pixelsPerUnit { get { return mPixelsPerUnit; } }
        public Vector4 border { get { return mBorder; } }

        /// <summary>
        /// extrude and meshType are ignored; Unity uses them to build the sprite mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude,
            SpriteMeshType meshType, Vector4 border)
        {
            Sprite sprite = new Sprite();
            sprite.mTexture = texture;
            sprite.mRect = rect;
            sprite.mPivot = pivot;
            sprite.mPixelsPerUnit = pixelsPerUnit;
            sprite.mBorder = border;
            return sprite;
        }
    }

    public class TextAsset : Object
    {
        private readonly string mText;

        public TextAsset(string text)
        {
            mText = text;
        }

        public string text { get { return mText; } }
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
    }
}
