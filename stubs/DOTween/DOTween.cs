// Stand-in for DOTween: tweens and sequences that advance with the engine's frames from a hidden
// updater object, change the real values through their ease, call OnComplete once at the end, and
// die with their target. Only the members and eases that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InBack, OutBack, InCubic, OutCubic, OutBounce, OutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, LocalAxisAdd }

    public class Tween
    {
        internal object target;
        internal float duration, delay, m_time;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, m_loop = -1, m_frame;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool killed, completed, inSequence;
        internal Func<Action<float>> begin;
        Action<float> m_apply;

        internal bool TargetDead { get { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; } }

        // Advances by dt; returns the time left over once complete, or -1 while it runs.
        internal virtual float Advance(float dt)
        {
            if (killed) return 0;
            if (TargetDead) { killed = true; return 0; }
            m_time += dt;
            if (m_time < delay) return -1;
            float t = m_time - delay;
            if (loops < 0 || t < duration * loops)
            {
                int loop = duration > 0 ? (int)(t / duration) : 0;
                if (loop != m_loop && (m_apply == null || loopType == LoopType.Incremental)) m_apply = begin();
                m_loop = loop;
                Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - (t / duration - loop) : t / duration - loop);
                return -1;
            }
            if (m_apply == null) m_apply = begin();
            Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
            Complete();
            return t - duration * Math.Max(loops, 1);
        }

        void Apply(float t) { m_apply(Eval(ease, t)); }

        internal void Complete()
        {
            if (completed) return;
            completed = true;
            if (onComplete != null) onComplete();
        }

        internal void Finish()
        {
            if (this is Sequence) ((Sequence)this).FinishAll();
            else if (!killed) { if (m_apply == null) m_apply = begin(); Apply(1); }
            Complete();
        }

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2);
            }
        }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> m_items = new List<Tween>();
        int m_index;

        public Sequence Append(Tween t)
        {
            t.inSequence = true;
            m_items.Add(t);
            return this;
        }

        internal override float Advance(float dt)
        {
            if (killed) return 0;
            m_time += dt;
            if (m_time < delay) return -1;
            if (m_index == 0 && m_time - dt < delay) dt = m_time - delay;
            while (m_index < m_items.Count)
            {
                dt = m_items[m_index].Advance(dt);
                if (dt < 0) return -1;
                m_index++;
            }
            Complete();
            return dt;
        }

        internal void FinishAll()
        {
            for (; m_index < m_items.Count; m_index++) m_items[m_index].Finish();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static Updater s_updater;

        class Updater : MonoBehaviour
        {
            void Update() { Tick(Time.deltaTime); }
        }

        static void Tick(float dt)
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (t.inSequence || t.m_frame == Time.frameCount) continue;
                if (t.Advance(dt) >= 0 || t.killed) s_tweens.Remove(t);
            }
            s_tweens.RemoveAll(t => t.inSequence || t.killed);
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (!s_updater)
            {
                s_tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_updater = go.AddComponent<Updater>();
            }
            t.m_frame = Time.frameCount;
            s_tweens.Add(t);
            return t;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in s_tweens.ToArray())
                if (!t.killed && t.target == target)
                {
                    if (complete) t.Finish();
                    t.killed = true;
                    n++;
                }
            return n;
        }

        internal static bool IsDone(Tween t) { return t.completed || t.killed; }
    }

    public class TweenWait : CustomYieldInstruction
    {
        readonly Tween m_tween;
        public TweenWait(Tween t) { m_tween = t; }
        public override bool keepWaiting { get { return !DOTween.IsDone(m_tween); } }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { return t; }
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener { target = target, duration = duration };
            tw.begin = () => { T start = get(); return t => set(lerp(start, end, t)); };
            return DOTween.Add(tw);
        }
        static Vector3 V3(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
        static float F(float a, float b, float t) { return a + (b - a) * t; }

        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3);
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, F);
        }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
                return To(target, () => target.localRotation, q => target.localRotation = q, Quaternion.identity, duration,
                    (q0, _, t) => q0 * Quaternion.Euler(endValue * t));
            return To(target, () => target.localEulerAngles, e => target.localEulerAngles = e, endValue, duration,
                (a, b, t) => new Vector3(Angle(a.x, b.x, t), Angle(a.y, b.y, t), Angle(a.z, b.z, t)));
        }
        static float Angle(float a, float b, float t)
        {
            float d = ((b - a) % 360 + 540) % 360 - 180;
            return a + d * t;
        }
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) => (Vector2)V3(a, b, t));
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, F);
        }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, F);
        }
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, F);
        }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, F);
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return To(target, () => target.alpha, a => target.alpha = a, endValue, duration, F);
        }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
