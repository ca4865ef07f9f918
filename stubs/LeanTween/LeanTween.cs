// Stand-in for the LeanTween tweening library (package, not rebuilt): real tweens over the simulated clock.
// Every frame Stubs.Loop.Tick advances them; the start value is read when a tween starts (after its delay),
// the end value is set exactly at the end, onComplete runs once then; cancel stops a tween without it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutQuart,
    easeInExpo,
    easeOutExpo,
    easeOutElastic,
    easeSpring,
    punch,
    animationCurve
}

public class LTDescr
{
    internal enum Kind { MoveX, MoveY, MoveLocalX, MoveLocalY, Scale, RotateZ, ValueColor }

    internal Kind kind;
    internal GameObject gameObject;
    internal Vector3 from;
    internal Vector3 to;
    internal Color fromColor;
    internal Color toColor;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool removed;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal AnimationCurve curve;
    internal Action onStart;
    internal Action onComplete;
    internal Action<Color> onUpdateColor;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        easeType = LeanTweenType.animationCurve;
        curve = easeCurve;
        return this;
    }

    public LTDescr setEaseOutElastic()
    {
        easeType = LeanTweenType.easeOutElastic;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    // Reads the start value from the object (values tweens carry their own).
    internal void Begin()
    {
        Transform t = gameObject.transform;
        switch (kind)
        {
            case Kind.MoveX: from = new Vector3(t.position.x, 0f, 0f); break;
            case Kind.MoveY: from = new Vector3(t.position.y, 0f, 0f); break;
            case Kind.MoveLocalX: from = new Vector3(t.localPosition.x, 0f, 0f); break;
            case Kind.MoveLocalY: from = new Vector3(t.localPosition.y, 0f, 0f); break;
            case Kind.Scale: from = t.localScale; break;
            case Kind.RotateZ:
                from = new Vector3(t.localEulerAngles.z, 0f, 0f);
                // Turn the short way round, as the library does.
                float diff = Mathf.Repeat(to.x - from.x + 180f, 360f) - 180f;
                to = new Vector3(from.x + diff, 0f, 0f);
                break;
        }
    }

    // Sets the tweened property for an eased fraction k (0 at the start value, 1 at the end value).
    internal void Apply(float k)
    {
        if (kind == Kind.ValueColor)
        {
            Color c = new Color(
                fromColor.r + (toColor.r - fromColor.r) * k,
                fromColor.g + (toColor.g - fromColor.g) * k,
                fromColor.b + (toColor.b - fromColor.b) * k,
                fromColor.a + (toColor.a - fromColor.a) * k);
            if (onUpdateColor != null) onUpdateColor(c);
            return;
        }
        Transform t = gameObject.transform;
        Vector3 v = from + (to - from) * k;
        switch (kind)
        {
            case Kind.MoveX: { Vector3 p = t.position; p.x = v.x; t.position = p; break; }
            case Kind.MoveY: { Vector3 p = t.position; p.y = v.x; t.position = p; break; }
            case Kind.MoveLocalX: { Vector3 p = t.localPosition; p.x = v.x; t.localPosition = p; break; }
            case Kind.MoveLocalY: { Vector3 p = t.localPosition; p.y = v.x; t.localPosition = p; break; }
            case Kind.Scale: t.localScale = v; break;
            case Kind.RotateZ: { Vector3 e = t.localEulerAngles; e.z = v.x; t.localEulerAngles = e; break; }
        }
    }

    // The fraction of the way from the start value to the end value at the given time fraction.
    internal float Ease(float r)
    {
        switch (easeType)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - r) * (1f - r);
            case LeanTweenType.easeInQuad: return r * r;
            case LeanTweenType.easeInCubic: return r * r * r;
            case LeanTweenType.easeOutCubic: { float u = 1f - r; return 1f - u * u * u; }
            case LeanTweenType.easeInOutCubic:
                return r < 0.5f ? 4f * r * r * r : 1f - Mathf.Pow(-2f * r + 2f, 3f) / 2f;
            case LeanTweenType.easeOutQuart: { float u = 1f - r; return 1f - u * u * u * u; }
            case LeanTweenType.easeInExpo: return r <= 0f ? 0f : Mathf.Pow(2f, 10f * (r - 1f));
            case LeanTweenType.easeOutExpo: return r >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * r);
            case LeanTweenType.easeOutElastic:
                {
                    if (r <= 0f) return 0f;
                    if (r >= 1f) return 1f;
                    const float p = 0.3f;
                    return Mathf.Pow(2f, -10f * r) * Mathf.Sin((r - p / 4f) * (2f * Mathf.PI) / p) + 1f;
                }
            case LeanTweenType.easeSpring:
                return (Mathf.Sin(r * Mathf.PI * (0.2f + 2.5f * r * r * r)) * Mathf.Pow(1f - r, 2.2f) + r) * (1f + 1.2f * (1f - r));
            case LeanTweenType.punch:
                // Out to the end value and back, swinging less each time, ending where it started.
                return Mathf.Sin(r * Mathf.PI * 4.5f) * Mathf.Pow(1f - r, 2f);
            case LeanTweenType.animationCurve:
                return curve != null ? curve.Evaluate(r) : r;
            default:
                return r;
        }
    }

    // The fraction at the end: punch comes back to the start value, everything else lands on the end value.
    internal float EndFraction()
    {
        return easeType == LeanTweenType.punch ? 0f : 1f;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Stubs.Loop.Tick += Update;
        Stubs.Loop.OnReset += () => tweens.Clear();
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Add(LTDescr.Kind.MoveX, gameObject, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Add(LTDescr.Kind.MoveY, gameObject, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Add(LTDescr.Kind.MoveLocalX, gameObject, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(LTDescr.Kind.MoveLocalY, gameObject, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(LTDescr.Kind.Scale, gameObject, to, time);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Add(LTDescr.Kind.RotateZ, gameObject, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.ValueColor, gameObject, Vector3.zero, time);
        d.fromColor = from;
        d.toColor = to;
        return d;
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
        {
            if ((object)d.gameObject == (object)gameObject) d.removed = true;
        }
        tweens.RemoveAll(d => d.removed);
    }

    private static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, Vector3 to, float time)
    {
        if (gameObject == null) throw new ArgumentNullException("gameObject");
        LTDescr d = new LTDescr();
        d.kind = kind;
        d.gameObject = gameObject;
        d.to = to;
        d.time = time;
        tweens.Add(d);
        return d;
    }

    private static void Update(float dt)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.removed) continue;
            if (d.gameObject == null)
            {
                // Its object was destroyed: the tween goes with it.
                d.removed = true;
                continue;
            }
            try
            {
                Advance(d, dt);
            }
            catch (Exception e)
            {
                // Logged and kept in Stubs.Loop.Errors, as the loop does for game code; the tween is dropped.
                d.removed = true;
                Stubs.Loop.ReportException(e);
            }
        }
        tweens.RemoveAll(d => d.removed);
    }

    private static void Advance(LTDescr d, float dt)
    {
        if (!d.started)
        {
            d.delay -= dt;
            if (d.delay > 0f) return;
            d.started = true;
            // The part of this frame left after the delay counts toward the tween.
            d.passed = -d.delay;
            d.Begin();
            if (d.onStart != null) d.onStart();
            if (d.removed) return;
        }
        else
        {
            d.passed += dt;
        }

        if (d.time <= 0f || d.passed >= d.time)
        {
            d.removed = true;
            d.Apply(d.EndFraction());
            if (d.onComplete != null) d.onComplete();
            return;
        }
        d.Apply(d.Ease(d.passed / d.time));
    }
}
