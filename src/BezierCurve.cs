/*
 * Easing helpers that interpolate from start to end. Each public method hands its own curve to
 * ease, which clamps t into 0..1 and scales the curve's output by end − start. The curve output is
 * not clamped, so easeInBack can dip below start.
 */
using System;

/// <summary>
/// 缓动函数，t 取 0 到 1
/// </summary>
public static class BezierCurve
{
    private static float ease(float start, float end, float t, Func<double, double> f)
    {
        t = t < 0 ? 0 : t > 1 ? 1 : t;
        // The curve returns the progress fraction, so for start 10, end 20 and f(t) 0.25 the
        // result is 12.5.
        return start + (end - start) * (float)f(t);
    }

    public static float linear(float start, float end, float t) { return ease(start, end, t, x => x); }
    public static float easeOutQuad(float start, float end, float t) { return ease(start, end, t, x => 1 - (1 - x) * (1 - x)); }
    public static float easeOutCubic(float start, float end, float t) { return ease(start, end, t, x => 1 - Math.Pow(1 - x, 3)); }
    public static float easeOutQuart(float start, float end, float t) { return ease(start, end, t, x => 1 - Math.Pow(1 - x, 4)); }
    public static float easeOutSine(float start, float end, float t) { return ease(start, end, t, x => Math.Sin(x * Math.PI / 2)); }
    /// <summary>
    /// x = 0 is special-cased because 2^(10·0 − 10) is about 0.001 rather than 0; at x = 1 the
    /// curve gives exactly 1.
    /// </summary>
    public static float easeInExpo(float start, float end, float t) { return ease(start, end, t, x => x == 0 ? 0 : Math.Pow(2, 10 * x - 10)); }
    /// <summary>
    /// Negative for x below about 0.63 (1.70158 / 2.70158), so the value moves backward before
    /// heading toward end.
    /// </summary>
    public static float easeInBack(float start, float end, float t) { return ease(start, end, t, x => 2.70158 * x * x * x - 1.70158 * x * x); }
    public static float easeInOutQuad(float start, float end, float t) { return ease(start, end, t, x => x < 0.5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2); }

    public static float easeInOutExpo(float start, float end, float t)
    {
        return ease(start, end, t, x => x == 0 ? 0 : x == 1 ? 1 : x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
    }

    public static float easeOutBounce(float start, float end, float t)
    {
        return ease(start, end, t, x =>
        {
            // Four parabola segments with decreasing bounces; on the last segment, x = 1 becomes
            // 0.125/2.75, and 7.5625·x² + 0.984375 = 1.
            if (x < 1 / 2.75) return 7.5625 * x * x;
            if (x < 2 / 2.75) { x -= 1.5 / 2.75; return 7.5625 * x * x + 0.75; }
            if (x < 2.5 / 2.75) { x -= 2.25 / 2.75; return 7.5625 * x * x + 0.9375; }
            x -= 2.625 / 2.75;
            return 7.5625 * x * x + 0.984375;
        });
    }
}
