/*
 * Moves a UI box by Verlet integration and pushes overlapping boxes apart. The state is a current
 * and a previous position, and velocity is their difference per step. UpdatePosition advances that
 * state and CollisionTest separates a pair along the axis of least overlap. UpdateUIPosition must
 * then run to copy the result onto the RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class AABox : MonoBehaviour {
	public const float STOP_EPSLON = 0.01F;

	public int m_Width;
	public int m_Height;
	public float m_InvMass;

	private Vector2 mPosition;
	private Vector2 mOldPosition;

	public float m_Damping = 1F;

	public Vector2 accerlation { get; set; }

	public Vector2 position {
		get {
			return mPosition;
		}
		set {
			// Setting both positions zeroes the implied velocity, so a jump in position does not
			// fling the box.
			mPosition = mOldPosition = value;
			(transform as RectTransform).anchoredPosition = value;
		}
	}

	public Vector2 velocity {
		get {
			return mPosition - mOldPosition;
		}
		set {
			mOldPosition = mPosition - value;
		}
	}

	private void Start() {
		mPosition = mOldPosition = (transform as RectTransform).anchoredPosition;
	}

	public void UpdatePosition(float dt) {
		Vector2 temp = mPosition;

		// Damping scales last step's displacement, and acceleration adds a*dt*dt; for example,
		// a=(0,-100) and dt=0.1 add (0,-1).
		mPosition += (mPosition - mOldPosition) * m_Damping + accerlation * dt * dt;
		mOldPosition = temp;
	}

	// 相当于明确写好了两个AABox谁是A谁是B
	// 碰撞后的解决方案是互相推远，远多远，和我俩的质量相关。
	public bool CollisionTest(AABox other) {
		float minDist = float.MaxValue;
		Vector2 collisionNormal = Vector2.zero;

		// 检查X轴
		float dist = IntervalDistance(mPosition.x - m_Width / 2, mPosition.x + m_Width / 2, other.mPosition.x - other.m_Width / 2, other.mPosition.x + other.m_Width / 2);
		if (dist >= 0) {
			return false;
		}

		minDist = Mathf.Abs(dist);
		collisionNormal.Set(minDist, 0);

		// 检查Y轴
		dist = IntervalDistance(mPosition.y - m_Height / 2, mPosition.y + m_Height / 2, other.mPosition.y - other.m_Height / 2, other.mPosition.y + other.m_Height / 2);
		if (dist >= 0) {
			return false;
		}

		// 两轮碰撞的区间都重叠了，一定有碰撞。得出碰撞法线
		if (minDist > Mathf.Abs(dist)) {
			minDist = Mathf.Abs(dist);
			collisionNormal.Set(0, minDist);
		}

		// The normal's length is the overlap depth; it is flipped so it points from other towards
		// this box.
		if (Vector2.Dot(mPosition - other.mPosition, collisionNormal) < 0) {
			// 方向搞错了，掉个头
			collisionNormal = -collisionNormal;
		}

		// 分离碰撞
		float reverseSumInvMass = m_InvMass + other.m_InvMass > 0 ? 1.0F / (m_InvMass + other.m_InvMass) : 0.5F;
		// Each box moves by its inverse mass over the sum: inverse masses 1 and 3 with depth 4
		// move this box 1 and the other 3. Two zero inverse masses move neither box.
		mPosition += collisionNormal * m_InvMass * reverseSumInvMass;
		other.mPosition -= collisionNormal * other.m_InvMass * reverseSumInvMass;

		return true;
	}

	public void UpdateUIPosition() {
		(transform as RectTransform).anchoredPosition = mPosition;
	}

	public bool IsStopped() {
		return (mPosition - mOldPosition).magnitude < STOP_EPSLON;
	}

	private static float IntervalDistance(float minA, float maxA, float minB, float maxB) {
		// A negative result means overlap, and its size is the depth: [0,10] and [6,16] give
		// 6-10=-4.
		return minA < minB ? minB - maxA : minA - maxB;
	}
}
