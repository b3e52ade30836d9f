/*
 * Builds a 2D shape as a flat list of vertex coordinates with paired texture coordinates, then
 * writes it into a Unity UI VertexHelper. Callers clear it with beginShape, call add once per
 * vertex, then call OnPopulateMesh, which treats every three consecutive vertices as one triangle.
 * VertexSerializer packs an SHVertex into six floats inside a FloatValuesObjectArray and reads
 * them back into a small ring of reused objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public interface Interpolator
{
	float Interpolate (float t);
}

namespace VG
{
	public enum StrokeCap
	{
		Butt,
		Round,
		Square
	}
	public enum StrokeJoin
	{
		Miter,
		Round,
		Bevel
	}
	public enum PaintMode
	{
		Fill,
		Stroke,
		FillAndStroke
	}

	public class VGSmoothShape
	{
		protected const float MAX_DIST = 10000f;
		protected const float INV_MAX_DIST = 0.0001f;
		List<float> mVertices = new List<float> ();
		List<float> mUVs = new List<float> ();
		Vector3 mTmpVertex = new Vector3 ();
		Vector2 mTmpUV = new Vector2 ();
		Rect mBox = new Rect ();


		public VGSmoothShape ()
		{
		}

		public void setBoundingBox (float left, float top, float right, float bottom)
		{
			mBox.Set (left, top, right - left, bottom - top);
		}

		public void beginShape ()
		{
			mVertices.Clear ();
			mUVs.Clear ();
		}

		public void add (SHVector2 p, float s, float t)
		{
			mVertices.Add (p.x);
			mVertices.Add (p.y);
			mUVs.Add (s);
			mUVs.Add (t);
		}

		public void endShape ()
		{
		}

		public void OnPopulateMesh (VertexHelper vh, Color color, Vector4 uv, float strokeLength)
		{
			vh.Clear ();
			float z = 0.0f;
			// A near-zero stroke length gives a factor of 0 instead of a division by zero, so
			// every U collapses to the left edge of the UV rect.
			float invLength = (strokeLength > 0.000001f) ? 1.0f / strokeLength : 0.0f;
			// Turns the rect from min/max corners into origin plus size, so (0.2, 0, 0.6, 1)
			// becomes origin 0.2 with width 0.4.
			uv.z -= uv.x;
			uv.w -= uv.y;
			for (int i = 0; i < mVertices.Count; i += 2) {
				mTmpVertex.Set (mVertices[i], mVertices[i + 1], z);
				// U is s divided by the stroke length, then mapped into the rect; s=5 and length
				// 10 give U = 0.2 + 0.5*0.4 = 0.4. T is mapped without normalisation.
				mTmpUV.Set (mUVs [i] * invLength * uv.z + uv.x, mUVs [i + 1] * uv.w + uv.y);
				vh.AddVert (mTmpVertex, color, mTmpUV);
			}
			// Expects vertices to have been added in groups of three.
			for (int i = 0, n = mVertices.Count / 2; i < n; i += 3) {
				vh.AddTriangle (i, i + 1, i + 2);
			}
		}



		/// Distance between point [x,y] and the line through [x1,y1] and [x2,y2].
		public static float distance (float x, float y, float x1, float y1, float x2, float y2)
		{
			float A = x - x1;
			float B = y - y1;
			float C = x2 - x1;
			float D = y2 - y1;

			float len_sq = C * C + D * D;
			// A near-degenerate line, with squared length under 0.0001, returns MAX_DIST.
			if (len_sq < INV_MAX_DIST)
				return MAX_DIST;
			float dot = A * A + B * B;
			float dot2 = A * C + B * D;
			// Pythagoras gives |A|² − (A·C)²/|C|². For point (0,1) and line (0,0)-(2,0), this is 1
			// − 0/4 = 1, so the distance is 1.
			float dist_sq = dot - dot2 * dot2 / len_sq;

			return Mathf.Sqrt (Mathf.Max (dist_sq, 0));
		}


	}

	public class VertexSerializer : FloatValuesObjectArray<SHVertex>.Serializer
	{
		const int POINT_X_COMP_INDEX = 0;
		const int POINT_Y_COMP_INDEX = 1;
		/// <summary>
		/// Matches the sixth slot written by toArray.
		/// </summary>
		const int FLAG_COMP_INDEX = 5;

		const int TMP_OBJECT_COUNT = 4;
		SHVertex[] mTmpObjects;
		int mTmpObjectIndex;

		public SHVertex fromArray (float[] array, int index)
		{
			// Hands out four shared objects in rotation, so a fifth call overwrites the first
			// result. Callers that need to keep a vertex must copy it with set.
			// initObjectBufferIfNeed must run first, or the buffer is null.
			SHVertex vertex = mTmpObjects [mTmpObjectIndex];
			if (++mTmpObjectIndex == TMP_OBJECT_COUNT)
				mTmpObjectIndex = 0;
			vertex.point.x = array [index++];
			vertex.point.y = array [index++];
			vertex.tangent.x = array [index++];
			vertex.tangent.y = array [index++];
			vertex.length = array [index++];
			// Flags are stored as a float and truncated back to an int.
			vertex.flags = (int)array [index++];
			return vertex;
		}

		public int getObjectSize ()
		{
			return 6;
		}

		public void initObjectBufferIfNeed ()
		{
			// Allocates a fresh set of four objects on every call.
			mTmpObjects = new SHVertex[TMP_OBJECT_COUNT];
			for (int i = 0; i < TMP_OBJECT_COUNT; ++i) {
				mTmpObjects [i] = new SHVertex ();
			}
		}

		public void toArray (SHVertex obj, float[] array, int index)
		{
			array [index++] = obj.point.x;
			array [index++] = obj.point.y;
			array [index++] = obj.tangent.x;
			array [index++] = obj.tangent.y;
			array [index++] = obj.length;
			array [index++] = obj.flags;
		}

		public static void addFlag (FloatValuesObjectArray<SHVertex> array, int index)
		{
			// Adds 1 to the stored flags value directly in the packed array.
			array.accumulateComponentNocheck (index, FLAG_COMP_INDEX, 1f);
		}

		public static void setPoint (FloatValuesObjectArray<SHVertex> array, int index, SHVector2 p)
		{
			array.setComponentNoCheck (index, POINT_X_COMP_INDEX, p.x);
			array.setComponentNoCheck (index, POINT_Y_COMP_INDEX, p.y);
		}
	}

	public class SHVertex
	{
		public SHVector2 point = new SHVector2 ();
		public SHVector2 tangent = new SHVector2 ();
		public float length;
		public int flags;

		public void set (SHVertex v)
		{
			// Copies values into this vertex's own point and tangent objects instead of sharing
			// v's instances.
			point.set (v.point);
			tangent.set (v.tangent);
			length = v.length;
			flags = v.flags;
		}
	}
}
