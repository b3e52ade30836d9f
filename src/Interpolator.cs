/*
 * Builds easing curves from text such as "ease-in 2": the first space-separated word picks the
 * curve, and an optional second word sets its power, or for "sin" its number of periods. Get looks
 * up the whole string in sCache before parsing. It returns null for a null or empty string, or for
 * a name it does not know.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 动画插值器的工厂
/// </summary>
public class InterpolatorFactory
{
    // 使用空格作为分隔符进行解析
    private static readonly char[] SPLIT_CHARS = new[] { ' ' };  
    // 插值器缓存表
    private static Dictionary<string, Interpolator> sCache = new Dictionary<string, Interpolator>();

    public const string EASE_IN = "ease-in";
    public const string EASE_OUT = "ease-out";
    public const string EASE_IN_OUT = "ease-in-out";
    public const string SIN = "sin";

    /// <summary>
    /// 取得插值器
    /// </summary>
    /// <param name="str">字符表达式，可以　ease-in 1.2 这样，带有参数</param>
    public static Interpolator Get(string str)
    {
        if (str == null || str.Length <= 0) return null;
        //先检查缓存中是否已经有了
        Interpolator interpolator = null;
        sCache.TryGetValue(str, out interpolator);
        if (interpolator != null) return interpolator;
        //解析
        string[] parts = str.Split(SPLIT_CHARS);
        if (parts.Length <= 0) return null;
        float param = 1;
        if (parts.Length > 1)
        {
            // A missing or unparsable parameter gives 1: "ease-in" is linear, "sin" one period.
            if (!float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out param))
            {
                param = 1;
            }
        }
        // A name with no matching case leaves interpolator null, and that null is returned.
        switch(parts[0])
        {
            case SIN :
                interpolator = new SinInterpolator(param);
                break;
            case EASE_IN: 
                interpolator = new EaseInInterpolator(param);
                break;
            case EASE_OUT:
                interpolator = new EaseOutInterpolator(param);
                break;
            case EASE_IN_OUT:
                interpolator = new EaseInOutInterpolator(param);
                break;
        }
        return interpolator;
    }
}

/// <summary>
/// 正弦曲线插值器
/// </summary>
class SinInterpolator : Interpolator {
    // 周期变化个数
    private float mPeriods;

    public SinInterpolator(float periods)
    {
        mPeriods = periods;
    }

    public float Interpolate(float t)
    {
        // With one period, t=0.25 gives sin(π/2)=1 and t=0.5 gives 0, so results run from -1 to 1.
        return Mathf.Sin(2 * Mathf.PI* t * mPeriods);
    }
}
/// <summary>
/// 慢慢渐入插值器
/// </summary>
class EaseInInterpolator : Interpolator
{
    // 参数表示幂次
    private float mPower;

    public EaseInInterpolator(float power)
    {
        mPower = power;
    }

    public float Interpolate(float t)
    {
        // With power 2, t=0.5 gives 0.25; power 1 is linear.
        return Mathf.Pow(t, mPower);
    }
}

/// <summary>
/// 慢慢渐出插值器
/// </summary>
class EaseOutInterpolator : Interpolator
{
    // 参数表示幂次
    private float mPower;

    public EaseOutInterpolator(float power)
    {
        mPower = power;
    }

    public float Interpolate(float t)
    {
        // Mirrors ease-in: with power 2, t=0.5 gives 1-0.25=0.75.
        return 1 - Mathf.Pow(1 - t, mPower);
    }
}

/// <summary>
/// 慢慢渐入渐出的插值器
/// </summary>
class EaseInOutInterpolator : Interpolator
{
    // 参数表示幂次
    private float mPower;

    public EaseInOutInterpolator(float power)
    {
        mPower = power;
    }

    public float Interpolate(float t)
    {
        // Doubling t lets each half reuse the ease-in and ease-out formulas; with power 2, t=0.25
        // gives 0.125, t=0.75 gives 0.875, and both halves meet at 0.5.
        t *= 2;
        if (t <= 1)
        {
            return Mathf.Pow(t, mPower) * 0.5f;
        }
        else
        {
            return (2 - Mathf.Pow(2 - t, mPower)) * 0.5f;
        }
    }
}
