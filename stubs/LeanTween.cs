// Replacement for LeanTween (the tweening library), written from the game's calls: value, scale,
// delayed calls, cancel and LeanMoveLocalY, run linearly on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float from, to, time, passed;
    internal int loops = 1;
    internal bool completeEachLoop, cancelled;
    internal Action<float> apply;
    private Action<float> onUpdate;
    private Action onComplete;

    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    /// <summary>Runs the tween n times over; -1 for ever.</summary>
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

    /// <summary>Advances one frame; false once finished.</summary>
    internal bool Step()
    {
        passed += Time.deltaTime;
        float ratio = time > 0 ? Math.Min(passed / time, 1) : 1;
        float value = from + (to - from) * ratio;
        apply?.Invoke(value);
        onUpdate?.Invoke(value);
        if (ratio < 1) return true;
        if (loops > 0) loops--;
        passed = 0;
        if (loops != 0 && !completeEachLoop) return true;
        onComplete?.Invoke();
        return loops != 0;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    private static LTDescr Add(GameObject go, float from, float to, float time, Action<float> apply = null)
    {
        var d = new LTDescr { target = go, from = from, to = to, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject go, float from, float to, float time) => Add(go, from, to, time);

    public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(go, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Vector3 start = go.transform.localScale;
        return Add(go, 0, 1, time, t => go.transform.localScale = Vector3.Lerp(start, to, t));
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject go, float delayTime, Action callback)
    {
        LTDescr d = Add(go, 0, 1, delayTime).setOnComplete(callback);
        d.completeEachLoop = true;
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in tweens.Where(d => d.target == go)) d.cancelled = true;
        tweens.RemoveAll(d => d.target == go);
    }

    /// <summary>Called by the engine stand-in once a frame.</summary>
    internal static void Update()
    {
        foreach (LTDescr d in tweens.ToList())
        {
            if (d.cancelled) continue;
            bool running;
            // LeanTween's own update loop catches nothing, so an exception thrown by a callback
            // escapes it. In this stub the exception is logged, only that tween is dropped, and
            // the remaining tweens still advance on this frame.
            try
            {
                running = (d.target is null || !d.target.destroyed) && d.Step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                running = false;
            }
            if (!running) tweens.Remove(d);
        }
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanMoveLocalY(this GameObject go, float to, float time)
    {
        float start = go.transform.localPosition.y;
        return LeanTween.value(go, start, to, time).setOnUpdate(y =>
        {
            Vector3 p = go.transform.localPosition;
            go.transform.localPosition = new Vector3(p.x, y, p.z);
        });
    }
}
