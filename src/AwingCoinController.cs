/*
 * Moves one coin along a quadratic Bezier path from an origin to a terminus, one sampled point per
 * frame. Callers set origin, terminus, layer, first and last flags and the reach listener, then
 * call initBezier to build the path. Update advances the coin, fires the listener and the hide
 * trigger 15 points before the end, and schedules the coin's own destruction once the path runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwingCoinController : MonoBehaviour
{
    /// <summary>
    /// Receives the first-coin flag as playSound, the layer value as entrance, and the last-coin
    /// flag.
    /// </summary>
    public delegate void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin);

    public const int AWING_COIN_LAYER_CROSSWORDMAIN = 0;
    public const int AWING_COIN_LAYER_COMPLETEMAIN = 1;
    public const int AWING_COIN_LAYER_HOME = 2;
    public const int AWING_COIN_LAYER_DAILY_CHALLENGE = 3;
    public const int AWING_COIN_LAYER_TOPLEVELSMAIN = 4;
    public const int AWING_COIN_LAYER_MIDLEVELSMAIN = 5;
    public const int AWING_COIN_LAYER_MATRIXMODEMAIN = 6;

    public Animator m_Animator;

    private OnAwingCoinReach mReachListener;

    private Transform mStartTransform;
    private Transform mEndTransform;

    private int mCurrentLayer;

    private bool isFirstAwingCoin;

    private bool isLastAwingCoin;
    List<Vector3> controlPoints = new List<Vector3>();

    List<Vector3> point = new List<Vector3>();

    int mCount = 1;

    void Start()
    {
         mStartTransform = transform;
    }

    private void Update()
    {
        // With samplingRate 30 there are 40 points, so count is 25 and the listener fires on the
        // frame mCount reaches 25. Paths of 15 points or fewer give a count of 0, which mCount
        // (starting at 1) never equals.
        int count = Mathf.Max(point.Count - 15, 0);
        if (mCount == count)
        {
            if (mReachListener != null)
            {
                mReachListener(isFirstAwingCoin, mCurrentLayer, isLastAwingCoin);
            }
            
            m_Animator.SetTrigger("hide");

        }

        if (mCount < point.Count)
        {
            // Lerp with t = 1 returns point[mCount] exactly, so the coin jumps to the next sample
            // each frame.
            transform.localPosition = Vector3.Lerp(point[mCount - 1], point[mCount], 1.0f);
            mCount++;
        }
        else
        {
            Invoke("OnDestroy", 0.7f);
        }
    }

    public void setTerminus(Transform terminus)
    {
        mEndTransform = terminus;
    }

    public void setoOrigin(Transform origin)
    {
        mStartTransform = origin;
    }

    public void initBezier(int samplingRate)
    {
        // Capped at 60, so a path has at most 70 points.
        samplingRate = Mathf.Min(samplingRate, 60);
        controlPoints.Add(mStartTransform.position);
        // The bend point is the midpoint raised to the terminus height; for example, start (0,0,0)
        // and end (4,2,0) give (2,2,0).
        Vector3 bendPoint = (mStartTransform.position + mEndTransform.position) / 2;
        bendPoint.y = mEndTransform.position.y;
        controlPoints.Add(bendPoint);
        controlPoints.Add(mEndTransform.position);

        Init(samplingRate + 10);
    }

    private void Init(int n)
    {
        point = new List<Vector3>();
        for (int i = 0; i < n; i++)
        {
            // Nested lerps evaluate the quadratic Bezier at t = i/(n-1), so point 0 is the origin
            // and the last point is the terminus.
            Vector3 pos1 = Vector3.Lerp(controlPoints[0], controlPoints[1], i / (n - 1.0f));
            Vector3 pos2 = Vector3.Lerp(controlPoints[1], controlPoints[2], i / (n - 1.0f));
            Vector3 pos = Vector3.Lerp(pos1, pos2, i / (n - 1.0f));
            point.Add(pos);
        }

    }

    public void OnDestroy()
    {
        mReachListener = null;
        Destroy(this.gameObject);
    }

    public void setCurrentLayer(int currentLayer)
    {
        mCurrentLayer = currentLayer;
    }

    public void setFirstAwingCoin(bool awingCoin)
    {
        isFirstAwingCoin = awingCoin;
    }

    public void setLastAwingCoin(bool last)
    {
        isLastAwingCoin = last;
    }

    public void setAwingCoinReachListener(OnAwingCoinReach listener)
    {
        mReachListener = listener;
    }

}
