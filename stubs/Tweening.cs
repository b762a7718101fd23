// Stand-in for the DOTween package (and its Pro UI/TMP shortcuts), written from the callers in src/.
// Tweens advance in EngineHost.Tick with scaled time; a tween added to a sequence is driven by it only.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public abstract class Tween
    {
        internal float duration, delay, elapsed, lastPos = -1f;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal bool killed, inSequence, done, early;
        internal UnityEngine.Object target;

        internal virtual float OneLoop => duration;
        internal float Full => delay + OneLoop * Math.Max(loops, 1);
        internal bool TargetGone => !ReferenceEquals(target, null) && !target;

        // p: time since the delay ended; returns true when the last loop is over
        internal bool Goto(float p)
        {
            float d = OneLoop;
            bool fin = loops >= 0 && p >= d * Math.Max(loops, 1);
            int loop = fin ? Math.Max(loops, 1) - 1 : d > 0 ? (int)(p / d) : 0;
            float t = fin || d <= 0 ? 1f : (p - loop * d) / d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            ApplyAt(t);
            return fin;
        }

        internal abstract void ApplyAt(float t);

        // as a child of a sequence: q is the time since the child's own start
        internal void GotoChild(float q)
        {
            q = Math.Min(Math.Max(q, 0f), Full);
            if (killed || q == lastPos) return;
            bool wasStarted = lastPos >= 0;
            lastPos = q;
            if (q < delay && !wasStarted) return;
            bool fin = Goto(Math.Max(q - delay, 0f));
            if (fin && !done) { done = true; DOTween.Fire(onComplete); }
            else if (!fin) done = false;
        }

        internal void Fire() { done = true; DOTween.Fire(onComplete); }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> starter;
        internal Action<float> setter;
        internal bool rawTime;

        internal override void ApplyAt(float t)
        {
            if (TargetGone) return;
            if (setter == null) setter = starter();
            setter(rawTime ? t : curve != null ? curve.Evaluate(t) : DOTween.Eval(ease, t));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal float lastAt;

        internal override float OneLoop => items.Count == 0 ? 0f : items.Max(i => i.at + i.tween.Full);

        internal void Add(float at, Tween t)
        {
            if (t == null) return;
            t.inSequence = true;
            if (t.loops < 0) t.loops = 1;
            if (t.early && at > 0) t.ApplyAt(0f);   // a zero-duration step later in the sequence waits for its turn
            t.early = false;
            items.Add((at, t));
            lastAt = at;
        }

        internal override void ApplyAt(float t)
        {
            float p = t * OneLoop;
            // children already run that start after p are wound back first, latest first
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i].tween.lastPos >= 0 && p < items[i].at) items[i].tween.GotoChild(0f);
            foreach (var (at, tw) in items.ToArray())
                if (p >= at) tw.GotoChild(p - at);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Does nothing in this stub; DOTween's Init sets up its engine and settings, while tweens
        /// here run without it.
        /// </summary>
        public static void Init() { }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception e) { EngineHost.LogException(e); }
        }

        internal static void Step(float dt)
        {
            foreach (var tw in tweens.ToArray())
            {
                if (tw.killed || tw.inSequence) continue;
                if (tw.TargetGone) { tw.killed = true; continue; }
                if (tw.early) { tw.early = false; tw.killed = true; tw.Fire(); continue; }
                tw.elapsed += dt;
                if (tw.elapsed < tw.delay) continue;
                if (tw.Goto(tw.elapsed - tw.delay)) { tw.killed = true; tw.Fire(); }
            }
            tweens.RemoveAll(t => t.killed || t.inSequence);
        }

        internal static float Eval(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (float)Math.Pow(t - 1, 3) + c1 * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2
                                    : (float)(Math.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);   // OutQuad, DOTween's default
            }
        }
    }

    // chain methods accept null, as the callers rely on (Kill on a tween never made)
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) { t.ease = ease; t.curve = null; } return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (t != null) t.curve = animCurve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s?.Add(s.OneLoop, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s?.Add(s.lastAt, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s?.Add(atPosition, t); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t == null || t.killed) return;
            t.killed = true;
            if (t is Sequence s) foreach (var i in s.items) i.tween.Kill();
        }

        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0f : includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.OneLoop * t.loops) : t.OneLoop;
    }

    public static class ShortcutExtensions
    {
        // start captures the start value when the tween starts and gives the setter for eased positions
        internal static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            var tw = new Tweener { target = target, duration = duration, starter = start };
            DOTween.tweens.Add(tw);
            if (duration <= 0f) { tw.ApplyAt(1f); tw.early = true; }   // a zero duration applies at once
            return tw;
        }

        static float L(float a, float b, float e) => a + (b - a) * e;
        static Vector3 L(Vector3 a, Vector3 b, float e) => a + (b - a) * e;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, duration, () => { float s = target.alpha; return e => target.alpha = L(s, endValue, e); });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, duration, () => { float s = target.color.a; return e => { var c = target.color; c.a = L(s, endValue, e); target.color = c; }; });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, duration, () => { Color s = target.color; return e => target.color = Color.Lerp(s, endValue, e); });

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, () => { float s = target.fillAmount; return e => target.fillAmount = L(s, endValue, e); });

        public static Tweener DOIntensity(this Light target, float endValue, float duration) =>
            To(target, duration, () => { float s = target.intensity; return e => target.intensity = L(s, endValue, e); });

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { Vector3 s = target.localScale; return e => target.localScale = L(s, endValue, e); });

        /// <summary>
        /// snapping is ignored here, as in every move and anchor shortcut of this stub; in DOTween,
        /// true rounds the animated values to whole numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { Vector3 s = target.localPosition; return e => target.localPosition = L(s, endValue, e); });

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { float s = target.localPosition.x; return e => { var p = target.localPosition; p.x = L(s, endValue, e); target.localPosition = p; }; });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { float s = target.localPosition.y; return e => { var p = target.localPosition; p.y = L(s, endValue, e); target.localPosition = p; }; });

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { float s = target.localPosition.z; return e => { var p = target.localPosition; p.z = L(s, endValue, e); target.localPosition = p; }; });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { float s = target.position.y; return e => { var p = target.position; p.y = L(s, endValue, e); target.position = p; }; });

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration) =>
            To(target, duration, () =>
            {
                Quaternion s = target.rotation, end = Quaternion.LookRotation(towards - target.position);
                return e => target.rotation = Quaternion.Nlerp(s, end, e);
            });

        // shakes around the start and comes back to it at the end
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            var tw = To(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                return t => target.localPosition = s + punch * ((float)Math.Sin(t * Math.PI * vibrato) * (1f - t));
            });
            tw.rawTime = true;
            return tw;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { Vector2 s = target.anchoredPosition; return e => target.anchoredPosition = s + (endValue - s) * e; });

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => { Vector2 s = target.sizeDelta; return e => target.sizeDelta = s + (endValue - s) * e; });

        // writes the new text over the old one progressively
        public static Tweener DOText(this TextMeshProUGUI target, string endValue, float duration, bool richTextEnabled = true,
                                     ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            To(target, duration, () =>
            {
                string s = target.text ?? "";
                return e =>
                {
                    int n = Math.Min(endValue.Length, (int)Math.Round(Mathf.Clamp01(e) * endValue.Length));
                    target.text = endValue.Substring(0, n) + (s.Length > n ? s.Substring(n) : "");
                };
            });
    }
}
