// Stand-in for DOTween (DG.Tweening): sequences and tweens on the host's frame clock. Each callback fires at its time;
// a tween sets its end value and calls OnComplete when its time is up; one looping forever never completes; a killed
// one does nothing more. No values are interpolated in between.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear }

    public enum RotateMode { FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal float startTime = Time.time;
        internal float duration;
        internal int loops = 1;
        internal System.Action setEnd;
        internal TweenCallback onComplete;
        internal bool killed;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete) Complete();
        }

        internal virtual bool Update(float elapsed)
        {
            if (loops < 0 || elapsed < duration * loops - 0.0001f) return false;
            Complete();
            return true;
        }

        void Complete()
        {
            setEnd?.Invoke();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<(float time, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add((duration, callback));
            return this;
        }

        internal override bool Update(float elapsed)
        {
            while (!killed && _callbacks.Count > 0 && _callbacks[0].time <= elapsed + 0.0001f)
            {
                var callback = _callbacks[0].callback;
                _callbacks.RemoveAt(0);
                callback();
            }
            return killed || _callbacks.Count == 0 && base.Update(elapsed);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        public static int Kill(object targetOrId, bool complete = false)
        {
            // Matches on target only; DOTween's Kill also matches ids set with SetId, which this
            // stub does not have.
            var killed = tweens.Where(t => !t.killed && Equals(t.target, targetOrId)).ToList();
            killed.ForEach(t => t.Kill(complete));
            return killed.Count;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener To(object target, float duration, System.Action setEnd) =>
            Add(new Tweener { target = target, duration = duration, setEnd = setEnd });

        internal static void Update()
        {
            foreach (var tween in tweens.ToArray())
                if (tween.killed || tween.Update(Time.time - tween.startTime)) tweens.Remove(tween);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// The ease is ignored here, unlike DOTween, which uses it to shape how a tween's value
        /// moves from start to end.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.color = new Color(target.color.r, target.color.g, target.color.b, endValue));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.alpha = endValue);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(target, duration, () => target.anchoredPosition = endValue);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.anchoredPosition = new Vector2(endValue, target.anchoredPosition.y));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.localPosition = new Vector3(endValue, target.localPosition.y, target.localPosition.z));

        // The app only spins the loading wheel forever with it: no rotation is kept.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            DOTween.To(target, duration, null);
    }
}
