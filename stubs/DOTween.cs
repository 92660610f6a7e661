// Stand-in for DOTween: tweens and sequences that src/ builds, played by the stand-in's frame runner.
// A tween goes from the value its target has when it starts to its end value over its duration; a
// tween whose target is destroyed is dropped, and a sequence plays its steps one after another.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutCubic }

    public enum RotateMode { WorldAxisAdd }

    public class Tween
    {
        internal Object target;
        internal float duration, elapsed;
        /// <summary>
        /// Without SetEase a tween plays linearly here, whereas DOTween's default ease is OutQuad;
        /// only Linear and OutCubic exist in this stub.
        /// </summary>
        internal Ease ease;
        internal Action onComplete, onStart;
        internal Action<float> apply;
        bool started;

        /// <summary>Moves the tween on; true once it has ended or been dropped.</summary>
        internal virtual bool Step(float deltaTime)
        {
            if (target is not null && !target) return true;
            if (!started) onStart?.Invoke();
            started = true;
            elapsed += deltaTime;
            var t = duration <= 0 ? 1 : MathF.Min(1, elapsed / duration);
            apply(ease == Ease.OutCubic ? 1 - MathF.Pow(1 - t, 3) : t);
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Sequence : Tween
    {
        readonly Queue<object> steps = new Queue<object>();

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            steps.Enqueue(tween);
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            steps.Enqueue(callback);
            return this;
        }

        public Sequence Play() => this;

        internal override bool Step(float deltaTime)
        {
            while (steps.Count > 0)
            {
                if (steps.Peek() is Tween tween && !tween.Step(deltaTime)) return false;
                if (steps.Dequeue() is Action callback) callback();
                // Time left over when a step ends is dropped here, so the next tween starts with a
                // zero-length step; DOTween carries the surplus into the next step of a sequence.
                deltaTime = 0;
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tween To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var from = default(T);
            return Add(new Tween
            {
                target = target, duration = duration, onStart = () => from = get(), apply = t => set(lerp(from, end, t))
            });
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                bool ended;
                try
                {
                    ended = tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    ended = true;
                }
                if (ended) tweens.Remove(tween);
            }
        }
    }

    public static class TweenExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static Tween DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration, Lerp);

        public static Tween DOLocalMoveX(this Transform t, float end, float duration) =>
            DOTween.To(t, () => t.localPosition.x, x => t.localPosition = t.localPosition with { x = x }, end, duration, Lerp);

        public static Tween DOLocalMoveY(this Transform t, float end, float duration) =>
            DOTween.To(t, () => t.localPosition.y, y => t.localPosition = t.localPosition with { y = y }, end, duration, Lerp);

        public static Tween DOMoveY(this Transform t, float end, float duration) =>
            DOTween.To(t, () => t.position.y, y => t.position = t.position with { y = y }, end, duration, Lerp);

        /// <summary>Turns by the given angles around the world axes over the duration.</summary>
        public static Tween DORotate(this Transform t, Vector3 by, float duration, RotateMode mode)
        {
            var done = 0f;
            return DOTween.To(t, () => 0f, f =>
            {
                t.rotation = Quaternion.Euler(by * (f - done)) * t.rotation;
                done = f;
            }, 1f, duration, Lerp);
        }

        public static Tween DOLocalRotate(this Transform t, Vector3 by, float duration, RotateMode mode) =>
            t.DORotate(by, duration, mode);

        public static Tween DOColor(this Image image, Color end, float duration) =>
            DOTween.To(image, () => image.color, c => image.color = c, end, duration,
                (a, b, f) => new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f)));

        public static Tween DOFade(this CanvasGroup group, float end, float duration) =>
            DOTween.To(group, () => group.alpha, a => group.alpha = a, end, duration, Lerp);

        /// <summary>
        /// The count is written without thousands separators here; DOTween's DOCounter adds them by
        /// default.
        /// </summary>
        public static Tween DOCounter(this TMP_Text text, int from, int end, float duration) =>
            DOTween.To(text, () => from, n => text.text = n.ToString(), end, duration,
                (a, b, f) => (int)MathF.Round(Lerp(a, b, f)));
    }
}
