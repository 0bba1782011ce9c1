// A small working replacement for DOTween (DG.Tweening), the tweening library: the shortcuts and
// settings that the scripts call. A tween moves its value from where it is to the end value over
// its duration, eased, on scaled time or, with SetUpdate(true), on unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutCubic, InCubic }

    public enum LoopType { Restart, Yoyo }

    public class Tweener
    {
        readonly Action<float> _setter;
        readonly float _from, _to, _duration;
        float _elapsed;
        Ease _ease = Ease.OutQuad;
        bool _isIndependentUpdate;
        int _loops = 1;
        LoopType _loopType;

        internal Tweener(float from, float to, float duration, Action<float> setter)
        {
            _from = from;
            _to = to;
            _duration = duration;
            _setter = setter;
            DOTween._tweens.Add(this);
        }

        public Tweener SetEase(Ease ease) { _ease = ease; return this; }

        public Tweener SetUpdate(bool isIndependentUpdate) { _isIndependentUpdate = isIndependentUpdate; return this; }

        /// <summary>loops -1 repeats for ever.</summary>
        public Tweener SetLoops(int loops, LoopType loopType) { _loops = loops; _loopType = loopType; return this; }

        /// <summary>Moves the value on; true once the tween is complete.</summary>
        internal bool Step(float deltaTime, float unscaledDeltaTime)
        {
            _elapsed += _isIndependentUpdate ? unscaledDeltaTime : deltaTime;
            bool complete = _loops >= 0 && _elapsed >= _duration * Math.Max(_loops, 1);
            float cycles = complete ? Math.Max(_loops, 1) - 1e-6f : _elapsed / _duration;
            int cycle = (int)cycles;
            float t = complete ? 1 : cycles - cycle;
            if (_loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                t = 1 - t;
            }
            float eased = _ease switch
            {
                Ease.OutCubic => 1 - (1 - t) * (1 - t) * (1 - t),
                Ease.InCubic => t * t * t,
                _ => 1 - (1 - t) * (1 - t),
            };
            _setter(_from + (_to - _from) * eased);
            return complete;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            new Tweener(target.color.a, endValue, duration, a => target.color.a = a);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            new Tweener(target.anchoredPosition.x, endValue, duration, x => target.anchoredPosition.x = x);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new Tweener(target.anchoredPosition.y, endValue, duration, y => target.anchoredPosition.y = y);
    }

    /// <summary>The running tweens; the engine's frame steps them, and a scene load ends them with their targets.</summary>
    static class DOTween
    {
        internal static readonly List<Tweener> _tweens = new List<Tweener>();

        internal static void Step(float deltaTime, float unscaledDeltaTime) =>
            _tweens.RemoveAll(t => t.Step(deltaTime, unscaledDeltaTime));

        internal static void Clear() => _tweens.Clear();
    }
}
