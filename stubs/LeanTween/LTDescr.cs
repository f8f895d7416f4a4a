// Stand-in for LeanTween (tween library): LTDescr, one running tween and its settings chain.
using System;
using UnityEngine;

/// <summary>
/// One tween. The set* methods change it and return it for chaining.
/// </summary>
public class LTDescr
{
    internal readonly GameObject target;
    internal bool running = true;
    internal bool ignoreTimeScale;

    private readonly bool hasTarget;
    private readonly float time;
    private readonly Action begin;
    private readonly Action<float> apply;
    private float delay;
    private float passed;
    private bool started;
    private bool backwards;
    private bool pingPong;
    private int loopCount;
    private bool destroyOnComplete;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action onComplete;
    private Action<object> onCompleteObject;
    private object onCompleteParam;

    internal LTDescr(GameObject target, float time, Action begin, Action<float> apply)
    {
        this.target = target;
        hasTarget = target is not null;
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object param)
    {
        onCompleteObject = onComplete;
        onCompleteParam = param;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    public LTDescr setEaseInQuad() => setEase(LeanTweenType.easeInQuad);

    public LTDescr setEaseInSine() => setEase(LeanTweenType.easeInSine);

    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);

    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);

    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);

    public LTDescr setEaseInOutBack() => setEase(LeanTweenType.easeInOutBack);

    public LTDescr setEaseInOutBounce() => setEase(LeanTweenType.easeInOutBounce);

    /// <summary>
    /// Runs on unscaled time, so it goes on while the game is paused.
    /// </summary>
    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        ignoreTimeScale = ignore;
        return this;
    }

    /// <summary>
    /// Restarts from the beginning each time it ends, for ever.
    /// </summary>
    public LTDescr setLoopClamp()
    {
        loopCount = -1;
        pingPong = false;
        return this;
    }

    /// <summary>
    /// Goes there and back; <paramref name="loops"/> round trips, or for ever when -1.
    /// </summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        loopCount = loops == -1 ? -1 : loops * 2;
        pingPong = true;
        return this;
    }

    /// <summary>
    /// Plays <paramref name="repeat"/> times in all, each from the beginning.
    /// </summary>
    public LTDescr setRepeat(int repeat)
    {
        loopCount = repeat;
        return this;
    }

    /// <summary>
    /// Destroys the tweened object when the tween ends.
    /// </summary>
    public LTDescr setDestroyOnComplete(bool destroy)
    {
        destroyOnComplete = destroy;
        return this;
    }

    /// <summary>
    /// Advances by <paramref name="dt"/> seconds; ends the tween when its object is gone or it is done.
    /// </summary>
    internal void Step(float dt)
    {
        if (hasTarget && target == null)
        {
            running = false;
            return;
        }
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return;
            }
            dt = -delay;
            delay = 0f;
        }
        // In this stub an exception from the start, apply or completion callbacks stops only this
        // tween and is passed to EngineLoop.Report, so other tweens keep running; LeanTween itself
        // does not catch these exceptions, so they propagate out of its update.
        try
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            passed += dt;
            float f = time > 0f ? Math.Min(passed / time, 1f) : 1f;
            apply?.Invoke(Ease(backwards ? 1f - f : f));
            if (f < 1f)
            {
                return;
            }
            if (loopCount < 0 || loopCount > 1)
            {
                if (loopCount > 0)
                {
                    loopCount--;
                }
                passed = 0f;
                backwards = pingPong && !backwards;
                return;
            }
            running = false;
            onComplete?.Invoke();
            onCompleteObject?.Invoke(onCompleteParam);
        }
        catch (Exception e)
        {
            running = false;
            EngineLoop.Report(e);
        }
        if (!running && destroyOnComplete && hasTarget && target != null)
        {
            UnityEngine.Object.Destroy(target);
        }
    }

    private float Ease(float t)
    {
        const float s = 1.70158f;
        const float s2 = s * 1.525f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInSine:
                return 1f - MathF.Cos(t * MathF.PI / 2f);
            case LeanTweenType.easeOutSine:
                return MathF.Sin(t * MathF.PI / 2f);
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return 1f + t * t * ((s + 1f) * t + s);
            case LeanTweenType.easeInOutBack:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t * ((s2 + 1f) * t - s2);
                }
                t -= 2f;
                return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
            case LeanTweenType.easeInOutBounce:
                return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
            default:
                return t;
        }
    }

    private static float OutBounce(float t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
