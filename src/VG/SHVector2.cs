namespace VG
{
    /// <summary>
    /// A mutable 2-D point or direction of the vector-graphics code.
    /// </summary>
    public class SHVector2
    {
        public float x;
        public float y;

        public void set(SHVector2 v)
        {
            x = v.x;
            y = v.y;
        }
    }
}
