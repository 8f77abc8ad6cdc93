// Small working replacement for DOTween (DG.Tweening): the shortcuts src/ calls on Transform
// (DOMove, DOLocalMove, DOLocalMoveX, DORotate, DOScale) and the settings it chains (SetRelative,
// SetLoops with Yoyo, SetEase, OnComplete, IsPlaying, Kill; Kill and IsPlaying are safe on a null
// tween). A tween reads its start value on its first frame, advances with Time.deltaTime after each
// frame's Updates and calls OnComplete when its last loop ends; a tween whose target is destroyed dies.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        internal Transform target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, killed;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;

        internal Tween(Transform target, float duration)
        {
            this.target = target;
            this.duration = duration;
            running.Add(this);
        }

        static Tween() => Engine.AfterUpdate += UpdateAll;

        static void UpdateAll()
        {
            foreach (Tween t in running.ToArray()) t.Advance(Time.deltaTime);
            running.RemoveAll(t => t.killed);
        }

        void Advance(float dt)
        {
            if (killed) return;
            if (target == null) { killed = true; return; }
            if (!started) { started = true; begin(); }
            else elapsed += dt;
            float total = duration * loops;
            float at = Math.Min(elapsed, total);
            int loop = duration > 0 ? Math.Min((int)(at / duration), loops - 1) : loops - 1;
            float t = duration > 0 ? Math.Min((at - loop * duration) / duration, 1f) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            apply(Eased(t));
            if (elapsed >= total)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float u = t - 1;
                    return u * u * ((s + 1) * u + s) + 1;
                default:
                    return -t * (t - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Transform target, float duration) : base(target, duration) { }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t != null && !t.killed;

        /// <summary>
        /// With complete true this stub only calls OnComplete; DOTween also moves the target to the
        /// tween's end value before killing it.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            t.killed = true;
            if (complete) t.onComplete?.Invoke();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        /// <summary>
        /// DOTween plays a loop count of -1 forever; here it makes the total duration negative, so
        /// the tween ends on its first frame.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var t = new Tweener(target, duration);
            Vector3 from = default, to = end;
            t.begin = () => { from = get(); if (t.relative) to = from + end; };
            t.apply = k => set(Vector3.Lerp(from, to, k));
            return t;
        }

        /// <summary>
        /// The snapping argument is ignored here and in DOLocalMove and DOLocalMoveX; DOTween
        /// rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = new Tweener(target, duration);
            float from = 0, to = endValue;
            t.begin = () => { from = target.localPosition.x; if (t.relative) to = from + endValue; };
            t.apply = k => { Vector3 p = target.localPosition; p.x = from + (to - from) * k; target.localPosition = p; };
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new Tweener(target, duration);
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            t.begin = () => { from = target.rotation; if (t.relative) to = to * from; };
            t.apply = k => target.rotation = Quaternion.Slerp(from, to, k);
            return t;
        }
    }
}
