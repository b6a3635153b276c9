// Stand-in for DOTween (DG.Tweening): each tween moves its value from the value it finds when it
// starts (after its delay) to the target over its duration, on the simulated clock; eases are
// linear. A zero-length tween without delay applies at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutSine, OutBack, InCirc, OutCirc, OutElastic, OutBounce }
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal float elapsed;
        internal bool playing = true;
        internal bool started;
        internal bool autoKill = true;
        internal bool completed;
        internal Action init;
        internal Action<float> apply;

        public void Play() { playing = true; }
        public void TogglePause() { playing = !playing; }

        public void ForceInit()
        {
            if (started) return;
            started = true;
            init?.Invoke();
        }

        public void Restart(bool includeDelay = true)
        {
            elapsed = includeDelay ? 0 : delay;
            started = false;
            completed = false;
            playing = true;
            if (!DOTween.tweens.Contains(this)) DOTween.tweens.Add(this);
            Reset();
        }

        internal virtual void Reset() { }

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed + 1e-5f < delay) return;
            ForceInit();
            float p = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            apply?.Invoke(p);
            if (p >= 1 - 1e-5f) completed = true;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        readonly HashSet<int> fired = new HashSet<int>();

        public Sequence() { apply = Fire; }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { callbacks.Add((duration, callback)); return this; }
        internal override void Reset() { fired.Clear(); }

        void Fire(float p)
        {
            for (int i = 0; i < callbacks.Count; i++)
                if (!fired.Contains(i) && elapsed - delay + 1e-5f >= callbacks[i].at) { fired.Add(i); callbacks[i].callback(); }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() { return Add(new DG.Tweening.Sequence()); }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static void Clear(bool destroy = false) { tweens.Clear(); }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t) || !t.playing || t.completed) continue;
                if (t.target is UnityEngine.Object o && o == null) { tweens.Remove(t); continue; }
                t.Advance(dt);
                if (t.completed && t.autoKill) tweens.Remove(t);
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static Tweener Make<V>(object target, Func<V> get, Action<V> set, V end, float duration, Func<V, V, float, V> lerp)
        {
            V start = default(V);
            var t = new Tweener { target = target, duration = duration };
            t.init = () => start = get();
            t.apply = p => set(lerp(start, end, p));
            if (duration <= 0)
            {
                t.Advance(0);
                return t;
            }
            return Add(t);
        }

        internal static Tweener By(object target, Func<Vector3> get, Action<Vector3> set, Vector3 by, float duration)
        {
            float done = 0;
            var t = new Tweener { target = target, duration = duration };
            t.init = () => done = 0;
            t.apply = p => { set(get() + by * (p - done)); done = p; };
            if (duration <= 0)
            {
                t.Advance(0);
                return t;
            }
            return Add(t);
        }

        internal static int Kill(object target)
        {
            return tweens.RemoveAll(t => t.target == target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween { return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return Vector3.LerpUnclamped(a, b, p); }
        static Color Lerp(Color a, Color b, float p) { return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p); }
        static float Lerp(float a, float b, float p) { return a + (b - a) * p; }

        /// <summary>
        /// The complete flag is ignored here, so killed tweens stay where they are; in DOTween,
        /// complete set to true first sends them to their end values.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target); }

        public static void DORestart(this Component target)
        {
            foreach (Tween t in DOTween.tweens.Where(t => t.target == (object)target).ToList()) t.Restart();
        }

        public static Tweener DOScale(this Transform t, float end, float duration) { return t.DOScale(new Vector3(end, end, end), duration); }
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) { return DOTween.Make(t, () => t.localScale, v => t.localScale = v, end, duration, Lerp); }
        public static Tweener DOMove(this Transform t, Vector3 end, float duration) { return DOTween.Make(t, () => t.position, v => t.position = v, end, duration, Lerp); }
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) { return DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, end, duration, Lerp); }
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) { return DOTween.Make(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end, duration, Lerp); }
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) { return DOTween.Make(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, duration, Lerp); }
        /// <summary>
        /// Neither jumpPower nor numJumps is used, so the object moves in a straight line, where
        /// DOTween jumps in arcs.
        /// </summary>
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) { return t.DOMove(end, duration); }
        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) { return t.DOLocalMove(end, duration); }
        /// <summary>
        /// Sets the local rotation and ignores the mode, where DOTween's DORotate sets the world
        /// rotation.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) { return t.DOLocalRotate(end, duration); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) { return DOTween.Make(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), end, duration, Lerp); }
        /// <summary>
        /// The scale holds still for the duration here, unlike DOTween, which shakes it.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut) { return DOTween.Make(t, () => t.localScale, v => t.localScale = v, t.localScale, duration, (a, b, p) => a); }
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 by, float duration) { return DOTween.By(t, () => t.localScale, v => t.localScale = v, by, duration); }
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float duration, bool snapping = false) { return DOTween.By(t, () => t.localPosition, v => t.localPosition = v, by, duration); }
        public static Tweener DOFade(this CanvasGroup g, float end, float duration) { return DOTween.Make(g, () => g.alpha, a => g.alpha = a, end, duration, Lerp); }
        public static Tweener DOFade(this AudioSource s, float end, float duration) { return DOTween.Make(s, () => s.volume, v => s.volume = v, end, duration, Lerp); }
        public static Tweener DOFade(this Graphic g, float end, float duration) { return DOTween.Make(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration, Lerp); }
        public static Tweener DOColor(this Graphic g, Color end, float duration) { return DOTween.Make(g, () => g.color, c => g.color = c, end, duration, Lerp); }
        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false) { return DOTween.Make(s, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, end, duration, Lerp); }
    }
}
