using UnityEngine;

/// <summary>
/// Easing curves over a time span: each takes the start value, the end value, the duration and
/// the time elapsed since the start, and gives the start at time 0 and the end from the duration
/// on.
/// </summary>
public class Easing
{
    public static Easing self = new Easing();

    public void Linear(ref Vector3 result, Vector3 start, Vector3 end, float duration, float time)
    {
        float t = GetRatio(duration, time);

        result = start + (end - start) * t;
    }

    /// <summary>
    /// Fast at first, slowing to a stop at the end.
    /// </summary>
    public float OutQuad(float start, float end, float duration, float time)
    {
        float t = GetRatio(duration, time);

        return start + (end - start) * t * (2f - t);
    }

    /// <summary>
    /// Like OutQuad with a sharper slow-down.
    /// </summary>
    public void OutQuart(ref Vector3 result, Vector3 start, Vector3 end, float duration, float time)
    {
        float t = GetRatio(duration, time) - 1f;

        result = start + (end - start) * (1f - t * t * t * t);
    }

    /// <summary>
    /// The elapsed share of the duration, kept within 0 to 1 so that a frame past the end does not
    /// overshoot.
    /// </summary>
    private float GetRatio(float duration, float time)
    {
        if (duration <= 0f || time >= duration)
        {
            return 1f;
        }

        if (time <= 0f)
        {
            return 0f;
        }

        return time / duration;
    }
}
