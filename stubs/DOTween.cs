// Stand-in for DOTween (DG.Tweening), the tween engine: a small working one. Running tweens are
// stepped once a frame by the game time that passed (Player.OnFrame); a tween whose target
// object was destroyed stops quietly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only five of DOTween's easing types exist in this stub; DOTween has many more, among them
    /// Linear.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        InSine,
        OutSine,
        InOutSine,
        InExpo
    }

    /// <summary>
    /// Only ErrorsOnly exists here, whereas DOTween's LogBehaviour also offers Default and Verbose.
    /// </summary>
    public enum LogBehaviour
    {
        ErrorsOnly
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Player.OnFrame += Step;
            Player.OnReset += running.Clear;
        }

        // Nothing to set up: recycling, safe mode and logging have no meaning here.
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Start(new Tweener(null, duration, () =>
            {
                Color from = getter();
                return t => setter(new Color(Lerp(from.r, endValue.r, t), Lerp(from.g, endValue.g, t), Lerp(from.b, endValue.b, t), Lerp(from.a, endValue.a, t)));
            }));
        }

        public static Sequence Sequence()
        {
            return Start(new Sequence());
        }

        internal static T Start<T>(T tween) where T : Tween
        {
            running.Add(tween);
            return tween;
        }

        internal static void Stop(Tween tween)
        {
            running.Remove(tween);
        }

        internal static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        static void Step()
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.isKilled || !tween.isPlaying)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.Kill(false);
                    continue;
                }
                try
                {
                    tween.Goto(tween.position + Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.Log("DOTween: a tween stopped on an error: " + e);
                    tween.Kill(false);
                }
                if (tween.isComplete)
                {
                    Stop(tween);
                    tween.isKilled = tween.autoKill;
                }
            }
        }
    }

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal float position;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        internal UnityEngine.Object target;

        // True once the object the tween works on has been destroyed.
        internal bool TargetGone
        {
            get { return (object)target != null && target == null; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        // Plays again from the start; a killed tween stays killed.
        public void Restart()
        {
            if (isKilled)
            {
                return;
            }
            Rewind();
            isPlaying = true;
            DOTween.Stop(this);
            DOTween.Start(this);
        }

        internal virtual void Rewind()
        {
            position = 0f;
            isComplete = false;
        }

        public void Kill(bool complete = false)
        {
            if (isKilled)
            {
                return;
            }
            if (complete)
            {
                Goto(delay + duration);
            }
            isKilled = true;
            DOTween.Stop(this);
        }

        // Moves to a time since the start, delay included; the end calls OnComplete once.
        internal void Goto(float time)
        {
            if (isComplete)
            {
                return;
            }
            position = time;
            if (time < delay)
            {
                return;
            }
            Render(duration > 0f ? Math.Min(1f, (time - delay) / duration) : 1f);
            if (time >= delay + duration)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        internal abstract void Render(float progress);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        // begin reads the start value when the tween starts and gives the setter for an eased 0..1.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override void Render(float progress)
        {
            if (TargetGone)
            {
                return;
            }
            if (apply == null)
            {
                apply = begin();
            }
            apply(Eased(progress));
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine:
                    return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine:
                    return (1f - MathF.Cos(t * MathF.PI)) / 2f;
                case Ease.InExpo:
                    return t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                default:
                    return t * (2f - t);
            }
        }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<Tween, float>> parts = new List<KeyValuePair<Tween, float>>();

        // The appended tween (its delay included) runs after everything before it.
        public Sequence Append(Tween tween)
        {
            DOTween.Stop(tween);
            parts.Add(new KeyValuePair<Tween, float>(tween, duration));
            duration += tween.delay + tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Render(float progress)
        {
            foreach (KeyValuePair<Tween, float> part in parts)
            {
                part.Key.Goto(progress * duration - part.Value);
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            foreach (KeyValuePair<Tween, float> part in parts)
            {
                part.Key.Rewind();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion) where T : Tween
        {
            tween.autoKill = autoKillOnCompletion;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Start(new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = new Vector3(DOTween.Lerp(from.x, endValue.x, t), DOTween.Lerp(from.y, endValue.y, t), DOTween.Lerp(from.z, endValue.z, t));
            }));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Start(new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, DOTween.Lerp(from, endValue, t), p.z);
                };
            }));
        }

        public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration)
        {
            Tweener tween = DOTween.To(() => target.color, c => target.color = c, endValue, duration);
            tween.target = target;
            return tween;
        }

        public static Tweener DOColor(this tk2dTextMesh target, Color endValue, float duration)
        {
            Tweener tween = DOTween.To(() => target.color, c => target.color = c, endValue, duration);
            tween.target = target;
            return tween;
        }
    }
}
