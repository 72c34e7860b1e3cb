// Small working replacement of DOTween (DG.Tweening), not DOTween's code: sequences and CanvasGroup
// fades with the members the game calls. Tweens advance with the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A tween without SetEase runs linearly here, since Linear is the enum's default, while
    /// DOTween's own default ease is OutQuad.
    /// </summary>
    public enum Ease { Linear, InQuad }

    public class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStart;
        internal Ease ease;
        internal float duration, elapsed;
        internal Func<Action<float>> begin;
        Action<float> _apply;
        protected bool started;

        /// <summary>Advances by deltaTime; true once the tween has completed.</summary>
        internal virtual bool Step(float deltaTime)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
                _apply = begin?.Invoke();
            }
            elapsed = Math.Min(elapsed + deltaTime, duration);
            var t = duration > 0 ? elapsed / duration : 1;
            _apply?.Invoke(ease == Ease.InQuad ? t * t : t);
            if (elapsed < duration) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        readonly List<Tween> _tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Active.Remove(tween);
            _tweens.Add(tween);
            return this;
        }

        /// <summary>
        /// A sequence's own ease is ignored here, whereas DOTween applies an ease set on a Sequence
        /// to its whole timeline.
        /// </summary>
        internal override bool Step(float deltaTime)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            // Time left over when a tween ends mid-frame is dropped: the next one gets zero,
            // unlike DOTween's single timeline.
            for (; _tweens.Count > 0; deltaTime = 0)
            {
                if (!_tweens[0].Step(deltaTime)) return false;
                _tweens.RemoveAt(0);
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();
        static Runner _runner;

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in Active.ToArray())
                    if (Active.Contains(tween) && tween.Step(Time.deltaTime)) Active.Remove(tween);
            }
        }

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            if (!_runner)
            {
                // Tweens live with their runner: a destroyed runner takes its tweens along.
                Active.Clear();
                _runner = new GameObject("[DOTween]").AddComponent<Runner>();
            }
            Active.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }
        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween { tween.onStart = action; return tween; }
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.onComplete = action; return tween; }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>Fades from the alpha that the group has when the tween starts.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Play(new Tweener
            {
                duration = duration,
                begin = () =>
                {
                    var from = target.alpha;
                    return t => target.alpha = from + (endValue - from) * t;
                },
            });
    }
}
