// Stand-in for the DOTween tweening plug-in: tweens that move, turn and scale transforms frame by frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum LogBehaviour
    {
        ErrorsOnly
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        // Tweens made this frame start on the next one.
        private static readonly List<Tween> _fresh = new List<Tween>();
        private static DOTweenComponent _runner;
        private static bool _safeMode = true;

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            _safeMode = useSafeMode;
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new Tweener(getter, setter, endValue, duration, 7, false, null));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            // The runner goes with the scene (EngineHost.Reset); the tweens it ran go with it.
            if (_runner == null)
            {
                _tweens.Clear();
                _fresh.Clear();
                _runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(_runner.gameObject);
            }
            _fresh.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                bool done = tween.IsNested || tween.TargetLost;
                if (!done)
                {
                    try
                    {
                        done = tween.Advance(deltaTime);
                    }
                    catch (Exception) when (_safeMode)
                    {
                        // Safe mode kills a tween whose target broke instead of stopping the loop; ErrorsOnly keeps it quiet.
                        done = true;
                    }
                }
                if (done) _tweens.Remove(tween);
            }
            _tweens.AddRange(_fresh);
            _fresh.Clear();
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// A run of one or more loops over time; Goto puts it at any time of the run, so a sequence
    /// can play its tweens forward and back.
    /// </summary>
    public abstract class Tween
    {
        internal int Loops = 1;
        internal LoopType LoopType;
        internal bool IsRelative;
        internal bool IsNested;
        private float _elapsed;

        internal abstract float LoopDuration { get; }
        internal virtual bool TargetLost { get { return false; } }

        public float Duration()
        {
            return Loops < 0 ? float.PositiveInfinity : LoopDuration * Loops;
        }

        // True once the last loop is done. A loop that ends this frame is played to its end first.
        internal bool Advance(float deltaTime)
        {
            float length = LoopDuration;
            float before = _elapsed;
            _elapsed += deltaTime;
            float border = length > 0 ? (float)Math.Floor(_elapsed / length) * length : 0;
            if (border > before && border < _elapsed) Goto(border);
            bool done = _elapsed >= Duration();
            Goto(done ? Duration() : _elapsed);
            return done;
        }

        // A time on the border of two loops is the end of the first.
        internal void Goto(float time)
        {
            float length = LoopDuration;
            if (length <= 0)
            {
                Apply(0, 1);
                return;
            }
            int loop = time > 0 ? (int)Math.Ceiling(time / length) - 1 : 0;
            if (Loops > 0) loop = Math.Min(loop, Loops - 1);
            float local = Math.Min(time - loop * length, length);
            if (LoopType == LoopType.Yoyo && loop % 2 == 1) local = length - local;
            Apply(local, local / length);
        }

        protected abstract void Apply(float time, float share);
    }

    /// <summary>
    /// Tweens a Vector3 (or chosen axes of it) from its value at start with DOTween's default
    /// ease, OutQuad. Angles take the short way round.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly DOGetter<Vector3> _getter;
        private readonly DOSetter<Vector3> _setter;
        private readonly Vector3 _endValue;
        private readonly float _duration;
        private readonly int _axes;
        private readonly bool _angles;
        private readonly UnityEngine.Object _target;
        private bool _started;
        private Vector3 _start;
        private Vector3 _change;

        internal Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, int axes, bool angles, UnityEngine.Object target)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            _axes = axes;
            _angles = angles;
            _target = target;
        }

        internal override float LoopDuration { get { return _duration; } }
        internal override bool TargetLost { get { return (object)_target != null && _target == null; } }

        protected override void Apply(float time, float share)
        {
            if (!_started)
            {
                _started = true;
                _start = _getter();
                _change = IsRelative ? _endValue : _endValue - _start;
                if (_angles && !IsRelative)
                {
                    _change = new Vector3(ShortAngle(_change.x), ShortAngle(_change.y), ShortAngle(_change.z));
                }
            }
            float eased = share * (2 - share);
            Vector3 tweened = _start + _change * eased;
            Vector3 value = _getter();
            if ((_axes & 1) != 0) value.x = tweened.x;
            if ((_axes & 2) != 0) value.y = tweened.y;
            if ((_axes & 4) != 0) value.z = tweened.z;
            _setter(value);
        }

        private static float ShortAngle(float angle)
        {
            angle %= 360;
            if (angle > 180) return angle - 360;
            return angle < -180 ? angle + 360 : angle;
        }
    }

    /// <summary>
    /// Tweens placed on one timeline (linear); the sequence plays them in place of the main loop.
    /// </summary>
    public class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        private float _duration;
        private float _lastInsert;
        private float _position;

        internal override float LoopDuration { get { return _duration; } }

        public Sequence Append(Tween tween)
        {
            return Insert(_duration, tween);
        }

        // At the time of the tween added last.
        public Sequence Join(Tween tween)
        {
            return Insert(_lastInsert, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.IsNested = true;
            _items.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            _lastInsert = atPosition;
            _duration = Math.Max(_duration, atPosition + tween.Duration());
            return this;
        }

        // Moves the tweens whose span the playhead crossed or stands in.
        protected override void Apply(float time, float share)
        {
            float from = Math.Min(_position, time);
            float to = Math.Max(_position, time);
            _position = time;
            foreach (var item in _items)
            {
                float length = item.Value.Duration();
                if (to < item.Key || from > item.Key + length) continue;
                item.Value.Goto(Math.Min(Math.Max(time - item.Key, 0), length));
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T tween) where T : Tween
        {
            tween.IsRelative = true;
            return tween;
        }

        // -1 loops for ever; 0 means one run, as in DOTween.
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.Loops = loops == 0 ? 1 : loops;
            tween.LoopType = loopType;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Position(target, endValue, duration, 7);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Position(target, new Vector3(endValue, 0, 0), duration, 1);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Position(target, new Vector3(0, endValue, 0), duration, 2);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, 7, true, target));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.localScale, x => target.localScale = x, new Vector3(0, endValue, 0), duration, 2, false, target));
        }

        private static Tweener Position(Transform target, Vector3 endValue, float duration, int axes)
        {
            return DOTween.Add(new Tweener(() => target.position, x => target.position = x, endValue, duration, axes, false, target));
        }
    }
}
