// Stand-in for LeanTween (tween library): real tweens, advanced once a frame after LateUpdate by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The eases the game uses.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInSine,
    easeOutSine,
    easeOutCubic,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeInOutBounce
}

/// <summary>
/// Starts and cancels tweens. Values are taken from the object when the tween starts (after its delay).
/// </summary>
public static class LeanTween
{
    /// <summary>How many tweens may run at once; more are refused with an error, as LeanTween does.</summary>
    private const int MaxTweens = 400;

    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineLoop.AfterLateUpdate += Update;
        EngineLoop.Resetting += tweens.Clear;
    }

    /// <summary>
    /// True while the number of running tweens is below the limit, so a new tween can start.
    /// </summary>
    public static bool LimitNotReached()
    {
        return tweens.Count < MaxTweens;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default;
        return Add(go, time, () => from = t.position, e => t.position = from + (to - from) * e);
    }

    /// <summary>
    /// Moves toward a transform, following it if it moves.
    /// </summary>
    public static LTDescr move(GameObject go, Transform to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default;
        return Add(go, time, () => from = t.position, e => t.position = from + (to.position - from) * e);
    }

    public static LTDescr moveX(GameObject go, float to, float time) => MoveAxis(go, 0, to, time, false);

    public static LTDescr moveY(GameObject go, float to, float time) => MoveAxis(go, 1, to, time, false);

    public static LTDescr moveZ(GameObject go, float to, float time) => MoveAxis(go, 2, to, time, false);

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default;
        return Add(go, time, () => from = t.localPosition, e => t.localPosition = from + (to - from) * e);
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time) => MoveAxis(go, 0, to, time, true);

    public static LTDescr moveLocalY(GameObject go, float to, float time) => MoveAxis(go, 1, to, time, true);

    /// <summary>
    /// Moves the local position along a Catmull-Rom spline: the first and last points only steer the
    /// ends, the points between are passed through, at about even speed.
    /// </summary>
    public static LTDescr moveSplineLocal(GameObject go, Vector3[] path, float time)
    {
        Transform t = go.transform;
        Vector3[] pts = (Vector3[])path.Clone();
        int first = pts.Length >= 4 ? 1 : 0;
        int last = pts.Length >= 4 ? pts.Length - 2 : pts.Length - 1;
        float[] length = new float[Math.Max(last - first + 1, 1)];
        for (int i = first + 1; i <= last; i++)
        {
            length[i - first] = length[i - first - 1] + Vector3.Distance(pts[i - 1], pts[i]);
        }
        Vector3 P(int i) => pts[Math.Clamp(i, 0, pts.Length - 1)];
        return Add(go, time, null, e =>
        {
            float d = Mathf.Clamp01(e) * length[length.Length - 1];
            int s = 0;
            while (s < length.Length - 2 && length[s + 1] < d)
            {
                s++;
            }
            float span = s + 1 < length.Length ? length[s + 1] - length[s] : 0f;
            float u = span > 0f ? (d - length[s]) / span : 0f;
            int i = first + s;
            Vector3 p0 = P(i - 1), p1 = P(i), p2 = P(i + 1), p3 = P(i + 2);
            t.localPosition = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        });
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default;
        return Add(go, time, () => from = t.localScale, e => t.localScale = from + (to - from) * e);
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);

    public static LTDescr scaleX(GameObject go, float to, float time) => ScaleAxis(go, 0, to, time);

    public static LTDescr scaleY(GameObject go, float to, float time) => ScaleAxis(go, 1, to, time);

    /// <summary>
    /// Turns the object by <paramref name="degrees"/> about a world axis through its own position.
    /// </summary>
    public static LTDescr rotateAround(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        Quaternion from = default;
        return Add(go, time, () => from = t.rotation, e => t.rotation = Quaternion.AngleAxis(degrees * e, axis) * from);
    }

    /// <summary>
    /// Turns the object by <paramref name="degrees"/> about one of its own (local) axes.
    /// </summary>
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        Quaternion from = default;
        return Add(go, time, () => from = t.rotation, e => t.rotation = from * Quaternion.AngleAxis(degrees * e, axis));
    }

    /// <summary>
    /// Tweens the local euler angles to <paramref name="to"/>, each the short way round.
    /// </summary>
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default, end = default;
        return Add(go, time,
            () =>
            {
                from = t.localRotation.eulerAngles;
                end = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
            },
            e => t.localRotation = Quaternion.Euler(from + (end - from) * e));
    }

    /// <summary>
    /// Tweens the world z euler angle to <paramref name="to"/> the short way round.
    /// </summary>
    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        Vector3 from = default;
        float end = 0f;
        return Add(go, time,
            () =>
            {
                from = t.rotation.eulerAngles;
                end = Closest(from.z, to);
            },
            e => t.rotation = Quaternion.Euler(from.x, from.y, from.z + (end - from.z) * e));
    }

    /// <summary>
    /// Fades a CanvasGroup on the object if it has one, else the UI graphics and renderers of the
    /// object and its children.
    /// </summary>
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group != null)
        {
            return alphaCanvas(group, to, time);
        }
        List<(Func<Color> get, Action<Color> set)> tints = null;
        float[] from = null;
        return Add(go, time,
            () =>
            {
                tints = Tints(go);
                from = tints.ConvertAll(x => x.get().a).ToArray();
            },
            e =>
            {
                for (int i = 0; i < tints.Count; i++)
                {
                    Color c = tints[i].get();
                    c.a = from[i] + (to - from[i]) * e;
                    tints[i].set(c);
                }
            });
    }

    public static LTDescr alpha(RectTransform rt, float to, float time) => alpha(rt.gameObject, to, time);

    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
    {
        float from = 0f;
        return Add(group.gameObject, time, () => from = group.alpha, e => group.alpha = from + (to - from) * e);
    }

    /// <summary>
    /// Tweens the color of the UI graphics and renderers of the object and its children.
    /// </summary>
    public static LTDescr color(GameObject go, Color to, float time)
    {
        List<(Func<Color> get, Action<Color> set)> tints = null;
        Color[] from = null;
        return Add(go, time,
            () =>
            {
                tints = Tints(go);
                from = tints.ConvertAll(x => x.get()).ToArray();
            },
            e =>
            {
                for (int i = 0; i < tints.Count; i++)
                {
                    Color f = from[i];
                    tints[i].set(new Color(f.r + (to.r - f.r) * e, f.g + (to.g - f.g) * e, f.b + (to.b - f.b) * e, f.a + (to.a - f.a) * e));
                }
            });
    }

    /// <summary>
    /// Calls <paramref name="callback"/> after <paramref name="delay"/> seconds.
    /// </summary>
    public static LTDescr delayedCall(float delay, Action callback)
    {
        return Add(null, delay, null, null).setOnComplete(callback);
    }

    /// <summary>
    /// Calls <paramref name="callback"/> after <paramref name="delay"/> seconds unless the object is
    /// cancelled or destroyed first.
    /// </summary>
    public static LTDescr delayedCall(GameObject go, float delay, Action callback)
    {
        return Add(go, delay, null, null).setOnComplete(callback);
    }

    /// <summary>
    /// Stops every tween on the object without calling its onComplete.
    /// </summary>
    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in tweens)
        {
            if (go is not null && ReferenceEquals(d.target, go))
            {
                d.running = false;
            }
        }
        tweens.RemoveAll(d => !d.running);
    }

    public static void cancel(RectTransform rt) => cancel(rt.gameObject);

    private static LTDescr MoveAxis(GameObject go, int axis, float to, float time, bool local)
    {
        Transform t = go.transform;
        float from = 0f;
        return Add(go, time,
            () => from = Axis(local ? t.localPosition : t.position, axis),
            e =>
            {
                Vector3 p = WithAxis(local ? t.localPosition : t.position, axis, from + (to - from) * e);
                if (local)
                {
                    t.localPosition = p;
                }
                else
                {
                    t.position = p;
                }
            });
    }

    private static LTDescr ScaleAxis(GameObject go, int axis, float to, float time)
    {
        Transform t = go.transform;
        float from = 0f;
        return Add(go, time, () => from = Axis(t.localScale, axis), e => t.localScale = WithAxis(t.localScale, axis, from + (to - from) * e));
    }

    private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

    private static Vector3 WithAxis(Vector3 v, int axis, float value)
    {
        if (axis == 0)
        {
            v.x = value;
        }
        else if (axis == 1)
        {
            v.y = value;
        }
        else
        {
            v.z = value;
        }
        return v;
    }

    /// <summary>
    /// The angle equal to <paramref name="to"/> (mod 360) nearest to <paramref name="from"/>.
    /// </summary>
    private static float Closest(float from, float to)
    {
        float d = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + d;
    }

    /// <summary>
    /// The colors a fade or color tween changes: UI graphics, sprite colors and renderer material colors.
    /// </summary>
    private static List<(Func<Color> get, Action<Color> set)> Tints(GameObject go)
    {
        var list = new List<(Func<Color> get, Action<Color> set)>();
        foreach (Graphic g in go.GetComponentsInChildren<Graphic>(true))
        {
            list.Add((() => g.color, c => g.color = c));
        }
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
        {
            if (r is SpriteRenderer s)
            {
                list.Add((() => s.color, c => s.color = c));
            }
            else if (r.material != null)
            {
                list.Add((() => r.material.color, c => r.material.color = c));
            }
        }
        return list;
    }

    private static LTDescr Add(GameObject target, float time, Action begin, Action<float> apply)
    {
        var d = new LTDescr(target, time, begin, apply);
        if (!LimitNotReached())
        {
            Debug.LogError("LeanTween - You have run out of available spaces for tweening (" + MaxTweens + ").");
            return d;
        }
        tweens.Add(d);
        return d;
    }

    private static void Update()
    {
        float scaled = Time.deltaTime;
        float unscaled = Time.unscaledDeltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.running)
            {
                d.Step(d.ignoreTimeScale ? unscaled : scaled);
            }
        }
        tweens.RemoveAll(d => !d.running);
    }
}
