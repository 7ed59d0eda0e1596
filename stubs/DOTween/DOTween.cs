// Plain stand-in for the DOTween package (tweens advanced by the frame loop). Not the package;
// see README.md.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T p_value);

    public enum Ease { Linear }

    /// <summary>Plays from its creation until it completes (onComplete, then onKill) or is killed (onKill).</summary>
    public class Tween
    {
        public object target;
        public TweenCallback onComplete;
        public TweenCallback onKill;
        internal float _duration;
        internal float _elapsed;
        internal DOSetter<float> _apply;

        public void Kill()
        {
            if (DOTween._tweens.Remove(this)) onKill?.Invoke();
        }

        /// <summary>Sets the value; at the duration the end value, then completes.</summary>
        internal void Step(float p_deltaTime)
        {
            _elapsed += p_deltaTime;
            float t = _elapsed >= _duration - 1e-4f ? 1f : _elapsed / _duration;
            _apply(t);
            if (t < 1f) return;
            onComplete?.Invoke();
            Kill();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> _tweens = new List<Tween>();

        /// <summary>A linear tween of a float from its value now to the end value.</summary>
        public static Tweener To(DOGetter<float> p_getter, DOSetter<float> p_setter, float p_endValue, float p_duration)
        {
            float start = p_getter();
            var tween = new Tweener { _duration = p_duration, _apply = p_fraction => p_setter(start + (p_endValue - start) * p_fraction) };
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills the tweens of that target; returns how many.</summary>
        public static int Kill(object p_target)
        {
            Tween[] killed = _tweens.Where(p_tween => p_tween.target == p_target).ToArray();
            foreach (Tween tween in killed) tween.Kill();
            return killed.Length;
        }

        public static void KillAll()
        {
            foreach (Tween tween in _tweens.ToArray()) tween.Kill();
        }

        /// <summary>Advances the running tweens; one made or killed meanwhile waits or is skipped.</summary>
        public static void Update(float p_deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (_tweens.Contains(tween)) tween.Step(p_deltaTime);
            }
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play at once; kept for the callers.</summary>
        public static T Play<T>(this T p_tween) where T : Tween => p_tween;
        public static T OnComplete<T>(this T p_tween, TweenCallback p_action) where T : Tween { p_tween.onComplete = p_action; return p_tween; }
        public static T OnKill<T>(this T p_tween, TweenCallback p_action) where T : Tween { p_tween.onKill = p_action; return p_tween; }
        /// <summary>Only linear easing is called for.</summary>
        public static T SetEase<T>(this T p_tween, Ease p_ease) where T : Tween => p_tween;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform p_target, float p_endValue, float p_duration) => On(p_target,
            DOTween.To(() => p_target.localPosition.y, p_y => p_target.localPosition = new Vector3(p_target.localPosition.x, p_y, p_target.localPosition.z), p_endValue, p_duration));

        public static Tweener DOFade(this CanvasGroup p_target, float p_endValue, float p_duration) =>
            On(p_target, DOTween.To(() => p_target.alpha, p_alpha => p_target.alpha = p_alpha, p_endValue, p_duration));

        public static int DOKill(this Component p_target) => DOTween.Kill(p_target);

        private static Tweener On(object p_target, Tweener p_tween)
        {
            p_tween.target = p_target;
            return p_tween;
        }
    }
}
