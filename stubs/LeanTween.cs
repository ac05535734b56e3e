// A working replacement for LeanTween: only the calls the scripts make. Its updater is a hidden
// MonoBehaviour that runs each tween after its delay from the value the object has then to its target.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeInSine,
    easeOutCubic,
    easeInOutCubic,
    easeInCirc
}

public class LTDescr
{
    internal GameObject _target;
    internal Func<Vector3> _get;
    internal Action<Vector3> _set;
    internal Vector3 _from, _to;
    internal float _time, _delay, _elapsed;
    private bool _started;
    private LeanTweenType _ease;
    private Action _onComplete;

    public LTDescr setEase(LeanTweenType ease)
    {
        _ease = ease;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    // One frame of the tween; true when it is over.
    internal bool Tick()
    {
        if (_target == null)
            return true;
        if ((_delay -= Time.deltaTime) > 0)
            return false;
        if (!_started)
        {
            _from = _get();
            _started = true;
        }
        _elapsed += Time.deltaTime;
        var k = Math.Min(1, _elapsed / _time);
        _set(k >= 1 ? _to : _from + (_to - _from) * Ease(k));
        if (k < 1)
            return false;
        _onComplete?.Invoke();
        return true;
    }

    private float Ease(float k) => _ease switch
    {
        LeanTweenType.easeOutSine => MathF.Sin(k * MathF.PI / 2),
        LeanTweenType.easeInSine => 1 - MathF.Cos(k * MathF.PI / 2),
        LeanTweenType.easeOutCubic => 1 - MathF.Pow(1 - k, 3),
        LeanTweenType.easeInOutCubic => k < 0.5f ? 4 * k * k * k : 1 - MathF.Pow(2 - 2 * k, 3) / 2,
        LeanTweenType.easeInCirc => 1 - MathF.Sqrt(1 - k * k),
        _ => k
    };
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween _updater;
    private List<LTDescr> _tweens = new List<LTDescr>();

    private void Update()
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (_tweens.Contains(tween) && tween.Tick())
                _tweens.Remove(tween);
        }
    }

    private static LTDescr Add(GameObject target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        if (_updater == null)
            _updater = new GameObject("LeanTween").AddComponent<LeanTween>();
        var tween = new LTDescr { _target = target, _get = get, _set = set, _to = to, _time = time };
        _updater._tweens.Add(tween);
        return tween;
    }

    public static LTDescr move(GameObject target, Vector3 to, float time) =>
        Add(target, () => target.transform.position, v => target.transform.position = v, to, time);

    public static LTDescr moveLocal(GameObject target, Vector3 to, float time) =>
        Add(target, () => target.transform.localPosition, v => target.transform.localPosition = v, to, time);

    public static LTDescr moveY(GameObject target, float y, float time) =>
        Add(target, () => target.transform.position, v =>
        {
            var p = target.transform.position;
            p.y = v.y;
            target.transform.position = p;
        }, new Vector3(0, y, 0), time);

    public static LTDescr scale(GameObject target, Vector3 to, float time) =>
        Add(target, () => target.transform.localScale, v => target.transform.localScale = v, to, time);

    public static LTDescr alpha(GameObject target, float to, float time)
    {
        var sprite = target.GetComponent<SpriteRenderer>();
        return Add(target, () => new Vector3(sprite.color.a, 0, 0), v => sprite.color.a = v.x, new Vector3(to, 0, 0), time);
    }

    public static void cancel(GameObject target) => _updater?._tweens.RemoveAll(t => t._target == target);
}
