// Stand-in for iTween (a single-script tween library from the Asset Store, not on NuGet): FloatUpdate, Hash and MoveBy; a tween runs on the engine's frames in a small component added to its target.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Unlike iTween, whose iTween class is itself a MonoBehaviour added to the target, this stub is a
/// static class that adds a private MoveByRunner instead, so a search for an iTween component on
/// the object finds none.
/// </summary>
public static class iTween
{
    /// <summary>The curves this stand-in knows (the default, as in iTween, is easeOutExpo).</summary>
    public enum EaseType
    {
        /// <summary>
        /// Only these thirteen curves exist here, and any other value eases linearly in Ease;
        /// iTween also has families such as quart, quint, circ, bounce, back and elastic, plus
        /// spring.
        /// </summary>
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    private static readonly HashSet<string> MoveByKeys = new HashSet<string>
    {
        "name", "amount", "x", "y", "z", "time", "delay", "space", "easetype", "looptype", "ignoretimescale",
        "oncomplete", "oncompletetarget", "oncompleteparams"
    };

    /// <summary>Moves current toward target by the fraction speed * Time.deltaTime of the gap (an exponential approach when called every frame).</summary>
    public static float FloatUpdate(float current, float target, float speed)
    {
        return current + (target - current) * speed * Time.deltaTime;
    }

    /// <summary>Builds a Hashtable from alternating keys and values.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args == null || args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash needs an even number of arguments (key, value, key, value, ...).");
            return null;
        }
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>
    /// Moves the object by "amount" (or "x", "y", "z") over "time" seconds (default 1) after "delay", in "space"
    /// (default Space.Self), along "easetype" (default easeOutExpo), with "looptype", "ignoretimescale" and
    /// "oncomplete" / "oncompletetarget" / "oncompleteparams" (sent as a message when a cycle ends).
    /// </summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            Debug.LogError("iTween.MoveBy: the target GameObject is null.");
            return;
        }
        if (args == null)
        {
            Debug.LogError("iTween.MoveBy: the arguments Hashtable is null.");
            return;
        }
        var a = new Dictionary<string, object>();
        foreach (DictionaryEntry e in args)
        {
            string key = Convert.ToString(e.Key, CultureInfo.InvariantCulture).ToLowerInvariant();
            // Keys iTween's MoveBy accepts but this stub lacks, such as onstart, onupdate or
            // orienttopath, are only warned about and have no effect here, though they are still
            // copied into the dictionary.
            if (!MoveByKeys.Contains(key))
                Debug.LogWarning("iTween.MoveBy stand-in: argument '" + key + "' is not supported and was ignored.");
            a[key] = e.Value;
        }

        Vector3 amount = a.TryGetValue("amount", out var am) && am is Vector3 v ? v : Vector3.zero;
        if (a.ContainsKey("x"))
            amount.x = ToFloat(a["x"]);
        if (a.ContainsKey("y"))
            amount.y = ToFloat(a["y"]);
        if (a.ContainsKey("z"))
            amount.z = ToFloat(a["z"]);

        var runner = target.AddComponent<MoveByRunner>();
        runner.Setup(
            amount,
            a.ContainsKey("time") ? ToFloat(a["time"]) : 1f,
            a.ContainsKey("delay") ? ToFloat(a["delay"]) : 0f,
            a.TryGetValue("space", out var sp) && sp is Space space ? space : Space.Self,
            a.TryGetValue("easetype", out var et) ? ToEnum(et, EaseType.easeOutExpo) : EaseType.easeOutExpo,
            a.TryGetValue("looptype", out var lt) ? ToEnum(lt, LoopType.none) : LoopType.none,
            a.TryGetValue("ignoretimescale", out var its) && its is bool ignore && ignore,
            a.TryGetValue("oncomplete", out var oc) ? oc as string : null,
            a.TryGetValue("oncompletetarget", out var oct) && oct is GameObject completeTarget ? completeTarget : target,
            a.TryGetValue("oncompleteparams", out var ocp) ? ocp : null);
    }

    private static float ToFloat(object value) => Convert.ToSingle(value, CultureInfo.InvariantCulture);

    private static T ToEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T t)
            return t;
        if (value is string s && Enum.TryParse(s, true, out T parsed))
            return parsed;
        Debug.LogWarning("iTween stand-in: unknown " + typeof(T).Name + " '" + value + "', using " + fallback + ".");
        return fallback;
    }

    internal static float Ease(EaseType type, float t)
    {
        if (t <= 0f)
            return 0f;
        if (t >= 1f)
            return 1f;
        switch (type)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return t * (2f - t);
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case EaseType.easeInOutSine:
                return 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
            case EaseType.easeInExpo:
                return Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
            default:
                return t;
        }
    }

    // Added to the target by MoveBy; applies the eased movement each Update and removes itself at the end.
    private sealed class MoveByRunner : MonoBehaviour
    {
        private bool _configured;
        private Vector3 _amount;
        private float _time;
        private float _delay;
        private Space _space;
        private EaseType _ease;
        private LoopType _loop;
        private bool _ignoreTimeScale;
        private string _onComplete;
        private GameObject _onCompleteTarget;
        private object _onCompleteParams;
        private float _elapsed;
        private float _applied;

        internal void Setup(Vector3 amount, float time, float delay, Space space, EaseType ease, LoopType loop, bool ignoreTimeScale,
            string onComplete, GameObject onCompleteTarget, object onCompleteParams)
        {
            _amount = amount;
            _time = time;
            _delay = delay;
            _space = space;
            _ease = ease;
            _loop = loop;
            _ignoreTimeScale = ignoreTimeScale;
            _onComplete = onComplete;
            _onCompleteTarget = onCompleteTarget;
            _onCompleteParams = onCompleteParams;
            _configured = true;
        }

        private void Update()
        {
            if (!_configured)
            {
                // A copy made by Instantiate carries no tween.
                Destroy(this);
                return;
            }
            _elapsed += _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (_elapsed < _delay)
                return;
            float t = _time <= 0f ? 1f : Mathf.Clamp01((_elapsed - _delay) / _time);
            float eased = Ease(_ease, t);
            transform.Translate(_amount * (eased - _applied), _space);
            _applied = eased;
            if (t < 1f)
                return;

            switch (_loop)
            {
                case LoopType.loop:
                    transform.Translate(-_amount, _space);
                    _elapsed = _delay;
                    _applied = 0f;
                    break;
                case LoopType.pingPong:
                    _amount = -_amount;
                    _elapsed = _delay;
                    _applied = 0f;
                    break;
                default:
                    _configured = false;
                    Destroy(this);
                    break;
            }
            if (!string.IsNullOrEmpty(_onComplete) && _onCompleteTarget != null)
                _onCompleteTarget.SendMessage(_onComplete, _onCompleteParams, SendMessageOptions.DontRequireReceiver);
        }
    }
}
