// Plain stand-in for the DOTween tween library (DG.Tweening), which no registry serves. Only the
// calls that the scripts make: each tween moves its value from where it stands when the tween
// begins (the first tween step after the call, with no time passed) to the end value over its
// duration in game time; Engine.Step runs the tweens after the coroutines.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        class Tween
        {
            public float duration, elapsed;
            public int frame;
            public Func<Action<float>> begin;
            public Action<float> apply;
        }

        static List<Tween> tweens = new List<Tween>();

        public static void Init()
        {
        }

        internal static void KillAll() => tweens.Clear();

        internal static void To<T>(float duration, Func<T> get, Action<T> set, Func<T, float, T> lerp) =>
            tweens.Add(new Tween
            {
                duration = duration,
                frame = Engine.frame,
                begin = () =>
                {
                    var start = get();
                    return k => set(lerp(start, k));
                }
            });

        internal static void Step(float seconds)
        {
            foreach (var t in tweens.ToList())
            {
                t.apply ??= t.begin();
                t.elapsed += t.frame < Engine.frame ? seconds : 0f;
                t.apply(t.elapsed >= t.duration ? 1f : t.elapsed / t.duration);
                if (t.elapsed >= t.duration)
                    tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float k) => a + (b - a) * k;
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

        public static void DOMove(this Transform target, Vector3 end, float duration) =>
            DOTween.To(duration, () => target.position, v => target.position = v, (s, k) => Lerp(s, end, k));

        public static void DOMoveY(this Transform target, float end, float duration) =>
            DOTween.To(duration, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), (s, k) => Lerp(s, end, k));

        public static void DOLocalMove(this Transform target, Vector3 end, float duration) =>
            DOTween.To(duration, () => target.localPosition, v => target.localPosition = v, (s, k) => Lerp(s, end, k));

        public static void DOLocalMoveY(this Transform target, float end, float duration) =>
            DOTween.To(duration, () => target.localPosition.y, y => target.localPosition.y = y, (s, k) => Lerp(s, end, k));

        public static void DORotate(this Transform target, Vector3 end, float duration) =>
            DOTween.To(duration, () => target.eulerAngles, v => target.eulerAngles = v, (s, k) => Lerp(s, end, k));

        /// <summary>
        /// Wobbles the z angle vibrato times with falling strength and ends where it began.
        /// </summary>
        public static void DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness) =>
            DOTween.To(duration, () => target.eulerAngles, v => target.eulerAngles = v,
                (s, k) => s + new Vector3(0f, 0f, strength * (1f - k) * (float)Math.Sin(k * vibrato * 2 * Math.PI)));

        public static void DOFade(this SpriteRenderer target, float end, float duration) =>
            DOTween.To(duration, () => target.color.a, a => target.color.a = a, (s, k) => Lerp(s, end, k));

        public static void DOFade(this Image target, float end, float duration) =>
            DOTween.To(duration, () => target.color.a, a => target.color.a = a, (s, k) => Lerp(s, end, k));

        public static void DOColor(this Image target, Color end, float duration) =>
            DOTween.To(duration, () => target.color, c => target.color = c,
                (s, k) => new Color(Lerp(s.r, end.r, k), Lerp(s.g, end.g, k), Lerp(s.b, end.b, k), Lerp(s.a, end.a, k)));
    }
}
