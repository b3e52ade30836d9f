using UnityEngine;
using UnityEngine.UI;

namespace VG
{
    /// <summary>
    /// The keyboard's drag line: a smooth stroke m_StrokeWidth wide through the given points, drawn
    /// with the Image's sprite stretched once along the whole stroke.
    /// </summary>
    public class Path : Image
    {
        private const int SEGMENT_SAMPLES = 8;
        private const float MIN_POINT_DISTANCE = 0.5f;
        // Components of the packed vertex, see VertexSerializer.
        private const int TANGENT_X_COMP_INDEX = 2;
        private const int TANGENT_Y_COMP_INDEX = 3;

        public float m_StrokeWidth = 24f;

        private FloatValuesObjectArray<SHVertex> mVertices = new FloatValuesObjectArray<SHVertex>(new VertexSerializer());
        private VGSmoothShape mShape = new VGSmoothShape();
        private SHVertex mNewVertex = new SHVertex();
        private SHVector2 mCorner = new SHVector2();

        public void ClearPath()
        {
            mVertices.clear();
            SetVerticesDirty();
        }

        /// <summary>
        /// Appends a cardinal spline through the first floatCount floats of points (x, y pairs):
        /// the tangent at a point is (1 - tension) / 2 times the distance between its neighbours, so
        /// tension 0 gives Catmull-Rom and a negative tension rounder bends. The end points count as
        /// their own missing neighbours. The mesh is rebuilt at once (the one caller asks for that).
        /// </summary>
        public void CatmullRomCurve(float[] points, int floatCount, float tension, bool updateMesh)
        {
            int n = floatCount / 2;
            float scale = (1f - tension) * 0.5f;
            if (n > 0)
            {
                AddPoint(new Vector2(points[0], points[1]));
            }
            for (int i = 0; i + 1 < n; i++)
            {
                Vector2 p0 = PointAt(points, Mathf.Max(i - 1, 0));
                Vector2 p1 = PointAt(points, i);
                Vector2 p2 = PointAt(points, i + 1);
                Vector2 p3 = PointAt(points, Mathf.Min(i + 2, n - 1));
                Vector2 m1 = (p2 - p0) * scale;
                Vector2 m2 = (p3 - p1) * scale;
                for (int s = 1; s <= SEGMENT_SAMPLES; s++)
                {
                    // Hermite basis between p1 and p2 with the tangents m1 and m2.
                    float t = s / (float)SEGMENT_SAMPLES;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    AddPoint((2 * t3 - 3 * t2 + 1) * p1 + (t3 - 2 * t2 + t) * m1
                        + (-2 * t3 + 3 * t2) * p2 + (t3 - t2) * m2);
                }
            }
            SetVerticesDirty();
        }

        private static Vector2 PointAt(float[] points, int index)
        {
            return new Vector2(points[index * 2], points[index * 2 + 1]);
        }

        /// <summary>
        /// Skips a point too close to the last one. The new point's tangent points back along the
        /// last step; the previous point's tangent is redone from its own predecessor to the new
        /// point, so inner points get the mean direction.
        /// </summary>
        private void AddPoint(Vector2 p)
        {
            int count = mVertices.size();
            mNewVertex.point.x = p.x;
            mNewVertex.point.y = p.y;
            mNewVertex.length = 0;
            mNewVertex.tangent.x = 1;
            mNewVertex.tangent.y = 0;
            if (count > 0)
            {
                SHVertex last = mVertices.get(count - 1);
                SHVertex before = mVertices.get(Mathf.Max(count - 2, 0));
                Vector2 step = p - new Vector2(last.point.x, last.point.y);
                float dist = Mathf.Sqrt(Vector2.Dot(step, step));
                if (dist < MIN_POINT_DISTANCE)
                {
                    return;
                }
                mNewVertex.length = last.length + dist;
                mNewVertex.tangent.x = step.x / dist;
                mNewVertex.tangent.y = step.y / dist;
                Vector2 span = p - new Vector2(before.point.x, before.point.y);
                float spanLength = Mathf.Sqrt(Vector2.Dot(span, span));
                Vector2 tangent = spanLength < MIN_POINT_DISTANCE ? step / dist : span / spanLength;
                mVertices.setComponentNoCheck(count - 1, TANGENT_X_COMP_INDEX, tangent.x);
                mVertices.setComponentNoCheck(count - 1, TANGENT_Y_COMP_INDEX, tangent.y);
            }
            mVertices.add(mNewVertex);
        }

        /// <summary>
        /// Two triangles per step between neighbouring points, the edges offset by half the width
        /// along each point's normal. u runs along the stroke, v across it (0 right, 1 left).
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            mShape.beginShape();
            float half = m_StrokeWidth * 0.5f;
            int count = mVertices.size();
            for (int i = 1; i < count; i++)
            {
                SHVertex a = mVertices.get(i - 1);
                SHVertex b = mVertices.get(i);
                AddCorner(a, half, 1);
                AddCorner(a, -half, 0);
                AddCorner(b, half, 1);
                AddCorner(b, half, 1);
                AddCorner(a, -half, 0);
                AddCorner(b, -half, 0);
            }
            mShape.endShape();
            float strokeLength = count > 0 ? mVertices.get(count - 1).length : 0f;
            // The line sprites are whole textures, so the sprite's outer uv is the full texture.
            mShape.OnPopulateMesh(vh, color, new Vector4(0, 0, 1, 1), strokeLength);
        }

        private void AddCorner(SHVertex v, float offset, float t)
        {
            mCorner.x = v.point.x - v.tangent.y * offset;
            mCorner.y = v.point.y + v.tangent.x * offset;
            mShape.add(mCorner, v.length, t);
        }
    }
}
