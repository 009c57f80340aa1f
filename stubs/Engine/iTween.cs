// Stands in for the iTween animation library; a plain stand-in: each tween is an iTween component on its object,
// animated for real in Update (RotateBy, MoveTo, FadeTo), until it ends or Stop is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop, pingPong }
    public enum EaseType { linear, easeInOutSine, easeOutQuad }

    enum Kind { RotateBy, MoveTo, FadeTo }

    static readonly List<iTween> running = new List<iTween>();

    Kind kind;
    Hashtable args;
    float time = 1, delay, clock;
    LoopType loopType = LoopType.none;
    /// <summary>
    /// Tweens without an "easetype" use easeOutQuad here, while iTween's own default ease is
    /// easeOutExpo.
    /// </summary>
    EaseType easeType = EaseType.easeOutQuad;
    bool isLocal, begun, stopped;
    Vector3 from, to;
    float fromAlpha, toAlpha;
    SpriteRenderer sprite;

    // iTween.Hash("key", value, "key", value, ...)
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
        var h = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    // "x"/"y"/"z": turns to add to the local rotation (z is what the game uses).
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }

    // "x", "y", "z" (each optional: kept when absent), "islocal": localPosition instead of position.
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }

    // "alpha": target alpha of the object's SpriteRenderer color.
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.FadeTo); }

    // Stops every running tween where it is.
    public static void Stop()
    {
        foreach (iTween t in running.ToArray()) t.End();
        running.Clear();
    }

    // Stops the tweens running on this object.
    public static void Stop(GameObject target)
    {
        foreach (iTween t in running.ToArray())
            if (t == null || t.gameObject == target) t.End();
    }

    /// <summary>
    /// Only time, delay, islocal, looptype, easetype and the keys read in Begin are used; any other
    /// key, such as iTween's oncomplete callback or speed, is ignored here.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.time = Number(args, "time", 1);
        t.delay = Number(args, "delay", 0);
        t.isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"], CultureInfo.InvariantCulture);
        if (args.ContainsKey("looptype")) t.loopType = Pick<LoopType>(args["looptype"]);
        if (args.ContainsKey("easetype")) t.easeType = Pick<EaseType>(args["easetype"]);
        running.Add(t);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key], CultureInfo.InvariantCulture) : fallback;
    }

    static T Pick<T>(object value) where T : struct
    {
        return value is T v ? v : Enum.Parse<T>(value.ToString(), true);
    }

    void Update()
    {
        if (stopped) return;
        clock += Time.deltaTime;
        if (clock < delay) return;
        if (!begun) Begin();
        float p = time <= 0 ? 1 : (clock - delay) / time;
        float t;
        if (loopType == LoopType.loop) t = p - Mathf.Floor(p);
        else if (loopType == LoopType.pingPong)
        {
            int leg = (int)Mathf.Floor(p);
            t = leg % 2 == 0 ? p - leg : 1 - (p - leg);
        }
        else t = Mathf.Min(p, 1);
        Apply(Ease(t));
        if (loopType == LoopType.none && p >= 1) End();
    }

    // Start values are taken when the tween starts (after its delay), as iTween does.
    void Begin()
    {
        begun = true;
        switch (kind)
        {
            case Kind.RotateBy:
                from = transform.localEulerAngles;
                to = from + new Vector3(Number(args, "x", 0), Number(args, "y", 0), Number(args, "z", 0)) * 360f;
                break;
            case Kind.MoveTo:
                from = isLocal ? transform.localPosition : transform.position;
                to = new Vector3(Number(args, "x", from.x), Number(args, "y", from.y), Number(args, "z", from.z));
                break;
            case Kind.FadeTo:
                sprite = GetComponent<SpriteRenderer>();
                fromAlpha = sprite != null ? sprite.color.a : 1;
                toAlpha = Number(args, "alpha", 0);
                break;
        }
    }

    void Apply(float e)
    {
        switch (kind)
        {
            case Kind.RotateBy:
                transform.localEulerAngles = from + (to - from) * e;
                break;
            case Kind.MoveTo:
                Vector3 at = from + (to - from) * e;
                if (isLocal) transform.localPosition = at;
                else transform.position = at;
                break;
            case Kind.FadeTo:
                if (sprite == null) break;
                Color c = sprite.color;
                c.a = fromAlpha + (toAlpha - fromAlpha) * e;
                sprite.color = c;
                break;
        }
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
            case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            default: return t;
        }
    }

    void End()
    {
        running.Remove(this);
        if (stopped) return;
        stopped = true;
        if (this != null) Destroy(this);
    }

    void OnDestroy()
    {
        stopped = true;
        running.Remove(this);
    }
}
