// Stand-in for DOTween (DG.Tweening): the tweens, sequences, eases, loops and DO... shortcuts
// that the game calls. A hidden "[DOTween]" component advances every tween by Time.deltaTime
// each frame; a tween reads its start value when it starts, after its delay.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens come from DOTween.Sequence and the DO shortcuts through TweenManager.Add; once
    /// appended or joined to a sequence, a tween is advanced only by that sequence, by the time
    /// past its own start.
    /// </summary>
    public delegate void TweenCallback();

    public enum Ease { Linear, OutBack, InBack, InOutCubic, OutBounce }

    // Without SetLoops a tween plays once.
    public enum LoopType { Yoyo, Incremental }

    // Rotations go through the Euler angles as given, so 1800 degrees are five full turns.
    public enum RotateMode { FastBeyond360 }

    public enum LogBehaviour { ErrorsOnly }

    public static class DOTween
    {
        // The ease of tweens that set none. The game sets Linear at start; the stand-in starts there.
        public static Ease defaultEaseType = Ease.Linear;

        /// <summary>
        /// In this stub all three arguments are ignored and the call only makes sure the runner
        /// exists, unlike DOTween, which applies recycling, safe mode and the log level given here.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            TweenManager.EnsureRunner();
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }
    }

    public abstract class Tween
    {
        internal object m_Target;
        internal Sequence m_Owner;
        internal float m_Delay;
        internal TweenCallback m_OnComplete;
        // Set once the tween has completed or was killed; it never runs again.
        internal bool m_Done;
        // Time since the tween was first advanced, its delay included.
        internal float m_Time;
        private bool m_Started;

        public bool IsPlaying()
        {
            return !m_Done;
        }

        // Length with the delay; below zero when it loops forever.
        internal abstract float fullDuration { get; }

        protected abstract void OnStart();

        // Sets the values for this time (delay excluded); true once the end is reached.
        protected abstract bool Apply(float time);

        internal void Advance(float deltaTime)
        {
            if (m_Done)
            {
                return;
            }
            // A tween whose target was destroyed is dropped silently.
            if (m_Target is UnityEngine.Object && (UnityEngine.Object)m_Target == null)
            {
                m_Done = true;
                return;
            }
            m_Time += deltaTime;
            if (m_Time < m_Delay)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                OnStart();
            }
            if (Apply(m_Time - m_Delay) && !m_Done)
            {
                m_Done = true;
                // As in safe mode, an error in a callback is logged and the tweens go on.
                try
                {
                    m_OnComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal float m_Duration;
        internal Ease m_Ease = DOTween.defaultEaseType;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;

        internal override float fullDuration => m_Loops < 0 ? -1f : m_Delay + m_Duration * m_Loops;

        // The factor from start to end value at this time, loops and ease included.
        protected float Position(float time, out bool end)
        {
            int loops = m_Loops == 0 ? 1 : m_Loops;
            int loop = m_Duration > 0f ? (int)(time / m_Duration) : int.MaxValue;
            float part = m_Duration > 0f ? time / m_Duration - loop : 1f;
            end = loops > 0 && loop >= loops;
            if (end || loop == int.MaxValue)
            {
                loop = Math.Max(loops - 1, 0);
                part = 1f;
            }
            if (loops == 1)
            {
                return Evaluate(m_Ease, part);
            }
            if (m_LoopType == LoopType.Yoyo)
            {
                // Odd loops play backwards.
                return Evaluate(m_Ease, loop % 2 == 1 ? 1f - part : part);
            }
            // Incremental: each loop adds the whole change again.
            return loop + Evaluate(m_Ease, part);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.InOutCubic:
                    if (t < 0.5f)
                    {
                        return 4f * t * t * t;
                    }
                    t = 2f * t - 2f;
                    return 0.5f * t * t * t + 1f;
                case Ease.OutBounce:
                    // Four parabolas, each bounce lower than the one before.
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t;
            }
        }
    }

    // A tween of one value through a getter, a setter and an unclamped lerp.
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> m_Getter;
        private readonly Action<T> m_Setter;
        private readonly Func<T, T, float, T> m_Lerp;
        private readonly T m_End;
        private T m_Start;

        public TweenerCore(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            m_Target = target;
            m_Getter = getter;
            m_Setter = setter;
            m_Lerp = lerp;
            m_End = end;
            m_Duration = duration;
        }

        protected override void OnStart()
        {
            m_Start = m_Getter();
        }

        protected override bool Apply(float time)
        {
            bool end;
            float factor = Position(time, out end);
            m_Setter(m_Lerp(m_Start, m_End, factor));
            return end;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_Tweens = new List<Tween>();
        private readonly List<float> m_Starts = new List<float>();
        private float m_Duration;
        private float m_LastStart;

        internal Sequence()
        {
        }

        internal override float fullDuration => m_Delay + m_Duration;

        // Places the tween after everything added so far.
        public Sequence Append(Tween tween)
        {
            return Add(tween, m_Duration);
        }

        // Runs the tween together with the one appended last.
        public Sequence Join(Tween tween)
        {
            return Add(tween, m_LastStart);
        }

        private Sequence Add(Tween tween, float at)
        {
            // The sequence drives the tween from now on, not the manager.
            tween.m_Owner = this;
            m_Tweens.Add(tween);
            m_Starts.Add(at);
            m_LastStart = at;
            m_Duration = Math.Max(m_Duration, at + Math.Max(tween.fullDuration, 0f));
            return this;
        }

        protected override void OnStart()
        {
        }

        protected override bool Apply(float time)
        {
            for (int i = 0; i < m_Tweens.Count; i++)
            {
                float local = Math.Min(time, m_Duration) - m_Starts[i];
                if (local >= 0f && local >= m_Tweens[i].m_Time)
                {
                    m_Tweens[i].Advance(local - m_Tweens[i].m_Time);
                }
            }
            return time >= m_Duration;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.m_OnComplete = action;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.m_Delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tweener
        {
            tween.m_Ease = ease;
            return tween;
        }

        // loops -1 repeats forever.
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tweener
        {
            tween.m_Loops = loops;
            tween.m_LoopType = loopType;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly Func<float, float, float, float> s_Float = (a, b, t) => a + (b - a) * t;
        private static readonly Func<Vector2, Vector2, float, Vector2> s_Vector2 = (a, b, t) =>
            new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        private static readonly Func<Vector3, Vector3, float, Vector3> s_Vector3 = (a, b, t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        private static readonly Func<Color, Color, float, Color> s_Color = (a, b, t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        // snapping is taken as the callers pass it (always false) and not applied.
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, v => target.position = v, s_Vector3, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), s_Float, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, s_Vector3, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), s_Float, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, s_Vector3, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return To(target, () => target.eulerAngles, v => target.eulerAngles = v, s_Vector3, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, s_Vector3, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, s_Vector2, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), s_Float, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return To(target, () => target.orthographicSize, v => target.orthographicSize = v, s_Float, endValue, duration);
        }

        // Image, RawImage and Text are all Graphics.
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, () => target.color, v => target.color = v, s_Color, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), s_Float, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return To(target, () => target.color, v => target.color = v, s_Color, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return To(target, () => target.alpha, v => target.alpha = v, s_Float, endValue, duration);
        }

        // Kills the running tweens made on this target, without their OnComplete.
        public static int DOKill(this Component target)
        {
            return TweenManager.Kill(target);
        }

        private static Tweener To<T>(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<T>(target, getter, setter, lerp, endValue, duration));
        }
    }

    // Keeps the running top-level tweens; a sequence drives its own.
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static Runner s_Runner;

        public static void EnsureRunner()
        {
            if (s_Runner == null)
            {
                s_Runner = new GameObject("[DOTween]").AddComponent<Runner>();
            }
        }

        public static T Add<T>(T tween) where T : Tween
        {
            EnsureRunner();
            s_Tweens.Add(tween);
            return tween;
        }

        public static int Kill(object target)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens)
            {
                if (!tween.m_Done && tween.m_Owner == null && ReferenceEquals(tween.m_Target, target))
                {
                    tween.m_Done = true;
                    count++;
                }
            }
            return count;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                // Tweens made during this pass (in an OnComplete) start on the next frame.
                foreach (Tween tween in s_Tweens.ToArray())
                {
                    if (tween.m_Owner == null)
                    {
                        tween.Advance(Time.deltaTime);
                    }
                }
                s_Tweens.RemoveAll(t => t.m_Done || t.m_Owner != null);
            }
        }
    }
}
